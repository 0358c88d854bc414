using System;
using System.Threading;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// Base of every FTP command and command sequence. A command is attached to one command channel
  /// while it runs (so the channel can abort it), owns an FtpCommandAsyncResult for the run, and
  /// measures its timeout from the last activity reported through UpdateIdle.
  /// </summary>
  internal abstract class BaseFtpCommand : IDisposable
  {
    protected BaseFtpCommand()
    {
    }

    /// <summary>
    /// A copy starts detached, with no async result and not aborted.
    /// </summary>
    protected BaseFtpCommand( BaseFtpCommand template )
    {
      if( template == null )
        throw new ArgumentNullException( "template" );
    }

    ~BaseFtpCommand()
    {
      this.Dispose( false );
    }

    public event EventHandler IdleUpdated;

    public FtpCommandChannel CommandChannel
    {
      get
      {
        return m_commandChannel;
      }
    }

    public FtpCommandAsyncResult AsyncResult
    {
      get
      {
        return m_asyncResult;
      }
    }

    public bool Aborted
    {
      get
      {
        return m_aborted;
      }
    }

    public abstract BaseFtpCommand GetCopy();

    /// <summary>
    /// Runs the command synchronously on the channel and returns its final reply.
    /// </summary>
    public abstract FtpReply Execute( FtpCommandChannel commandChannel );

    /// <summary>
    /// Runs Execute on a pool thread. The returned IAsyncResult is the command's AsyncResult.
    /// </summary>
    public virtual IAsyncResult BeginExecute( FtpCommandChannel commandChannel, AsyncCallback callback, object asyncState )
    {
      if( commandChannel == null )
        throw new ArgumentNullException( "commandChannel" );

      this.Attach( commandChannel, callback, asyncState );

      FtpCommandAsyncResult asyncResult = m_asyncResult;

      ThreadPool.QueueUserWorkItem( delegate
      {
        try
        {
          FtpReply reply = this.Execute( commandChannel );
          asyncResult.Complete( null, reply );
        }
        catch( Exception exception )
        {
          asyncResult.Complete( exception, null );
        }
      } );

      return asyncResult;
    }

    /// <summary>
    /// Waits for a run started by BeginExecute and returns its final reply or throws its error.
    /// </summary>
    public virtual FtpReply EndExecute( IAsyncResult asyncResult )
    {
      if( asyncResult == null )
        throw new ArgumentNullException( "asyncResult" );

      FtpCommandAsyncResult commandAsyncResult = asyncResult as FtpCommandAsyncResult;

      if( ( commandAsyncResult == null ) || ( commandAsyncResult != m_asyncResult ) )
        throw new ArgumentException( "An invalid IAsyncResult object was provided.", "asyncResult" );

      try
      {
        // Execute applies the timeout itself; here we only wait for it to finish.
        commandAsyncResult.AsyncWaitHandle.WaitOne();

        if( this.Aborted && !( commandAsyncResult.Error is FtpAbortException ) )
          throw new FtpAbortException( commandAsyncResult.Error );

        if( commandAsyncResult.Error != null )
          throw commandAsyncResult.Error;

        return commandAsyncResult.FinalReply;
      }
      finally
      {
        this.Detach();
      }
    }

    /// <summary>
    /// Marks the command aborted and releases every wait of the command.
    /// </summary>
    public virtual void Abort()
    {
      m_aborted = true;

      try
      {
        m_abortEvent.Set();
      }
      catch( ObjectDisposedException )
      {
      }
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Both overloads wait for the handle, or for an abort, at most the timeout (a negative
    /// timeout waits forever); the millisecond form is clamped to Int32.
    /// </summary>
    public static bool GlobalWaitOne( WaitHandle waitHandle, TimeSpan timeout )
    {
      return BaseFtpCommand.GlobalWaitOne( waitHandle, BaseFtpCommand.ToMilliseconds( timeout ) );
    }

    public static bool GlobalWaitOne( WaitHandle waitHandle, int millisecondsTimeout )
    {
      if( waitHandle == null )
        throw new ArgumentNullException( "waitHandle" );

      return waitHandle.WaitOne( millisecondsTimeout, false );
    }

    /// <summary>
    /// The engine's default timeout; commands that may run long without a reply override it.
    /// </summary>
    protected virtual TimeSpan Timeout
    {
      get
      {
        FtpCommandChannel commandChannel = m_commandChannel;

        if( commandChannel == null )
          return new TimeSpan( 0, 0, 30 );

        return commandChannel.Engine.DefaultTimeout;
      }
    }

    /// <summary>
    /// True when the handle was signalled (or the command aborted) before the timeout, counted
    /// from the start of the wait while the command timeout is registered.
    /// </summary>
    protected virtual bool WaitOne( WaitHandle waitHandle, TimeSpan timeout )
    {
      int index = WaitHandle.WaitAny( new WaitHandle[] { waitHandle, m_abortEvent }, BaseFtpCommand.ToMilliseconds( this.EffectiveTimeout( timeout ) ), false );

      return ( index != WaitHandle.WaitTimeout );
    }

    /// <summary>
    /// Like WaitOne, but the timeout counts from the last UpdateIdle, so activity (data read or
    /// written, a child command running) keeps the wait alive.
    /// </summary>
    protected bool WaitOneIdle( WaitHandle waitHandle, TimeSpan timeout )
    {
      WaitHandle[] handles = new WaitHandle[] { waitHandle, m_abortEvent };

      if( timeout.Ticks < 0 )
        return ( WaitHandle.WaitAny( handles ) != WaitHandle.WaitTimeout );

      while( true )
      {
        TimeSpan remaining = timeout - ( DateTime.Now - m_lastIdle );

        if( remaining.Ticks <= 0 )
          return false;

        if( WaitHandle.WaitAny( handles, BaseFtpCommand.ToMilliseconds( remaining ), false ) != WaitHandle.WaitTimeout )
          return true;
      }
    }

    protected void UpdateIdle()
    {
      m_lastIdle = DateTime.Now;

      EventHandler handler = this.IdleUpdated;

      if( handler != null )
        handler( this, EventArgs.Empty );
    }

    /// <summary>
    /// From here on, the command's waits are no longer bounded by the command timeout (only the
    /// idle-based waits of data commands and the socket timeouts remain).
    /// </summary>
    protected void UnregisterCommandTimeout()
    {
      m_commandTimeoutRegistered = false;
    }

    /// <summary>
    /// Called when the command is about to finish, with whether it succeeded.
    /// </summary>
    protected virtual void OnCompleting( bool success )
    {
    }

    /// <summary>
    /// Attaches the command to the channel and creates the async result of this run. Attaching
    /// again to the channel the command already runs on keeps the current run.
    /// </summary>
    protected void Attach( FtpCommandChannel commandChannel )
    {
      this.Attach( commandChannel, null, null );
    }

    private void Attach( FtpCommandChannel commandChannel, AsyncCallback callback, object asyncState )
    {
      if( commandChannel == null )
        throw new ArgumentNullException( "commandChannel" );

      lock( m_lock )
      {
        if( m_attached && ( m_commandChannel == commandChannel ) && ( m_asyncResult != null ) && !m_asyncResult.IsCompleted )
          return;

        if( m_attached )
          throw new FtpInvalidStateException( "The FTP command is already executing." );

        m_commandChannel = commandChannel;
        m_asyncResult = new FtpCommandAsyncResult( this, callback, asyncState );
        m_aborted = false;
        m_abortEvent.Reset();
        m_commandTimeoutRegistered = true;
        m_lastIdle = DateTime.Now;
        m_attached = true;
      }

      commandChannel.AttachFtpCommand( this );
    }

    /// <summary>
    /// Detaching twice is harmless. The channel and the async result stay readable.
    /// </summary>
    protected void Detach()
    {
      FtpCommandChannel commandChannel = null;

      lock( m_lock )
      {
        if( m_attached )
        {
          commandChannel = m_commandChannel;
          m_attached = false;
        }
      }

      if( commandChannel != null )
        commandChannel.DetachFtpCommand( this );
    }

    protected virtual void Dispose( bool disposing )
    {
      if( !m_disposed )
      {
        m_disposed = true;

        if( disposing )
        {
          this.Detach();
          m_abortEvent.Close();
        }
      }
    }

    /// <summary>
    /// A negative TimeSpan means infinite (-1); longer spans are clamped to Int32.MaxValue.
    /// </summary>
    internal static int ToMilliseconds( TimeSpan timeout )
    {
      if( timeout.Ticks < 0 )
        return System.Threading.Timeout.Infinite;

      double milliseconds = timeout.TotalMilliseconds;

      return ( milliseconds > int.MaxValue ) ? int.MaxValue : ( int )milliseconds;
    }

    private TimeSpan EffectiveTimeout( TimeSpan timeout )
    {
      if( !m_commandTimeoutRegistered )
        return TimeSpan.FromMilliseconds( -1 );

      return timeout;
    }

    private FtpCommandChannel m_commandChannel;
    private FtpCommandAsyncResult m_asyncResult;
    private volatile bool m_aborted;
    private volatile bool m_attached;
    private volatile bool m_commandTimeoutRegistered = true;
    private DateTime m_lastIdle = DateTime.Now;
    private ManualResetEvent m_abortEvent = new ManualResetEvent( false );
    private bool m_disposed;
    private object m_lock = new object();
  }
}
