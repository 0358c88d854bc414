/*
 * Abstract base for commands whose payload moves over a separate data channel. SetDataChannel must
 * be called once before the command runs. SendCommand checks this, sends the command text and
 * starts an asynchronous connect. The preliminary reply finishes the connect, starts ProcessData
 * on the thread pool and signals m_dataStreamAvailable, which AcquireDataStream waits on.
 * ProcessPreliminaryCompletionReply reads the final reply while waiting for ProcessData.
 * TransferEnd disconnects and signals m_transferComplete, which OnCompleting waits on after a
 * success. m_lock guards the channel, stream and connect-result fields that these threads share.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xceed.Utils.Threading;
using Xceed.Utils.Streams;

namespace Xceed.Ftp.Engine
{
  // FtpDataConsumer : consumes data using a DataChannel

  internal abstract class FtpDataConsumerCommand : FtpCommand
  {
    protected FtpDataConsumerCommand()
    {
    }

    protected FtpDataConsumerCommand( FtpDataConsumerCommand template )
      : base( template )
    {
    }

    /// <summary>
    /// Only one acquisition is allowed per command. The timeout is given in seconds.
    /// </summary>
    public Stream AcquireDataStream( int timeout )
    {
      lock( m_lock )
      {
        if( m_acquiredDataStream != null )
          throw new FtpInternalException( "AcquireDataStream cannot be called more than once." );
      }

      // This goes through the idle-aware WaitOne override. Any error recorded on AsyncResult
      // during the wait is rethrown below.
      WaitOne( m_dataStreamAvailable, new TimeSpan( 0, 0, timeout ) );

      lock( m_lock )
      {
        if( AsyncResult != null && AsyncResult.Error != null )
          throw AsyncResult.Error;

        UnregisterCommandTimeout();

        m_acquiredDataStream = m_dataStream;

        if( m_acquiredDataStream != null )
        {
          // The wrapper's read and write events reset the idle timer through
          // OnNotifyDataStreamAccess while the caller uses the stream.
          m_acquiredDataStream = new NotifyStream( m_acquiredDataStream, AsyncResult );
          ( ( NotifyStream )m_acquiredDataStream ).ReadingFromStream += new ReadingFromStreamEventHandler( OnNotifyDataStreamAccess );
          ( ( NotifyStream )m_acquiredDataStream ).WritingToStream += new WritingToStreamEventHandler( OnNotifyDataStreamAccess );
        }

        // Clearing the field hands ownership to the caller, so Dispose will not dispose a stream
        // that has already been acquired.
        m_dataStream = null;
        return m_acquiredDataStream;
      }
    }

    /// <summary>
    /// Handlers are detached before the identity check. TransferEnd runs in finally, so the data
    /// channel is disconnected and m_transferComplete is signaled even when a different stream is
    /// passed in.
    /// </summary>
    public void ReleaseDataStream( Stream dataStream )
    {
      try
      {
        lock( m_lock )
        {
          if( m_acquiredDataStream is NotifyStream )
          {
            ( ( NotifyStream )m_acquiredDataStream ).ReadingFromStream -= new ReadingFromStreamEventHandler( OnNotifyDataStreamAccess );
            ( ( NotifyStream )m_acquiredDataStream ).WritingToStream -= new WritingToStreamEventHandler( OnNotifyDataStreamAccess );
          }

          if( m_acquiredDataStream != dataStream )
            throw new FtpInternalException( "ReleaseDataStream was called with a different data stream.", new ArgumentException( "Invalid data stream", "dataStream" ) );

          m_acquiredDataStream = null;
        }
      }
      finally
      {
        TransferEnd();
      }
    }

    protected abstract bool ProcessData( Stream dataStream );

    public virtual void SetDataChannel( FtpDataChannel dataChannel )
    {
      if( dataChannel == null )
        throw new ArgumentNullException( "dataChannel" );

      // A channel may be set only once, and a command copy does not carry it over.
      if( m_dataChannel != null )
        throw new FtpInvalidStateException( "A command's data channel cannot be set more than once." );

      m_dataChannel = dataChannel;
    }

    public event ProgressionEventHandler Progression;

    protected void OnProgression( ProgressionEventArgs e )
    {
      // The handler is copied to a local so that a concurrent unsubscribe cannot turn it null
      // between the check and the call.
      ProgressionEventHandler progression = this.Progression;
      if( progression != null )
      {
        progression( this, e );
      }
    }

    protected void ConnectDataChannel()
    {
      lock( m_lock )
      {
        // The connect result is kept for EndConnect in ProcessPreliminaryReply, or for
        // cancellation in ProcessErrorReply.
        m_socketResult = m_dataChannel.BeginConnect( null, null );
      }
    }

    /// <summary>
    /// The order is check, send, then connect, so the data connection starts only after the command
    /// text has been sent.
    /// </summary>
    protected override void SendCommand( FtpCommandChannel commandChannel )
    {
      CheckDataChannel();

      base.SendCommand( commandChannel );

      this.ConnectDataChannel();
    }

    protected override void ProcessPreliminaryReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      try
      {
        if( commandChannel == null )
          throw new FtpInternalException( "The command channel is null." );

        Stream dataStream = null;
        lock( m_lock )
        {
          dataStream = m_dataStream;
        }

        // The connect is completed only when no stream has been stored yet.
        if( dataStream == null )
        {
          m_dataStream = m_dataChannel.EndConnect( m_socketResult );
          lock( m_lock )
          {
            dataStream = m_dataStream;
          }
        }
        if( dataStream == null )
          throw new FtpInternalException( "No data stream was acquired." );

        // The handle is kept so that ProcessPreliminaryCompletionReply can wait on the background
        // processing and take its result.
        m_processDataOperation = this.BeginProcessData( dataStream, null, null );
      }
      catch( Exception )
      {
        throw;
      }
      finally
      {
        //Even in the case of error we need to signal that the operation is either complete or aborted so the
        //user who is using the data stream knows there is a dead end.
        try
        {
          // This is set in finally and its own failures are swallowed, so a waiter in
          // AcquireDataStream always wakes up.
          m_dataStreamAvailable.Set();
        }
        catch { }
      }
    }

    protected override FtpReply ProcessPreliminaryCompletionReply( FtpCommandChannel commandChannel )
    {
      // The final reply is read in the background, so it is collected while ProcessData may still
      // be moving data.
      IAsyncResult asyncResult = BeginReceiveReply();

      UnregisterCommandTimeout();

      // from here, we want to see all errors that happen, so the exception is sent instead of being catched
      try
      {
        // This blocks until ProcessData finishes and lets its exception propagate before the final
        // reply is taken.
        EndProcessData( m_processDataOperation );
      }
      catch( Exception )
      {
        throw;
      }

      FtpReply result = EndReceiveReply( asyncResult );
      m_dataChannel.CompletionReplyReceived = true;

      return result;
    }

    /// <summary>
    /// The base handles the error first. The finally block then cancels the pending connect with
    /// the reply as the cause, closes any stream that the connect produced and disconnects. Cleanup
    /// errors are swallowed.
    /// </summary>
    protected override void ProcessErrorReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      try
      {
        base.ProcessErrorReply( commandChannel, reply );
      }
      finally
      {
        IAsyncResult asyncResult = null;

        lock( m_lock )
        {
          asyncResult = m_socketResult;
          m_socketResult = null;

          try
          {
            m_dataChannel.CancelConnection( asyncResult, new FtpReplyException( reply ) );

            Stream dataStream = m_dataChannel.EndConnect( asyncResult );
            if( dataStream != null )
              dataStream.Close();
          }
          catch
          {
          }
          finally
          {
            if( m_dataChannel != null )
              m_dataChannel.Disconnect();
          }
        }

        //Even in the case of error we need to signal that the operation is either complete or aborted so the
        //user who is using the data stream knows there is a dead end.
        m_dataStreamAvailable.Set();
      }
    }

    /// <summary>
    /// ProcessData runs on a pool thread. Its return value or exception is stored on the operation,
    /// and OperationCompleted signals waiters even if ProcessData threw.
    /// </summary>
    protected virtual IAsyncResult BeginProcessData( Stream dataStream, AsyncCallback callback, object asyncState )
    {
      FtpDataConsumerCommand.ProcessDataOperation asyncOperation = new ProcessDataOperation();
      asyncOperation.Callback = callback;
      asyncOperation.State = asyncState;

      ThreadPool.QueueUserWorkItem( delegate
      {
        try
        {
          asyncOperation.Result = this.ProcessData( dataStream );
        }
        catch( Exception ex )
        {
          asyncOperation.Exception = ex;
        }
        finally
        {
          try
          {
            asyncOperation.OperationCompleted();
          }
          catch
          {
          }
        }
      } );

      return asyncOperation;
    }

    /// <summary>
    /// If the operation is not done, this waits without a time limit. The operation is disposed on
    /// both the error path and the normal path, and a captured exception is rethrown. An
    /// IAsyncResult from another source causes an ArgumentException.
    /// </summary>
    protected virtual bool EndProcessData( IAsyncResult asyncResult )
    {
      ProcessDataOperation operation = asyncResult as ProcessDataOperation;
      if( operation == null )
        throw new ArgumentException( "Invalid IAsyncResult object provided." );

      if( !operation.IsCompleted )
        operation.AsyncWaitHandle.WaitOne();

      bool result;

      if( operation.Exception != null )
      {
        Exception processingException = operation.Exception;
        operation.Dispose();
        throw processingException;
      }

      result = operation.Result;
      operation.Dispose();

      return result;
    }

    /// <summary>
    /// Copies in chunks of FtpClient.DataTransferBufferSize until a read returns 0 or the command
    /// is aborted. An FtpException passes through unchanged, an IOException becomes an
    /// FtpIOException, and anything else becomes an FtpInternalException. Both streams are closed
    /// whatever happens.
    /// </summary>
    protected void CopyStream( Stream source, Stream destination, ProgressionEventArgs progression )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      if( destination == null )
        throw new ArgumentNullException( "destination" );

      try
      {
        UnregisterCommandTimeout();

        int bytesRead = 0;
        byte[] buffer = new byte[FtpClient.DataTransferBufferSize];
        while( !Aborted && ( bytesRead = source.Read( buffer, 0, buffer.Length ) ) > 0 )
        {
          if( progression != null )
          {
            // The progress count grows by the bytes read before they are written, so a failed
            // write has still been counted.
            progression.IncrementTransferred( bytesRead );
            OnProgression( progression );
          }

          destination.Write( buffer, 0, bytesRead );

          UpdateIdle();
          // This sends a command-channel keep-alive at most once per KeepAliveInterval during long
          // transfers.
          KeepAlive();
        }

        if( progression != null )
        {
          progression.SetCompleted();
          OnProgression( progression );
        }
      }
      catch( FtpException )
      {
        throw;
      }
      catch( IOException ex )
      {
        throw new FtpIOException( "An error occurred while reading from or writing to the data channel.", ex );
      }
      catch( Exception ex )
      {
        throw new FtpInternalException( "An unexpected error occurred while processing the data.", ex );
      }
      finally
      {
        try
        {
          source.Close();
        }
        catch( Exception )
        {
          //At that point, there is really nothing else to do but go on with the normal exception processing
        }

        try
        {
          destination.Close();
        }
        catch( Exception )
        {
          //At that point, there is really nothing else to do but go on with the normal exception processing
        }
      }
    }

    protected void CheckDataChannel()
    {
      lock( m_lock )
      {
        if( m_dataChannel == null )
          throw new FtpInvalidStateException( "The data channel was not set prior to executing the command." );
      }
    }

    // Error Handling

    protected override void OnCompleting( bool success )
    {
      // Only on success does this block, without a timeout, until TransferEnd has run, so
      // completion cannot overtake the data side. A failure does not wait.
      if( success )
      {
        WaitTransfer( false );
      }
    }

    protected override bool WaitOne( WaitHandle waitHandle, TimeSpan timeout )
    {
      return WaitOneIdle( waitHandle, timeout );
    }

    // Aborting

    public override void Abort()
    {
      // The data channel is aborted before the base abort, so a copy blocked on the data stream
      // can end.
      lock( m_lock )
      {
        if( m_dataChannel != null )
          m_dataChannel.Abort();
      }

      base.Abort();
    }

    // Miscellaneous

    protected void TransferEnd()
    {
      // Disconnect failures are ignored, but m_transferComplete is always set in finally so that
      // WaitTransfer cannot hang on them.
      try
      {
        lock( m_lock )
        {
          if( m_dataChannel != null )
            m_dataChannel.Disconnect();
        }
      }
      catch
      {
        // We don't care about errors that may occur, since the complete handshake between data
        // and command commands is too complex to worry about everything.
      }
      finally
      {
        m_transferComplete.Set();
      }
    }

    private bool WaitTransfer( bool timeout )
    {
      if( timeout )
      {
        // DefaultTimeout is clamped to int.MaxValue milliseconds. For example, 10 days is
        // 864,000,000 ms and fits, while 30 days is 2,592,000,000 ms and becomes 2,147,483,647.
        double totalTimeMilliseconds = this.CommandChannel.Engine.DefaultTimeout.TotalMilliseconds;
        int timeoutMilliseconds = ( totalTimeMilliseconds <= int.MaxValue ) ? ( int )totalTimeMilliseconds : int.MaxValue;

        return FtpCommand.GlobalWaitOne( m_transferComplete, timeoutMilliseconds );
      }
      else
      {
        return m_transferComplete.WaitOne();
      }
    }

    private void KeepAlive()
    {
      FtpCommandChannel commandChannel = this.CommandChannel;
      if( commandChannel != null )
      {
        DateTime now = DateTime.Now;

        // A zero interval turns keep-alives off. m_lastKeepAlive starts at construction time, so
        // the first keep-alive comes one interval after that.
        if( ( commandChannel.Engine.KeepAliveInterval != TimeSpan.Zero ) && ( now.Subtract( m_lastKeepAlive ) >= commandChannel.Engine.KeepAliveInterval ) )
        {
          m_lastKeepAlive = now;
          commandChannel.KeepAlive();
        }
      }
    }

    protected override void Dispose( bool disposing )
    {
      if( !m_disposed )
      {
        try
        {
          lock( m_lock )
          {
            // When disposing is true, a stream that was never acquired is disposed and both events
            // are closed. The fields are cleared either way, and base.Dispose always runs.
            if( disposing )
            {
              if( m_dataStream != null )
              {
                m_dataStream.Dispose();
                m_dataStream = null;
              }

              m_dataStreamAvailable.Close();
              m_transferComplete.Close();
            }

            m_acquiredDataStream = null;
            m_dataStream = null;
            m_socketResult = null;
          }

          m_disposed = true;
        }
        finally
        {
          base.Dispose( disposing );
        }
      }
    }

    private bool m_disposed = false;
    private FtpDataChannel m_dataChannel = null;
    private IAsyncResult m_socketResult = null;

    private Stream m_dataStream = null;
    /// <summary>
    /// Holds the wrapped stream given to the caller. A non-null value means AcquireDataStream has
    /// already succeeded.
    /// </summary>
    private Stream m_acquiredDataStream = null;
    /// <summary>
    /// Signaled once the data stream exists or setup has failed. It is never reset.
    /// </summary>
    private ManualResetEvent m_dataStreamAvailable = new ManualResetEvent( false );

    private IAsyncResult m_processDataOperation = null;
    /// <summary>
    /// Signaled by TransferEnd and waited on by WaitTransfer.
    /// </summary>
    private ManualResetEvent m_transferComplete = new ManualResetEvent( false );

    private object m_lock = new object();
    private DateTime m_lastKeepAlive = DateTime.Now;

    internal void OnNotifyDataStreamAccess( object sender, DataNotifyStreamArgs args )
    {
      UpdateIdle();
    }

    private class ProcessDataOperation : EventAsyncOperation
    {
      public bool Result;
      public Exception Exception;

      public ProcessDataOperation()
        : base( false, true )
      {
      }
    }
  }
}
