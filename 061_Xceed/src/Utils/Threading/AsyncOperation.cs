/*
 * IAsyncResult with volatile completion flags and an optional callback: OperationCompleted sets
 * the completed flag and invokes Callback with this object, Reset clears both flags for reuse, and
 * the base class offers no wait handle, which EventAsyncOperation overrides to supply.
 */
using System;
using System.Threading;

namespace Xceed.Utils.Threading
{
  internal class AsyncOperation : IAsyncResult, IDisposable
  {
    public AsyncOperation()
      : this( false )
    {
    }
    public AsyncOperation( bool completed )
    {
      this.m_completed = completed;
    }
    ~AsyncOperation()
    {
      this.Dispose( false );
    }

    public object AsyncState
    {
      get
      {
        return this.State;
      }
    }

    public virtual WaitHandle AsyncWaitHandle
    {
      get
      {
        if( this.m_disposed )
          throw new ObjectDisposedException( this.GetType().FullName );

        return null;
      }
    }

    public virtual bool CompletedSynchronously
    {
      get
      {
        return this.m_completedSynchronously;
      }
      // Only a change to true runs OperationCompleted, so setting true twice fires the callback
      // once; setting false just clears the flag.
      set
      {
        if( this.m_completedSynchronously != value )
        {
          this.m_completedSynchronously = value;

          if( value )
            this.OperationCompleted();
        }
      }
    }

    public bool IsCompleted
    {
      get
      {
        return this.m_completed;
      }
      // Writes the flag only: unlike OperationCompleted it runs no callback and, in
      // EventAsyncOperation, signals no event.
      set
      {
        this.m_completed = value;
      }
    }

    public virtual void OperationCompleted()
    {
      this.m_completed = true;
      if( this.Callback != null )
        this.Callback( this );
    }

    public virtual void Reset()
    {
      if( this.m_disposed )
        throw new ObjectDisposedException( this.GetType().FullName );

      this.m_completed = false;
      this.m_completedSynchronously = false;
    }

    public AsyncCallback Callback;
    public object State;

    protected volatile bool m_completed;
    protected volatile bool m_completedSynchronously;

    #region IDisposable Members

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }
    /// <summary>
    /// Callback and State are cleared first, so an operation disposed before it finishes never runs
    /// its callback; afterwards Reset and the base AsyncWaitHandle throw ObjectDisposedException.
    /// </summary>
    protected virtual void Dispose( bool manualDispose )
    {
      if( !this.m_disposed )
      {
        this.Callback = null;
        this.State = null;

        // Mark the operation as completed to ensure that any 
        // callers waiting on it will not block indefinately.
        this.m_completed = true;
        this.m_completedSynchronously = true;

        this.m_disposed = true;
      }
    }

    protected bool m_disposed;
    #endregion
  }


}
