/*
 * Connects through a proxy: the socket goes to the proxy's address, and before the FTP greeting is
 * read, the proxy handshake asks it to reach the real host and port. Bytes the handshake returns
 * are passed to the base StartConversation so the greeting is still processed. The proxy is then
 * recorded on the command channel.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Xceed.Ftp.Engine
{
  internal class ConnectProxyFtpCommand : ConnectFtpCommand
  {
    private ProxyClient m_proxy;

    #region Constructors

    public ConnectProxyFtpCommand( IPEndPoint localAddress, string hostName, int port, ProxyClient proxy )
      : base( localAddress, hostName, port )
    {
      if( proxy == null )
        throw new ArgumentNullException( "proxy" );

      m_proxy = proxy;
    }

    public ConnectProxyFtpCommand( IPEndPoint localAddress, string hostName, ProxyClient proxy )
      : base( localAddress, hostName )
    {
      if( proxy == null )
        throw new ArgumentNullException( "proxy" );

      m_proxy = proxy;
    }

    public ConnectProxyFtpCommand( IPEndPoint localAddress, IPEndPoint serverAddress, ProxyClient proxy )
      : base( localAddress, serverAddress )
    {
      if( proxy == null )
        throw new ArgumentNullException( "proxy" );

      m_proxy = proxy;
    }

    protected ConnectProxyFtpCommand( ConnectProxyFtpCommand template )
      : base( template )
    {
      m_proxy = template.m_proxy;
    }

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new ConnectProxyFtpCommand( this );
    }

    protected override IPEndPoint GetRemoteAddress()
    {
      // Refreshes the proxy endpoint before connecting; the socket targets the proxy, while the
      // FTP server's HostName and Port go to the handshake.
      m_proxy.UpdateProxyAddress();

      return m_proxy.Address;
    }

    protected override void StartConversation( byte[] remainingBuffer )
    {
      FtpCommandAsyncResult asyncResult = this.AsyncResult;

      try
      {
        FtpCommandChannel commandChannel = this.CommandChannel;
        commandChannel.Engine.Tracing.WriteLine( "Processing proxy handshake ..." );
        // Passes the FTP server's HostName and Port, not the proxy's, and keeps any bytes returned
        // by the handshake for the greeting.
        remainingBuffer = m_proxy.Handshake( commandChannel, commandChannel.CommandChannelStream, this.HostName, this.Port );
        commandChannel.Proxy = m_proxy;

        base.StartConversation( remainingBuffer );
      }
      catch( FtpException exc )
      {
        // Each handler completes the async result with a wrapped error but rethrows the original
        // exception, so Execute's handlers see it as well.
        this.OnCompleting( false );

        if( asyncResult != null )
          asyncResult.Complete( exc, null );

        throw;
      }
      catch( SocketException exc )
      {
        this.OnCompleting( false );

        if( asyncResult != null )
          asyncResult.Complete( new FtpIOException( "An I/O error occurred while connecting to remote FTP server.", exc ), null );

        throw;
      }
      catch( Exception exc )
      {
        this.OnCompleting( false );

        if( asyncResult != null )
          asyncResult.Complete( new FtpInternalException( "An unexpected error occurred while connecting to remote FTP server.", exc ), null );

        throw;
      }
    }
  }
}
