/*
 * Base for file transfers whose data does not pass through this client. It holds a remote file
 * name that must not be null or empty. While waiting for the final reply, it sends keep-alives on
 * the command channel at each KeepAliveInterval. The repeating wait is registered after the
 * command timeout is unregistered and is always unregistered in finally.
 */
using System;
using System.Threading;

namespace Xceed.Ftp.Engine
{
  internal abstract class FxpTransferFileFtpCommandBase : FtpCommand
  {
    public FxpTransferFileFtpCommandBase( string remoteFilename )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );

      if( remoteFilename.Length == 0 )
        throw new ArgumentException( "The remote filename cannot be empty.", "remoteFilename" );

      m_remoteFilename = remoteFilename;
    }

    protected FxpTransferFileFtpCommandBase( FxpTransferFileFtpCommandBase template )
      : base( template )
    {
      m_remoteFilename = template.m_remoteFilename;
    }

    protected override TimeSpan Timeout
    {
      get
      {
        // A -1 millisecond TimeSpan is the .NET value for an infinite wait, which fits transfers
        // of any length.
        return TimeSpan.FromMilliseconds( -1 );
      }
    }

    public string RemoteFilename
    {
      get
      {
        return m_remoteFilename;
      }
    }

    protected override FtpReply ProcessPreliminaryCompletionReply( FtpCommandChannel commandChannel )
    {
      IAsyncResult asyncResult = BeginReceiveReply();

      UnregisterCommandTimeout();

      TimeSpan keepAliveInterval = this.CommandChannel.Engine.KeepAliveInterval;
      if( keepAliveInterval != TimeSpan.Zero )
      {
        // executeOnlyOnce is false, so the callback fires at every interval until the AsyncResult
        // handle is signaled or the wait is unregistered.
        m_keepAliveHandle = ThreadPool.RegisterWaitForSingleObject( this.AsyncResult.AsyncWaitHandle, OnKeepAliveInterval, null, keepAliveInterval, false );
      }

      FtpReply reply;
      try
      {
        reply = this.EndReceiveReply( asyncResult );
      }
      finally
      {
        if( m_keepAliveHandle != null )
        {
          m_keepAliveHandle.Unregister( null );
          m_keepAliveHandle = null;
        }
      }

      return reply;
    }

    private void OnKeepAliveInterval( object state, bool timeout )
    {
      // A timeout of true means the interval passed without completion. If the handle was
      // signaled, no keep-alive is sent.
      if( ( timeout == true ) && ( !this.AsyncResult.IsCompleted ) )
      {
        this.CommandChannel.KeepAlive();
      }
    }

    private string m_remoteFilename = string.Empty;
    private RegisteredWaitHandle m_keepAliveHandle = null;

    private object m_lock = new object();
  }
}
