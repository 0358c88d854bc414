/*
 * Holds one worker thread together with its signalling events and its buffered output stream. The
 * manager sets Item, then sets CompressEvent; the thread processes the item, records any exception
 * on it, calls ProcessEnded, sets CompressionCompletedEvent and waits again. CreateEvents must run
 * before CreateThread, because the loop waits on CompressEvent at once. StopWaitClose sets the
 * exit flag, aborts the current item and any blocked write, wakes the thread and joins it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xceed.FileSystem.Threading;

namespace Xceed.Utils.Threading
{
  internal class CThreadInfo : IDisposable
  {
    public Thread Thread;
    public AutoResetEvent CompressEvent;
    public AutoResetEvent CompressionCompletedEvent;

    public volatile bool ExitThread;

    public volatile COutMemStream OutStreamSpec;
    public volatile IWriteStream OutStream;

    public volatile IMultiThreadItem Item;
    public bool IsFree;
    public UInt64 UpdateIndex;

    public CThreadInfo()
    {
      this.ExitThread = false;
      this.OutStreamSpec = null;
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Nothing is released when no thread was created; a created thread is stopped and joined
    /// before its stream is destroyed.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
      if( this.Thread != null )
      {
        if( disposing )
        {
          this.StopWaitClose();

          if( this.OutStreamSpec != null )
            this.OutStreamSpec.Destroy();
        }

        this.OutStreamSpec = null;
      }
    }

    public UInt32 CreateEvents()
    {
      UInt32 result;

      result = Threads.AutoResetEvent_CreateIfNotCreated( ref this.CompressEvent );
      if( result != 0 )
        return result; // handle result in caller

      result = Threads.AutoResetEvent_CreateIfNotCreated( ref this.CompressionCompletedEvent );

      return result;
    }

    public UInt32 CreateThread()
    {
      return Threads.Thread_Create( ref this.Thread, this.CompressionThread, this );
    }

    public void StopWaitClose()
    {
      this.ExitThread = true;

      if( this.Item != null )
        this.Item.Aborted = true;
      if( this.OutStreamSpec != null )
        this.OutStreamSpec.StopWriting( MyWindows.E_ABORT );

      if( Threads.Event_IsCreated( this.CompressEvent ) )
        this.CompressEvent.Set();

      // Join returns only after the current item's Process does, because the exit flag is checked
      // only between items.
      this.Thread.Join();
      this.Thread = null;
    }

    private void WaitAndCode()
    {
      Exception exception;
      while( true )
      {
        this.CompressEvent.WaitOne();

        if( this.ExitThread )
          break;

        IMultiThreadItem concreteItem = this.Item;
        try
        {
          // Exceptions reported through the out parameter and thrown exceptions both end up in
          // Item.Exception, which the manager reads after the completed event.
          concreteItem.Process( out exception );
          concreteItem.Exception = exception;
        }
        catch( Exception Exc )
        {
          concreteItem.Exception = Exc;

          string excStrings = string.Format( "{0}: -->{1}: {2}\n{3}", Thread.CurrentThread.ManagedThreadId, Exc.GetType().Name, Exc.Message, Exc.StackTrace );

          Exception innerException = Exc.InnerException;
          while( innerException != null)
          {
              excStrings = string.Format("{0}: -->Inner exception: {1}: {2}\n{3}", Thread.CurrentThread.ManagedThreadId, innerException.GetType().Name, innerException.Message, innerException.StackTrace);
              innerException = innerException.InnerException;
          }
        }
        finally
        {
          // Runs in finally so that the completed event is set even when processing throws;
          // otherwise the manager would keep waiting for this thread.
          concreteItem.ProcessEnded( concreteItem.Exception );
          this.CompressionCompletedEvent.Set();
        }
      }
    }

    private void CompressionThread( Object param )
    {
      CThreadInfo thisThread = ( CThreadInfo )param;
      thisThread.WaitAndCode();
    }
  }
}
