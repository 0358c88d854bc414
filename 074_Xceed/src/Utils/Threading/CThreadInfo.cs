/*
 * Holds one worker thread, its two auto-reset events and the item and output stream it works on.
 * The thread sleeps on CompressEvent, runs the current Item and signals CompressionCompletedEvent,
 * and the manager sets Item and the stream before signalling. StopWaitClose sets the exit flag,
 * aborts the item and its stream, then wakes and joins the thread.
 */
using System;
using System.Threading;

namespace Xceed.Utils.Threading
{
  internal class CThreadInfo : IDisposable
  {
    public Thread Thread; // don't close it: we close events instead!
    public AutoResetEvent CompressEvent;
    public AutoResetEvent CompressionCompletedEvent;
    public volatile bool ExitThread;

    #region volatile objects

    public volatile COutMemStream OutStreamSpec;
    public volatile IWriteStream OutStream;
    public volatile Xceed.FileSystem.Threading.IMultiThreadItem Item;

    #endregion

    public bool IsFree;
    public ulong UpdateIndex;

    public CThreadInfo()
    {
        ExitThread = false;
        OutStreamSpec = null;
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Does nothing once the thread is gone, so a second Dispose is harmless.
      if (Thread != null)
      {
          if (disposing)
          {
              StopWaitClose();

              if( OutStreamSpec != null )
                OutStreamSpec.Destroy();
          }
          OutStreamSpec = null;
      }
    }

    public UInt32 CreateEvents()
    {
        UInt32 res;
        if ((res = Threads.AutoResetEvent_CreateIfNotCreated(ref CompressEvent)) != 0)
            return res;
        return Threads.AutoResetEvent_CreateIfNotCreated(ref CompressionCompletedEvent);
    }

    public UInt32 CreateThread()
    {
      return Threads.Thread_Create( ref Thread, new ParameterizedThreadStart( CompressionThread ), this );
    }

    public void StopWaitClose()
    {
        // The flag is set before CompressEvent, so the woken loop exits instead of running the
        // item again; stopping the stream releases a writer blocked waiting for memory.
        ExitThread = true;
        if (Item != null)
            Item.Aborted = true;
        if (OutStreamSpec != null)
            OutStreamSpec.StopWriting(MyWindows.E_ABORT);
        if (Threads.Event_IsCreated(CompressEvent))
          CompressEvent.Set();
        Thread.Join();

        Thread = null;
    }

    private void WaitAndCode()
    {
      while (true)
      {
        CompressEvent.WaitOne(/* INFINITE*/);
        if (ExitThread)
          break;

        var item = this.Item;
        try
        {
          Exception ex;
          item.Process( out ex );
          item.Exception = ex;
          // continue still runs the finally block, so ProcessEnded and the completion signal
          // happen on success as well as on exception.
          continue;
        }
        catch (Exception e)
        {
          item.Exception = e;
        }
        finally
        {
          item.ProcessEnded( item.Exception );
          CompressionCompletedEvent.Set();
        }
      }
    }

    private void CompressionThread( Object param )
    {
      ( ( CThreadInfo )param ).WaitAndCode();
    }
  }
}
