/*
 * Issues the FTP AUTH command, which asks the server to switch the control connection to SSL or
 * TLS. The constructor maps the requested AuthenticationMethod to the "TLS" or "SSL" argument and
 * to an SslProtocols set. Only after the server accepts does ProcessSuccessReply pass the host
 * name, verification flags and certificate to the command channel so it can change its security
 * options.
 */
using System;
using System.Security;
using System.Security.Authentication;

namespace Xceed.Ftp.Engine
{
  internal class AuthenticationFtpCommand : FtpCommand
  {
    private SslProtocols m_enabledSslProtocols;
    private string m_hostName = string.Empty;
    private string m_authentication = string.Empty;
    private VerificationFlags m_flags;
    private Certificate m_certificate;

    #region Constructors

    public AuthenticationFtpCommand( string hostName, AuthenticationMethod method,
      VerificationFlags flags, Certificate certificate )
    {
      // Requires the SSL license before any argument is checked.
      Licenser.VerifyLicense( FeatureID.SSL );

      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      // Exactly one family must be present: TLS bits without SSL bits pick "TLS", and SSL bits
      // without TLS bits pick "SSL". A mix of both, or neither, throws.
      if( ( method & AuthenticationMethod.TlsAuto ) != AuthenticationMethod.None
        && ( method & AuthenticationMethod.SslAuto ) == AuthenticationMethod.None )
      {
        m_authentication = "TLS";
      }
      else if( ( method & AuthenticationMethod.SslAuto ) != AuthenticationMethod.None
        && ( method & AuthenticationMethod.TlsAuto ) == AuthenticationMethod.None )
      {
        m_authentication = "SSL";
      }
      else
        throw new ArgumentException( "Invalid authentication method.", "method" );

      m_enabledSslProtocols = method.ToSslProtocols();
      m_hostName = hostName;
      m_flags = flags;
      m_certificate = certificate;
    }

    protected AuthenticationFtpCommand( AuthenticationFtpCommand template )
      : base( template )
    {
      m_authentication = template.m_authentication;
      m_certificate = template.m_certificate;
      m_flags = template.m_flags;
      m_hostName = template.m_hostName;
      m_enabledSslProtocols = template.m_enabledSslProtocols;
    }

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new AuthenticationFtpCommand( this );
    }

    public override string ToString()
    {
      return "AUTH " + m_authentication;
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      // Base reply handling runs first, so security changes only after the success reply has been
      // accepted.
      base.ProcessSuccessReply( commandChannel, reply );

      try
      {
        commandChannel.ChangeSecurityOptions( m_enabledSslProtocols, m_hostName, m_flags, m_certificate );
      }
      catch( Exception exc )
      {
        // Any failure while preparing the socket surfaces as FtpSslException, with the original
        // kept as the inner exception.
        throw new FtpSslException( "Could not prepare socket for SSL connection.", exc );
      }
    }
  }
}
