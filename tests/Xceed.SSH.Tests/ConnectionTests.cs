using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xunit;

namespace Xceed.SSH.Tests
{
  public class ConnectionTests
  {
    /// <summary>
    /// Identification, key exchange and host key signature, then the encrypted ssh-userauth
    /// service request and a password authentication with each algorithm the code has.
    /// </summary>
    [Theory]
    [InlineData( "diffie-hellman-group14-sha1", "rsa-sha2-256", "aes128-ctr", "hmac-sha1" )]
    [InlineData( "diffie-hellman-group1-sha1", "rsa-sha2-512", "aes192-ctr", "hmac-sha1-96" )]
    [InlineData( "diffie-hellman-group14-sha1", "ssh-rsa", "aes256-ctr", "hmac-sha2-256" )]
    [InlineData( "diffie-hellman-group14-sha1", "rsa-sha2-256", "aes128-cbc", "hmac-sha2-512" )]
    [InlineData( "diffie-hellman-group1-sha1", "rsa-sha2-256", "aes192-cbc", "hmac-md5" )]
    [InlineData( "diffie-hellman-group14-sha1", "rsa-sha2-512", "aes256-cbc", "hmac-md5-96" )]
    [InlineData( "diffie-hellman-group14-sha1", "ssh-rsa", "3des-cbc", "hmac-sha1" )]
    public void ConnectsWithEachAlgorithm( string keyExchange, string hostKey, string cipher, string mac )
    {
      using( TestConnection connection = new TestConnection() )
      {
        connection.KeyExchangeAlgorithmList = new SSHAlgorithmList( new string[] { keyExchange } );
        connection.PublicKeyAlgorithmList = new SSHAlgorithmList( new string[] { hostKey } );
        connection.EncryptionAlgorithmListClientToServer = new SSHAlgorithmList( new string[] { cipher } );
        connection.EncryptionAlgorithmListServerToClient = new SSHAlgorithmList( new string[] { cipher } );
        connection.DataIntegrityAlgorithmListClientToServer = new SSHAlgorithmList( new string[] { mac } );
        connection.DataIntegrityAlgorithmListServerToClient = new SSHAlgorithmList( new string[] { mac } );

        connection.Connect();
        connection.AuthenticateWithPassword( SSHTestServer.Password );

        SSHTransportLayerProtocol transport = connection.Transport;
        Assert.Equal( "2.0", transport.ServerSSHIdentificationString.ProtocolVersion );
        Assert.StartsWith( "OpenSSH", transport.ServerSSHIdentificationString.SoftwareVersion );
        Assert.Equal( keyExchange, transport.KeyExchangeAlgorithm.ToString() );
        Assert.Equal( hostKey, transport.PublicKeyAlgorithm.ToString() );
        Assert.Equal( cipher, transport.EncryptionAlgorithmServerToClient.ToString() );
        Assert.Equal( mac, transport.DataIntegrityAlgorithmClientToServer.ToString() );
        Assert.True( connection.Connected );
      }
    }

    [Fact]
    public void HostKeyEventSeesTheServerKeyAndCanRejectIt()
    {
      byte[] serverKey = File.ReadAllBytes( Path.Combine( SSHTestServer.Root, "ssh_host_rsa_key.pub" ) );
      string serverKeyBase64 = System.Text.Encoding.ASCII.GetString( serverKey ).Split( ' ' )[ 1 ];

      using( TestConnection connection = new TestConnection() )
      {
        byte[] received = null;
        connection.TransportCreated += delegate( SSHTransportLayerProtocol transport )
        {
          transport.HostKeyReceived += delegate( ISSHPublicKeyAlgorithm algorithm, byte[] hostKey, ref bool? accept )
          {
            received = hostKey;
            Assert.Equal( 2048, SSHHostKeyUtils.GetHostKeyLength( algorithm, hostKey ) );
          };
        };

        connection.Connect();
        Assert.Equal( serverKeyBase64, Convert.ToBase64String( received ) );
      }

      using( TestConnection connection = new TestConnection() )
      {
        connection.TransportCreated += delegate( SSHTransportLayerProtocol transport )
        {
          transport.HostKeyReceived += delegate( ISSHPublicKeyAlgorithm algorithm, byte[] hostKey, ref bool? accept )
          {
            accept = false;
          };
        };

        Assert.Throws<RejectedSSHHostKeyException>( () => connection.Connect() );
        Assert.Equal( SSHConnectionManager.States.NotConnected, connection.State );
      }
    }

    [Fact]
    public void DisconnectSendsTheReasonToTheServer()
    {
      string description = "bye from test " + Guid.NewGuid().ToString( "N" );

      using( TestConnection connection = new TestConnection() )
      {
        connection.Connect();
        connection.Disconnect( SSHDisconnectReason.ByApplication, description );
        Assert.Equal( SSHConnectionManager.States.NotConnected, connection.State );
        Assert.False( connection.Connected );
      }

      string log = string.Empty;

      for( int i = 0; ( i < 50 ) && !log.Contains( description ); i++ )
      {
        Thread.Sleep( 100 );
        log = File.ReadAllText( Path.Combine( SSHTestServer.Root, "sshd.log" ) );
      }

      Assert.Contains( "Received disconnect from 127.0.0.1 port", log );
      Assert.Contains( "11: " + description, log );
    }

    [Fact]
    public void ServerDisconnectRaisesDisconnected()
    {
      using( TestConnection connection = new TestConnection() )
      {
        ManualResetEvent disconnected = new ManualResetEvent( false );
        int reason = 0;
        bool remote = false;
        connection.TransportCreated += delegate( SSHTransportLayerProtocol transport )
        {
          transport.Disconnected += delegate( bool isRemote, int reasonCode, string description, string languageTag )
          {
            remote = isRemote;
            reason = reasonCode;
            disconnected.Set();
          };
        };

        connection.Connect();

        // sshd drops the connection after MaxAuthTries (6) failed attempts, with a disconnect
        // message; a key it does not know fails three times a call (rsa-sha2-256, -512, ssh-rsa).
        ISSHPublicKeyAuthenticationData unknownKey = new GeneratedRsaKey();
        Assert.Throws<SSHAuthenticationFailedException>( () => connection.Authentication.Authenticate( "ssh-connection", SSHTestServer.User, connection.Transport.PublicKeyAlgorithmFactory, unknownKey ) );

        for( int i = 0; ( i < 5 ) && !disconnected.WaitOne( 0 ); i++ )
        {
          try
          {
            connection.Authentication.Authenticate( "ssh-connection", SSHTestServer.User, connection.Transport.PublicKeyAlgorithmFactory, unknownKey );
          }
          catch( SSHException )
          {
          }
        }

        Assert.True( disconnected.WaitOne( 5000 ) );
        Assert.True( remote );
        Assert.Equal( (int)SSHDisconnectReason.ProtocolError, reason );
      }
    }

    [Fact]
    public void ClosedPortFailsAndLeavesTheConnectionReusable()
    {
      // A port just freed: nothing listens on it.
      System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener( System.Net.IPAddress.Loopback, 0 );
      listener.Start();
      int closedPort = ( (System.Net.IPEndPoint)listener.LocalEndpoint ).Port;
      listener.Stop();

      using( TestConnection connection = new TestConnection( closedPort ) )
      {
        Assert.Throws<SocketException>( () => connection.Connect() );
        Assert.Equal( SSHConnectionManager.States.NotConnected, connection.State );
        Assert.True( connection.CanConnect() );
      }
    }
  }
}
