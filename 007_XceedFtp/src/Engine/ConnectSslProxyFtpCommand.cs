/*
 * Combines the proxy and implicit SSL connect paths. The socket connects to the proxy, and the
 * proxy handshake runs unencrypted. Only then are the SSL options applied through the base
 * ChangeSecurityOptions, which calls ConnectSslFtpCommand's version directly, before the server
 * greeting is read. To keep that order, the override that Execute calls does nothing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;

namespace Xceed.Ftp.Engine
{
  internal class ConnectSslProxyFtpCommand : ConnectSslFtpCommand
  {
    private ProxyClient m_proxy;

    #region Constructors

    public ConnectSslProxyFtpCommand( IPEndPoint localAddress, string hostName, int port,
      AuthenticationMethod method, VerificationFlags flags, Certificate certificate, ProxyClient proxy )
      : base( localAddress, hostName, port, method, flags, certificate )
    {
      if( proxy == null )
        throw new ArgumentNullException( "proxy" );

      m_proxy = proxy;
    }

    public ConnectSslProxyFtpCommand( IPEndPoint localAddress, string hostName, AuthenticationMethod method,
      VerificationFlags flags, Certificate certificate, ProxyClient proxy )
      : base( localAddress, hostName, method, flags, certificate )
    {
      if( proxy == null )
        throw new ArgumentNullException( "proxy" );

      m_proxy = proxy;
    }

    public ConnectSslProxyFtpCommand( IPEndPoint localAddress, IPEndPoint serverAddress, AuthenticationMethod method,
      VerificationFlags flags, Certificate certificate, ProxyClient proxy )
      : base( localAddress, serverAddress, method, flags, certificate )
    {
      if( proxy == null )
        throw new ArgumentNullException( "proxy" );

      m_proxy = proxy;
    }

    protected ConnectSslProxyFtpCommand( ConnectSslProxyFtpCommand template )
      : base( template )
    {
      m_proxy = template.m_proxy;
    }

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new ConnectSslProxyFtpCommand( this );
    }

    protected override void ChangeSecurityOptions( FtpCommandChannel commandChannel )
    {
      // We must not change the security as we go through the proxy handshake,
      // it would break the proxy communication.
    }

    /// <summary>
    /// Connects to the refreshed proxy endpoint rather than to the FTP server.
    /// </summary>
    protected override IPEndPoint GetRemoteAddress()
    {
      m_proxy.UpdateProxyAddress();

      return m_proxy.Address;
    }

    protected override void StartConversation( byte[] remainingBuffer )
    {
      FtpCommandAsyncResult asyncResult = this.AsyncResult;

      try
      {
        FtpCommandChannel commandChannel = this.CommandChannel;

        // The handshake asks the proxy to reach the FTP server's HostName and Port over the
        // command channel stream.
        m_proxy.Handshake( commandChannel, commandChannel.CommandChannelStream, this.HostName, this.Port );
        commandChannel.Proxy = m_proxy;

        // Change the security AFTER the proxy handshake
        // and BEFORE we receive the server greeting we are waiting for.
        base.ChangeSecurityOptions( commandChannel );

        base.StartConversation( remainingBuffer );
      }
      catch( FtpException exc )
      {
        // When an async result exists, the error is recorded on it and not rethrown. Without one,
        // the error is thrown, wrapped the same way as in Execute.
        this.OnCompleting( false );

        if( asyncResult != null )
          asyncResult.Complete( exc, null );
        else
          throw;
      }
      catch( SocketException exc )
      {
        this.OnCompleting( false );

        if( asyncResult != null )
          asyncResult.Complete( new FtpIOException( "An I/O error occurred while connecting to remote FTP server.", exc ), null );
        else
          throw new FtpIOException( "An I/O error occurred while connecting to remote FTP server.", exc );
      }
      catch( Exception exc )
      {
        this.OnCompleting( false );

        if( asyncResult != null )
          asyncResult.Complete( new FtpInternalException( "An unexpected error occurred while connecting to remote FTP server.", exc ), null );
        else
          throw new FtpInternalException( "An unexpected error occurred while connecting to remote FTP server.", exc );
      }
    }
  }
}
