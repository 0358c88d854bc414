/*
 * Builds a PROT command that asks for a clear ("C") or private ("P") data channel. After a
 * successful reply, it tells the command channel to switch the data channel's security to the
 * chosen protection and allowed SSL/TLS protocols. The constructor rejects protection values that
 * the enum does not define. It also rejects protocol flags outside Ssl2, Ssl3, Tls, Tls11 and
 * Tls12. The template constructor copies both settings for GetCopy.
 */
using System;
using System.Security.Authentication;

namespace Xceed.Ftp.Engine
{
  internal class DataChannelProtectionFtpCommand : FtpCommand
  {
    public DataChannelProtectionFtpCommand( DataChannelProtection protection, SslProtocols enabledSslProtocols )
    {
      if( !Enum.IsDefined( typeof( DataChannelProtection ), protection ) )
        throw new ArgumentException( "Invalid enumeration value.", "protection" );

      // Any bit outside the union of the five known flags is rejected. For example, Tls|Tls12
      // passes, and a value of zero also passes.
      if( ( ( int )enabledSslProtocols & ~( ( int )SslProtocols.Ssl2 | ( int )SslProtocols.Ssl3 | ( int )SslProtocols.Tls | ( int )SslProtocols.Tls11 | ( int )SslProtocols.Tls12 ) ) != 0 )
        throw new ArgumentException( "Invalid enumeration value.", "enabledSslProtocols" );

      m_protection = protection;
      m_enabledSslProtocols = enabledSslProtocols;
    }

    protected DataChannelProtectionFtpCommand( DataChannelProtectionFtpCommand template )
      : base( template )
    {
      m_protection = template.m_protection;
      m_enabledSslProtocols = template.m_enabledSslProtocols;
    }

    public DataChannelProtection Protection
    {
      get
      {
        return m_protection;
      }
    }

    public SslProtocols EnabledSslProtocols
    {
      get
      {
        return m_enabledSslProtocols;
      }
    }

    private DataChannelProtection m_protection;
    private SslProtocols m_enabledSslProtocols;

    public override BaseFtpCommand GetCopy()
    {
      return new DataChannelProtectionFtpCommand( this );
    }

    public override string ToString()
    {
      string command = "PROT ";
      switch( m_protection )
      {
        case DataChannelProtection.Clear:
          command += "C";
          break;

        case DataChannelProtection.Private:
          command += "P";
          break;
      }

      return command;
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      base.ProcessSuccessReply( commandChannel, reply );

      // This runs only after the base success handling returns without throwing, so an exception
      // there leaves the data channel's security unchanged.
      commandChannel.ChangeDataChannelSecurityProtocol( m_protection, m_enabledSslProtocols );
    }
  }
}
