/*
 * Connects with implicit SSL or TLS. Security options are applied to the command channel before
 * the base connect runs, so the greeting is read over the secured channel, and data channel
 * security is turned on too. Each constructor checks the AuthenticationMethod: only SSL and TLS
 * bits are allowed, not both families at once, and not None. Only then is it converted to an
 * SslProtocols set. ChangeSecurityOptions is virtual so that a subclass can move it to a later
 * point.
 */
using System;
using System.Net;
using System.Security;
using System.Security.Authentication;

namespace Xceed.Ftp.Engine
{
  internal class ConnectSslFtpCommand : ConnectFtpCommand
  {
    private SslProtocols m_enabledSslProtocols;
    private VerificationFlags m_flags;
    private Certificate m_certificate;

    #region Constructors

    public ConnectSslFtpCommand( IPEndPoint localAddress, string hostName, int port,
      AuthenticationMethod method, VerificationFlags flags, Certificate certificate )
      : base( localAddress, hostName, port )
    {
      // Requires the SSL license before the method is checked.
      Licenser.VerifyLicense( FeatureID.SSL );

      // Any bit outside SslAuto and TlsAuto is rejected as an invalid value.
      if( ( method & ~( AuthenticationMethod.SslAuto | AuthenticationMethod.TlsAuto ) ) != AuthenticationMethod.None )
        throw new ArgumentException( "Invalid enumeration value.", "method" );

      // Mixing the two families is refused, so ToSslProtocols receives either SSL bits or TLS
      // bits, never both.
      if( ( method & AuthenticationMethod.SslAuto ) != AuthenticationMethod.None
        && ( method & AuthenticationMethod.TlsAuto ) != AuthenticationMethod.None )
        throw new ArgumentException( "Invalid authentication method.  Can't use SSL and TLS value at the same time.", "method" );

      // None passes both checks above, so it needs a test of its own.
      if( method == AuthenticationMethod.None )
        throw new ArgumentException( "Invalid authentication method.  Can't use None.", "method" );

      m_enabledSslProtocols = method.ToSslProtocols();
      m_flags = flags;
      m_certificate = certificate;
    }

    public ConnectSslFtpCommand( IPEndPoint localAddress, string hostName,
      AuthenticationMethod method, VerificationFlags flags, Certificate certificate )
      : base( localAddress, hostName )
    {
      if( ( method & ~( AuthenticationMethod.SslAuto | AuthenticationMethod.TlsAuto ) ) != AuthenticationMethod.None )
        throw new ArgumentException( "Invalid enumeration value.", "method" );

      if( ( method & AuthenticationMethod.SslAuto ) != AuthenticationMethod.None
        && ( method & AuthenticationMethod.TlsAuto ) != AuthenticationMethod.None )
        throw new ArgumentException( "Invalid authentication method.  Can't use SSL and TLS value at the same time.", "method" );

      if( method == AuthenticationMethod.None )
        throw new ArgumentException( "Invalid authentication method.  Can't use None.", "method" );

      m_enabledSslProtocols = method.ToSslProtocols();
      m_flags = flags;
      m_certificate = certificate;
    }

    public ConnectSslFtpCommand( IPEndPoint localAddress, IPEndPoint serverAddress,
      AuthenticationMethod method, VerificationFlags flags, Certificate certificate )
      : base( localAddress, serverAddress )
    {
      if( ( method & ~( AuthenticationMethod.SslAuto | AuthenticationMethod.TlsAuto ) ) != AuthenticationMethod.None )
        throw new ArgumentException( "Invalid enumeration value.", "method" );

      if( ( method & AuthenticationMethod.SslAuto ) != AuthenticationMethod.None
        && ( method & AuthenticationMethod.TlsAuto ) != AuthenticationMethod.None )
        throw new ArgumentException( "Invalid authentication method.  Can't use SSL and TLS value at the same time.", "method" );

      if( method == AuthenticationMethod.None )
        throw new ArgumentException( "Invalid authentication method.  Can't use None.", "method" );

      m_enabledSslProtocols = method.ToSslProtocols();
      m_flags = flags;
      m_certificate = certificate;
    }

    protected ConnectSslFtpCommand( ConnectSslFtpCommand template )
      : base( template )
    {
      m_certificate = template.m_certificate;
      m_flags = template.m_flags;
      m_enabledSslProtocols = template.m_enabledSslProtocols;
    }

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new ConnectSslFtpCommand( this );
    }

    /// <summary>
    /// Security is set up first, and any failure there is reported as FtpSslException; only then
    /// does the base connect and read the greeting.
    /// </summary>
    public override FtpReply Execute( FtpCommandChannel commandChannel )
    {
      if( commandChannel == null )
        throw new ArgumentNullException( "commandChannel" );

      try
      {
        this.ChangeSecurityOptions( commandChannel );
      }
      catch( Exception exc )
      {
        throw new FtpSslException( "Could not prepare socket for SSL connection.", exc );
      }

      return base.Execute( commandChannel );
    }

    protected virtual void ChangeSecurityOptions( FtpCommandChannel commandChannel )
    {
      // HostName is the given name before resolution, or the IP text when the command was built
      // from an endpoint.
      commandChannel.ChangeSecurityOptions( m_enabledSslProtocols, this.HostName, m_flags, m_certificate );
      // Data connections are secured as well, not only the control connection.
      commandChannel.EnableDataChannelSecurity( true );
    }
  }
}
