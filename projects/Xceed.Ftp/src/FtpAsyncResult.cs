using System;
using System.Threading;

namespace Xceed.Ftp
{
  /// <summary>
  /// IAsyncResult of the client's and the engine's Begin*/End* pairs. UserState identifies the
  /// object the operation belongs to (a socket, a command, a client); the first Complete call wins,
  /// later ones are ignored.
  /// </summary>
  internal class FtpAsyncResult : IAsyncResult, IDisposable
  {
    public FtpAsyncResult( object userState, AsyncCallback callback, object asyncState )
    {
      m_userState = userState;
      m_callback = callback;
      m_asyncState = asyncState;
    }

    public object UserState
    {
      get
      {
        return m_userState;
      }
    }

    public object AsyncState
    {
      get
      {
        return m_asyncState;
      }
    }

    public WaitHandle AsyncWaitHandle
    {
      get
      {
        lock( m_lock )
        {
          if( m_waitHandle == null )
            m_waitHandle = new ManualResetEvent( m_completed );

          return m_waitHandle;
        }
      }
    }

    public bool CompletedSynchronously
    {
      get
      {
        return false;
      }
    }

    public bool IsCompleted
    {
      get
      {
        return m_completed;
      }
    }

    public Exception Error
    {
      get
      {
        return m_error;
      }
    }

    public object ReturnValue
    {
      get
      {
        return m_returnValue;
      }
    }

    /// <summary>
    /// Returns false when the result was already completed (or disposed); the callback, if any, is
    /// called once, after the wait handle is set.
    /// </summary>
    public bool Complete( Exception error, object returnValue )
    {
      AsyncCallback callback;

      lock( m_lock )
      {
        if( m_completed )
          return false;

        m_error = error;
        m_returnValue = returnValue;
        m_completed = true;

        if( m_waitHandle != null )
          m_waitHandle.Set();

        callback = m_callback;
      }

      if( callback != null )
        callback( this );

      return true;
    }

    public void Dispose()
    {
      lock( m_lock )
      {
        m_completed = true;

        if( m_waitHandle != null )
        {
          // Waiters still blocked are released before the handle goes away.
          m_waitHandle.Set();
          m_waitHandle.Close();
          m_waitHandle = null;
        }
      }
    }

    private object m_userState;
    private object m_asyncState;
    private AsyncCallback m_callback;
    private ManualResetEvent m_waitHandle;
    private volatile bool m_completed;
    private Exception m_error;
    private object m_returnValue;
    private object m_lock = new object();
  }
}
