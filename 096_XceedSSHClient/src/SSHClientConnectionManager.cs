/*
 * Runs the client side of an SSH session. Connect gates on the connection state and opens the I/O.
 * It then uses the transport layer that CreateProtocolLayers stores, so that field must be set by
 * the time PerformConnect returns. Next it drives the first key exchange through this class's own
 * ISSHKeyExchangeProvider implementation and requests the user-auth service. Each Authenticate
 * overload wraps one authentication-layer call. A stream end or a transport Disconnected event is
 * sent to the thread pool and then into Disconnect, which raises the public Disconnected event
 * only when it actually ran.
 */
namespace Xceed.SSH.Client {
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Threading;

  using Xceed.SSH.Core;
  using Xceed.SSH.Protocols;

  public class SSHClientConnectionManager : SSHConnectionManager, ISSHKeyExchangeProvider {
    /// <summary>
    /// Set as the last step of CreateProtocolLayers and cleared by Disconnect; Connect dereferences
    /// it, and Disconnect writes reason data into it only while it is non-null.
    /// </summary>
    protected SSHTransportLayerProtocol TransportLayerInternal;

    /// <summary>
    /// When true, KeyExchange does not return until the transport layer signals
    /// NewKeysInstalledEvent, or throws once ReceivePayloadTimeout elapses.
    /// </summary>
    protected bool WaitForServerKeysInternal;
    /// <summary>
    /// Null is kept as a real value and forwarded as is; CreateProtocolLayers copies it to a newly
    /// created connection layer, and the setter pushes later changes to an existing one.
    /// </summary>
    protected bool? WaitForChannelCloseMessageInternal;

    public SSHClientConnectionManager( ISSHIOProvider ioProvider, ISSHProtocolProvider protocolProvider, ISSHUtilityManager utilityManager )
      : base( ioProvider, protocolProvider, utilityManager ) {
      // Registers this instance as its own key-exchange provider; Connect also calls the explicit
      // implementation directly for the first exchange.
      KeyExchangeProvider = this;
    }

    /// <summary>
    /// Raised on a thread-pool thread by OnDisconnectedThread, and only when the Disconnect call
    /// made there returned true.
    /// </summary>
    public event SSHTransportLayerProtocol.DisconnectedEventHandler Disconnected;
    

    public bool WaitForServerKeys {
      get {
        return WaitForServerKeysInternal;
      }

      set {
        WaitForServerKeysInternal = value;
      }
    }

    public bool? WaitForChannelCloseMessage {
      get {
        return WaitForChannelCloseMessageInternal;
      }

      set {
        WaitForChannelCloseMessageInternal = value;

        // The null check covers a setter call made before the layers exist; the stored value is
        // then applied by CreateProtocolLayers.
        SSHConnectionProtocol connectionProtocol = this.ProtocolManagerInternal.GetProtocol<SSHConnectionProtocol>( false );
        if( connectionProtocol != null ) {
          connectionProtocol.WaitForChannelCloseMessage = value;
        }
      }
    }

    #region ISSHKeyExchangeProvider Members

    /// <summary>
    /// Runs one key exchange. It negotiates algorithms, derives IVs and keys, and switches outgoing
    /// traffic to the new client-to-server set at once. The server-to-client set is staged on the
    /// transport layer rather than installed here. The null payload that Connect passes is cast and
    /// forwarded unchanged. For the duration the state is KeyExchanging, and the previous state is
    /// restored in every outcome.
    /// </summary>
    void ISSHKeyExchangeProvider.KeyExchange( SSHPacketPayload serverKeyExchangeInitialization ) {
      byte[] sharedSecret;
      byte[] exchangeHash;
      ISSHKeyExchangeAlgorithm newKeyExchangeAlgorithm;
      ISSHPublicKeyAlgorithm newPublicKeyAlgorithm;
      ISSHEncryptionAlgorithm newEncryptionAlgorithmClientToServer;
      ISSHEncryptionAlgorithm newEncryptionAlgorithmServerToClient;
      ISSHDataIntegrityAlgorithm newDataIntegrityAlgorithmClientToServer;
      ISSHDataIntegrityAlgorithm newDataIntegrityAlgorithmServerToClient;
      ISSHCompressionAlgorithm newCompressionAlgorithmClientToServer;
      ISSHCompressionAlgorithm newCompressionAlgorithmServerToClient;

      // Read and replaced inside one lock so no other state change can slip in between saving the
      // old state and entering KeyExchanging.
      SSHConnectionManager.States currentState;
      lock( this.SynchronizingLock ) {
        currentState = this.StateInternal;
        this.StateInternal = SSHConnectionManager.States.KeyExchanging;
      }

      try {
        this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.KeyExchange() initiating key exchange" );

        KeyExchangeInitializationPayload keyExchangeInitialization = ( KeyExchangeInitializationPayload )serverKeyExchangeInitialization;

        SSHTransportLayerProtocol transprotLayer = this.ProtocolManagerInternal.GetProtocol<SSHTransportLayerProtocol>( true );

        // Pending server-to-client values from an earlier exchange are cleared first, so stale
        // keys are not left staged while this exchange runs.
        lock( transprotLayer.NewKeysLock ) {
          transprotLayer.NewEncryptionAlgorithmServerToClient = null;
          transprotLayer.NewDataIntegrityAlgorithmServerToClient = null;
          transprotLayer.NewCompressionAlgorithmServerToClient = null;

          transprotLayer.NewEncryptionIVServerToClient = null;
          transprotLayer.NewEncryptionKeyServerToClient = null;
          transprotLayer.NewIntegrityKeyServerToClient = null;
        }

        try {
          // Negotiates from the key exchange initialization payload and returns the shared secret,
          // the exchange hash and the eight negotiated algorithms.
          transprotLayer.KeyExchange(
              keyExchangeInitialization,
              out sharedSecret,
              out exchangeHash,
              out newKeyExchangeAlgorithm,
              out newPublicKeyAlgorithm,
              out newEncryptionAlgorithmClientToServer,
              out newEncryptionAlgorithmServerToClient,
              out newDataIntegrityAlgorithmClientToServer,
              out newDataIntegrityAlgorithmServerToClient,
              out newCompressionAlgorithmClientToServer,
              out newCompressionAlgorithmServerToClient );

          this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.KeyExchange() key exchange completed:\r\n  - key exchange: {0}\r\n  - public key: {1}\r\n  - encryption client to server: {2}\r\n  - encryption server to client: {3}\r\n  - mac client to server: {4}\r\n  - mac server to client: {5}\r\n  - compression client to server: {6}\r\n  - compression server to client: {7}",
              newKeyExchangeAlgorithm.GetType().Name,
              newPublicKeyAlgorithm.GetType().Name,
              newEncryptionAlgorithmClientToServer.GetType().Name,
              newEncryptionAlgorithmServerToClient.GetType().Name,
              newDataIntegrityAlgorithmClientToServer.GetType().Name,
              newDataIntegrityAlgorithmServerToClient.GetType().Name,
              newCompressionAlgorithmClientToServer.GetType().Name,
              newCompressionAlgorithmServerToClient.GetType().Name );

          // Only the first exchange sets the session identifier; later re-keys derive keys from
          // their own exchange hash but keep the original identifier.
          if( this.SessionIdentifier == null ) {
            this.SessionIdentifier = exchangeHash;
          }

          byte[] sessionIdentifier = this.SessionIdentifier;

          byte[] aIV;
          byte[] bIV;
          byte[] aEncryptionKey;
          byte[] bEncryptionKey;
          byte[] aIntegrityKey;
          byte[] bIntegrityKey;
          // The a-prefixed outputs feed the client-to-server direction and the b-prefixed outputs
          // the server-to-client direction, as the two hand-offs below show.
          transprotLayer.DeriveKeys(
              sharedSecret,
              exchangeHash,
              sessionIdentifier,
              newKeyExchangeAlgorithm,
              out aIV,
              out bIV,
              out aEncryptionKey,
              out bEncryptionKey,
              out aIntegrityKey,
              out bIntegrityKey );

          // Outgoing packets switch to the new algorithms and keys immediately through the packet
          // I/O manager.
          transprotLayer.UseNewKeysClientToServer(
              this.PacketIOManagerInternal,
              sharedSecret,
              exchangeHash,
              newKeyExchangeAlgorithm,
              newPublicKeyAlgorithm,
              newEncryptionAlgorithmClientToServer,
              newDataIntegrityAlgorithmClientToServer,
              newCompressionAlgorithmClientToServer,
              aIV,
              aEncryptionKey,
              aIntegrityKey );

          // Published under the same lock used for the clearing above, so the server-to-client
          // fields are replaced together.
          lock( transprotLayer.NewKeysLock ) {
            transprotLayer.NewEncryptionAlgorithmServerToClient = newEncryptionAlgorithmServerToClient;
            transprotLayer.NewDataIntegrityAlgorithmServerToClient = newDataIntegrityAlgorithmServerToClient;
            transprotLayer.NewCompressionAlgorithmServerToClient = newCompressionAlgorithmServerToClient;

            transprotLayer.NewEncryptionIVServerToClient = bIV;
            transprotLayer.NewEncryptionKeyServerToClient = bEncryptionKey;
            transprotLayer.NewIntegrityKeyServerToClient = bIntegrityKey;
          }

        } finally {
          // Set even when the exchange failed, so anything waiting on this event is released
          // instead of blocking; after an early failure it finds the staged fields still null.
          EventWaitHandle newKeysReceivedEvent = transprotLayer.NewKeysReceivedEvent;
          if( newKeysReceivedEvent != null ) {
            newKeysReceivedEvent.Set();
          }
        }

        // Optional rendezvous with the incoming side: for example, with a ReceivePayloadTimeout of
        // 30000 this blocks at most 30000 milliseconds for NewKeysInstalledEvent before throwing
        // SSHTimeoutException.
        if( WaitForServerKeysInternal ) {
          base.TraceWriter.WriteLine( "SSHClientConnectionManager.KeyExchange() waiting for new server keys to be installed" );

          int timeout = this.ReceivePayloadTimeout;
          if( !transprotLayer.NewKeysInstalledEvent.WaitOne( timeout ) ) {
            string message = "SSHClientConnectionManager.KeyExchange()  timed out waiting for new server keys to be installed";
            base.TraceWriter.WriteLine( message );
            throw new SSHTimeoutException( timeout, message );
          }
        }

      } catch( SSHKeyExchangeException ) {
        // These three exception types are rethrown with their type intact; any other exception is
        // wrapped in SSHKeyExchangeException with the original as its inner exception.
        throw;
      } catch( RejectedSSHHostKeyException ) {
        throw;
      } catch( SSHInvalidSignatureException ) {
        throw;
      } catch( Exception ex ) {
        throw new SSHKeyExchangeException( "An error occurred during key exchange. See the inner exception for details.", ex );
      } finally {
        // Restores the state saved on entry whether the exchange succeeded, timed out or failed.
        this.RevertState( currentState );
      }
    }

    #endregion ISSHKeyExchangeProvider Members

    /// <summary>
    /// Stacks transport at the bottom, authentication on transport and connection on
    /// authentication. It then calls OnProtocolLayersCreated to wire events and publishes the
    /// transport layer last. Subclasses can supply a different protocol manager through
    /// OnCreatingProtocolLayers.
    /// </summary>
    public void CreateProtocolLayers() {
      SSHProtocolManager protocolManager = this.OnCreatingProtocolLayers();

      SSHTransportLayerProtocol transportLayer = protocolManager.LayerProtocol<SSHTransportLayerProtocol>( null, false );
      SSHAuthenticationProtocol authenticationLayer = protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayer, false );

      SSHConnectionProtocol connectionLayer = protocolManager.LayerProtocol<SSHConnectionProtocol>( authenticationLayer, false );
      // Applies any WaitForChannelCloseMessage value that was set before the layers existed.
      connectionLayer.WaitForChannelCloseMessage = this.WaitForChannelCloseMessageInternal;

      this.OnProtocolLayersCreated( protocolManager );

      // Assigned last, so the field is not updated if any layering step throws.
      this.TransportLayerInternal = transportLayer;
    }

    /// <summary>
    /// Returns false at once when the current state does not allow connecting. Otherwise it runs
    /// the handshake up to the user-auth service request. The value returned is whatever
    /// EndConnectingState reports. A false result, including one left by an exception, triggers a
    /// local Disconnect before the method returns or rethrows.
    /// </summary>
    public bool Connect() {
      bool success = false;
      if( !this.TryStartConnectState() ) {
        this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Connect() denied. State: {0}", this.StateInternal );
        return success;
      }

      DateTime startedAt = DateTime.Now;
      TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Connect() starting at {0}", startedAt );

      // Reason data for the local disconnect in the finally block; only a key exchange failure
      // changes the reason code.
      int disconnectReasonCode = ( int )SSHDisconnectReason.ByApplication;
      string disconnectDescription = "Connect() failed";
      string disconnectLanguageTag = string.Empty;

      try {
        // Wired before PerformConnect so a stream end during the handshake also reaches the
        // handler; Disconnect unwires it.
        this.PacketIOManagerInternal.PacketStreamEnded += this.OnPacketIOManagerPacketStreamEnded;

        // Creates the streams, create/initialize I/O layers and initialize
        // with minimum setting for connection.
        this.PerformConnect();

        SSHTransportLayerProtocol transportLayer = this.TransportLayerInternal;

        // The transport handshake comes first, then the first key exchange runs synchronously with
        // a null payload.
        transportLayer.Connect( this );
        ( ( ISSHKeyExchangeProvider )this ).KeyExchange( null );

        // Validate the authentication protocol is acquired
        this.ProtocolManagerInternal.GetProtocol<SSHAuthenticationProtocol>( true, true );

        // Only requests the service; authentication itself is left to one of the Authenticate
        // overloads.
        transportLayer.RequestService( "ssh-userauth" );

        // At this point, the connection is established.
        success = true;

      } catch( SSHKeyExchangeException ) {
        // Reported as a key exchange failure in the disconnect below; the exception still
        // propagates afterwards.
        disconnectReasonCode = ( int )SSHDisconnectReason.KeyExchangeFailed;
        throw;

      } finally {
        // Runs on success and on every exception path, and decides whether the connection is torn
        // down.
        success = this.EndConnectingState( success );

        // Terminate connection and unwire from I/O.
        if( !success ) {
          // A local disconnect (remote false), so the reason code and description are copied into
          // the transport layer.
          this.Disconnect( false, disconnectReasonCode, disconnectDescription, disconnectLanguageTag );
        }
      }

      return success;
    }

    /// <summary>
    /// Entry is gated by TryStartDisconnectState. When the state refuses it, the method returns
    /// false and changes nothing. Otherwise it unwires the stream-end handler, records reason data
    /// and drops the transport reference. It then closes the I/O and returns true even if
    /// PerformDisconnect threw.
    /// </summary>
    public bool Disconnect( bool remote, int reasonCode, string description, string languageTag ) {
      bool result = false;

      bool validState = this.TryStartDisconnectState();
      if( !validState ) {
        this.TraceWriterInternal.WriteLine(
            "SSHClientConnectionManager.Disconnect() denied. State: {3}. Remote: {0} Reason: {1}/{2}",
            remote,
            reasonCode,
            description,
            this.StateInternal );
        return result;
      }

      TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Disconnect() starting. Remote: {0} Reason: {1}/{2}", remote, reasonCode, description );

      try {
        // Removed first, so the stream ending during this teardown does not queue a further
        // disconnect.
        this.PacketIOManagerInternal.PacketStreamEnded -= this.OnPacketIOManagerPacketStreamEnded;

        if( this.TransportLayerInternal != null ) {
          // A remote disconnect has no local reason to report, so the transport's reason fields
          // are reset; the arguments still appear in the trace above.
          if( remote ) {
            this.TransportLayerInternal.DisconnectReasonCode = 0;
            this.TransportLayerInternal.DisconnectDescription = string.Empty;
            this.TransportLayerInternal.DisconnectLanguageTag = string.Empty;
          } else {
            this.TransportLayerInternal.DisconnectReasonCode = reasonCode;
            this.TransportLayerInternal.DisconnectDescription = description;
            this.TransportLayerInternal.DisconnectLanguageTag = languageTag;
          }
        }

        // Dropped before the I/O teardown; a later Connect needs it set again by
        // CreateProtocolLayers.
        this.TransportLayerInternal = null;
        // Stops & unwires IO protocol layer from PacketIOManager
        try {
          // Closes the connection
          this.PerformDisconnect( validState );
        } catch( Exception ex ) {
          // When disconnecting from the server, the socket on the server
          // might already be disconnected, since all messages are queued 
          // asynchronously and the servers can quickly close the socket.
          // IF this is true, for the client, this is not an error, because the connection to the server
          // has just been successfully ended.
          TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Disconnect(): PerformDisconnect() threw an exception but it can be safely ignored. Client will still disconnect. Exception log is below." );
          //Log exception
          TraceWriterInternal.WriteLine( "  {0}: {1}\n{2}", ex.GetType().FullName, ex.Message, ex.StackTrace );

          // Walks the whole inner-exception chain so nested causes also reach the trace.
          ex = ex.InnerException;
          while( ex != null ) {
            TraceWriterInternal.WriteLine( "  Inner exception: {0}: {1}\n{2}", ex.GetType().FullName, ex.Message, ex.StackTrace );

            ex = ex.InnerException;
          }
        }

        // Reached whether or not PerformDisconnect threw, since that exception is logged and
        // swallowed above.
        result = true;
      } finally {
        //Log
        this.EndDisconnectingState();
        DateTime stoppedAt = DateTime.Now;
        this.TraceWriterInternal.WriteLine( "SSHClientConnectionManager.Disconnect() completed at {0} with {1} result", stoppedAt, result );
      }

      return result;
    }

    /// <summary>
    /// Password authentication. All overloads share one pattern: call OnAuthenticateStarting, layer
    /// authentication on transport, delegate to it, and call OnAuthenticateEnded with the success
    /// flag in every outcome. A disconnection or timeout triggers a Disconnect marked remote with
    /// ConnectionLost, which clears the transport's reason fields, and the original exception is
    /// rethrown.
    /// </summary>
    public virtual void Authenticate( string serviceName, string userName, string password ) {
      bool success = false;

      this.OnAuthenticateStarting();

      try {
        SSHProtocolManager protocolManager = this.ProtocolManager;
        // Here the transport lookup sits inside the try, so its failure still reaches
        // OnAuthenticateEnded(false); the other overloads look it up before
        // OnAuthenticateStarting.
        ISSHTransportLayerProtocol transportLayer = protocolManager.GetProtocol<ISSHTransportLayerProtocol>( true );

        SSHAuthenticationProtocol authenticationLayer = protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayer, true );
        authenticationLayer.Authenticate( serviceName, userName, password );

        success = true;
      } catch( SSHDisconnectedException ) {
        this.Disconnect( true, ( int )SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), the remore host closed the connection.", "en" );
        throw;
      } catch( SSHTimeoutException ) {
        this.Disconnect( true, ( int )SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), a timeout occurred.", "en" );
        throw;
      } finally {
        OnAuthenticateEnded( success );
      }
    }

    /// <summary>
    /// Public-key authentication; the transport layer's PublicKeyAlgorithmFactory is handed to the
    /// authentication layer together with the key data. A missing transport layer throws before
    /// either hook runs.
    /// </summary>
    public virtual void Authenticate( string serviceName, string userName, ISSHPublicKeyAuthenticationData publicKeyAuthenticationData ) {
      SSHProtocolManager protocolManager = this.ProtocolManager;
      ISSHTransportLayerProtocol transportLayer = protocolManager.GetProtocol<ISSHTransportLayerProtocol>( true );

      bool success = false;

      this.OnAuthenticateStarting();

      try {
        SSHAuthenticationProtocol authenticationLayer = protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayer, true );
        ISSHPublicKeyAlgorithmFactory publicKeyAlgorithmFactory = transportLayer.PublicKeyAlgorithmFactory;

        authenticationLayer.Authenticate( serviceName, userName, publicKeyAlgorithmFactory, publicKeyAuthenticationData );

        success = true;
      } catch( SSHDisconnectedException ) {
        this.Disconnect( true, ( int )SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), the remore host closed the connection.", "en" );
        throw;
      } catch( SSHTimeoutException ) {
        this.Disconnect( true, ( int )SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), a timeout occurred.", "en" );
        throw;
      } finally {
        OnAuthenticateEnded( success );
      }
    }

    /// <summary>
    /// Keyboard-interactive authentication: the caller's handler is adapted to the protocol-level
    /// delegate, and a null handler is passed on as null.
    /// </summary>
    public virtual void Authenticate( string serviceName, string userName, KeyBoardInteractiveAuthenticationHandler keyBoardInteractiveAuthenticationHandler ) {
      SSHProtocolManager protocolManager = this.ProtocolManager;
      ISSHTransportLayerProtocol transportLayer = protocolManager.GetProtocol<ISSHTransportLayerProtocol>( true );

      bool success = false;

      this.OnAuthenticateStarting();

      try {
        SSHAuthenticationProtocol authenticationLayer = protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayer, true );

        SSHAuthenticationProtocol.KeyBoardInteractiveAuthenticationHandler authenticationHandler = null;
        if( keyBoardInteractiveAuthenticationHandler != null ) {
          // Copies each prompt, echo flag and existing response into a KeyboardInteractiveRequest,
          // lets the caller fill in Response, then copies the answers back in the same order. For
          // example, with NumPrompts 2, Responses[0] and [1] are overwritten. Prompts, Echoes and
          // Responses must each hold at least NumPrompts entries.
          authenticationHandler = delegate( string _userName, UserAuthenticationKeyboardInteractiveInfoRequestPayload requestPayload, UserAuthenticationKeyboardInteractiveInfoResponsePayload responsePayload ) {
            int promptCount = requestPayload.NumPrompts;
            KeyboardInteractiveRequest[] requests = new KeyboardInteractiveRequest[promptCount];
            for( int index = 0; index < promptCount; index++ ) {
              requests[index] = new KeyboardInteractiveRequest( requestPayload.Prompts[index], requestPayload.Echoes[index], responsePayload.Responses[index] );
            }

            keyBoardInteractiveAuthenticationHandler(
                _userName,
                requestPayload.Name,
                requestPayload.Instruction,
                requestPayload.LanguageTag,
                requests );

            for( int index = 0; index < promptCount; index++ ) {
              responsePayload.Responses[index] = requests[index].Response;
            }
          };
        }

        // The cast selects the overload taking an IList<string>, which is passed as null.
        authenticationLayer.Authenticate( serviceName, userName, ( IList<string> )null, authenticationHandler );

        success = true;
      } catch( SSHDisconnectedException ) {
        this.Disconnect( true, ( int )SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), the remore host closed the connection.", "en" );
        throw;
      } catch( SSHTimeoutException ) {
        this.Disconnect( true, ( int )SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), a timeout occurred.", "en" );
        throw;
      } finally {
        OnAuthenticateEnded( success );
      }
    }

    /// <summary>
    /// Authenticates with only a service and user name, with the same hooks and disconnect handling
    /// as the other overloads.
    /// </summary>
    public virtual void Authenticate( string serviceName, string userName ) {
      SSHProtocolManager protocolManager = this.ProtocolManager;
      ISSHTransportLayerProtocol transportLayer = protocolManager.GetProtocol<ISSHTransportLayerProtocol>( true );

      bool success = false;

      this.OnAuthenticateStarting();

      try {
        SSHAuthenticationProtocol authenticationLayer = protocolManager.LayerProtocol<SSHAuthenticationProtocol>( transportLayer, true );
        authenticationLayer.Authenticate( serviceName, userName );

        success = true;
      } catch( SSHDisconnectedException ) {
        this.Disconnect( true, ( int )SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), the remore host closed the connection.", "en" );
        throw;
      } catch( SSHTimeoutException ) {
        this.Disconnect( true, ( int )SSHDisconnectReason.ConnectionLost, "During a call to Authenticate(), a timeout occurred.", "en" );
        throw;
      } finally {
        OnAuthenticateEnded( success );
      }
    }

    /// <summary>
    /// Turns an end of the packet stream into a remote ConnectionLost disconnect, queued to the
    /// thread pool so the teardown runs off the thread that raised the event.
    /// </summary>
    private void OnPacketIOManagerPacketStreamEnded() {
      DisconnectedEventArgs args = new DisconnectedEventArgs(
          true,
          SSHDisconnectReason.ConnectionLost,
          "I/O connection closed by remote host",
          string.Empty );

      ThreadPool.QueueUserWorkItem( new WaitCallback( this.OnDisconnectedThread ), args );
    }

    /// <summary>
    /// Handler for the transport layer's Disconnected event, wired in OnProtocolLayersCreated; it
    /// also hands the work to the thread pool.
    /// </summary>
    protected virtual void OnDisconnected( bool remote, int reasonCode, string description, string languageTag ) {
      DisconnectedEventArgs args = new DisconnectedEventArgs( remote, ( SSHDisconnectReason )reasonCode, description, languageTag );
      ThreadPool.QueueUserWorkItem( new WaitCallback( this.OnDisconnectedThread ), args );
    }

    /// <summary>
    /// Raises Disconnected only when Disconnect returned true, so a disconnect the state refuses
    /// raises nothing. All exceptions, including subscriber exceptions, are swallowed, because an
    /// unhandled exception on a pool thread would end the process.
    /// </summary>
    private void OnDisconnectedThread( object state ) {
      try {
        DisconnectedEventArgs args = ( DisconnectedEventArgs )state;

        bool remote = args.RemoteDisconnection;
        int reasonCode = ( int )args.DisconnectReason;
        string description = args.Description;
        string languageTag = args.LanguageTag;

        // Manage disconnect.      
        if( this.Disconnect( remote, reasonCode, description, languageTag ) ) {
          // Propagate event.
          if( this.Disconnected != null ) {
            this.Disconnected( remote, reasonCode, description, languageTag );
          }
        }
      } catch {
      }
    }

    /// <summary>
    /// Extension point choosing the manager that receives the layers; the default reuses
    /// ProtocolManagerInternal.
    /// </summary>
    protected virtual SSHProtocolManager OnCreatingProtocolLayers() {
      return this.ProtocolManagerInternal;
    }

    /// <summary>
    /// Routes the transport layer's Disconnected event through OnDisconnected; an override that
    /// skips this call loses that routing.
    /// </summary>
    protected virtual void OnProtocolLayersCreated( SSHProtocolManager protocolManager ) {
      protocolManager.GetProtocol<SSHTransportLayerProtocol>( true ).Disconnected += this.OnDisconnected;
    }


  }
}
