/*
 * Runs one worker thread that processes one item each time it is woken. The manager assigns Item
 * and sets CompressEvent. The thread then runs Item.Process, stores any exception on the item, and
 * sets CompressionCompletedEvent so the manager can collect the result. CreateEvents must run
 * before CreateThread, because the new thread waits on CompressEvent at once.
 */
using System;
using System.Threading;

using Xceed.FileSystem.Threading;
using Xceed.Utils.Exceptions;


namespace Xceed.Utils.Threading
{
  internal class CThreadInfo : IDisposable
  {
    public CThreadInfo()
    {
      ExitThread = false;
      OutStreamSpec = null;
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool disposing )
    {
      if( Thread != null )
      {
        if( disposing )
          StopWaitClose();
      }
    }

    public UInt32 CreateEvents()
    {
      UInt32 result;
      result = Threads.AutoResetEvent_CreateIfNotCreated( ref CompressEvent );

      if( result != 0 )
      {
        return result;
      }

      return Threads.AutoResetEvent_CreateIfNotCreated( ref CompressionCompletedEvent );
    }

    public UInt32 CreateThread()
    {
      return Threads.Thread_Create( ref Thread, new ParameterizedThreadStart( CoderThread ), this );
    }

    /// <summary>
    /// ExitThread is set before the thread is woken so that it returns instead of processing.
    /// StopWriting with E_ABORT releases a write that is blocked waiting for memory, so Join can
    /// finish.
    /// </summary>
    public void StopWaitClose()
    {
      ExitThread = true;

      if( OutStreamSpec != null )
      {
        OutStreamSpec.StopWriting( MyWindows.E_ABORT );
      }

      if( Threads.Event_IsCreated( CompressEvent ) )
      {
        CompressEvent.Set();
      }

      this.Thread.Join();

      Thread = null;
    }

    public void WaitAndCode()
    {
      while( true )
      {
        CompressEvent.WaitOne();

        // Checked after every wake-up, so the wake from StopWaitClose ends the loop.
        if( ExitThread )
          return;

        // Perform real processing...
        try
        {
          Exception exception;
          Item.Process( out exception );
          Item.Exception = exception;
        }
        catch( System.Exception ex )
        {
          Item.Exception = ex;

          String msg = String.Format( "-->{0}: {1}\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace );
          ex = ex.InnerException;

          while( ex != null )
          {
            msg = String.Format( "-->Inner exception: {0}: {1}\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace );
            ex = ex.InnerException;
          }
        }
        finally
        {
          // Set in finally, so the manager learns that the item is done whether Process returned
          // or threw.
          CompressionCompletedEvent.Set();
        }
      }
    }

    private void CoderThread( Object param )
    {
      CThreadInfo thread = ( CThreadInfo )param;
      thread.WaitAndCode();
    }

    public Thread Thread;
    public AutoResetEvent CompressEvent;
    public AutoResetEvent CompressionCompletedEvent;

    public Boolean ExitThread;

    public COutMemStream OutStreamSpec;
    public IWriteStream OutStream;

    public IMultiThreadItem Item;
    public bool IsFree;
    public UInt64 UpdateIndex;
  }
}
