/*
 * Runs the client side of an SSH session on top of the shared connection manager base: it builds
 * the transport, authentication and connection protocol stack, connects, performs key exchange,
 * requests the user-authentication service, authenticates and disconnects. CreateProtocolLayers
 * must run before Connect, because Connect reads TransportLayerInternal and only
 * CreateProtocolLayers assigns it; Disconnect clears it again. Key exchange, connect and
 * disconnect each move the base state machine through a transitional state and restore or end it
 * in a finally block. Disconnections reported by the transport layer or the packet stream are
 * handled on a thread-pool thread, which runs Disconnect and then raises Disconnected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xceed.SSH.Protocols;
using Xceed.SSH.Core;
using Xceed.SSH.SFtp;

namespace Xceed.SSH.Client
{
  /// <summary>
  /// Client connection manager that also serves as its own key-exchange provider, so the base calls
  /// back into KeyExchange below whenever an exchange is needed.
  /// </summary>
  public class SSHClientConnectionManager : SSHConnectionManager, ISSHKeyExchangeProvider
  {
    #region Constructors

    /// <summary>
    /// The three providers are passed unchanged to the base; registering this instance as
    /// KeyExchangeProvider sends later re-exchanges to the explicit interface method below.
    /// </summary>
    public SSHClientConnectionManager( ISSHIOProvider ioProvider, ISSHProtocolProvider protocolProvider, ISSHUtilityManager utilityManager )
      : base( ioProvider, protocolProvider, utilityManager )
    {
      // Initializes the KeyExchangeProvider in the base.
      this.KeyExchangeProvider = this;
    }
    #endregion Constructors

    #region Events

    /// <summary>
    /// Raised from a thread-pool thread, and only after a Disconnect call triggered by a reported
    /// disconnection has succeeded.
    /// </summary>
    public event SSHTransportLayerProtocol.DisconnectedEventHandler Disconnected;

    #endregion Events

    #region Public methods

    /// <summary>
    /// When true, KeyExchange does not return until the transport layer signals that the
    /// server-to-client keys are installed, or until ReceivePayloadTimeout expires.
    /// </summary>
    public bool WaitForServerKeys
    {
      get
      {
        return this.WaitForServerKeysInternal;
      }

      set
      {
        this.WaitForServerKeysInternal = value;
      }
    }

    /// <summary>
    /// Runs one key exchange and derives both directions' keys. Client-to-server keys are installed
    /// at once in the packet I/O manager. Server-to-client keys are only staged on the transport
    /// layer, which installs them when the server's new-keys message arrives. A null payload is
    /// cast and passed on as null, which is what Connect does for the first exchange.
    /// </summary>
    void ISSHKeyExchangeProvider.KeyExchange( SSHPacketPayload serverKeyExchangeInitialization )
    {
      byte[] exchangeHash;
      byte[] sessionIdentifier; // never changed once done the first time

      ISSHKeyExchangeAlgorithm keyExchangeAlgorithm;
      ISSHPublicKeyAlgorithm publicKeyAlgorithm;
      ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer;
      ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient;
      ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer;
      ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient;
      ISSHCompressionAlgorithm compressionAlgorithmClientToServer;
      ISSHCompressionAlgorithm compressionAlgorithmServerToClient;
      byte[] ivClientToServer;
      byte[] ivServerToClient;
      byte[] encryptionKeyClientToServer;
      byte[] encryptionKeyServerToClient;
      byte[] integrityKeyClientToServer;
      byte[] integrityKeyServerToClient;

      SSHConnectionManager.States previousState;

      // The previous state is captured under the same lock that sets keyExchanging, so the outer
      // finally can hand exactly that state back to RevertState whether the exchange succeeds or
      // fails.
      lock( this.SynchronizingLock )
      {
        previousState = this.StateInternal;

#pragma warning disable 420
        this.StateInternal = States.keyExchanging;
#pragma warning restore 420
      }

      try
      {
        this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.KeyExchange() initiating key exchange" );

        KeyExchangeInitializationPayload keyExchangeInitializationPayload = ( KeyExchangeInitializationPayload ) serverKeyExchangeInitialization;
        SSHTransportLayerProtocol transportLayer = this.ProtocolManagerInternal.GetProtocol<SSHTransportLayerProtocol>( true );

        // Set the algorithms to null
        // We cannot simply overwrite them here because the SSHPacketIOMager has references to
        // them that we want to keep.
        lock( transportLayer.NewKeysLock )
        {
          // Clearing the staged server-to-client slots under NewKeysLock keeps keys from an
          // earlier exchange from being picked up while this exchange is still running.
          transportLayer.NewEncryptionAlgorithmServerToClient = null;
          transportLayer.NewDataIntegrityAlgorithmServerToClient = null;
          transportLayer.NewCompressionAlgorithmServerToClient = null;
          transportLayer.NewEncryptionIVServerToClient = null;
          transportLayer.NewEncryptionKeyServerToClient = null;
          transportLayer.NewIntegrityKeyServerToClient = null;
        }
        try
        {

          // Negotiates the algorithms and computes the exchange hash; every algorithm
          // out-parameter is dereferenced by the trace call that follows.
          transportLayer.KeyExchange( keyExchangeInitializationPayload,
                                      out exchangeHash, 
                                      out sessionIdentifier,
                                      out keyExchangeAlgorithm,
                                      out publicKeyAlgorithm,
                                      out encryptionAlgorithmClientToServer,
                                      out encryptionAlgorithmServerToClient,
                                      out dataIntegrityAlgorithmClientToServer,
                                      out dataIntegrityAlgorithmServerToClient,
                                      out compressionAlgorithmClientToServer,
                                      out compressionAlgorithmServerToClient );
          this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.KeyExchange() key exchange completed:\r\n  - key exchange: {0}\r\n  - public key: {1}\r\n  - encryption client to server: {2}\r\n  - encryption server to client: {3}\r\n  - mac client to server: {4}\r\n  - mac server to client: {5}\r\n  - compression client to server: {6}\r\n  - compression server to client: {7}",
                                          keyExchangeAlgorithm.GetType().Name,
                                          publicKeyAlgorithm.GetType().Name,
                                          encryptionAlgorithmClientToServer.GetType().Name,
                                          encryptionAlgorithmServerToClient.GetType().Name,
                                          dataIntegrityAlgorithmClientToServer.GetType().Name,
                                          dataIntegrityAlgorithmServerToClient.GetType().Name,
                                          compressionAlgorithmClientToServer.GetType().Name,
                                          compressionAlgorithmServerToClient.GetType().Name );

          // The session identifier from the first exchange is kept for the lifetime of the
          // manager; later re-exchanges feed it into key derivation instead of their own value.
          if( this.SessionIdentifier == null )
            this.SessionIdentifier = sessionIdentifier;
          byte[] sessionIdentifierBytes = this.SessionIdentifier;

          // Derives the IVs, encryption keys and integrity keys for both directions from the
          // exchange hash and the session identifiers.
          transportLayer.DeriveKeys( exchangeHash, sessionIdentifier, sessionIdentifierBytes, keyExchangeAlgorithm, out ivClientToServer, out ivServerToClient, out encryptionKeyClientToServer, out encryptionKeyServerToClient, out integrityKeyClientToServer, out integrityKeyServerToClient );
          // Switches outgoing traffic to the new algorithms and keys straight away, so this
          // happens before any server-to-client keys are staged.
          transportLayer.UseNewKeysClientToServer( this.PacketIOManagerInternal, exchangeHash, sessionIdentifier, keyExchangeAlgorithm, publicKeyAlgorithm, encryptionAlgorithmClientToServer, dataIntegrityAlgorithmClientToServer, compressionAlgorithmClientToServer, ivClientToServer, encryptionKeyClientToServer, integrityKeyClientToServer );

          // Publishing the incoming keys under NewKeysLock means the thread that installs them
          // sees either the cleared slots or a complete set, never a partial one.
          lock( transportLayer.NewKeysLock )
          {
            transportLayer.NewEncryptionAlgorithmServerToClient = encryptionAlgorithmServerToClient;
            transportLayer.NewDataIntegrityAlgorithmServerToClient = dataIntegrityAlgorithmServerToClient;
            transportLayer.NewCompressionAlgorithmServerToClient = compressionAlgorithmServerToClient;
            transportLayer.NewEncryptionIVServerToClient = ivServerToClient;
            transportLayer.NewEncryptionKeyServerToClient = encryptionKeyServerToClient;
            transportLayer.NewIntegrityKeyServerToClient = integrityKeyServerToClient;
          }
        }
        finally
        {
          // Signalled in a finally block so that anything waiting on the event is released even
          // when the exchange throws.
          EventWaitHandle newKeysReceivedEvent = transportLayer.NewKeysReceivedEvent;

          if( newKeysReceivedEvent != null )
            newKeysReceivedEvent.Set();
        }

        // Runs only after the event above has been set, so the installer can proceed while this
        // thread waits.
        if( this.WaitForServerKeysInternal )
        {
          base.TraceWriter.WriteLine( "SSHClientConnectionManager.KeyExchange() waiting for new server keys to be installed" );

          int timeout = this.ReceivePayloadTimeout;

          // Wait until the new keys have been installed (the received NEW_KEYS_PACKET has been sent).
          bool result = transportLayer.NewKeysInstalledEvent.WaitOne( timeout );

          // WaitOne returns false when the timeout elapses without the event being signalled.
          if( result == false )
          {
            String description = "SSHClientConnectionManager.KeyExchange()  timed out waiting for new server keys to be installed";
            base.TraceWriter.WriteLine( description );
            throw new SSHTimeoutException( timeout, description );
          }
        }
      }
      catch( SSHKeyExchangeException )
      {
        throw;
      }
      catch( RejectedSSHHostKeyException )
      {
        throw;
      }
      catch( SSHInvalidSignatureException )
      {
        throw;
      }
      catch( Exception ex )
      {
        throw new SSHKeyExchangeException( "An error occurred during key exchange. See the inner exception for details.", ex );
      }
      finally
      {
        // Restores the state captured before the exchange. For example, a re-exchange started
        // while connected goes back to that state instead of staying in keyExchanging.
        base.RevertState( previousState );
      }
    }

    /// <summary>
    /// Stacks the layers in order: transport with no lower layer, then authentication on transport,
    /// then connection on authentication. OnCreatingProtocolLayers lets a subclass supply a
    /// different protocol manager. OnProtocolLayersCreated runs once the stack exists, and the base
    /// version hooks the transport's Disconnected event.
    /// </summary>
    public void CreateProtocolLayers()
    {
      SSHProtocolManager protocolManager = this.OnCreatingProtocolLayers();

      // It is important to keep an explicit reference to created protocols so that the GC cannot collect the intances.
      // Since the instances are only passed across the layers, the GC may consider them as unused and collect them.
      SSHTransportLayerProtocol transportLayerProtocol = ( SSHTransportLayerProtocol ) protocolManager.LayerProtocol<SSHTransportLayerProtocol>( null, false );
      SSHAuthenticationProtocol authenticationLayerProtocol = ( SSHAuthenticationProtocol ) protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayerProtocol, false );
      SSHConnectionProtocol connectionLayerProtocol = ( SSHConnectionProtocol ) protocolManager.LayerProtocol<SSHConnectionProtocol>( authenticationLayerProtocol, false );

      this.OnProtocolLayersCreated( protocolManager );

      // Connect depends on this assignment, so it must be repeated after every Disconnect, which
      // sets the field back to null.
      this.TransportLayerInternal = transportLayerProtocol;
    }

    /// <summary>
    /// Initiate the connection to the server.
    /// </summary>
    public bool Connect()
    {
      bool connectionPast = false;

      // Returns false without any side effects when the base state machine refuses to enter the
      // connecting state.
      bool canConnect = this.TryStartConnectState();

      if( !canConnect )
      {
        this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Connect() denied. State: {0}", this.StateInternal );

        return connectionPast;
      }

      DateTime startTime = DateTime.Now;

      this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Connect() starting at {0}", startTime );

      // Defaults sent in the disconnect issued by the finally block. Only a key-exchange failure
      // changes the reason code.
      SSHDisconnectReason disconnectReasonCode = SSHDisconnectReason.ByApplication;
      string disconnectMessage = "Connect() failed";
      string disconnectLanguageTag = String.Empty;

      try
      {
        //we need to be notified if the iomanager gets disconnected suddenly
        this.PacketIOManagerInternal.PacketStreamEnded += new PacketStreamEndedDelegate( this.OnPacketIOManagerPacketStreamEnded );

        // Opens the transport through the base before the SSH transport layer starts its own
        // connection on top of it.
        this.PerformConnect();

        SSHTransportLayerProtocol transportLayer = this.TransportLayerInternal;
        transportLayer.Connect( this );

        // Key exchange
        ISSHKeyExchangeProvider keyExchangeProvider = this;
        // Goes through the interface because the method is implemented explicitly; the null
        // payload starts the first exchange.
        keyExchangeProvider.KeyExchange( null );

        // Ask for the service
        SSHAuthenticationProtocol authentication = this.ProtocolManagerInternal.GetProtocol<SSHAuthenticationProtocol>( true, true );
        // The session is only counted as connected after the user-authentication service request
        // returns.
        transportLayer.RequestService( "ssh-userauth" );

        connectionPast = true;
      }
      catch( SSHKeyExchangeException )
      {
        disconnectReasonCode = SSHDisconnectReason.KeyExchangeFailed;

        throw;
      }
      finally
      {
        // EndConnectingState has the last word on the result, so a connect that finished its steps
        // can still be reported, and cleaned up, as failed.
        connectionPast = this.EndConnectingState( connectionPast );

        // Covers every exception as well as a false result from EndConnectingState, so a half-open
        // session is always torn down before Connect returns or throws.
        if( connectionPast == false )
        {
          // connection failed. Inform the server that it's finished.
          this.Disconnect( false, ( int ) disconnectReasonCode, disconnectMessage, disconnectLanguageTag );
        }
      }

      return connectionPast;
    }

    /// <summary>
    /// Returns true only when this call got past the disconnect state check. A call made while
    /// another disconnect is running, or while the state does not allow it, returns false and does
    /// nothing else.
    /// </summary>
    public bool Disconnect( bool remote, int reasonCode, string description, string languageTag )
    {
      bool success = false; 

      bool state = this.TryStartDisconnectState(); 

      if( !state )
      {
        this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Disconnect() denied. State: {3}. Remote: {0} Reason: {1}/{2}", remote, reasonCode, description, this.StateInternal );

        return success;
      } 

      this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Disconnect() starting. Remote: {0} Reason: {1}/{2}", remote, reasonCode, description );
      
      try 
      {
        // Unsubscribing first stops the stream ending during teardown from queueing a second
        // disconnection.
        this.PacketIOManagerInternal.PacketStreamEnded -= new PacketStreamEndedDelegate( this.OnPacketIOManagerPacketStreamEnded );

        if( this.TransportLayerInternal != null )
        {
          // Initialize Disconnect payload

          if( remote == true )
          {
            this.TransportLayerInternal.DisconnectReasonCode = 0;
            this.TransportLayerInternal.DisconnectDescription = String.Empty;
            this.TransportLayerInternal.DisconnectLanguageTag = String.Empty;
          }
          else
          {
            this.TransportLayerInternal.DisconnectReasonCode = reasonCode;
            this.TransportLayerInternal.DisconnectDescription = description;
            this.TransportLayerInternal.DisconnectLanguageTag = languageTag;
          }
        }

        // Cleared before PerformDisconnect, so even when teardown throws, a later Connect needs
        // CreateProtocolLayers to run again.
        this.TransportLayerInternal = null;

        try
        {
          // The bool returned by TryStartDisconnectState is passed as the argument.
          this.PerformDisconnect( state );
        }
        catch( Exception ex )
        {
          // Exceptions from PerformDisconnect are logged along with their whole inner-exception
          // chain and then swallowed, so Disconnect still reports success.
          this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Disconnect(): PerformDisconnect() threw an exception but it can be safely ignored. Client will still disconnect. Exception log is below." );

          this.TraceWriterInternal.WriteLine( "  {0}: {1}\n{2}", ex.GetType().FullName, ex.Message, ex.StackTrace );
          ex = ex.InnerException;
          while( ex != null )
          {
            this.TraceWriterInternal.WriteLine( "  Inner exception: {0}: {1}\n{2}", ex.GetType().FullName, ex.Message, ex.StackTrace );
            ex = ex.InnerException;
          }
        }

        success = true;
      }
      finally
      {
        this.EndDisconnectingState();

        DateTime stopTime = DateTime.Now;
        this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Disconnect() completed at {0} with {1} result", stopTime, success );
      }

      return success;
    }

    /// <summary>
    /// Authenticates with a password. OnAuthenticateStarting and OnAuthenticateEnded bracket the
    /// attempt, and OnAuthenticateEnded receives false whenever an exception escapes.
    /// </summary>
    public virtual void Authenticate( string serviceName, string userName, string password )
    {
      bool success = false;

      this.OnAuthenticateStarting();
      try
      {
        SSHProtocolManager protocolManager = this.ProtocolManager;

        ISSHTransportLayerProtocol transportLayer = protocolManager.GetProtocol<ISSHTransportLayerProtocol>( true );
        SSHAuthenticationProtocol authenticationLayer = protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayer, true );

        authenticationLayer.Authenticate( serviceName, userName, password );
        success = true;
      }
      catch( SSHDisconnectedException )
      {
        // A lost connection or a timeout tears the session down as a remote disconnection and
        // rethrows. Other exceptions propagate and leave the connection open.
        this.Disconnect( true, ( int ) SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), the remore host closed the connection.", "en" );
        throw;
      }
      catch( SSHTimeoutException )
      {
        this.Disconnect( true, ( int ) SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), a timeout occurred.", "en" );
        throw;
      }
      finally
      {
        this.OnAuthenticateEnded( success );
      }
    }

    /// <summary>
    /// Public-key authentication using the transport layer's public-key algorithm factory. The
    /// transport is looked up before OnAuthenticateStarting, so a failure in that lookup skips both
    /// hooks.
    /// </summary>
    public virtual void Authenticate( string serviceName, string userName, ISSHPublicKeyAuthenticationData publicKeyAuthenticationData )
    {
      SSHProtocolManager protocolManager = this.ProtocolManager;

      ISSHTransportLayerProtocol transportLayer = protocolManager.GetProtocol<ISSHTransportLayerProtocol>( true );

      bool success = false;

      this.OnAuthenticateStarting();
      try
      {
        SSHAuthenticationProtocol authenticationLayer = protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayer, true );

        ISSHPublicKeyAlgorithmFactory publicKeyAlgorithmFactory = transportLayer.PublicKeyAlgorithmFactory;

        authenticationLayer.Authenticate( serviceName, userName, publicKeyAlgorithmFactory, publicKeyAuthenticationData );
        success = true;
      }
      catch( SSHDisconnectedException )
      {
        this.Disconnect( true, ( int ) SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), the remore host closed the connection.", "en" );
        throw;
      }
      catch( SSHTimeoutException )
      {
        this.Disconnect( true, ( int ) SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), a timeout occurred.", "en" );
        throw;
      }
      finally
      {
        this.OnAuthenticateEnded( success );
      }
    }

    /// <summary>
    /// Keyboard-interactive authentication. The caller's handler is adapted to the protocol's
    /// payload-based handler, and a null handler is passed on as null.
    /// </summary>
    public virtual void Authenticate( string serviceName, string userName, KeyBoardInteractiveAuthenticationHandler keyBoardInteractiveAuthenticationHandler )
    {
      SSHProtocolManager protocolManager = this.ProtocolManager;

      ISSHTransportLayerProtocol transportLayer = protocolManager.GetProtocol<ISSHTransportLayerProtocol>( true );

      bool success = false;

      this.OnAuthenticateStarting();
      try
      {
        SSHAuthenticationProtocol authenticationLayer = protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayer, true );

        // Prepare an internal handler that will act as a converter between a KeyBoardInteractiveAuthenticationHandler
        // given as argument and a SSHAuthenticationProtocol.KeyBoardInteractiveAuthenticationHandler
        // so that the user doesn't need to know about the internal payloads.
        SSHAuthenticationProtocol.KeyBoardInteractiveAuthenticationHandler protocolKeyBoardInteractiveAuthenticationHandler = null;
        if( keyBoardInteractiveAuthenticationHandler != null )
        {
          // Builds one request per prompt from the prompt text, its echo flag and the current
          // response. It calls the user handler once with all of them, then copies each request's
          // Response back into the matching slot of the response payload.
          protocolKeyBoardInteractiveAuthenticationHandler =
            delegate( string _userName, UserAuthenticationKeyboardInteractiveInfoRequestPayload requestPayload, UserAuthenticationKeyboardInteractiveInfoResponsePayload responsePayload )
            {
              // NumPrompts sets the bounds for indexing Prompts, Echoes and Responses. With zero
              // prompts, the handler receives an empty array and nothing is copied back.
              int numPrompts = requestPayload.NumPrompts;
              KeyboardInteractiveRequest[] keyBoardInteractiveRequests = new KeyboardInteractiveRequest[ numPrompts ];

              for( int promptIndex = 0; promptIndex < numPrompts; promptIndex++ )
              {
                KeyboardInteractiveRequest request = keyBoardInteractiveRequests[ promptIndex ] = new KeyboardInteractiveRequest( requestPayload.Prompts[ promptIndex ], requestPayload.Echoes[ promptIndex ], responsePayload.Responses[ promptIndex ] );
              }

              keyBoardInteractiveAuthenticationHandler( _userName,
                                                        requestPayload.Name,
                                                        requestPayload.Instruction,
                                                        requestPayload.LanguageTag,
                                                        keyBoardInteractiveRequests );

              for( int promptIndex = 0; promptIndex < numPrompts; promptIndex++ )
              {
                responsePayload.Responses[ promptIndex ] = keyBoardInteractiveRequests[ promptIndex ].Response;
              }
            };
        }

        // The null list is cast so the call resolves to the keyboard-interactive overload.
        authenticationLayer.Authenticate( serviceName, userName, ( IList<string> ) null, protocolKeyBoardInteractiveAuthenticationHandler );

        success = true;
      }
      catch( SSHDisconnectedException )
      {
        this.Disconnect( true, ( int ) SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), the remore host closed the connection.", "en" );
        throw;
      }
      catch( SSHTimeoutException )
      {
        this.Disconnect( true, ( int ) SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), a timeout occurred.", "en" );
        throw;
      }
      finally
      {
        this.OnAuthenticateEnded( success );
      }
    }

    /// <summary>
    /// Authentication that supplies only a service and user name; disconnect handling and the hooks
    /// work as in the other overloads.
    /// </summary>
    public virtual void Authenticate( string serviceName, string userName )
    {
      SSHProtocolManager protocolManager = this.ProtocolManager;

      ISSHTransportLayerProtocol transportLayer = protocolManager.GetProtocol<ISSHTransportLayerProtocol>( true );

      bool success = false;

      this.OnAuthenticateStarting();
      try
      {
        SSHAuthenticationProtocol authenticationLayer = protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayer, true );

        authenticationLayer.Authenticate( serviceName, userName );
        success = true;
      }
      catch( SSHDisconnectedException )
      {
        this.Disconnect( true, ( int ) SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), the remore host closed the connection.", "en" );
        throw;
      }
      catch( SSHTimeoutException )
      {
        this.Disconnect( true, ( int ) SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), a timeout occurred.", "en" );
        throw;
      }
      finally
      {
        this.OnAuthenticateEnded( success );
      }
    }

    #endregion Public methods

    #region Protected methods

    /// <summary>
    /// Runs when the packet stream ends. It queues a remote ConnectionLost disconnection to the
    /// thread pool, so this handler returns without waiting for Disconnect to run.
    /// </summary>
    void OnPacketIOManagerPacketStreamEnded()
    {
      DisconnectedEventArgs args = new DisconnectedEventArgs( true, SSHDisconnectReason.ConnectionLost, "I/O connection closed by remote host", String.Empty );
      ThreadPool.QueueUserWorkItem( new WaitCallback( this.OnDisconnectedThread ), args );
    }

    /// <summary>
    /// Hooked to the transport layer's Disconnected event by OnProtocolLayersCreated. The integer
    /// reason is cast back to SSHDisconnectReason and handling is moved to the thread pool.
    /// </summary>
    protected virtual void OnDisconnected( bool remote, int reasonCode, string description, string languageTag )
    {
      DisconnectedEventArgs args = new DisconnectedEventArgs( remote, ( SSHDisconnectReason ) reasonCode, description, languageTag );
      ThreadPool.QueueUserWorkItem( new WaitCallback( this.OnDisconnectedThread ), args );
    }

    /// <summary>
    /// Raises Disconnected only when Disconnect returns true for this call. All exceptions are
    /// swallowed, including exceptions from subscribers, because nothing above a thread-pool
    /// callback could handle them.
    /// </summary>
    void OnDisconnectedThread( object state )
    {
      try
      {
        DisconnectedEventArgs args = ( DisconnectedEventArgs ) state;

        bool remote = args.RemoteDisconnection;
        int reasonCode = ( int ) args.DisconnectReason;
        string description = args.Description;
        string languageTag = args.LanguageTag;

        // this closed the connection so the other side can't receive the information
        if( ( this.Disconnect( remote, reasonCode, description, languageTag ) == true ) &&
            ( this.Disconnected != null ) )
        {
          this.Disconnected( remote, reasonCode, description, languageTag );
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Extension point that returns the protocol manager used to build the layers; the default
    /// returns the base's own manager.
    /// </summary>
    protected virtual SSHProtocolManager OnCreatingProtocolLayers()
    {
      return this.ProtocolManagerInternal;
    }

    protected virtual void OnProtocolLayersCreated( SSHProtocolManager protocolManager )
    {
      // Overrides that replace this method must subscribe to the transport's Disconnected event
      // themselves, or disconnections reported by the transport will never reach OnDisconnected.
      SSHTransportLayerProtocol transportLayerProtocol = protocolManager.GetProtocol<SSHTransportLayerProtocol>( true );
      transportLayerProtocol.Disconnected += new SSHTransportLayerProtocol.DisconnectedEventHandler( this.OnDisconnected );
    }
    #endregion Protected methods

    #region Protected fields

    /// <summary>
    /// Set by CreateProtocolLayers and cleared by Disconnect; null whenever no protocol stack is
    /// attached.
    /// </summary>
    protected SSHTransportLayerProtocol TransportLayerInternal;

    /// <summary>
    /// Backing field for WaitForServerKeys; false unless a caller sets it.
    /// </summary>
    protected bool WaitForServerKeysInternal;
    #endregion Protected fields
  }
}
