using System;
using System.Net;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;

namespace Xceed.SSH.Client
{
	public class SSHClient : IDisposable
	{
		#region Internal fields

		protected string HostNameStringInternal;
		protected ISSHIOProvider IOProviderInternal;
		protected SSHProtocolsProvider ProtocolProviderInternal;
		protected SSHClientConnectionManager ConnectionManagerInternal;

		// this collection cannot be changed using the collection setter because the collection references cannot be replaced
		// with other collections references (IEnumerable interface does not allow adding like the IList or ICollection do)
		protected SSHAlgorithmList EncryptionAlgorithmListInternal;

		// this collection cannot be changed using the collection setter because the collection references cannot be replaced
		// with other collections references (IEnumerable interface does not allow adding like the IList or ICollection do)
		protected SSHAlgorithmList DataIntegrityAlgorithmListInternal;

		// this collection cannot be changed using the collection setter because the collection references cannot be replaced
		// with other collections references (IEnumerable interface does not allow adding like the IList or ICollection do)
		protected SSHAlgorithmList CompressionAlgorithmListInternal;

		// this collection cannot be changed using the collection setter because the collection references cannot be replaced
		// with other collections references (IEnumerable interface does not allow adding like the IList or ICollection do)
		protected SSHAlgorithmList LanguagesAlgorithmListInternal;

		private Boolean m_closeTraceWriter;

		#endregion

		#region Constructors

		public SSHClient()
		  : this( null )
		{
		}

		public SSHClient( ISSHIOProvider ioProvider )
		{
			// A null provider falls back to a plain socket provider, so the parameterless
			// constructor always ends up with a usable IO provider.
			if( ioProvider == null )
				ioProvider = new SocketIOProvider();

			HostNameStringInternal = String.Empty;
			IOProviderInternal = ioProvider;
			ProtocolProviderInternal = new SSHProtocolsProvider();
			// The manager is given the same IO provider and protocols provider held in the fields,
			// so TcpIpIOProvider and LocalAddress act on the provider the connection really uses.
			ConnectionManagerInternal = new SSHClientConnectionManager( IOProviderInternal, ProtocolProviderInternal, null );
			// Disconnects the manager raises on its own, such as a remote close, are relayed to
			// this client's Disconnected event.
			ConnectionManagerInternal.Disconnected += FireDisconnectedEvent;

			// Algorithms

			SSHAlgorithmList encryptionClientToServerAlgorithmList = ConnectionManagerInternal.EncryptionAlgorithmListClientToServer;
			SSHAlgorithmList encryptionServerToClientAlgorithmList = ConnectionManagerInternal.EncryptionAlgorithmListServerToClient;
			// The combined list is built from the client-to-server list three times and the
			// server-to-client list once; the argument order is set by the SSHAlgorithmList
			// constructor, so do not reorder it without checking that signature.
			EncryptionAlgorithmListInternal = new SSHAlgorithmList( encryptionClientToServerAlgorithmList, encryptionClientToServerAlgorithmList, encryptionClientToServerAlgorithmList, encryptionServerToClientAlgorithmList );

			SSHAlgorithmList dataIntegrityClientToServerAlgorithmList = ConnectionManagerInternal.DataIntegrityAlgorithmListClientToServer;
			SSHAlgorithmList dataIntegrityServerToClientAlgorithmList = ConnectionManagerInternal.DataIntegrityAlgorithmListServerToClient;
			// Same construction as the encryption list: three client-to-server references then the
			// server-to-client one, so edits made through DataIntegrityAlgorithmList reach the
			// connection manager's directional lists.
			DataIntegrityAlgorithmListInternal = new SSHAlgorithmList( dataIntegrityClientToServerAlgorithmList, dataIntegrityClientToServerAlgorithmList, dataIntegrityClientToServerAlgorithmList, dataIntegrityServerToClientAlgorithmList );

			SSHAlgorithmList compressionClientToServerAlgorithmList = ConnectionManagerInternal.CompressionAlgorithmListClientToServer;
			SSHAlgorithmList compressionServerToClientAlgorithmList = ConnectionManagerInternal.CompressionAlgorithmListServerToClient;
			CompressionAlgorithmListInternal = new SSHAlgorithmList( compressionClientToServerAlgorithmList, compressionClientToServerAlgorithmList, compressionClientToServerAlgorithmList, compressionServerToClientAlgorithmList );
		}

		/// <summary>
		/// The destructor	
		/// </summary>
		~SSHClient()
		{
			// From the finalizer only the false path runs, which does nothing; disconnecting or
			// closing the trace writer here could touch objects already finalized.
			this.Dispose( false );
		}

		/// <summary>
		/// The Dispose method
		/// </summary>
		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// This method can be overridden in the child class
		/// </summary>
		/// <param name="explicitDispose"></param>
		protected virtual void Dispose( Boolean explicitDispose )
		{
			// Cleanup happens only on an explicit Dispose, never from the finalizer.
			if( explicitDispose == true )
			{
				// check if we can close the connection cleanly
				if( this.Connected == true )
				{
					// Errors from disconnecting are swallowed so that Dispose still goes on to
					// close the trace writer and never throws.
					try
					{
						this.Disconnect();
					}
					catch
					{
					}
				}

				// close the traceWriter only if needed
				if( this.AllowTraceWriterClosure == true )
				{
					// The writer is closed only when the caller opted in with
					// AllowTraceWriterClosure, because it may be shared with other code.
					System.IO.TextWriter textWriter = this.TraceWriter;

					if( textWriter != null )
					{
						try
						{
							textWriter.Close();
						}
						catch
						{
						}

						// Clearing the reference after closing keeps a second Dispose from closing
						// the same writer again.
						this.TraceWriter = null;
					}
				}
			}
		}

		#endregion Constructors

		#region Events

		public event AlgorithmsNegotiatedEventHandler AlgorithmsNegotiated;
		public event HostKeyReceivedEventHandler HostKeyReceived;
		public event AuthenticationBannerReceivedEventHandler AuthenticationBannerReceived;
		public event DisconnectedEventHandler Disconnected;

		#endregion Events

		#region Public methods

		public void Connect( String serverAddress )
		{
			// With no port given, the standard SSH port 22 is used; a local port of 0 leaves the
			// choice of local port to the provider.
			this.Connect( null, 0, serverAddress, 22 );
		}

		public void Connect( String serverAddress, Int32 port )
		{
			this.Connect( null, 0, serverAddress, port );
		}

		public void Connect( String localAddress, String serverAddress, Int32 port )
		{
			this.Connect( localAddress, 0, serverAddress, port );
		}

		public void Connect( String localAddress, Int32 localPort, String serverAddress, Int32 serverPort )
		{
			// Preparing must come before completing: it creates the protocol layers and hooks the
			// events that CompleteConnect relies on.
			this.PrepareConnect( localAddress, localPort, serverAddress, serverPort );
			this.CompleteConnect( serverAddress );
		}

		public void Connect( IPEndPoint localEndPoint, IPEndPoint serverEndPoint )
		{
			this.Connect( localEndPoint, serverEndPoint, null );
		}

		private void Connect( IPEndPoint localEndPoint, IPEndPoint serverEndPoint, String serverName )
		{
			this.PrepareConnect( localEndPoint, serverEndPoint, serverName );
			// No address string is given here, so HostName stays null after connecting with
			// endpoints.
			this.CompleteConnect( null );
		}

		public void PrepareConnect( String localAddress, Int32 localPort, String serverAddress, Int32 serverPort )
		{
			ISSHTcpIPIOProvider tcpIPIOProvider = this.IOProviderInternal as ISSHTcpIPIOProvider;

			// Providers that are not TCP/IP skip endpoint setup but still get tracing and protocol
			// layers below.
			if( tcpIPIOProvider != null )
				tcpIPIOProvider.PrepareConnect( localAddress, localPort, serverAddress, serverPort );

			// start tracing and log important info
			this.PrepareConnect();
		}

		public void PrepareConnect( IPEndPoint localEndPoint, IPEndPoint serverEndPoint, String serverName )
		{
			ISSHTcpIPIOProvider tcpIPIOProvider = this.IOProviderInternal as ISSHTcpIPIOProvider;

			if( tcpIPIOProvider != null )
				tcpIPIOProvider.PrepareConnect( localEndPoint, serverEndPoint, serverName );

			// start tracing and log important info
			this.PrepareConnect();
		}

		private void PrepareConnect()
		{
			this.ConnectionManagerInternal.TraceWriter.WriteLine( "SSHClient.PrepareConnect() using {0}.", this.IOProvider.ToString() );

			// The layers are created on each prepare, so the event hooks below attach to the fresh
			// transport and authentication protocols.
			this.ConnectionManagerInternal.CreateProtocolLayers();

			SSHProtocolManager protocolManager = this.ConnectionManagerInternal.ProtocolManager;
			SSHTransportLayerProtocol transportProtocol = protocolManager.GetProtocol<SSHTransportLayerProtocol>( true );
			// The host key and algorithm events must be wired before Connect, since both are
			// raised during the key exchange.
			transportProtocol.AlgorithmsNegotiated += FireAlgorithmsNegotiatedEvent;
			transportProtocol.HostKeyReceived += FireHostKeyReceivedEvent;

			SSHAuthenticationProtocol authenticationProtocol = protocolManager.GetProtocol<SSHAuthenticationProtocol>( true );
			authenticationProtocol.BannerReceived += FireAuthenticationBannerReceivedEvent;
		}

		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public void CompleteConnect( String serverAddress )
		{
			// we don't need to verify if we have a proxy here because the ConnectionManager will remember our proxy all the time...and we will not be able
			// to modify it unless we are disconnected!!

			this.ConnectionManagerInternal.Connect();
			// HostName is set only after the connection succeeds; if Connect throws, the previous
			// value remains.
			this.HostNameStringInternal = serverAddress;
		}

		public void Disconnect()
		{
			Boolean isRemote = false;
			SSHDisconnectReason reason = SSHDisconnectReason.ByApplication;
			String description = "Disconnect() called from client application.";
			String languageTag = String.Empty;

			// The manager returns whether it left raising the event to us; firing only in that
			// case keeps Disconnected from being raised twice.
			Boolean disconnectEventOnMyOwn = this.ConnectionManagerInternal.Disconnect( isRemote, (Int32)reason, description, languageTag );

			// HostName is cleared even when the manager raised the event itself.
			this.HostNameStringInternal = String.Empty;

			if( disconnectEventOnMyOwn == true )
			{
				this.FireDisconnectedEvent( isRemote, (Int32)reason, description, languageTag );
			}
		}

		public void Authenticate( String userName, String password )
		{
			// Each overload first authenticates for the "ssh-connection" service, then opens that
			// service through Authenticate().
			this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, password );
			this.Authenticate();
		}

		public void Authenticate( String userName, ISSHPublicKeyAuthenticationData publicKeyAuthenticationData )
		{
			this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, publicKeyAuthenticationData );
			this.Authenticate();
		}

		public void Authenticate( String userName, String password, ISSHPublicKeyAuthenticationData publicKeyAuthenticationData )
		{
			try
			{
				// Public key is tried first; the password is sent only when the server reports
				// partial success, that is, it wants a further method.
				this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, publicKeyAuthenticationData );
			}
			catch( SSHAuthenticationPartialSuccessException )
			{
				// public key succeeded but not sufficient to successfully authenticate.  Attempt password
				this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, password );
			}

			this.Authenticate();
		}

		public void Authenticate( String userName, KeyBoardInteractiveAuthenticationHandler keyBoardInteractiveAuthenticationHandler )
		{
			this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName, keyBoardInteractiveAuthenticationHandler );
			this.Authenticate();
		}

		public void Authenticate( String userName )
		{
			this.ConnectionManagerInternal.Authenticate( "ssh-connection", userName );
			this.Authenticate();
		}

		protected void Authenticate()
		{
			SSHProtocolManager protocolManager = this.ConnectionManagerInternal.ProtocolManager;
			// Requesting the connection protocol with both flags set is what starts the connection
			// service after authentication; failures surface from here.
			protocolManager.GetProtocol<SSHConnectionProtocol>( true, true );
		}

		public void ReExchangeKeys()
		{
			// Calling this while disconnected is a silent no-op rather than an error.
			if( this.Connected == false )
				return;

			( (ISSHKeyExchangeProvider)this.ConnectionManagerInternal ).KeyExchange( null );
		}

		public String[] GetSupportedAuthenticationMethods( String userName )
		{
			String[] supportedAuthenticationMethods = null;

			try
			{
				// Authenticating with a user name only is used as a probe: the server's reply
				// lists which methods may continue.
				this.Authenticate( userName );

				// authentication successful; return empty list
				supportedAuthenticationMethods = new String[ 0 ];
			}
			catch( SSHAuthenticationPartialSuccessException ex )
			{
				// Partial success and failure both carry the list of methods the server still
				// accepts.
				supportedAuthenticationMethods = ex.AuthenticationsThatCanContinue.ToArray();
			}
			catch( SSHAuthenticationFailedException ex )
			{
				supportedAuthenticationMethods = ex.AuthenticationsThatCanContinue.ToArray();
			}
			catch( InvalidOperationException )
			{
				// the authentication protocol totally failed (has been disposed...); return null
			}

			// Returns an empty array if the probe authenticated outright, null if the
			// authentication protocol itself failed, otherwise the methods the server offered.
			return supportedAuthenticationMethods;
		}

		#endregion

		#region Protected Methods

		private void FireAlgorithmsNegotiatedEvent( ISSHTransportLayerProtocol transportLayer, ISSHKeyExchangeAlgorithm keyExchangeAlgorithm, ISSHPublicKeyAlgorithm publicKeyAlgorithm, ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer, ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient, ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer, ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient, ISSHCompressionAlgorithm compressionAlgorithmClientToServer, ISSHCompressionAlgorithm compressionAlgorithmServerToClient )
		{
			AlgorithmsNegotiatedEventArgs e = new AlgorithmsNegotiatedEventArgs( transportLayer, keyExchangeAlgorithm, publicKeyAlgorithm, encryptionAlgorithmClientToServer, encryptionAlgorithmServerToClient, dataIntegrityAlgorithmClientToServer, dataIntegrityAlgorithmServerToClient, compressionAlgorithmClientToServer, compressionAlgorithmServerToClient );
			this.OnAlgorithmsNegotiated( e );
		}

		private void FireHostKeyReceivedEvent( ISSHPublicKeyAlgorithm publicKeyAlgorithm, Byte[] hostKey, ref Boolean? accept )
		{
			HostKeyReceivedEventArgs e = new HostKeyReceivedEventArgs( publicKeyAlgorithm, hostKey );
			this.OnHostKeyReceived( e );
			// The handler's answer is copied back through the ref argument; a null AcceptHostKey
			// leaves the decision to the transport layer.
			accept = e.AcceptHostKey;
		}

		private void FireAuthenticationBannerReceivedEvent( String bannerMessage, String languageTag )
		{
			AuthenticationBannerReceivedEventArgs e = new AuthenticationBannerReceivedEventArgs( bannerMessage, languageTag );
			this.OnAuthenticationBannerReceived( e );
		}

		private void FireDisconnectedEvent( Boolean isRemote, Int32 reasonCode, String description, String languageTag )
		{
			// The raw reason code is cast to SSHDisconnectReason without a range check, so codes
			// outside the enum pass through as plain numbers.
			DisconnectedEventArgs e = new DisconnectedEventArgs( isRemote, (SSHDisconnectReason)reasonCode, description, languageTag );
			this.OnDisconnected( e );
		}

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

		#endregion

		#region Public Properties

		/// <summary>
		/// This object is responsible to trace all the SSH communication
		/// </summary>
		public System.IO.TextWriter TraceWriter
		{
			get { return this.ConnectionManagerInternal.ExternalTraceWriter; }
			// Setting the writer while a connection is open changes what later trace lines go to,
			// including those written by PrepareConnect.
			set { this.ConnectionManagerInternal.ExternalTraceWriter = value; }
		}

		/// <summary>
		/// This property is used to specify if we allow the closure of the traceWriter which is quite resource dependant...
		/// </summary>
		public Boolean AllowTraceWriterClosure
		{
			get { return m_closeTraceWriter; }
			set { m_closeTraceWriter = value; }
		}

		/// <summary>
		/// The local IPEndPoint (address and port number to use to connect.)
		/// </summary>
		public IPEndPoint LocalAddress
		{
			get
			{
				ISSHTcpIPIOProvider tcpIPIOProvider = this.TcpIpIOProvider;
				IPEndPoint localEndPoint = null;

				if( tcpIPIOProvider != null )
					localEndPoint = tcpIPIOProvider.LocalEndPoint;

				return localEndPoint;
			}

			set
			{
				ISSHTcpIPIOProvider tcpIPIOProvider = this.TcpIpIOProvider;

				if( tcpIPIOProvider != null )
				{
					tcpIPIOProvider.LocalEndPoint = value;
				}
				else
				{
					// Setting the local endpoint requires a TCP/IP provider; the getter simply
					// returns null in that case.
					throw new InvalidOperationException( "Cannot set LocalAddress because the IOProvider does not implement the ISSHTcpIPIOProvider interface" );
				}
			}
		}

		/// <summary>
		/// The HostNameString refers to the host name/address that was used by the client application to connect.
		/// </summary>
		public String HostName
		{
			get { return this.HostNameStringInternal; }
		}

		/// <summary>
		/// The IPEndPoint of the server
		/// </summary>
		public IPEndPoint ServerEndPoint
		{
			get
			{
				IPEndPoint serverEndPoint = null;
				ISSHTcpIPIOProvider tcpIPIOProvider = this.TcpIpIOProvider;

				if( tcpIPIOProvider != null )
					serverEndPoint = tcpIPIOProvider.ServerEndPoint;

				return serverEndPoint;
			}
		}

		/// <summary>
		/// The port of the server
		/// </summary>
		public Int32 Port
		{
			get
			{
				Int32 port = 0;
				ISSHTcpIPIOProvider tcpIPIOProvider = this.TcpIpIOProvider;

				// Returns 0 when there is no TCP/IP provider or no server endpoint yet.
				if( ( tcpIPIOProvider != null ) && ( tcpIPIOProvider.ServerEndPoint != null ) )
					port = tcpIPIOProvider.ServerEndPoint.Port;

				return port;
			}
		}

		/// <summary>
		/// This property indicates which poxy should be used to connect to the SSH server.  A null value signifies
		/// that no proxy shoudl be used.
		/// Note that this property won't work is you are connected; you need to connect again in order to effectively
		/// use the proxy.
		/// </summary>
		public ProxyClient ProxyClient
		{
			get { return this.ConnectionManagerInternal.Proxy; }
			set
			{
				// The proxy is fixed for the life of a connection; it can be changed only while
				// disconnected.
				if( this.Connected == true )
					throw new InvalidOperationException( "SSHClient is currently connected. The proxy can only be changed when the SSHClient is not connected." );

				this.ConnectionManagerInternal.Proxy = value;
			}
		}

		/// <summary>
		/// This property indicates how long (in milli seconds) the SFTP client should wait before returning from a send/receive operation.  This timeout is for
		/// each send/receive operation.  Therefore, that means that if transfering a file or any data that requires multiple
		/// SFTP read/write packets, this timeout will be applied for each load and not for the whole operation.
		/// </summary>
		public Int32 Timeout
		{
			get { return this.ConnectionManagerInternal.ReceivePayloadTimeout; }
			set { this.ConnectionManagerInternal.ReceivePayloadTimeout = value; }
		}

		/// <summary>
		/// This property indicates how long (in seconds) the SFTP client should wait before returning from a send/receive operation.  This timeout is for
		/// each send/receive operation.  Therefore, that means that if transfering a file or any data that requires multiple
		/// SFTP read/write packets, this timeout will be applied for each load and not for the whole operation.
		/// </summary>
		public Int32 TimeoutSeconds
		{
			// Milliseconds are rounded to whole seconds, for example 1500 ms reads as 2 and 1400
			// ms reads as 1; the .NET default midpoint rounding sends 2500 ms to 2.
			get { return (Int32)Math.Round( this.ConnectionManagerInternal.ReceivePayloadTimeout / 1000.0, 0 ); }
			// The setter multiplies by 1000 with no overflow check, so values above about 2147483
			// seconds wrap to a negative milliseconds value.
			set { this.ConnectionManagerInternal.ReceivePayloadTimeout = value * 1000; }
		}

		/// <summary>
		/// Indicates whether the client is connected to the server.
		/// </summary>
		public Boolean Connected
		{
			get { return this.ConnectionManagerInternal.Connected; }
		}

		/// <summary>
		/// This property indicates if a connection has been authenticated.
		/// </summary>
		public Boolean Authenticated
		{
			get { return this.ConnectionManagerInternal.Authenticated; }
		}

		/// <summary>
		/// The current state of the connection manager
		/// </summary>
		public SSHConnectionManager.States State
		{
			get { return this.ConnectionManagerInternal.State; }
		}

		/// <summary>
		/// The list of key exchange algorithms available for the client.
		/// </summary>
		public SSHAlgorithmList KeyExchangeAlgorithmList
		{
			get { return this.ConnectionManagerInternal.KeyExchangeAlgorithmList; }
		}

		/// <summary>
		/// The list of public key algorithms available for the client.
		/// </summary>
		public SSHAlgorithmList PublicKeyAlgorithmList
		{
			get { return this.ConnectionManagerInternal.PublicKeyAlgorithmList; }
		}

		/// <summary>
		/// The list of encryption algorithms available for the client to negotiate.
		/// </summary>
		public SSHAlgorithmList EncryptionAlgorithmList
		{
			get { return this.EncryptionAlgorithmListInternal; }
		}

		/// <summary>
		/// The list of client to server encryption algorithms available for the client to negotiate.
		/// </summary>
		public SSHAlgorithmList EncryptionAlgorithmListClientToServer
		{
			get { return this.ConnectionManagerInternal.EncryptionAlgorithmListClientToServer; }
		}

		/// <summary>
		/// The list of server to client encryption algorithms available for the client to negotiate.
		/// </summary>
		public SSHAlgorithmList EncryptionAlgorithmListServerToClient
		{
			get { return this.ConnectionManagerInternal.EncryptionAlgorithmListServerToClient; }
		}

		/// <summary>
		/// The list of data integrity algorithms available for the client to negotiate.
		/// </summary>
		public SSHAlgorithmList DataIntegrityAlgorithmList
		{
			get { return this.DataIntegrityAlgorithmListInternal; }
		}

		/// <summary>
		/// The list of compression algorithms available for the client to negotiate.
		/// </summary>
		public SSHAlgorithmList CompressionAlgorithmList
		{
			get { return this.CompressionAlgorithmListInternal; }
		}

		/// <summary>
		/// The list of languages available for the client to negotiate.
		/// </summary>
		public SSHAlgorithmList LanguagesAlgorithmList
		{
			// this property is not supported
			get { return this.LanguagesAlgorithmListInternal; }
		}

		/// <summary>
		/// Name of the active key exchange algorithm.
		/// </summary>
		public String ActiveKeyExchangeAlgorithmString
		{
			get
			{
				String activeKeyExchangeAlgorithmString = String.Empty;
				// Passing false looks up the existing layer without creating one, so reading these
				// properties before connecting yields an empty string.
				SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );

				if( transportLayer != null )
				{
					ISSHKeyExchangeAlgorithm keyExchangeAlgorithm = transportLayer.KeyExchangeAlgorithm;

					if( keyExchangeAlgorithm != null )
						activeKeyExchangeAlgorithmString = keyExchangeAlgorithm.ToString();
				}

				return activeKeyExchangeAlgorithmString;
			}
		}

		/// <summary>
		/// Name of the active public key algorithm.
		/// </summary>
		public String ActivePublicKeyAlgorithmString
		{
			get
			{
				String activePublicKeyAlgorithmString = String.Empty;
				SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );

				if( transportLayer != null )
				{
					ISSHPublicKeyAlgorithm publicKeyAlgorithm = transportLayer.PublicKeyAlgorithm;

					if( publicKeyAlgorithm != null )
						activePublicKeyAlgorithmString = publicKeyAlgorithm.ToString();
				}

				return activePublicKeyAlgorithmString;
			}
		}

		/// <summary>
		/// Name of the active client to server encryption algorithm.
		/// </summary>
		public String ActiveEncryptionAlgorithmClientToServerString
		{
			get
			{
				String activeEncryptionAlgorithmClientToServerString = String.Empty;
				SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );

				if( transportLayer != null )
				{
					ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer = transportLayer.EncryptionAlgorithmClientToServer;

					if( encryptionAlgorithmClientToServer != null )
						activeEncryptionAlgorithmClientToServerString = encryptionAlgorithmClientToServer.ToString();
				}

				return activeEncryptionAlgorithmClientToServerString;
			}
		}

		/// <summary>
		/// Name of the active server to client encryption algorithm.
		/// </summary>
		public String ActiveEncryptionAlgorithmServerToClientString
		{
			get
			{
				String activeEncryptionAlgorithmServerToClientString = String.Empty;
				SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );

				if( transportLayer != null )
				{
					ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient = transportLayer.EncryptionAlgorithmServerToClient;

					if( encryptionAlgorithmServerToClient != null )
						activeEncryptionAlgorithmServerToClientString = encryptionAlgorithmServerToClient.ToString();
				}

				return activeEncryptionAlgorithmServerToClientString;
			}

		}

		public String ActiveDataIntegrityAlgorithmClientToServerString
		{
			get
			{
				String activeDataIntegrityAlgorithmClientToServerString = String.Empty;
				SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );

				if( transportLayer != null )
				{
					ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer = transportLayer.DataIntegrityAlgorithmClientToServer;

					if( dataIntegrityAlgorithmClientToServer != null )
						activeDataIntegrityAlgorithmClientToServerString = dataIntegrityAlgorithmClientToServer.ToString();
				}

				return activeDataIntegrityAlgorithmClientToServerString;
			}
		}

		public String ActiveDataIntegrityAlgorithmServerToClientString
		{
			get
			{
				String activeDataIntegrityAlgorithmServerToClientString = String.Empty;
				SSHTransportLayerProtocol transportLayer = this.ConnectionManagerInternal.ProtocolManager.GetProtocol<SSHTransportLayerProtocol>( false );

				if( transportLayer != null )
				{
					ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient = transportLayer.DataIntegrityAlgorithmServerToClient;

					if( dataIntegrityAlgorithmServerToClient != null )
						activeDataIntegrityAlgorithmServerToClientString = dataIntegrityAlgorithmServerToClient.ToString();
				}

				return activeDataIntegrityAlgorithmServerToClientString;
			}
		}

		#endregion Public Properties

		#region Advanced Public Properties

		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
		public SSHClientConnectionManager ConnectionManager
		{
			get { return this.ConnectionManagerInternal; }
		}

		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
		public ISSHTcpIPIOProvider TcpIpIOProvider
		{
			get { return this.IOProviderInternal as ISSHTcpIPIOProvider; }
		}

		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
		public ISSHIOProvider IOProvider
		{
			get { return this.IOProviderInternal; }
		}

		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
		public SSHTransportLayerProtocol TransportLayerProtocol
		{
			get
			{
				SSHTransportLayerProtocol transportLayerProtocol = null;
				SSHClientConnectionManager connectionManager = this.ConnectionManagerInternal;

				if( connectionManager != null )
				{
					SSHProtocolManager protocolManager = connectionManager.ProtocolManager;

					if( protocolManager != null )
						transportLayerProtocol = protocolManager.GetProtocol<SSHTransportLayerProtocol>( false );
				}

				return transportLayerProtocol;
			}
		}

		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
		public SSHConnectionProtocol ConnectionProtocol
		{
			get
			{
				// The variable name aside, this returns the connection protocol, and null when it
				// was never created.
				SSHConnectionProtocol authenticationProtocol = null;
				SSHClientConnectionManager connectionManager = this.ConnectionManagerInternal;

				if( connectionManager != null )
				{
					SSHProtocolManager protocolManager = connectionManager.ProtocolManager;

					if( protocolManager != null )
						authenticationProtocol = protocolManager.GetProtocol<SSHConnectionProtocol>( false );
				}

				return authenticationProtocol;
			}
		}

		public Boolean WaitForServerKeys
		{
			set { this.ConnectionManagerInternal.WaitForServerKeys = value; }
			get { return this.ConnectionManagerInternal.WaitForServerKeys; }
		}

		/// <summary>
		/// Software version found in the identification string received from the server.
		/// </summary>
		public String ServerIdentificationSoftwareVersion
		{
			get
			{
				// Returns null, not an empty string, until the server's identification string has
				// been received.
				String serverIdentificationSoftwareVersion = null;
				SSHTransportLayerProtocol transportLayer = this.TransportLayerProtocol;

				if( transportLayer != null )
				{
					SSHIdentificationStringByteReader serverSSHIdentificationString = transportLayer.ServerSSHIdentificationString;

					if( serverSSHIdentificationString != null )
						serverIdentificationSoftwareVersion = serverSSHIdentificationString.SoftwareVersion;
				}

				return serverIdentificationSoftwareVersion;
			}
		}

		/// <summary>
		/// Comment string found in the identification string received from the server.
		/// </summary>
		public String ServerIdentificationComments
		{
			get
			{
				String serverIdentificationComments = null;
				SSHTransportLayerProtocol transportLayer = this.TransportLayerProtocol;

				if( transportLayer != null )
				{
					SSHIdentificationStringByteReader serverSSHIdentificationString = transportLayer.ServerSSHIdentificationString;

					if( serverSSHIdentificationString != null )
						serverIdentificationComments = serverSSHIdentificationString.Comments;
				}

				return serverIdentificationComments;
			}
		}

		public String ServerIdentificationSoftwareVersionAndComments
		{
			get
			{
				String serverIdentificationSoftwareVersionAndComments = null;
				SSHTransportLayerProtocol transportLayer = this.TransportLayerProtocol;

				if( transportLayer != null )
				{
					SSHIdentificationStringByteReader serverSSHIdentificationString = transportLayer.ServerSSHIdentificationString;

					if( serverSSHIdentificationString != null )
						serverIdentificationSoftwareVersionAndComments = serverSSHIdentificationString.SoftwareVersionAndComments;
				}

				return serverIdentificationSoftwareVersionAndComments;
			}
		}

		#endregion Advanced Public Properties
	}
}
