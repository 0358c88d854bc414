using System;
using System.ComponentModel;
using System.IO;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xunit;

namespace Xceed.SSH.Client.Tests
{
  public class ProxyAndEventTests
  {
    [Fact]
    public void ConnectsThroughSocksProxies()
    {
      SshTestServer.EnsureStarted();

      using( SSHClient ssh = new SSHClient() )
      {
        // SOCKS5 with a user name and password, which the proxy checks before the SSH connection
        // starts.
        ssh.ProxyClient = new SOCKS5ProxyClient( SshTestServer.Host, SshTestServer.ProxyPort, SshTestServer.ProxyUser, SshTestServer.ProxyPassword );
        ssh.Connect( SshTestServer.Host, SshTestServer.Port );
        ssh.Authenticate( SshTestServer.User, SshTestServer.Password );

        using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
        {
          Stream output = session.GetOutputStream();
          session.Connect( "echo proxied" );
          Assert.Equal( "proxied\n", new StreamReader( output ).ReadToEnd() );
        }
      }

      // SOCKS4 (the address given as such).
      using( SSHClient ssh = new SSHClient() )
      {
        // SOCKS4 takes only a user id, with no password.
        ssh.ProxyClient = new SOCKS4ProxyClient( SshTestServer.Host, SshTestServer.Socks4ProxyPort, "xceed" );
        ssh.Connect( SshTestServer.Host, SshTestServer.Port );
        ssh.Authenticate( SshTestServer.User, SshTestServer.Password );
        Assert.True( ssh.Authenticated );
      }

      // A wrong proxy password is refused by the proxy.
      using( SSHClient ssh = new SSHClient() )
      {
        ssh.ProxyClient = new SOCKS5ProxyClient( SshTestServer.Host, SshTestServer.ProxyPort, SshTestServer.ProxyUser, "wrong" );
        // The refusal surfaces at Connect, as an SSHException or a type derived from it.
        Assert.ThrowsAny<SSHException>( () => ssh.Connect( SshTestServer.Host, SshTestServer.Port ) );
      }
    }

    [Fact]
    public void RaisesTheBannerEventAndWritesTheTrace()
    {
      SshTestServer.EnsureStarted();
      StringWriter trace = new StringWriter();
      string banner = null;

      using( SSHClient ssh = new SSHClient() )
      {
        ssh.TraceWriter = trace;
        // The banner arrives during authentication, so the handler is attached before Connect.
        ssh.AuthenticationBannerReceived += delegate( object sender, AuthenticationBannerReceivedEventArgs e ) { banner = e.BannerMessage; };

        ssh.Connect( SshTestServer.Host, SshTestServer.BannerPort );
        ssh.Authenticate( SshTestServer.User, SshTestServer.Password );
        Assert.True( ssh.Authenticated );
      }

      // The message keeps its trailing line feed.
      Assert.Equal( "Xceed SSH test banner\n", banner );
      // The trace names each packet sent.
      Assert.Contains( "SendPacket", trace.ToString() );
    }

    [Fact]
    public void TheLicenseKeyIsRefusedAndTheSessionsStopWithoutALicence()
    {
      // Any key is refused, and the key read back stays empty.
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "any key" );
      Assert.Equal( string.Empty, Licenser.LicenseKey );
      Assert.Throws<LicenseException>( () => Xceed.SSH.SFtp.Licenser.LicenseKey = "any key" );

      using( SSHClient ssh = SshTestServer.Connect() )
      using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
      {
        // A new LicenseContext has the run-time usage mode, so the checks below run as they would
        // at run time.
        LicenseManager.CurrentContext = new LicenseContext();

        try
        {
          // At run time, with no licence in the list, the check registers the empty key, which is refused.
          Assert.Throws<LicenseException>( () => session.Connect( "true" ) );
          Assert.Throws<LicenseException>( () => new SFtpSession( ssh ) );
        }
        finally
        {
          // The design-time licence is entered again even on failure, so the session's dispose and
          // the later tests run licensed.
          Xceed.Tests.DesignTimeLicence.Enter();
        }
      }
    }
  }
}
