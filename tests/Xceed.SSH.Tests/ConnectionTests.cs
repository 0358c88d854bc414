/*
 * Runs the SSH client against the local OpenSSH server of SshTestServer. It covers negotiation
 * with one algorithm per list, the host-key event, disconnects started by either side, a failed
 * connect, and the default compression list. Tests call EnsureStarted, directly or through
 * SshTestServer.Connect, before connecting, so the servers are up and the licence check passes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xceed.SSH.Client;
using Xceed.SSH.Client.Tests;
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
      SshTestServer.EnsureStarted();

      using( SSHClient ssh = new SSHClient() )
      {
        // Each list is left with a single name, so the server can only agree on that algorithm.
        // The Active*String properties must then report exactly it, in both directions.
        ConnectionTests.Set( ssh.KeyExchangeAlgorithmList, keyExchange );
        ConnectionTests.Set( ssh.PublicKeyAlgorithmList, hostKey );
        ConnectionTests.Set( ssh.EncryptionAlgorithmList, cipher );
        ConnectionTests.Set( ssh.DataIntegrityAlgorithmList, mac );

        ssh.Connect( SshTestServer.Host, SshTestServer.Port );
        ssh.Authenticate( SshTestServer.User, SshTestServer.Password );

        Assert.Equal( "2.0", ssh.TransportLayerProtocol.ServerSSHIdentificationString.ProtocolVersion );
        Assert.StartsWith( "OpenSSH", ssh.ServerIdentificationSoftwareVersion );
        Assert.Equal( keyExchange, ssh.ActiveKeyExchangeAlgorithmString );
        Assert.Equal( hostKey, ssh.ActivePublicKeyAlgorithmString );
        Assert.Equal( cipher, ssh.ActiveEncryptionAlgorithmClientToServerString );
        Assert.Equal( cipher, ssh.ActiveEncryptionAlgorithmServerToClientString );
        Assert.Equal( mac, ssh.ActiveDataIntegrityAlgorithmClientToServerString );
        Assert.Equal( mac, ssh.ActiveDataIntegrityAlgorithmServerToClientString );
        Assert.True( ssh.Authenticated );
      }
    }

    [Fact]
    public void HostKeyEventSeesTheServerKeyAndCanRejectIt()
    {
      SshTestServer.EnsureStarted();
      // The .pub line is made of space-separated fields, and the second field is the base64 key
      // blob the event must hand over.
      string serverKey = File.ReadAllText( Path.Combine( SshTestServer.Root, "ssh_host_rsa_key.pub" ) ).Split( ' ' )[ 1 ];

      using( SSHClient ssh = new SSHClient() )
      {
        byte[] received = null;
        ssh.HostKeyReceived += delegate( object sender, HostKeyReceivedEventArgs e )
        {
          received = e.HostKey;
          // For the server's RSA host key, GetHostKeyLength must give 2048.
          Assert.Equal( 2048, SSHHostKeyUtils.GetHostKeyLength( e.PublicKeyAlgorithm, e.HostKey ) );
        };

        ssh.Connect( SshTestServer.Host, SshTestServer.Port );
        // The handler runs during Connect, so received is set by the time Connect returns.
        Assert.Equal( serverKey, Convert.ToBase64String( received ) );
      }

      using( SSHClient ssh = new SSHClient() )
      {
        // Refusing the key must make Connect throw and leave the client not connected.
        ssh.HostKeyReceived += delegate( object sender, HostKeyReceivedEventArgs e ) { e.AcceptHostKey = false; };

        Assert.Throws<RejectedSSHHostKeyException>( () => ssh.Connect( SshTestServer.Host, SshTestServer.Port ) );
        Assert.Equal( SSHConnectionManager.States.NotConnected, ssh.State );
        Assert.False( ssh.Connected );
      }
    }

    [Fact]
    public void DisconnectSendsTheReasonToTheServer()
    {
      string logPath = Path.Combine( SshTestServer.Root, "sshd.log" );

      using( SSHClient ssh = SshTestServer.Connect() )
      {
        DisconnectedEventArgs disconnected = null;
        ssh.Disconnected += delegate( object sender, DisconnectedEventArgs e ) { disconnected = e; };
        // The log's current length marks where this disconnect's lines start. The Substring below
        // skips the lines of earlier connections.
        long logStart = new FileInfo( logPath ).Length;

        Assert.True( ssh.Disconnect() );
        Assert.Equal( SSHConnectionManager.States.NotConnected, ssh.State );
        Assert.False( disconnected.RemoteDisconnection );
        Assert.Equal( SSHDisconnectReason.ByApplication, disconnected.DisconnectReason );

        // 11 is the SSH disconnect code for a disconnect by the application. The server logs it
        // followed by the description the client sent.
        string expected = ":11: " + disconnected.Description;
        string log = string.Empty;

        // The server may write its log line after Disconnect returns. The test polls up to 50
        // times at 100 ms, about 5 s, and if the text never appears, the asserts below fail on
        // what was read.
        for( int i = 0; ( i < 50 ) && !log.Contains( expected ); i++ )
        {
          Thread.Sleep( 100 );
          log = File.ReadAllText( logPath ).Substring( (int)logStart );
        }

        Assert.Contains( "Received disconnect from 127.0.0.1 port ", log );
        Assert.Contains( expected, log );
      }
    }

    [Fact]
    public void ServerDisconnectRaisesDisconnected()
    {
      SshTestServer.EnsureStarted();

      using( SSHClient ssh = new SSHClient() )
      {
        // The event may be raised on another thread, so a ManualResetEvent lets the test wait for
        // it.
        ManualResetEvent disconnected = new ManualResetEvent( false );
        DisconnectedEventArgs args = null;
        ssh.Disconnected += delegate( object sender, DisconnectedEventArgs e )
        {
          args = e;
          disconnected.Set();
        };

        ssh.Connect( SshTestServer.Host, SshTestServer.Port );

        // sshd drops the connection after MaxAuthTries (6) failed attempts, with a disconnect
        // message; a key it does not know fails three times a call (rsa-sha2-256, -512, ssh-rsa).
        for( int i = 0; ( i < 5 ) && !disconnected.WaitOne( 0 ); i++ )
        {
          // Each try opens the stranger key file anew and wraps it in a new PuTTYPrivateKeyFile.
          using( Stream key = File.OpenRead( Path.Combine( SshTestServer.Root, "stranger_rsa.ppk" ) ) )
          {
            Exception refused = Record.Exception( () => ssh.Authenticate( SshTestServer.User, new PuTTYPrivateKeyFile( key ) ) );

            // Only the first refusal has to be an authentication failure. Later tries may fail
            // differently once the server has dropped the connection.
            if( i == 0 )
              Assert.IsType<SSHAuthenticationFailedException>( refused );
          }
        }

        Assert.True( disconnected.WaitOne( 5000 ) );
        Assert.True( args.RemoteDisconnection );
        // The server's disconnect message (its reason, ProtocolError) and the end of the stream after it
        // (ConnectionLost) are each handed to the thread pool; the first to run tears down and is reported.
        Assert.Contains( args.DisconnectReason, new[] { SSHDisconnectReason.ProtocolError, SSHDisconnectReason.ConnectionLost } );
        Assert.False( ssh.Connected );
      }
    }

    [Fact]
    public void ClosedPortFailsAndLeavesTheClientReusable()
    {
      // A port just freed: nothing listens on it.
      TcpListener listener = new TcpListener( System.Net.IPAddress.Loopback, 0 );
      // Port 0 lets the system pick a free port, and stopping the listener frees it again.
      listener.Start();
      int closedPort = ( (System.Net.IPEndPoint)listener.LocalEndpoint ).Port;
      listener.Stop();
      SshTestServer.EnsureStarted();

      using( SSHClient ssh = new SSHClient() )
      {
        // The SocketException comes out of Connect as it is. The same client must then connect and
        // authenticate normally, which shows the failure left no state behind.
        Assert.Throws<SocketException>( () => ssh.Connect( SshTestServer.Host, closedPort ) );
        Assert.Equal( SSHConnectionManager.States.NotConnected, ssh.State );

        ssh.Connect( SshTestServer.Host, SshTestServer.Port );
        ssh.Authenticate( SshTestServer.User, SshTestServer.Password );
        Assert.True( ssh.Authenticated );
      }
    }

    [Fact]
    public void TheCompressionListHoldsTheDefaultMethods()
    {
      using( SSHClient ssh = new SSHClient() )
      {
        // No server is needed here, since the list is read from a new client.
        Assert.Equal( new[] { SSHCompressionMethods.NoCompression }, ssh.CompressionAlgorithmList.ToArray() );
      }
    }

    /// <summary>
    /// Whatever the list held before, it is left holding only the given algorithm.
    /// </summary>
    private static void Set( SSHAlgorithmList list, string algorithm )
    {
      list.Clear();
      list.Add( algorithm );
    }
  }
}
