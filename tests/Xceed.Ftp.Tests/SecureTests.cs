using System;
using System.IO;
using System.Text;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class SecureTests
  {
    [Fact]
    public void ExplicitAndImplicitFtpsAndClearCommandChannel()
    {
      // The server and the feature license are set up once per process, so every test calls both
      // before connecting.
      FtpTestServer.EnsureStarted();
      FtpTestServer.RegisterFeatureLicense();
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "secure" );
      File.WriteAllText( Path.Combine( serverFolder, "secret.txt" ), "over TLS" );

      // Explicit: AUTH TLS, PBSZ 0, PROT P; the self-signed certificate is accepted by the handler.
      FtpClient client = new FtpClient();
      // Counts handler calls: exactly one certificate is expected per authentication.
      int certificates = 0;
      client.CertificateReceived += delegate( object sender, CertificateReceivedEventArgs e )
      {
        certificates++;
        // The test certificate never verifies as valid, so without the handler's Accept the
        // handshake fails, as the rejecting client below shows.
        Assert.NotEqual( VerificationStatus.ValidCertificate, e.Status );
        e.Action = VerificationAction.Accept;
      };

      client.Connect( FtpTestServer.Host, FtpTestServer.Port );
      // Passing Private here sets data-channel protection during authentication, so no separate
      // change is needed before the transfer.
      client.Authenticate( AuthenticationMethod.Tls12, VerificationFlags.None, null, DataChannelProtection.Private );
      client.Login( FtpTestServer.User, FtpTestServer.Password );
      Assert.Equal( 1, certificates );
      Assert.Equal( DataChannelProtection.Private, client.DataChannelProtection );
      Assert.Contains( "127.0.0.1", client.ServerCertificate.Subject );

      client.ChangeCurrentFolder( "/secure" );
      MemoryStream received = new MemoryStream();
      client.ReceiveFile( "secret.txt", received );
      Assert.Equal( "over TLS", Encoding.ASCII.GetString( received.ToArray() ) );

      // CCC: commands in clear, data still protected.
      client.ClearCommandChannel();
      // A command round trip after CCC shows the session and its current folder survive the switch
      // to clear commands.
      Assert.Equal( "/secure", client.GetCurrentFolder() );
      client.SendFile( new MemoryStream( Encoding.ASCII.GetBytes( "after CCC" ) ), "after.txt" );
      Assert.Equal( "after CCC", File.ReadAllText( Path.Combine( serverFolder, "after.txt" ) ) );
      client.Disconnect();

      // A rejected certificate stops the connection.
      FtpClient rejecting = new FtpClient();
      rejecting.Connect( FtpTestServer.Host, FtpTestServer.Port );
      // No handler is attached, so nothing accepts the certificate and the handshake ends in
      // FtpSslException.
      Assert.Throws<FtpSslException>( () => rejecting.Authenticate( AuthenticationMethod.Tls12, VerificationFlags.None, null ) );
      // The client is still disconnected after the failed handshake.
      rejecting.Disconnect();

      // Implicit: TLS from the first byte.
      FtpClient implicitClient = new FtpClient();
      // The handler must be attached before Connect: on the implicit port the handshake happens
      // inside Connect.
      implicitClient.CertificateReceived += delegate( object sender, CertificateReceivedEventArgs e ) { e.Action = VerificationAction.Accept; };
      implicitClient.Connect( FtpTestServer.Host, FtpTestServer.ImplicitPort, AuthenticationMethod.Tls12, VerificationFlags.None, null );
      implicitClient.Login( FtpTestServer.User, FtpTestServer.Password );
      // On the implicit connection, protection is changed as its own step after login, before the
      // listing opens a data channel.
      implicitClient.ChangeDataChannelProtection( DataChannelProtection.Private );
      implicitClient.ChangeCurrentFolder( "/secure" );
      Assert.Contains( "secret.txt", implicitClient.GetRawFolderContents( null, true ) );
      implicitClient.Disconnect();
    }

    [Fact]
    public void ImplicitFtpsConnectionOpensASecondClientOverTls()
    {
      FtpTestServer.EnsureStarted();
      FtpTestServer.RegisterFeatureLicense();
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "implicit-pool" );
      File.WriteAllText( Path.Combine( serverFolder, "one.txt" ), "one" );

      using( FtpConnection connection = new FtpConnection( FtpTestServer.Host, FtpTestServer.ImplicitPort, FtpTestServer.User, FtpTestServer.Password,
        AuthenticationMethod.Tls12, VerificationFlags.None, null, DataChannelProtection.Private, true ) )
      {
        connection.Timeout = 10;
        // The handler sits on the connection, so every client it opens, the second one included,
        // accepts the certificate.
        connection.CertificateReceived += delegate( object sender, CertificateReceivedEventArgs e ) { e.Action = VerificationAction.Accept; };
        FtpFolder folder = new FtpFolder( connection, "/implicit-pool" );

        // The open upload holds the first client, so the listing needs a second one.
        using( Stream upload = folder.GetFile( "two.txt" ).CreateWrite() )
        {
          Assert.Contains( folder.GetFiles( false ), f => f.Name == "one.txt" );
        }
      }
    }
  }
}
