/*
 * Abstract base for the data connection used alongside an FTP command channel. It keeps the owning
 * command channel and an optional local endpoint, and leaves connecting and disconnecting to
 * subclasses through a Begin/End pair.
 */
using System;
using System.IO;
using System.Net;

namespace Xceed.Ftp.Engine
{
  internal abstract class FtpDataChannel
  {
    /// <summary>
    /// The command channel is required; localAddress is stored as given and may be null.
    /// </summary>
    public FtpDataChannel( FtpCommandChannel commandChannel, IPEndPoint localAddress )
    {
      if ( commandChannel == null )
        throw new ArgumentNullException( "commandChannel" );

      m_commandChannel = commandChannel;
      m_localAddress = localAddress;
    }

    public FtpCommandChannel CommandChannel
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return m_commandChannel;
      }
    }

    public virtual IPEndPoint LocalAddress
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return m_localAddress;
      }
    }

    public bool CompletionReplyReceived
    {
      get
      {
        return m_completionReplyReceived;
      }
      set
      {
        m_completionReplyReceived = value;
      }
    }

    public bool Aborted
    {
      get
      {
        return m_aborted;
      }
    }

    public abstract IAsyncResult BeginConnect( AsyncCallback callback, object state );
    public abstract Stream EndConnect( IAsyncResult asyncResult );

    /// <summary>
    /// Blocking connect built on the asynchronous pair: with no callback, the wait happens inside
    /// EndConnect.
    /// </summary>
    public virtual Stream Connect()
    {
      IAsyncResult asyncResult = this.BeginConnect( null, null );
      return this.EndConnect( asyncResult );
    }

    public abstract void CancelConnection( IAsyncResult asyncResult, Exception innerException );
    public abstract void Disconnect();

    public virtual void Abort()
    {
      m_aborted = true;
    }

    private FtpCommandChannel m_commandChannel;
    private IPEndPoint m_localAddress;
    private bool m_completionReplyReceived;
    /// <summary>
    /// Volatile so that a flag set by Abort on one thread is seen by readers of Aborted on another.
    /// </summary>
    private volatile bool m_aborted;
  }
}
