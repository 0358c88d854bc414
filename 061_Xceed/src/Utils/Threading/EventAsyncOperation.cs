/*
 * Adds a ManualResetEvent to AsyncOperation as its wait handle, made in the constructor or on
 * first request and kept in step with completion; each access that creates, sets, resets or closes
 * it checks the volatile field, then locks m_lock and checks again.
 */
using System;
using System.Threading;

namespace Xceed.Utils.Threading
{
  internal class EventAsyncOperation : AsyncOperation
  {
    public EventAsyncOperation()
      : this( false, false )
    {
    }
    public EventAsyncOperation( bool completed )
      : this( completed, false )
    {
    }
    public EventAsyncOperation( bool completed, bool createAsyncWaitHandle )
      : base( completed )
    {
      this.m_lock = new object();

      if( createAsyncWaitHandle )
        this.m_event = new ManualResetEvent( this.m_completed );
    }

    public override WaitHandle AsyncWaitHandle
    {
      get
      {
        // The new event starts unset and is set at once if the operation already completed, so
        // asking for the handle after completion does not leave a waiter blocked.
        if( this.m_event == null )
        {
          lock( this.m_lock )
          {
            if( this.m_event == null )
            {
              this.m_event = new ManualResetEvent( false );

              if( this.m_completed )
                this.m_event.Set();
            }
          }
        }

        return this.m_event;
      }
    }

    public override void OperationCompleted()
    {
      // The base call sets the flag and runs Callback before the event is set, so threads waiting
      // on the handle are released only after the callback returns.
      base.OperationCompleted();

      if( this.m_event != null )
      {
        lock( this.m_lock )
        {
          if( this.m_event != null )
            this.m_event.Set();
        }
      }
    }

    public override void Reset()
    {
      base.Reset();

      if( this.m_event != null )
      {
        lock( this.m_lock )
        {
          if( this.m_event != null )
            this.m_event.Reset();
        }
      }
    }

    private object m_lock;
    protected volatile ManualResetEvent m_event;

    #region IDisposable Members

    protected override void Dispose( bool manualDispose )
    {
      if( !m_disposed )
      {
        if( manualDispose )
        {
          // Dispose managed resources.
          if( this.m_event != null )
          {
            lock( this.m_lock )
            {
              if( this.m_event != null )
                this.m_event.Close();

              this.m_event = null;
            }
          }
        }
      }
      base.Dispose( manualDispose );
    }
    #endregion
  }
}
