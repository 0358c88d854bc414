using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.SSH.Tests
{
  /// <summary>
  /// The sshd of servers.sh (started here when it is not running), its user and keys.
  /// </summary>
  internal static class SSHTestServer
  {
    public const string Host = "127.0.0.1";
    public const int Port = 2223;
    public const string User = "ftptest";
    public const string Password = "ftptest-pw";
    public const string KeyPassphrase = "xceed-key-pw";

    public static readonly string Root = Environment.GetEnvironmentVariable( "XCEED_SSH_TEST_ROOT" ) ?? "/tmp/xceed-ssh-servers";

    private static bool s_started;

    public static void EnsureRunning()
    {
      if( s_started )
        return;

      if( !SSHTestServer.IsListening( Port ) )
      {
        string script = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "servers.sh" );
        Process process = Process.Start( new ProcessStartInfo( "sh", script ) { UseShellExecute = false } );
        process.WaitForExit();
      }

      Assert.True( SSHTestServer.IsListening( Port ), "sshd on 127.0.0.1:" + Port + " (tests/Xceed.SSH.Tests/servers.sh, as root)" );
      s_started = true;
    }

    public static bool IsListening( int port )
    {
      try
      {
        using( TcpClient client = new TcpClient() )
        {
          client.Connect( Host, port );
          return true;
        }
      }
      catch( SocketException )
      {
        return false;
      }
    }
  }

  /// <summary>
  /// A TCP socket under the connection, as the Client's SocketIOProvider has it.
  /// </summary>
  internal sealed class TestSocketIOProvider : ISSHIOProvider
  {
    private readonly int m_port;
    private TcpClient m_client;
    private NetworkStream m_stream;

    public TestSocketIOProvider( int port )
    {
      m_port = port;
    }

    public void DoConnect( SSHConnectionManager connectionManager )
    {
      m_client = new TcpClient();
      m_client.Connect( SSHTestServer.Host, m_port );
      m_stream = m_client.GetStream();
    }

    public void DoDisconnect()
    {
      if( m_client != null )
        m_client.Close();

      m_client = null;
      m_stream = null;
    }

    public Stream InputStream { get { return m_stream; } }
    public Stream OutputStream { get { return m_stream; } }
    public int InputStreamBufferSize { get { return 32768; } set { } }

    public void PrepareException( ref Exception exception, string format, params object[] args )
    {
    }
  }

  /// <summary>
  /// Drives the layers in the order the Client's SSHClientConnectionManager does: transport,
  /// key exchange, the ssh-userauth service, then authentication and the connection layer.
  /// </summary>
  internal sealed class TestConnection : SSHConnectionManager, ISSHKeyExchangeProvider, IDisposable
  {
    public event Action<SSHTransportLayerProtocol> TransportCreated;
    public SSHTransportLayerProtocol Transport;
    public SSHAuthenticationProtocol Authentication;
    public SSHConnectionProtocol Connection;

    public TestConnection()
      : this( SSHTestServer.Port )
    {
    }

    public TestConnection( int port )
      : base( new TestSocketIOProvider( port ), new SSHProtocolsProvider(), null )
    {
      SSHTestServer.EnsureRunning();
      this.KeyExchangeProvider = this;
      this.ReceivePayloadTimeout = 15000;

    }

    public void Connect()
    {
      Assert.True( this.TryStartConnectState() );
      bool success = false;

      try
      {
        SSHProtocolManager protocols = this.ProtocolManager;
        this.Transport = protocols.LayerProtocol<SSHTransportLayerProtocol>( null, false );
        this.Authentication = protocols.LayerProtocol<SSHAuthenticationProtocol>( this.Transport, false );
        this.Connection = protocols.LayerProtocol<SSHConnectionProtocol>( this.Authentication, false );

        if( this.TransportCreated != null )
          this.TransportCreated( this.Transport );

        // A close from the server tears the connection down on a pool thread, which wakes the
        // waiting receivers.
        this.Transport.Disconnected += delegate( bool remote, int reasonCode, string description, string languageTag )
        {
          ThreadPool.QueueUserWorkItem( delegate { this.Disconnect( (SSHDisconnectReason)reasonCode, description ); } );
        };

        this.PerformConnect();
        this.Transport.Connect( this );
        ( (ISSHKeyExchangeProvider)this ).KeyExchange( null );
        protocols.GetProtocol<SSHAuthenticationProtocol>( true, true );
        this.Transport.RequestService( "ssh-userauth" );
        success = true;
      }
      finally
      {
        if( !this.EndConnectingState( success ) )
          this.Disconnect( SSHDisconnectReason.ByApplication, "Connect() failed" );
      }
    }

    public void AuthenticateWithPassword( string password )
    {
      this.Authentication.Authenticate( "ssh-connection", SSHTestServer.User, password );
      this.ProtocolManager.GetProtocol<SSHConnectionProtocol>( true, true );
    }

    public void Disconnect( SSHDisconnectReason reason, string description )
    {
      if( !this.TryStartDisconnectState() )
        return;

      if( this.Transport != null )
      {
        this.Transport.DisconnectReasonCode = (int)reason;
        this.Transport.DisconnectDescription = description;
        this.Transport.DisconnectLanguageTag = string.Empty;
      }

      try
      {
        this.PerformDisconnect( true );
      }
      finally
      {
        this.EndDisconnectingState();
      }
    }

    public void Dispose()
    {
      this.Disconnect( SSHDisconnectReason.ByApplication, "test ends" );
    }

    void ISSHKeyExchangeProvider.KeyExchange( SSHPacketPayload serverKeyExchangeInitialization )
    {
      byte[] sharedSecret, exchangeHash;
      ISSHKeyExchangeAlgorithm keyExchange;
      ISSHPublicKeyAlgorithm publicKey;
      ISSHEncryptionAlgorithm encryptionOut, encryptionIn;
      ISSHDataIntegrityAlgorithm macOut, macIn;
      ISSHCompressionAlgorithm compressionOut, compressionIn;
      SSHTransportLayerProtocol transport = this.Transport;

      try
      {
        transport.KeyExchange( (KeyExchangeInitializationPayload)serverKeyExchangeInitialization, out sharedSecret, out exchangeHash,
          out keyExchange, out publicKey, out encryptionOut, out encryptionIn, out macOut, out macIn, out compressionOut, out compressionIn );

        if( this.SessionIdentifier == null )
          this.SessionIdentifier = exchangeHash;

        byte[] ivOut, ivIn, keyOut, keyIn, integrityOut, integrityIn;
        transport.DeriveKeys( sharedSecret, exchangeHash, this.SessionIdentifier, keyExchange, out ivOut, out ivIn, out keyOut, out keyIn, out integrityOut, out integrityIn );
        transport.UseNewKeysClientToServer( this.PacketIOManager, sharedSecret, exchangeHash, keyExchange, publicKey, encryptionOut, macOut, compressionOut, ivOut, keyOut, integrityOut );

        lock( transport.NewKeysLock )
        {
          transport.NewEncryptionAlgorithmServerToClient = encryptionIn;
          transport.NewDataIntegrityAlgorithmServerToClient = macIn;
          transport.NewCompressionAlgorithmServerToClient = compressionIn;
          transport.NewEncryptionIVServerToClient = ivIn;
          transport.NewEncryptionKeyServerToClient = keyIn;
          transport.NewIntegrityKeyServerToClient = integrityIn;
        }
      }
      finally
      {
        if( transport.NewKeysReceivedEvent != null )
          transport.NewKeysReceivedEvent.Set();
      }

      Assert.True( transport.NewKeysInstalledEvent.WaitOne( this.ReceivePayloadTimeout ), "server keys installed" );
    }
  }

  /// <summary>
  /// A new RSA user key that the server does not know.
  /// </summary>
  internal sealed class GeneratedRsaKey : ISSHPublicKeyAuthenticationData
  {
    private readonly SshRsaPublicKeyPayload m_public = new SshRsaPublicKeyPayload();
    private readonly SshRsaPrivateKeyPayload m_private = new SshRsaPrivateKeyPayload();

    public GeneratedRsaKey()
    {
      using( RSACryptoServiceProvider rsa = new RSACryptoServiceProvider( 2048 ) )
      {
        RSAParameters parameters = rsa.ExportParameters( true );
        m_public.E = parameters.Exponent;
        m_public.N = parameters.Modulus;
        m_private.PrivateExponent = parameters.D;
        m_private.P = parameters.P;
        m_private.Q = parameters.Q;
        m_private.InverseQModP = parameters.InverseQ;
      }
    }

    public void Reset() { }
    public ISSHEncryptionAlgorithmFactory EncryptionAlgorithmFactory { get; set; }
    public string PublicKeyAlgorithmString { get { return "ssh-rsa"; } }
    public SshPublicKeyPayload PublicKeyPayload { get { return m_public; } }
    public SshPrivateKeyPayload PrivateKeyPayload { get { return m_private; } }
  }
}
