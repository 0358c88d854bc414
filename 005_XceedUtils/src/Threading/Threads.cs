/*
 * Wraps .NET threads, events, semaphores and monitors in Win32-style helpers that return 0 for
 * success and 1 for failure. Create helpers assign through ref so that callers keep the handle in
 * their own fields. Close helpers also null the field, and Construct helpers only set it to null.
 * Exceptions thrown by the underlying .NET calls are not caught here.
 */
using System;
using System.Threading;
using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Threading
{
  internal static class Threads
  {
    static uint GetError()
    {
      return 1;
    }

    /// <summary>
    /// A freshly constructed object is never null, so the create helpers that use this return 0.
    /// </summary>
    static uint HandleToWRes( object h )
    {
      if( h == null )
        return GetError();

      return 0;
    }

    /// <summary>
    /// Maps the bool from Set or Reset to 0 for true and 1 for false.
    /// </summary>
    static uint BOOLToWRes( bool v )
    {
      if( !v )
        return GetError();

      return 0;
    }

    /// <summary>
    /// A null handle is allowed; the field is cleared either way, so closing again does nothing.
    /// </summary>
    public static uint HandlePtr_Close<T>( ref T p ) where T : WaitHandle
    {
      if( (object)p != null )
      {
        p.Close();
      }

      p = null;
      return 0;
    }

    /// <summary>
    /// Waits without a timeout and reports 0.
    /// </summary>
    public static uint Handle_WaitObject( WaitHandle h )
    {
      h.WaitOne();
      return 0;
    }

    public static uint Thread_Create( ref Thread p, ParameterizedThreadStart func, object param )
    {
      p = new Thread( func );
      // A background thread does not keep the process alive; it starts at once with param as its
      // argument.
      p.IsBackground = true;

      p.Start( param );

      return HandleToWRes( p );
    }

    public static uint Event_Set( EventWaitHandle p )
    {
      return BOOLToWRes( p.Set() );
    }

    public static uint Event_Reset( EventWaitHandle p )
    {
      return BOOLToWRes( p.Reset() );
    }

    public static uint ManualResetEvent_Create( ref ManualResetEvent p, int signaled )
    {
      p = new ManualResetEvent( signaled != 0 );
      return HandleToWRes( p );
    }

    public static uint AutoResetEvent_Create( ref AutoResetEvent p, int signaled )
    {
      p = new AutoResetEvent( signaled != 0 );

      return HandleToWRes( p );
    }

    public static uint ManualResetEvent_CreateNotSignaled( ref ManualResetEvent p )
    {
      p = new ManualResetEvent( false );
      return HandleToWRes( p );
    }

    public static uint AutoResetEvent_CreateNotSignaled( ref AutoResetEvent p )
    {
      p = new AutoResetEvent( false );
      return HandleToWRes( p );
    }

    /// <summary>
    /// An existing event is kept, so repeated CreateEvents calls do not replace a handle that
    /// another thread may already be waiting on.
    /// </summary>
    public static uint AutoResetEvent_CreateIfNotCreated( ref AutoResetEvent p )
    {
      if( p == null )
      {
        p = new AutoResetEvent( false );
      }

      return HandleToWRes( p );
    }

    public static uint ManualResetEvent_CreateIfNotCreated( ref ManualResetEvent p )
    {
      if( p == null )
      {
        p = new ManualResetEvent( false );
      }

      return HandleToWRes( p );
    }

    public static uint Semaphore_Create( ref Semaphore p, uint initCount, uint maxCount )
    {
      // Counts above int.MaxValue throw OverflowException from the checked casts.
      p = new Semaphore( checked( (int)initCount ), checked( (int)maxCount ) );
      return HandleToWRes( p );
    }

    static uint Semaphore_Release( Semaphore p, int releaseCount, out int previousCount )
    {
      // Release throws SemaphoreFullException if the count would exceed the maximum; previousCount
      // receives the count before the release.
      previousCount = p.Release( releaseCount );

      return 0;
    }

    // Can be used to signal multiple times
    public static uint Semaphore_ReleaseN( Semaphore p, uint num )
    {
      int dummy;
      return Semaphore_Release( p, checked( (int)num ), out dummy );
    }

    public static uint Semaphore_Release1( Semaphore p )
    {
      return Semaphore_ReleaseN( p, 1 );
    }


    public static uint CriticalSection_Init( ref Object p )
    {
      p = new object();
      return 0;
    }

    public static void Thread_Construct( out Thread p )
    {
      p = null;
    }

    public static bool Thread_WasCreated( Thread p )
    {
      return ( p != null );
    }

    public static void Thread_Close( ref Thread p )
    {
      p = null;
    }

    public static void Thread_Wait( Thread p )
    {
      p.Join();
    }

    public static void Event_Construct<T>( out T p ) where T : EventWaitHandle
    {
      p = null;
    }

    public static bool Event_IsCreated( EventWaitHandle p )
    {
      return ( p != null );
    }

    public static void Event_Close<T>( ref T p ) where T : EventWaitHandle
    {
      HandlePtr_Close( ref p );
    }

    public static void Event_Wait( EventWaitHandle p )
    {
      Handle_WaitObject( p );
    }

    public static void Semaphore_Construct( out Semaphore p )
    {
      p = null;
    }

    public static void Semaphore_Close( ref Semaphore p )
    {
      HandlePtr_Close( ref p );
    }

    public static void Semaphore_Wait( Semaphore p )
    {
      Handle_WaitObject( p );
    }

    public static void CriticalSection_Delete( ref Object p )
    {
      p = null;
    }

    /// <summary>
    /// Must be paired with CriticalSection_Leave on the same thread, since Monitor.Exit throws
    /// SynchronizationLockException for a thread that does not hold the lock.
    /// </summary>
    public static void CriticalSection_Enter( Object p )
    {
      Monitor.Enter( p );
    }

    public static void CriticalSection_Leave( Object p )
    {
      Monitor.Exit( p );
    }
  }
}
