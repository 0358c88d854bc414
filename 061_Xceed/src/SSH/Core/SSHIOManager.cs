/*
 * Connects the transport supplied by an ISSHIOProvider and turns its input into a queue of
 * received buffers, fed by a background read thread. Writes go straight to the provider's output
 * stream under a send lock. DoConnect connects the provider, creates the WriteStream and
 * ReadStream wrappers and starts ReadThread, which loops on asynchronous reads, queuing each chunk
 * in the ReadStream and raising DataReceived with it. End of stream, the shutdown signal and read
 * failures outside shutdown each queue a null marker that makes ReadStream.Read return 0, and a
 * stored failure is rethrown to the next reader. DoDisconnect signals the thread through
 * m_endThreadEvent and m_abortingReadThread, joins it, disconnects the provider and closes the
 * wrappers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Xceed.SSH.Core
{
  public class SSHIOManager : ISSHIOManager
  {
    #region Delegates

    /// <summary>
    /// Handlers receive the same array that was queued in the ReadStream, not a copy.
    /// </summary>
    public delegate void DataReceivedDelegate( byte[] data, int dataOffset, int count );

    #endregion

    #region Public Properties

    #region InputSynchronizingObject Property

    /// <summary>
    /// This is the lock ReadStream takes around its queue, so outside code holding it blocks both
    /// AddBuffer and Read.
    /// </summary>
    public object InputSynchronizingObject
    {
      get
      {
        return (m_receiveLock);
      }
    }

    #endregion

    #region OutputSynchronizingObject Property

    /// <summary>
    /// WriteStream.Write holds this lock for each write, so code holding it can issue several
    /// writes without other writers interleaving.
    /// </summary>
    public object OutputSynchronizingObject
    {
      get
      {
        return (m_sendLock);
      }
    }

    #endregion

    #region ConnectionManager Property
    public SSHConnectionManager ConnectionManager
    {
      get
      {
        return (ConnectionManagerInternal);
      }
    }
    #endregion

    #region OutputStream Property
    /// <summary>
    /// Null until DoConnect and again after DoDisconnect.
    /// </summary>
    public Stream OutputStream
    {
      get
      {
        return (m_writeStream);
      }
    }
    #endregion

    #region InputStream Property
    public Stream InputStream
    {
      get
      {
        return (m_readStream);
      }
    }
    #endregion
    #endregion

    #region Public Events

    public event DataReceivedDelegate DataReceived;

    #endregion

    #region Public Methods

    #region OnDataReceived Method
    /// <summary>
    /// Queues the buffer by reference before raising DataReceived, so a reader may already see the
    /// data while handlers run. It always returns true, which keeps ReadThread looping.
    /// </summary>
    public bool OnDataReceived( byte[] data, int dataOffset, int count )
    {
      m_readStream.AddBuffer( data, dataOffset, count );

      if( this.DataReceived != null )
        this.DataReceived( data, dataOffset, count );

      return true;
    }
    #endregion

    #region OnEndOfStream Method

    /// <summary>
    /// Returns false so ReadThread leaves its loop after the marker is queued.
    /// </summary>
    public bool OnEndOfStream()
    {
      // Read returns 0 if we get a null buffer
      m_readStream.AddBuffer( null, 0, 0 );

      return false;
    }

    #endregion

    #region DoConnect Method
    /// <summary>
    /// The provider is connected first because the WriteStream constructor reads the provider's
    /// OutputStream and ReadThread reads its InputStream. New streams and a new end event are made
    /// on every call, but a read thread is started only when none exists. It is a background
    /// thread, so it does not keep the process alive.
    /// </summary>
    public void DoConnect( SSHConnectionManager connectionManager )
    {
      this.TraceWriterInternal = connectionManager.TraceWriter;

      this.IOProviderInternal.DoConnect( connectionManager );

      m_writeStream = new WriteStream( this );
      m_readStream = new ReadStream( this );

      // Starting the reading thread
      m_endThreadEvent = new ManualResetEvent( false );
      // Cleared before reading starts so that failures on this connection are not taken for a
      // shutdown.
      m_abortingReadThread = false;

      if( m_readThread == null )
      {
        m_readThread = new System.Threading.Thread( this.ReadThread );
        m_readThread.Name = "SSHIOManager.Read";
        m_readThread.IsBackground = true;
        m_readThread.Start();
      }
    }

    #endregion

    #region DoDisconnect Method
    /// <summary>
    /// ShutdownRead comes first so the thread leaves its wait, and Join waits for it to exit before
    /// the event and streams it uses are closed. The finally block closes them and removes all
    /// DataReceived handlers even if the provider's disconnect throws.
    /// </summary>
    public void DoDisconnect()
    {
      this.ShutdownRead();

      if( m_readThread != null )
      {
        m_readThread.Join();
        m_readThread = null;
      }

      try
      {
        this.IOProviderInternal.DoDisconnect();
      }
      finally
      {
        if( m_endThreadEvent != null )
        {
          m_endThreadEvent.Close();
          m_endThreadEvent = null;
        }

        this.DataReceived = null;

        if( m_readStream != null )
        {
          m_readStream.Close();
          m_readStream = null;
        }

        if( m_writeStream != null )
        {
          m_writeStream.Close();
          m_writeStream = null;
        }
      }
    }

    #endregion

    #region ShutdownRead Method

    public void ShutdownRead()
    {
      // The flag is set before the event, so the thread's catch blocks treat a disposed or failing
      // stream as part of shutdown rather than as an error. When no event exists yet, only the
      // flag is set.
      m_abortingReadThread = true;
      if( m_endThreadEvent != null )
        m_endThreadEvent.Set();
    }

    #endregion
    #endregion

    #region Protected / Private Members

    protected SSHConnectionManager ConnectionManagerInternal;
    protected ISSHIOProvider IOProviderInternal;
    protected ISSHTraceWriter TraceWriterInternal;

    #region Locking Objects
    private object m_lock;
    private object m_sendLock;
    private object m_receiveLock;
    #endregion

    #region Read thread helper objects

    private System.Threading.Thread m_readThread;
    /// <summary>
    /// Written by the read thread, then taken and cleared by ReadStream.Read under the receive
    /// lock.
    /// </summary>
    private System.Exception m_readThreadException = null;
    private ManualResetEvent m_endThreadEvent;
    /// <summary>
    /// Declared volatile so the read thread sees the value set by ShutdownRead on another thread.
    /// </summary>
    private volatile bool m_abortingReadThread;

    #endregion

    private WriteStream m_writeStream = null;
    private ReadStream m_readStream = null;

    #endregion

    #region Public Constructors

    public SSHIOManager( SSHConnectionManager connectionManager, ISSHIOProvider ioProvider )
    {
      m_lock = new object();
      m_sendLock = new object();
      m_receiveLock = new object();

      this.ConnectionManagerInternal = connectionManager;
      this.IOProviderInternal = ioProvider;
    }

    #endregion

    #region Private Methods

    #region ReadThread Method
    private void ReadThread()
    {
      try
      {
        ISSHIOProvider ioProvider = this.IOProviderInternal;
        Stream inputStream = ioProvider.InputStream;
        int bufferSize;

        byte[] buffer;
        int offset;
        int count;

        WaitHandle[] handles = new WaitHandle[ 2 ];
        handles[ 0 ] = m_endThreadEvent;

        while( true )
        {
          // Allocate buffer each time because OnDataReceived consumes it.
          bufferSize = ioProvider.InputStreamBufferSize;
          buffer = new byte[ bufferSize ];

          // GetLowerBound(0) is 0 for an array created with new, so each read fills the buffer
          // from its start.
          offset = buffer.GetLowerBound( 0 );
          count = bufferSize;

          IAsyncResult asynResult = inputStream.BeginRead( buffer, offset, count, null, null );

          // A read that finished synchronously skips the wait. Otherwise WaitAny returns the index
          // of the first signaled handle, where index 0 is the shutdown event.
          if( !asynResult.CompletedSynchronously )
          {
            handles[ 1 ] = asynResult.AsyncWaitHandle;

            int handle = WaitHandle.WaitAny( handles, System.Threading.Timeout.Infinite, false );

            if( handle == 0 )
            {
              // The end event has been raised.
              this.TraceWriterInternal.WriteLine( "SSHIOManager.ReadThread() has been signaled to exit. Signaling end of stream." );
              this.OnEndOfStream();
              return;
            }
          }

          // Returns 0 at end of stream, which takes the else branch below.
          count = inputStream.EndRead( asynResult );

          if( count > 0 )
          {
            bool consumedBuffer = this.OnDataReceived( buffer, offset, count );

            if( !consumedBuffer )
              return;
          }
          else
          {
            // End of stream.
            if( !this.OnEndOfStream() )
              break;
          }
        }

        this.TraceWriterInternal.WriteLine( "SSHIOManager.ReadThread() is exiting because inputStream.Read() returned 0. End of stream has been signaled." );
      }
      catch( ObjectDisposedException ex )
      {
        // Disposal during shutdown is expected and only traced. Otherwise the exception is stored
        // for ReadStream.Read, and the end marker wakes a blocked reader.
        if( !m_abortingReadThread )
        {
          this.m_readThreadException = ex;
          this.OnEndOfStream();
        }
        else
        {
          this.TraceWriterInternal.WriteLine( "SSHIOManager.ReadThread() caught a ObjectDisposedException while terminating" );
        }
      }
      catch( System.IO.IOException ex )
      {
        if( !this.m_abortingReadThread )
        {
          this.m_readThreadException = ex;
          // Through the ref parameter the provider may replace or wrap the stored exception before
          // readers see it.
          this.IOProviderInternal.PrepareException( ref m_readThreadException, "SSHIOManager" );
          this.OnEndOfStream();
        }
        else
        {
          this.TraceWriterInternal.WriteLine( "SSHIOManager.ReadThread() caught an IOException while terminating" );
        }
      }
      catch( System.Exception ex )
      {
        // Other exceptions are stored and traced along with their inner chain, and an
        // end-of-stream marker is queued so a reader waiting on an empty queue is woken.
        this.m_readThreadException = ex;
        this.OnEndOfStream();

        string message = string.Format("-->{0}: {1}\n{2}",
          ex.GetType().Name, ex.Message, ex.StackTrace);

        this.TraceWriterInternal.WriteLine(message);

        // Walks the whole InnerException chain, writing one trace line per level.
        ex = ex.InnerException;
        while( ex != null )
        {
          message = string.Format("-->Inner exception: {0}: {1}\n{2}",
            ex.GetType().Name, ex.Message, ex.StackTrace);

          this.TraceWriterInternal.WriteLine(message);

          ex = ex.InnerException;
        }
      }
    }
    #endregion
    #endregion

    #region Private Classes
    /// <summary>
    /// Hands out received bytes from a queue of buffers filled by AddBuffer. m_readEvent is set
    /// whenever the queue holds at least one entry, and Read blocks on it.
    /// </summary>
    private class ReadStream : Stream
    {
      #region Private Fields
      protected SSHIOManager IOManagerInternal;
      protected Queue<BufferInfo> BuffersInternal;
      private ManualResetEvent m_readEvent;
      #endregion

      #region Public Properties
      public override bool CanRead
      {
        get
        {
          return true;
        }
      }

      public override bool CanSeek
      {
        get
        {
          return false; 
        }
      }

      public override bool CanWrite
      {
        get
        {
          return false;
        }
      }

      public override long Length
      {
        get
        {
          throw new NotSupportedException();
        }
      }

      public override long Position
      {
        get
        {
          throw new NotSupportedException();
        }
        set
        {
          throw new NotSupportedException();
        }
      }

      /// <summary>
      /// Timeouts are forwarded to the provider's streams; Read on this class waits on its event
      /// with no timeout.
      /// </summary>
      public override int ReadTimeout
      {
        get
        {
          return ( this.IOManagerInternal.IOProviderInternal.InputStream.ReadTimeout );
        }
        set
        {
          this.IOManagerInternal.IOProviderInternal.InputStream.ReadTimeout = value;
        }
      }

      public override int WriteTimeout
      {
        get
        {
          return ( this.IOManagerInternal.IOProviderInternal.OutputStream.WriteTimeout );
        }
        set
        {
          this.IOManagerInternal.IOProviderInternal.OutputStream.WriteTimeout = value;
        }
      }
      #endregion

      #region Public Methods
      public ReadStream( SSHIOManager ioManager )
      {
        IOManagerInternal = ioManager;
        BuffersInternal = new Queue<BufferInfo>( );
        m_readEvent = new ManualResetEvent( false );
      }

      public override void Flush()
      {
      }

      public override void Write( byte[] buffer, int offset, int count )
      {
        throw new NotSupportedException();
      }

      public override long Seek( long offset, SeekOrigin origin )
      {
        throw new NotSupportedException();
      }

      public override void SetLength( long value )
      {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Returns a slice of the head buffer instead of copying. If the head holds more than count
      /// bytes, the caller gets count bytes and the head advances: 100 queued bytes at offset 0
      /// with count 40 give offset 0 and 40 bytes, leaving 60 at offset 40. Otherwise the head is
      /// dequeued and its remaining bytes are returned, so asking for 100 from that 60-byte head
      /// returns 60.
      /// </summary>
      public int Read( out byte[] buffer, out int offset, int count )
      {
        // Infinite wait
        m_readEvent.WaitOne();

        lock( IOManagerInternal.m_receiveLock )
        {
          if( BuffersInternal.Count > 0 )
          {
            BufferInfo bufferInfo = BuffersInternal.Peek();

            buffer = bufferInfo.Buffer;
            offset = bufferInfo.Offset;

            int remaining = bufferInfo.Count - count;

            if( remaining > 0 )
            {
              bufferInfo.Count = remaining;
              bufferInfo.Offset += count;
            }
            else
            {
              BuffersInternal.Dequeue();

              int nbBuffers = BuffersInternal.Count;
              count = bufferInfo.Count;

              // The event is reset only after a real data buffer empties the queue. Dequeuing the
              // zero-length end marker leaves it set, so every later Read returns 0 at once
              // instead of blocking.
              if( nbBuffers == 0 && count > 0 )
                m_readEvent.Reset();
            }
          }
          else
          {
            buffer = null;
            offset = 0;
            count = 0;
          }

          // A stored read-thread failure is thrown once, after the queue has been updated, and is
          // cleared so the next Read does not see it again.
          if( this.IOManagerInternal.m_readThreadException != null )
          {
            Exception exception = this.IOManagerInternal.m_readThreadException;
            IOManagerInternal.m_readThreadException = null;
            throw exception;
          }
        }

        // Return 0 if null buffer
        return count;
      }

      /// <summary>
      /// Copies the slice into the caller's array. A null slice, from the end marker or an empty
      /// queue, copies nothing and returns 0.
      /// </summary>
      public override int Read( byte[] buffer, int offset, int count )
      {
        byte[] readBuffer;
        int readOffset;

        int readCount = this.Read(out readBuffer, out readOffset, count);

        if (readBuffer != null)
        {
          System.Buffer.BlockCopy(readBuffer, readOffset, buffer, offset, readCount);
        }

        return (readCount);
      }

      /// <summary>
      /// Signals only on the change from empty to one entry, since later entries find the event
      /// already set.
      /// </summary>
      public void AddBuffer( byte[] buffer, int offset, int count )
      {
        lock( IOManagerInternal.m_receiveLock )
        {
          BufferInfo bufferInfo = new BufferInfo( buffer, offset, count );
          BuffersInternal.Enqueue( bufferInfo );

          if( BuffersInternal.Count == 1 )
            m_readEvent.Set();
        }
      }

      /// <summary>
      /// The fields are mutable so Read can shrink the head entry in place without requeuing it.
      /// </summary>
      public class BufferInfo
      {
        #region Public Fields
        public byte[] Buffer;
        public int Offset;
        public int Count;
        #endregion

        #region Public Constructors
        public BufferInfo( byte[] buffer, int offset, int count )
        {
          Buffer = buffer;
          Offset = offset;
          Count = count;
        }
        #endregion
      }
      #endregion

      #region Private Methods
      #endregion

    }

    /// <summary>
    /// Captures the provider's OutputStream when constructed, so writes keep going to that stream
    /// until the next DoConnect builds a new wrapper.
    /// </summary>
    private class WriteStream : Stream
    {
      #region Private Fields
      protected SSHIOManager IOManagerInternal;
      private Stream m_outputStream;
      #endregion

      #region Public Properties
      public override bool CanRead
      {
        get
        {
          return false;
        }
      }

      public override bool CanSeek
      {
        get
        {
          return false;
        }
      }

      public override bool CanWrite
      {
        get
        {
          return true;
        }
      }


      public override long Length
      {
        get
        {
          throw new NotSupportedException();
        }
      }

      public override long Position
      {
        get
        {
          throw new NotSupportedException();
        }
        set
        {
          throw new NotSupportedException();
        }
      }
      #endregion

      #region Public Methods
      public WriteStream( SSHIOManager ioManager )
      {
        IOManagerInternal = ioManager;
        m_outputStream = ioManager.IOProviderInternal.OutputStream;
      }

      public override void Flush()
      {
        m_outputStream.Flush();
      }

      public override int Read( byte[] buffer, int offset, int count )
      {
        throw new NotSupportedException();
      }

      public override long Seek( long offset, SeekOrigin origin )
      {
        throw new NotSupportedException();
      }

      public override void SetLength( long value )
      {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Holds the send lock for the whole write, so concurrent writers cannot interleave bytes
      /// within one call.
      /// </summary>
      public override void Write( byte[] buffer, int offset, int count )
      {
        lock( IOManagerInternal.m_sendLock )
        {
          m_outputStream.Write( buffer, offset, count );
        }
      }
      #endregion

      #region Private Methods
      #endregion
    }
    #endregion
  }
}
