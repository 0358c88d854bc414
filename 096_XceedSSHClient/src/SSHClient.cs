/*
 * Provides an SSH client that hands all protocol work to a connection manager built over an IO
 * provider, which is a socket provider unless one is given. A connect runs in two steps:
 * PrepareConnect sets the TCP endpoints when the provider supports them, creates the protocol
 * layers and hooks their events, then CompleteConnect starts the manager and records the host
 * name. The Authenticate overloads ask the manager to authenticate for the "ssh-connection"
 * service, then request the connection protocol layer. Events from the transport, authentication
 * and manager layers are wrapped in event args and raised again as this class's public events.
 * Most properties read or write the manager, the IO provider or the negotiated transport layer
 * directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Xceed.SSH.Core;
using Xceed.SSH.Protocols;



namespace Xceed.SSH.Client
{
  #region SSHClient Class

  /// <summary>
  /// Owns one IO provider, one protocol provider and one connection manager, all created or stored
  /// in the constructor and never replaced afterwards.
  /// </summary>
  public class SSHClient : IDisposable
  {
    #region Constructors

    /// <summary>
    /// Passes a typed null so the provider overload chooses the default socket-based IO provider.
    /// </summary>
    public SSHClient()
      : this( (ISSHIOProvider)null )
    {
    }

    public SSHClient( ISSHIOProvider ioProvider )
    {
      // A null provider is replaced by a new SocketIOProvider, so IOProviderInternal is never null
      // after construction.
      if( ioProvider == null )
        ioProvider = new SocketIOProvider();

      // HostNameStringInternal will be the server name; just default it not-null.
      this.HostNameStringInternal = String.Empty;

      // Member Assignment
      this.IOProviderInternal = ioProvider;
      // The manager takes the IO and protocol providers and uses them for every connection made
      // through this client.
      this.ProtocolProviderInternal = new SSHProtocolsProvider();
      // Disconnected is subscribed once here for the client's whole lifetime, so a disconnect
      // reported by the manager reaches the public Disconnected event.
      this.ConnectionManagerInternal = new SSHClientConnectionManager( this.IOProviderInternal, this.ProtocolProviderInternal, null );
      // Gets some events from the connection manager
      // so that we can expose them in this class.
      this.ConnectionManagerInternal.Disconnected += new SSHTransportLayerProtocol.DisconnectedEventHandler( this.FireDisconnectedEvent );

      // Creates our algorithm lists.
      // The KeyExchange and PublicKey Algorithms are taken directly in the ConnectionManager
      // since these cannot be chosen in the client application.
      SSHAlgorithmList clientToServer = this.ConnectionManagerInternal.EncryptionAlgorithmListClientToServer;
      SSHAlgorithmList serverToClient = this.ConnectionManagerInternal.EncryptionAlgorithmListServerToClient;
      // Builds one encryption list over both directions: the client-to-server list is passed as
      // the first two arguments and both direction lists as the group. The integrity and
      // compression lists below are built the same way.
      this.EncryptionAlgorithmListInternal = new SSHAlgorithmList( clientToServer, clientToServer, new SSHAlgorithmList[] { clientToServer, serverToClient } );

      clientToServer = this.ConnectionManagerInternal.DataIntegrityAlgorithmListClientToServer;
      serverToClient = this.ConnectionManagerInternal.DataIntegrityAlgorithmListServerToClient;
      this.DataIntegrityAlgorithmListInternal = new SSHAlgorithmList( clientToServer, clientToServer, new SSHAlgorithmList[] { clientToServer, serverToClient } );

      clientToServer = this.ConnectionManagerInternal.CompressionAlgorithmListClientToServer;
      serverToClient = this.ConnectionManagerInternal.CompressionAlgorithmListServerToClient;
      this.CompressionAlgorithmListInternal = new SSHAlgorithmList( clientToServer, clientToServer, new SSHAlgorithmList[] { clientToServer, serverToClient } );
    }

    /// <summary>
    /// Passes false, and Dispose(bool) does all its work only when that flag is true, so
    /// finalization neither disconnects nor closes the trace writer.
    /// </summary>
    ~SSHClient()
    {
      this.Dispose( false );
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Runs the full cleanup, then suppresses finalization because nothing is left for the
    /// finalizer to do.
    /// </summary>
    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised through FireAlgorithmsNegotiatedEvent once the transport layer reports the algorithms
    /// it chose for each direction.
    /// </summary>
    public event AlgorithmsNegotiatedEventHandler AlgorithmsNegotiated;

    /// <summary>
    /// Handlers set AcceptHostKey on the event args, and that value is passed back to the transport
    /// layer as its accept decision.
    /// </summary>
    public event HostKeyReceivedEventHandler HostKeyReceived;

    /// <summary>
    /// Relays the banner that the authentication layer reports during authentication.
    /// </summary>
    public event AuthenticationBannerReceivedEventHandler AuthenticationBannerReceived;

    /// <summary>
    /// Raised both for disconnects the manager reports and after a successful call to Disconnect on
    /// this client.
    /// </summary>
    public event DisconnectedEventHandler Disconnected;

    #endregion

    #region Public Methods

    /// <summary>
    /// Uses port 22 with no local address and local port 0, which lets the system pick the outgoing
    /// port.
    /// </summary>
    public void Connect( string serverAddress )
    {
      this.Connect( (string)null, 0, serverAddress, 22 );
    }

    public void Connect( string serverAddress, Int32 port )
    {
      this.Connect( (string)null, 0, serverAddress, port );
    }

    /// <summary>
    /// Local port 0 leaves the choice of outgoing port to the system.
    /// </summary>
    public void Connect( string localAddress, string serverAddress, Int32 port )
    {
      this.Connect( localAddress, 0, serverAddress, port );
    }

    /// <summary>
    /// Connects to a Secure Shell server.
    /// </summary>
    /// <param name="localAddress">
    /// The name of the client machine whose outgoing connection is to be 
    /// used to connect to the server.
    /// If this is null, the local machine is used to create the
    /// outgoing connection.
    /// </param>
    /// <param name="localPort">
    /// The port used to create the outgoing connection to the server.
    /// Using 0 means that the system will automatically choose a free port.
    /// </param>
    /// <param name="serverAddress">
    /// The secure shell server to connect to.
    /// </param>
    /// <param name="serverPort">
    /// The port the secure shell server is listening to.
    /// </param>
    public void Connect( string localAddress, Int32 localPort, string serverAddress, Int32 serverPort )
    {
      // Order matters: the protocol layers must exist and their events must be hooked before the
      // manager connects, or handshake events such as HostKeyReceived would arrive with no handler
      // attached.
      this.PrepareConnect( localAddress, localPort, serverAddress, serverPort );
      this.CompleteConnect( serverAddress );
    }

    /// <summary>
    /// Passes a null server name, and CompleteConnect(null) then sets HostName to null for
    /// endpoint-based connections.
    /// </summary>
    public void Connect( System.Net.IPEndPoint localEndPoint, IPEndPoint serverEndPoint )
    {
      this.Connect( localEndPoint, serverEndPoint, null );
    }

    private void Connect( System.Net.IPEndPoint localEndPoint, IPEndPoint serverEndPoint, string serverName )
    {
      // The server name goes only to the TCP provider; HostName is not set from it.
      this.PrepareConnect( localEndPoint, serverEndPoint, serverName );
      this.CompleteConnect( null );
    }

    /// <summary>
    /// When the IO provider is not an ISSHTcpIPIOProvider, the address and port arguments are not
    /// used and only the protocol layers are prepared.
    /// </summary>
    public void PrepareConnect( string localAddress, Int32 localPort, string serverAddress, Int32 serverPort )
    {
      ISSHTcpIPIOProvider tcpIpProvider = this.IOProviderInternal as ISSHTcpIPIOProvider;
      if( tcpIpProvider != null )
      {
        tcpIpProvider.PrepareConnect( localAddress, localPort, serverAddress, serverPort );
      }

      this.PrepareConnect();
    }

    public void PrepareConnect( System.Net.IPEndPoint localEndPoint, IPEndPoint serverEndPoint, string serverName )
    {
      ISSHTcpIPIOProvider tcpIpProvider = this.IOProviderInternal as ISSHTcpIPIOProvider;
      if( tcpIpProvider != null )
      {
        tcpIpProvider.PrepareConnect( localEndPoint, serverEndPoint, serverName );
      }

      this.PrepareConnect();
    }

    /// <summary>
    /// Writes a trace line naming the provider, has the manager create its protocol layers, then
    /// subscribes this client's handlers to the transport and authentication layers it gets back.
    /// </summary>
    private void PrepareConnect()
    {
      this.ConnectionManagerInternal.TraceWriter.WriteLine( "SSHClient.PrepareConnect() using {0}.", this.IOProvider.ToString() );

      this.ConnectionManagerInternal.CreateProtocolLayers();

      SSHProtocolManager protocolManager = this.ConnectionManagerInternal.ProtocolManager;

      // Passes true and uses the result without a null check, whereas the property getters below
      // pass false and test for null.
      SSHTransportLayerProtocol transportLayer = protocolManager.GetProtocol<SSHTransportLayerProtocol>( true );
      transportLayer.AlgorithmsNegotiated += new SSHTransportLayerProtocol.AlgorithmsNegotiatedEventHandler( this.FireAlgorithmsNegotiatedEvent );
      transportLayer.HostKeyReceived += new SSHTransportLayerProtocol.HostKeyReceivedEventHandler( this.FireHostKeyReceivedEvent );

      SSHAuthenticationProtocol authenticationLayer = protocolManager.GetProtocol<SSHAuthenticationProtocol>( true );
      authenticationLayer.BannerReceived += new SSHAuthenticationProtocol.BannerReceivedEventHandler( this.FireAuthenticationBannerReceivedEvent );
    }

    /// <summary>
    /// Hidden from editors but public, so callers that run PrepareConnect themselves can finish the
    /// connection.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public void CompleteConnect( string serverAddress )
    {
      // HostName is assigned only after the manager's Connect returns, so if Connect throws,
      // HostName keeps its previous value.
      this.ConnectionManagerInternal.Connect();

      this.HostNameStringInternal = serverAddress;
    }

    /// <summary>
    /// Sends a by-application disconnect through the manager and returns the manager's result.
    /// HostName is cleared whatever that result is.
    /// </summary>
    public bool Disconnect()
    {
      // This same value becomes the remote flag of the raised event, so a disconnect started
      // locally reports remote as false.
      bool closingHandshakeNotStarted = false;
      SSHDisconnectReason disconnectReason = SSHDisconnectReason.ByApplication;
      string description = "Disconnect() called from client application.";
      string languageTag = String.Empty;

      bool result = this.ConnectionManagerInternal.Disconnect(
        closingHandshakeNotStarted,
        (int)disconnectReason,
        description,
        languageTag );

      // Runs before the event is raised, so Disconnected handlers already see an empty HostName.
      this.HostNameStringInternal = String.Empty;

      if( result == true )
      {
        //unlike the tunnels, this must throw an event even if it was a not a clean disconnect.
        this.FireDisconnectedEvent( closingHandshakeNotStarted, (int)disconnectReason, description, languageTag );
      }

      return result;
    }

    /// <summary>
    /// Each overload authenticates for the "ssh-connection" service and then calls the protected
    /// Authenticate to bring up that service's protocol layer.
    /// </summary>
    public void Authenticate( string userName, string password )
    {
      this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, password );
      this.Authenticate();
    }

    public void Authenticate( string userName, ISSHPublicKeyAuthenticationData publicKeyAuthenticationData )
    {
      this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, publicKeyAuthenticationData );
      this.Authenticate();
    }

    /// <summary>
    /// Tries the public key first. Only a partial-success exception leads to the password attempt;
    /// any other exception propagates and the password is never sent.
    /// </summary>
    public void Authenticate( string userName, string password, ISSHPublicKeyAuthenticationData publicKeyAuthenticationData )
    {
      try
      {
        this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, publicKeyAuthenticationData );
      }
      catch( SSHAuthenticationPartialSuccessException )
      {
        this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, password );
      }

      this.Authenticate();
    }

    public void Authenticate( string userName, KeyBoardInteractiveAuthenticationHandler keyBoardInteractiveAuthenticationHandler )
    {
      this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, keyBoardInteractiveAuthenticationHandler );
      this.Authenticate();
    }

    public void Authenticate( string userName )
    {
      this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName );
      this.Authenticate();
    }

    /// <summary>
    /// The returned protocol is discarded; the call is made only for what GetProtocol does with
    /// both flags set to true, and it runs after the manager has authenticated.
    /// </summary>
    protected void Authenticate()
    {
      this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHConnectionProtocol>( true, true );
    }

    /// <summary>
    /// Does nothing when not connected. Otherwise it starts a new key exchange through the
    /// manager's ISSHKeyExchangeProvider interface, passing null.
    /// </summary>
    public void ReExchangeKeys()
    {
      if( this.Connected == true )
      {
        ( this.ConnectionManagerInternal as ISSHKeyExchangeProvider ).KeyExchange( null );
      }
    }

    /// <summary>
    /// Makes an authentication attempt with only the user name and reads the allowed methods from
    /// the exception the server's reply produces. If that attempt succeeds, the client is then
    /// authenticated and an empty array is returned.
    /// </summary>
    public string[] GetSupportedAuthenticationMethods( string userName )
    {
      string[] supportedMethods = null;
      try
      {
        this.Authenticate( userName );

        //This should never happen since the SSH_USERAUTH_FAILURE is supposed to be sent...but just in case.
        supportedMethods = new string[] { };
      }
      catch( SSHAuthenticationPartialSuccessException ex )
      {
        // With partial success the list holds the methods that may continue; for example, if the
        // server allows publickey and password, both names are returned.
        supportedMethods = ex.AuthenticationsThatCanContinue.ToArray();
      }
      catch( SSHAuthenticationFailedException ex )
      {
        supportedMethods = ex.AuthenticationsThatCanContinue.ToArray();
      }
      catch( InvalidOperationException )
      {
        // Not connected; can't react to an SSHAuthenticationFailedException being raised; leave it as null.
      }

      // The result is null only when an InvalidOperationException was raised; each other path
      // gives an array, which may be empty.
      return supportedMethods;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Handler for the transport layer's negotiation event. It packs the layer and the eight chosen
    /// algorithms, one per role and direction, into one args object and raises the public event.
    /// </summary>
    private void FireAlgorithmsNegotiatedEvent( ISSHTransportLayerProtocol transportLayer,
                                                ISSHKeyExchangeAlgorithm keyExchangeAlgorithm,
                                                ISSHPublicKeyAlgorithm publicKeyAlgorithm,
                                                ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer,
                                                ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient,
                                                ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer,
                                                ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient,
                                                ISSHCompressionAlgorithm compressionAlgorithmClientToServer,
                                                ISSHCompressionAlgorithm compressionAlgorithmServerToClient )
    {
      AlgorithmsNegotiatedEventArgs e = new AlgorithmsNegotiatedEventArgs(
        transportLayer,
        keyExchangeAlgorithm, publicKeyAlgorithm,
        encryptionAlgorithmClientToServer, encryptionAlgorithmServerToClient,
        dataIntegrityAlgorithmClientToServer, dataIntegrityAlgorithmServerToClient,
        compressionAlgorithmClientToServer, compressionAlgorithmServerToClient );

      this.OnAlgorithmsNegotiated( e );
    }

    /// <summary>
    /// The ref parameter carries the decision back to the transport layer. If no handler changes
    /// the args, accept receives whatever AcceptHostKey holds by default.
    /// </summary>
    private void FireHostKeyReceivedEvent( ISSHPublicKeyAlgorithm publicKeyAlgorithm, byte[] hostKey, ref bool? accept )
    {
      HostKeyReceivedEventArgs e = new HostKeyReceivedEventArgs( publicKeyAlgorithm, hostKey );
      this.OnHostKeyReceived( e );
      accept = e.AcceptHostKey;
    }

    private void FireAuthenticationBannerReceivedEvent( string bannerMessage, string languageTag )
    {
      AuthenticationBannerReceivedEventArgs e = new AuthenticationBannerReceivedEventArgs( bannerMessage, languageTag );
      this.OnAuthenticationBannerReceived( e );
    }

    /// <summary>
    /// Shared by the manager's Disconnected event and by Disconnect. The integer reason code is
    /// cast back to SSHDisconnectReason for the args.
    /// </summary>
    private void FireDisconnectedEvent( bool remote, int reasonCode, string description, string languageTag )
    {
      DisconnectedEventArgs e = new DisconnectedEventArgs( remote, (SSHDisconnectReason)reasonCode, description, languageTag );
      this.OnDisconnected( e );
    }
    #endregion

    #region Protected Methods

    /// <summary>
    /// Protected virtual so subclasses can intercept the event; when there are no subscribers,
    /// nothing is raised.
    /// </summary>
    protected virtual void OnHostKeyReceived( HostKeyReceivedEventArgs e )
    {
      if( this.HostKeyReceived != null )
        this.HostKeyReceived( this, e );
    }

    protected virtual void OnAuthenticationBannerReceived( AuthenticationBannerReceivedEventArgs e )
    {
      if( this.AuthenticationBannerReceived != null )
        this.AuthenticationBannerReceived( this, e );
    }

    protected virtual void OnDisconnected( DisconnectedEventArgs e )
    {
      if( this.Disconnected != null )
        this.Disconnected( this, e );
    }

    protected virtual void OnAlgorithmsNegotiated( AlgorithmsNegotiatedEventArgs e )
    {
      if( this.AlgorithmsNegotiated != null )
        this.AlgorithmsNegotiated( this, e );
    }

    /// <summary>
    /// With explicitDispose true it disconnects when connected, ignoring any exception so cleanup
    /// continues, then closes the trace writer only if AllowTraceWriterClosure is set.
    /// </summary>
    protected virtual void Dispose( bool explicitDispose )
    {
      if( explicitDispose == true )
      {
        if( this.Connected == true )
        {
          try
          {
            this.Disconnect();
          }
          catch
          {
          }
        }

        // We try to be nice by automatically closing
        // in-use resources.

        if( this.AllowTraceWriterClosure == true )
        {
          // Read through the property, so this is the manager's external trace writer.
          TextWriter traceWriter = this.TraceWriter;
          if( traceWriter != null )
          {
            try
            {
              // A failure while closing is ignored so the reference below is still cleared.
              traceWriter.Close();
            }
            catch
            {
            }

            // Clears the manager's external writer through the property, so later trace output no
            // longer goes to the closed writer.
            this.TraceWriter = null;
          }
        }
      }
    }

    public string TraceWriterTestTimestamp( out Exception exception )
    {
      // Uses local time; call the DateTime overload to test any other moment.
      DateTime currentDate = DateTime.Now;
      return this.TraceWriterTestTimestamp( currentDate, out exception );
    }

    public string TraceWriterTestTimestamp( DateTime datetime, out Exception exception )
    {
      // Formats the given time with the manager's trace-writer settings and reports any failure
      // through the out exception.
      return this.ConnectionManagerInternal.TraceWriter.TestTimestamp( datetime, out exception );
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Reads and writes the manager's external trace writer; Dispose closes it only when
    /// AllowTraceWriterClosure is true.
    /// </summary>
    public TextWriter TraceWriter
    {
      get
      {
        return this.ConnectionManagerInternal.ExternalTraceWriter;
      }

      set
      {
        this.ConnectionManagerInternal.ExternalTraceWriter = value;
      }
    }

    /// <summary>
    /// False unless set, because the backing field is a bool that starts at its default.
    /// </summary>
    public bool AllowTraceWriterClosure
    {
      get
      {
        return m_closeTraceWriter;
      }

      set
      {
        m_closeTraceWriter = value;
      }
    }

    public string TraceWriterTimestampFormat
    {
      get
      {
        return this.ConnectionManagerInternal.TraceWriterTimestampFormat;
      }

      set
      {
        this.ConnectionManagerInternal.TraceWriterTimestampFormat = value;
      }
    }

    public IFormatProvider TraceWriterTimestampFormatProvider
    {
      get
      {
        return this.ConnectionManagerInternal.TraceWriterTimestampFormatProvider;
      }

      set
      {
        this.ConnectionManagerInternal.TraceWriterTimestampFormatProvider = value;
      }
    }

    /// <summary>
    /// Setting null stores false in the manager, so the value read back afterwards is false, not
    /// null.
    /// </summary>
    public bool? TraceWriterTimestampUTC
    {
      get
      {
        return this.ConnectionManagerInternal.TraceWriterTimestampUTC;
      }

      set
      {
        this.ConnectionManagerInternal.TraceWriterTimestampUTC = value.GetValueOrDefault( false );
      }
    }

    // A mirror of ISSHTcpIPIOProvider member functions.
    public IPEndPoint LocalAddress
    {
      // Null when the IO provider has no TCP interface.
      get
      {
        ISSHTcpIPIOProvider ioProvider = this.TcpIpIOProvider;
        IPEndPoint localEndPoint = null;
        if( ioProvider != null )
        {
          localEndPoint = ioProvider.LocalEndPoint;
        }

        return localEndPoint;
      }

      // Unlike the getter, which returns null, the setter throws when the IO provider has no TCP
      // interface.
      set
      {
        ISSHTcpIPIOProvider ioProvider = this.TcpIpIOProvider;
        if( ioProvider != null )
        {
          ioProvider.LocalEndPoint = value;
          return;
        }

        throw new InvalidOperationException( "Cannot set LocalAddress because the IOProvider does not implement the ISSHTcpIPIOProvider interface" );
      }
    }

    /// <summary>
    /// Empty after construction and after Disconnect, the server address after a string-based
    /// connect, and null after an endpoint-based connect.
    /// </summary>
    public string HostName
    {
      get
      {
        return this.HostNameStringInternal;
      }
    }

    public IPEndPoint ServerEndPoint
    {
      get
      {
        IPEndPoint remoteEndPoint = null;
        ISSHTcpIPIOProvider ioProvider = this.TcpIpIOProvider;
        if( ioProvider != null )
        {
          remoteEndPoint = ioProvider.ServerEndPoint;
        }

        return remoteEndPoint;
      }
    }

    /// <summary>
    /// Returns 0 when there is no TCP provider or it has no server endpoint yet; otherwise it
    /// returns that endpoint's port.
    /// </summary>
    public Int32 Port
    {
      get
      {
        Int32 remotePort = 0;
        ISSHTcpIPIOProvider ioProvider = this.TcpIpIOProvider;
        if( ( ioProvider != null ) && ( ioProvider.ServerEndPoint != null ) )
        {
          remotePort = ioProvider.ServerEndPoint.Port;
        }

        return remotePort;
      }
    }

    /// <summary>
    /// The setter throws while connected, so a new proxy takes effect only on the next connection.
    /// </summary>
    public ProxyClient ProxyClient
    {
      get
      {
        return this.ConnectionManagerInternal.Proxy;
      }

      set
      {
        if( this.Connected )
        {
          throw new InvalidOperationException( "SSHClient is currently connected. The proxy can only be changed when the SSHClient is not connected." );
        }

        this.ConnectionManagerInternal.Proxy = value;
      }
    }

    /// <summary>
    /// The manager's receive payload timeout, which TimeoutSeconds treats as milliseconds.
    /// </summary>
    public int Timeout
    {
      get
      {
        return this.ConnectionManagerInternal.ReceivePayloadTimeout;
      }
      set
      {
        this.ConnectionManagerInternal.ReceivePayloadTimeout = value;
      }
    }

    /// <summary>
    /// The getter divides by 1000 and rounds with Math.Round's default to-even rule: 2500 becomes
    /// 2, 3500 becomes 4, and 1400 becomes 1. The setter multiplies by 1000, so 30 gives 30000.
    /// </summary>
    public int TimeoutSeconds
    {
      get
      {
        return (int)Math.Round( ( this.ConnectionManagerInternal.ReceivePayloadTimeout / 1000.0 ), 0 );
      }
      set
      {
        this.ConnectionManagerInternal.ReceivePayloadTimeout = value * 1000;
      }
    }

    public bool Connected
    {
      get
      {
        return this.ConnectionManagerInternal.Connected;
      }
    }

    public bool Authenticated
    {
      get
      {
        return this.ConnectionManagerInternal.Authenticated;
      }
    }

    public SSHConnectionManager.States State
    {
      get
      {
        return this.ConnectionManagerInternal.State;
      }
    }

    /// <summary>
    /// Read directly from the manager, because the client application cannot choose key exchange or
    /// public key algorithms here.
    /// </summary>
    public SSHAlgorithmList KeyExchangeAlgorithmList
    {
      get
      {
        return this.ConnectionManagerInternal.KeyExchangeAlgorithmList;
      }
    }

    public SSHAlgorithmList PublicKeyAlgorithmList
    {
      get
      {
        return this.ConnectionManagerInternal.PublicKeyAlgorithmList;
      }
    }

    /// <summary>
    /// Returns the combined list built in the constructor; use the direction-specific properties
    /// for one direction.
    /// </summary>
    public SSHAlgorithmList EncryptionAlgorithmList
    {
      get
      {
        return this.EncryptionAlgorithmListInternal;
      }
    }

    public SSHAlgorithmList EncryptionAlgorithmListClientToServer
    {
      get
      {
        return this.ConnectionManagerInternal.EncryptionAlgorithmListClientToServer;
      }
    }

    public SSHAlgorithmList EncryptionAlgorithmListServerToClient
    {
      get
      {
        return this.ConnectionManagerInternal.EncryptionAlgorithmListServerToClient;
      }
    }

    public SSHAlgorithmList DataIntegrityAlgorithmList
    {
      get
      {
        return this.DataIntegrityAlgorithmListInternal;
      }
    }

    public SSHAlgorithmList CompressionAlgorithmList
    {
      get
      {
        return this.CompressionAlgorithmListInternal;
      }
    }

    public SSHAlgorithmList LanguagesAlgorithmList
    {
      get
      {
        return this.LanguagesAlgorithmListInternal;
      }
    }

    /// <summary>
    /// Each Active string property returns an empty string when the transport layer does not exist
    /// yet or has no algorithm for that role; otherwise it returns the algorithm's ToString.
    /// </summary>
    public string ActiveKeyExchangeAlgorithmString
    {
      get
      {
        string result = String.Empty;
        // Passing false and then checking for null lets the property be read before a connection
        // without creating a layer.
        SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );
        if( transportLayer != null )
        {
          ISSHKeyExchangeAlgorithm keyExchangeAlgorithm = transportLayer.KeyExchangeAlgorithm;
          if( keyExchangeAlgorithm != null )
            result = keyExchangeAlgorithm.ToString();
        }

        return result;
      }
    }

    public string ActivePublicKeyAlgorithmString
    {
      get
      {
        string result = String.Empty;
        SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );
        if( transportLayer != null )
        {
          ISSHPublicKeyAlgorithm publicKeyAlgorithm = transportLayer.PublicKeyAlgorithm;
          if( publicKeyAlgorithm != null )
            result = publicKeyAlgorithm.ToString();
        }

        return result;
      }
    }

    public string ActiveEncryptionAlgorithmClientToServerString
    {
      get
      {
        string result = String.Empty;
        SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );
        if( transportLayer != null )
        {
          ISSHEncryptionAlgorithm encryptionAlgorithm = transportLayer.EncryptionAlgorithmClientToServer;
          if( encryptionAlgorithm != null )
            result = encryptionAlgorithm.ToString();
        }

        return result;
      }
    }

    public string ActiveEncryptionAlgorithmServerToClientString
    {
      get
      {
        string result = String.Empty;
        SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );
        if( transportLayer != null )
        {
          ISSHEncryptionAlgorithm encryptionAlgorithm = transportLayer.EncryptionAlgorithmServerToClient;
          if( encryptionAlgorithm != null )
            result = encryptionAlgorithm.ToString();
        }

        return result;
      }
    }

    public string ActiveDataIntegrityAlgorithmClientToServerString
    {
      get
      {
        string result = String.Empty;
        SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );
        if( transportLayer != null )
        {
          ISSHDataIntegrityAlgorithm dataIntegrityAlgorithm = transportLayer.DataIntegrityAlgorithmClientToServer;
          if( dataIntegrityAlgorithm != null )
            result = dataIntegrityAlgorithm.ToString();
        }

        return result;
      }
    }

    public string ActiveDataIntegrityAlgorithmServerToClientString
    {
      get
      {
        string result = String.Empty;
        SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );
        if( transportLayer != null )
        {
          ISSHDataIntegrityAlgorithm dataIntegrityAlgorithm = transportLayer.DataIntegrityAlgorithmServerToClient;
          if( dataIntegrityAlgorithm != null )
            result = dataIntegrityAlgorithm.ToString();
        }

        return result;
      }
    }

    #endregion Public properties

    #region Internal Properties

    // For future use, not to be documented.

    [EditorBrowsable( EditorBrowsableState.Advanced )]
    public SSHClientConnectionManager ConnectionManager
    {
      get
      {
        return this.ConnectionManagerInternal;
      }
    }

    /// <summary>
    /// Null when the IO provider has no TCP interface; LocalAddress, ServerEndPoint and Port all
    /// read their values through this property.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Advanced )]
    public ISSHTcpIPIOProvider TcpIpIOProvider
    {
      get
      {
        return this.IOProviderInternal as ISSHTcpIPIOProvider;
      }
    }

    [EditorBrowsable( EditorBrowsableState.Advanced )]
    public ISSHIOProvider IOProvider
    {
      get
      {
        return this.IOProviderInternal;
      }
    }

    /// <summary>
    /// Checks each step for null, so the property returns null before the protocol layers exist.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Advanced )]
    public SSHTransportLayerProtocol TransportLayerProtocol
    {
      get
      {
        SSHTransportLayerProtocol transportLayerProtocol = null;

        SSHClientConnectionManager connectionManager = this.ConnectionManagerInternal;
        if( connectionManager != null )
        {
          SSHProtocolManager layerProtocolManager = connectionManager.ProtocolManager;
          if( layerProtocolManager != null )
          {
            transportLayerProtocol = layerProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );
          }
        }

        return transportLayerProtocol;
      }
    }

    /// <summary>
    /// Fetched with false like TransportLayerProtocol, so it is null until the connection layer
    /// exists, which Authenticate brings about.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Advanced )]
    public SSHConnectionProtocol ConnectionProtocol
    {
      get
      {
        SSHConnectionProtocol connectionProtocol = null;

        SSHClientConnectionManager connectionManager = this.ConnectionManagerInternal;
        if( connectionManager != null )
        {
          SSHProtocolManager layerProtocolManager = connectionManager.ProtocolManager;
          if( layerProtocolManager != null )
          {
            connectionProtocol = layerProtocolManager.GetProtocol<SSHConnectionProtocol>( false );
          }
        }

        return connectionProtocol;
      }
    }

    /// <summary>
    /// Stored on the manager, so the setting applies to every connection that manager makes.
    /// </summary>
    public bool WaitForServerKeys
    {
      get
      {
        return this.ConnectionManagerInternal.WaitForServerKeys;
      }

      set
      {
        this.ConnectionManagerInternal.WaitForServerKeys = value;
      }
    }

    /// <summary>
    /// Nullable here; it is passed to the manager unchanged, unlike TraceWriterTimestampUTC.
    /// </summary>
    public bool? WaitForChannelCloseMessage
    {
      get
      {
        return this.ConnectionManagerInternal.WaitForChannelCloseMessage;
      }

      set
      {
        this.ConnectionManagerInternal.WaitForChannelCloseMessage = value;
      }
    }

    #endregion

    /// <summary>
    /// Each ServerIdentification property returns null, not an empty string, until the transport
    /// layer exists and holds the server's identification string.
    /// </summary>
    public string ServerIdentificationSoftwareVersion
    {
      get
      {
        string result = null;
        SSHTransportLayerProtocol transportProtocol = this.TransportLayerProtocol;
        if( transportProtocol != null )
        {
          SSHIdentificationStringByteReader serverString = transportProtocol.ServerSSHIdentificationString;
          if( serverString != null )
          {
            result = serverString.SoftwareVersion;
          }
        }

        return result;
      }
    }

    public string ServerIdentificationComments
    {
      get
      {
        string result = null;
        SSHTransportLayerProtocol transportProtocol = this.TransportLayerProtocol;
        if( transportProtocol != null )
        {
          SSHIdentificationStringByteReader serverString = transportProtocol.ServerSSHIdentificationString;
          if( serverString != null )
          {
            result = serverString.Comments;
          }
        }

        return result;
      }
    }

    public string ServerIdentificationSoftwareVersionAndComments
    {
      get
      {
        string result = null;
        SSHTransportLayerProtocol transportProtocol = this.TransportLayerProtocol;
        if( transportProtocol != null )
        {
          SSHIdentificationStringByteReader serverString = transportProtocol.ServerSSHIdentificationString;
          if( serverString != null )
          {
            result = serverString.SoftwareVersionAndComments;
          }
        }

        return result;
      }
    }

    #region Protected Fields

    /// <summary>
    /// Set in the constructor and by CompleteConnect and Disconnect; HostName returns it as is.
    /// </summary>
    protected string HostNameStringInternal;
    protected ISSHIOProvider IOProviderInternal;
    protected SSHProtocolsProvider ProtocolProviderInternal;
    /// <summary>
    /// Created once in the constructor; nearly every property and method of this client goes
    /// through it.
    /// </summary>
    protected SSHClientConnectionManager ConnectionManagerInternal;

    /// <summary>
    /// Combined lists built in the constructor from the manager's per-direction lists.
    /// </summary>
    protected SSHAlgorithmList EncryptionAlgorithmListInternal;
    protected SSHAlgorithmList DataIntegrityAlgorithmListInternal;
    protected SSHAlgorithmList CompressionAlgorithmListInternal;
    protected SSHAlgorithmList LanguagesAlgorithmListInternal;

    #endregion protected fields

    #region Private Fields

    //Not documented; use TraceWriter.Flush() and TraceWriter.Close() appropriately.
    //We flush the writer when needed so that the packets are written to disk even when TraceWriter.Close() is never called.
    private bool m_closeTraceWriter;

    #endregion private fields
  }
  #endregion
}
