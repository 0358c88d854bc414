/*
 * Tracks the lifecycle of one SSH client connection as a state value guarded by a single lock, and
 * holds what a session needs: the IO, protocol and packet managers, a trace writer, sequence
 * number generators, the session identifier and the algorithm preference lists. The connect
 * helpers form a sequence: TryStartConnectState moves NotConnected to Connecting, PerformConnect
 * connects the IO manager and then the protocol manager, and EndConnectingState promotes
 * Connecting to Connected. Disconnecting mirrors this with TryStartDisconnectState,
 * PerformDisconnect and EndDisconnectingState, which stop the protocol manager before the IO
 * manager. Authentication is bracketed by OnAuthenticateStarting and OnAuthenticateEnded, which
 * move Connected to Authenticating and back.
 */
using System;

namespace Xceed.SSH.Core
{
  public class SSHConnectionManager
  {
    #region Delegates
    #endregion

    #region Public Enums
    /// <summary>
    /// The values are ordered so that a single comparison, as in RevertState, can treat every state
    /// from Connecting (2) upward as an active connection attempt or session.
    /// </summary>
    public enum States
    {
      NotConnected = 0,
      Disconnecting = 1,
      Connecting = 2,
      Identifying = 3,
      KeyExchange = 4,
      /// <summary>
      /// Alias of KeyExchange: both names share the value 4, so a state holding one compares equal
      /// to the other.
      /// </summary>
      KeyExchanging = KeyExchange,
      Authenticating = 5,
      Connected = 6
    }
    #endregion

    #region Public Constants
    /// <summary>
    /// In milliseconds: 30 * 1000 = 30000.
    /// </summary>
    public const int DefaultReceivePayloadTimeout = 30 * 1000; // 30 seconds.
    #endregion

    #region Public Properties

    #region SynchronizingLock Property
    /// <summary>
    /// Exposes the object the state methods lock on, so derived classes can make their own steps
    /// atomic with state changes.
    /// </summary>
    protected object SynchronizingLock
    {
      get
      {
        return (m_lock);
      }
    }

    #endregion

    #region State Property

    public States State
    {
      get
      {
        return (StateInternal);
      }
    }

    #endregion

    #region Connected Property

    /// <summary>
    /// True for every state from Connecting through Connected, not only Connected. For example, it
    /// is already true while Authenticating or during key exchange, and false once Disconnecting.
    /// </summary>
    public bool Connected
    {
      get
      {
        return (this.CanDisconnect());
      }
    }

    #endregion

    #region Authenticated Property

    /// <summary>
    /// Set by a successful OnAuthenticateEnded and cleared again by PerformDisconnect and
    /// EndDisconnectingState.
    /// </summary>
    public bool Authenticated
    {
      get
      {
        return (AuthenticatedInternal);
      }
      set
      {
        AuthenticatedInternal = value;
      }
    }

    #endregion

    #region PacketIOManager Property

    public SSHPacketIOManager PacketIOManager
    {
      get
      {
        return (PacketIOManagerInternal);
      }
    }

    #endregion

    #region IOManager Property

    public SSHIOManager IOManager
    {
      get
      {
        return (IOManagerInternal);
      }
    }

    #endregion

    #region ProtocolManager Property

    public SSHProtocolManager ProtocolManager
    {
      get
      {
        return (ProtocolManagerInternal);
      }
    }

    #endregion

    #region Proxy Property

    public ProxyClient Proxy
    {
      get
      {
        return (ProxyClientInternal);
      }
      set
      {
        ProxyClientInternal = value;
      }
    }

    #endregion

    #region UtilityManager Property

    public ISSHUtilityManager UtilityManager
    {
      get
      {
        return (UtilityManagerInternal);
      }
    }

    #endregion

    #region SendSequenceNumberGenerator Property

    /// <summary>
    /// PerformDisconnect resets this to null, so each new connection starts without a generator
    /// until one is assigned.
    /// </summary>
    public ISSHSequenceNumberGenerator SendSequenceNumberGenerator
    {
      get
      {
        return (SendSequenceNumberGeneratorInternal);
      }
      set
      {
        SendSequenceNumberGeneratorInternal = value;
      }
    }

    #endregion

    #region ReceiveSequenceNumberGenerator Property
    public ISSHSequenceNumberGenerator ReceiveSequenceNumberGenerator
    {
      get
      {
        return (ReceiveSequenceNumberGeneratorInternal);
      }
      set
      {
        ReceiveSequenceNumberGeneratorInternal = value;
      }
    }

    #endregion

    #region TraceWriter Property

    public ISSHTraceWriter TraceWriter
    {
      get
      {
        return (TraceWriterInternal);
      }
    }

    #endregion

    #region ExternalTraceWriter Property

    /// <summary>
    /// Forwards to the trace writer made in the constructor, which this class never replaces, so
    /// these properties work before any connect.
    /// </summary>
    public System.IO.TextWriter ExternalTraceWriter
    {
      get
      {
        return (TraceWriterInternal.ExternalTextWriter);
      }
      set
      {
        TraceWriterInternal.ExternalTextWriter = value;
      }
    }

    #endregion

    #region TraceWriterTimestamp Properties

    public string TraceWriterTimestampFormat
    {
      get { return TraceWriterInternal.TimestampFormat; }
      set { TraceWriterInternal.TimestampFormat = value; }
    }

    public IFormatProvider TraceWriterTimestampFormatProvider
    {
      get { return TraceWriterInternal.TimestampFormatProvider; }
      set { TraceWriterInternal.TimestampFormatProvider = value; }
    }

    public bool TraceWriterTimestampUTC
    {
      get { return TraceWriterInternal.TimestampUTC; }
      set { TraceWriterInternal.TimestampUTC = value; }
    }

    #endregion

    #region KeyExchangeProvider Property
    public ISSHKeyExchangeProvider KeyExchangeProvider
    {
      get
      {
        return (KeyExchangeProviderInternal);
      }
      set
      {
        KeyExchangeProviderInternal = value;
      }
    }
    #endregion

    #region SessionIdentifier Property
    /// <summary>
    /// Stores and returns the array reference itself, with no copy, so changing the array's
    /// contents changes the stored identifier. PerformDisconnect resets it to null.
    /// </summary>
    public byte[] SessionIdentifier
    {
      get
      {
        return (SessionIdentifierInternal);
      }
      set
      {
        SessionIdentifierInternal = value;
      }
    }
    #endregion

    #region ReceivePayloadTimeout Property
    public int ReceivePayloadTimeout
    {
      get
      {
        return (ReceivePayloadTimeoutInternal);
      }
      set
      {
        // Every value of zero or less is stored as -1, the value of Timeout.Infinite. For example,
        // 0 and -500 both become -1, while 15000 is kept.
        if (value <= 0)
          value = -1;

        ReceivePayloadTimeoutInternal = value;
      }
    }
    #endregion

    #region KeyExchangeAlgorithmList Property

    /// <summary>
    /// Each list starts from the defaults set in the constructor, and assigning replaces the whole
    /// list object.
    /// </summary>
    public SSHAlgorithmList KeyExchangeAlgorithmList
    {
      get
      {
        return (KeyExchangeAlgorithmListInternal);
      }
      set
      {
        KeyExchangeAlgorithmListInternal = value;
      }
    }

    #endregion

    #region PublicKeyAlgorithmList Property

    public SSHAlgorithmList PublicKeyAlgorithmList
    {
      get
      {
        return (PublicKeyAlgorithmListInternal);
      }
      set
      {
        PublicKeyAlgorithmListInternal = value;
      }
    }

    #endregion

    #region EncryptionAlgorithmListClientToServer Property

    public SSHAlgorithmList EncryptionAlgorithmListClientToServer
    {
      get
      {
        return (this.EncryptionAlgorithmListClientToServerInternal);
      }
      set
      {
        this.EncryptionAlgorithmListClientToServerInternal = value;
      }
    }

    #endregion

    #region EncryptionAlgorithmListServerToClient Property

    public SSHAlgorithmList EncryptionAlgorithmListServerToClient
    {
      get
      {
        return (EncryptionAlgorithmListServerToClientInternal);
      }
      set
      {
        EncryptionAlgorithmListServerToClientInternal = value;
      }
    }

    #endregion

    #region DataIntegrityAlgorithmListClientToServer Property

    public SSHAlgorithmList DataIntegrityAlgorithmListClientToServer
    {
      get
      {
        return (DataIntegrityAlgorithmListClientToServerInternal);
      }
      set
      {
        DataIntegrityAlgorithmListClientToServerInternal = value;
      }
    }

    #endregion

    #region DataIntegrityAlgorithmListServerToClient Property

    public SSHAlgorithmList DataIntegrityAlgorithmListServerToClient
    {
      get
      {
        return (DataIntegrityAlgorithmListServerToClientInternal);
      }
      set
      {
        DataIntegrityAlgorithmListServerToClientInternal = value;
      }
    }

    #endregion

    #region CompressionAlgorithmListClientToServer Property

    public SSHAlgorithmList CompressionAlgorithmListClientToServer
    {
      get
      {
        return (CompressionAlgorithmListClientToServerInternal);
      }
      set
      {
        CompressionAlgorithmListClientToServerInternal = value;
      }
    }

    #endregion

    #region CompressionAlgorithmListServerToClient Property

    public SSHAlgorithmList CompressionAlgorithmListServerToClient
    {
      get
      {
        return (CompressionAlgorithmListServerToClientInternal);
      }
      set
      {
        CompressionAlgorithmListServerToClientInternal = value;
      }
    }

    #endregion

    #region LanguagesListClientToServer Property

    /// <summary>
    /// The language lists start empty, unlike the algorithm lists.
    /// </summary>
    public SSHAlgorithmList LanguagesListClientToServer
    {
      get
      {
        return (LanguagesListClientToServerInternal);
      }
      set
      {
        LanguagesListClientToServerInternal = value;
      }
    }

    #endregion

    #region LanguagesListServerToClient Property

    public SSHAlgorithmList LanguagesListServerToClient
    {
      get
      {
        return (LanguagesListServerToClientInternal);
      }
      set
      {
        LanguagesListServerToClientInternal = value;
      }
    }

    #endregion
    #endregion

    #region Public Methods

    /// <summary>
    /// Builds every collaborator eagerly, so the managers, trace writer and lists are not null
    /// after construction unless a setter or derived class replaces them; the state starts as
    /// NotConnected from its field initializer. A null utilityManager is replaced by
    /// DefaultSSHUtilityManager, while ioProvider and protocolProvider are passed on unchecked.
    /// </summary>
    public SSHConnectionManager(ISSHIOProvider ioProvider, ISSHProtocolProvider protocolProvider, ISSHUtilityManager utilityManager)
    {
      m_lock = new object();

      if (utilityManager == null)
        utilityManager = new DefaultSSHUtilityManager();

      this.UtilityManagerInternal = utilityManager;
      this.IOManagerInternal = new SSHIOManager(this, ioProvider);
      this.ProtocolManagerInternal = new SSHProtocolManager(protocolProvider);
      this.PacketIOManagerInternal = new SSHPacketIOManager();
      // Created with a null argument; ExternalTraceWriter can attach an output writer later.
      this.TraceWriterInternal = new DefaultSSHTraceWriter(null);

      this.ReceivePayloadTimeoutInternal = SSHConnectionManager.DefaultReceivePayloadTimeout;

      this.KeyExchangeAlgorithmListInternal = new SSHAlgorithmList(SSHKeyExchangeMethods.DefaultKeyExchangeMethods);
      this.PublicKeyAlgorithmListInternal = new SSHAlgorithmList(SSHPublicKeyMethods.DefaultPublicKeyAlgorithms);
      this.EncryptionAlgorithmListClientToServerInternal = new SSHAlgorithmList(SSHEncryptionMethods.DefaultEncryptionMethodsClientToServer);
      this.EncryptionAlgorithmListServerToClientInternal = new SSHAlgorithmList(SSHEncryptionMethods.DefaultEncryptionMethodsServerToClient);
      this.DataIntegrityAlgorithmListClientToServerInternal = new SSHAlgorithmList(SSHDataIntegrityMethods.DefaultDataIntegrityMethodsClientToServer);
      this.DataIntegrityAlgorithmListServerToClientInternal = new SSHAlgorithmList(SSHDataIntegrityMethods.DefaultDataIntegrityMethodsServerToClient);
      this.CompressionAlgorithmListClientToServerInternal = new SSHAlgorithmList(SSHCompressionMethods.DefaultCompressionMethodsClientToServer);
      this.CompressionAlgorithmListServerToClientInternal = new SSHAlgorithmList(SSHCompressionMethods.DefaultCompressionMethodsServerToClient);
      this.LanguagesListClientToServerInternal = new SSHAlgorithmList();
      this.LanguagesListServerToClientInternal = new SSHAlgorithmList();
    }
    #endregion

    #region Protected Methods

    #region RevertState Method
    /// <summary>
    /// Restores oldState only when the current state is Connecting or later (values 2 to 6).
    /// NotConnected and Disconnecting are left alone, so a revert never undoes a disconnect already
    /// under way. For example, from Authenticating with oldState Connected the state returns to
    /// Connected, but from Disconnecting nothing changes.
    /// </summary>
    protected void RevertState(SSHConnectionManager.States oldState)
    {
      lock (m_lock)
      {
        if (this.StateInternal >= SSHConnectionManager.States.Connecting)
          this.StateInternal = oldState;
      }
    }
    #endregion

    #region Connect Helper Methods
    #region CanConnect Method
    /// <summary>
    /// Only NotConnected allows a connect, so a Disconnecting state must first be finished by
    /// EndDisconnectingState.
    /// </summary>
    public bool CanConnect()
    {
      bool canConnect;

      lock (m_lock)
      {
        canConnect = (StateInternal == States.NotConnected);
      }

      return canConnect;
    }
    #endregion

    #region TryStartConnectState Method
    protected bool TryStartConnectState()
    {
      bool canConnect;

      lock (m_lock)
      {
        // CanConnect takes m_lock again, which is allowed because C# locks are reentrant on the
        // same thread. Holding the outer lock makes the check and the move to Connecting one
        // atomic step, so two callers cannot both start connecting.
        canConnect = this.CanConnect();
        if (canConnect)
          StateInternal = States.Connecting;
      }

      return canConnect;
    }
    #endregion

    #region PerformConnect Method
    /// <summary>
    /// Runs without m_lock, so the state stays Connecting while the IO and protocol managers
    /// connect.
    /// </summary>
    protected void PerformConnect()
    {
      // WARNING: Every IConnectionContext.DoConnect() method should be EXCEPTION-FREE!
      // VERY IMPORTANT: The ProtocolManager.DoConnect() should always be called last since once the remote host starts talking, we will shortly
      // call the event handlers from the ProtocolManager.KeyExchangeCompleted() method, and these handlers to non-exception-free
      // operation (socket operations that could fail). We would rather catch those exceptions in the DoConnect()
      // methods and simply consider the connection as failed.
      IOManagerInternal.DoConnect(this);
      ProtocolManagerInternal.DoConnect(this);
    }
    #endregion

    #region EndConnectingState Method
    /// <summary>
    /// Returns true only when success is true and the state is still Connecting. If another thread
    /// has moved the state in the meantime, for example to Disconnecting, the caller's success is
    /// turned into false and the state is left as it is.
    /// </summary>
    protected bool EndConnectingState(bool success)
    {
      lock (m_lock)
      {
        if (success && (StateInternal == States.Connecting))
        {
          StateInternal = States.Connected;
        }
        else
        {
          success = false;
        }
      }

      return success;
    }
    #endregion
    #endregion

    #region Disconnect Helper Methods
    #region CanDisconnect Method
    /// <summary>
    /// Accepts the five active states from Connecting to Connected. NotConnected and Disconnecting
    /// both give false, so a second disconnect cannot start while one is in progress.
    /// </summary>
    public bool CanDisconnect()
    {
      bool canDisconnect;

      lock (m_lock)
      {
        States state = this.StateInternal;
        canDisconnect = ((state == States.Connecting) ||
          (state == States.Identifying) ||
          (state == States.KeyExchange) ||
          (state == States.Authenticating) ||
          (state == States.Connected));
      }

      return canDisconnect;
    }
    #endregion

    #region TryStartDisconnectState Method
    protected bool TryStartDisconnectState()
    {
      bool canDisconnect;

      lock (m_lock)
      {
        // The check and the move to Disconnecting share one lock hold, so only one caller wins the
        // transition.
        canDisconnect = this.CanDisconnect();
        if (canDisconnect)
          this.StateInternal = SSHConnectionManager.States.Disconnecting;
      }

      return canDisconnect;
    }
    #endregion

    #region PerformDisconnect Method
    /// <summary>
    /// Disconnecting is not among the states CanDisconnect accepts, so this overload tears nothing
    /// down once TryStartDisconnectState has run. The bool overload lets a caller pass the answer
    /// it got earlier instead.
    /// </summary>
    protected bool PerformDisconnect()
    {
      bool canDisconnect = this.CanDisconnect();

      return (this.PerformDisconnect(canDisconnect));
    }

    protected bool PerformDisconnect(bool canDisconnect)
    {
      if (canDisconnect)
      {
        // WARNING: Every IConnectionContext.DoDisconnect() method MUST be EXCEPTION-FREE!
        SessionIdentifierInternal = null;
        this.AuthenticatedInternal = false;
        this.SendSequenceNumberGeneratorInternal = null;
        this.ReceiveSequenceNumberGeneratorInternal = null;
        this.ProtocolManagerInternal.DoDisconnect();
        this.IOManagerInternal.DoDisconnect();
      }

      return (canDisconnect);
    }

    #endregion

    #region EndDisconnectingState Method
    /// <summary>
    /// Only Disconnecting moves to NotConnected. Any other state returns false and stays unchanged,
    /// so a second call returns false.
    /// </summary>
    protected bool EndDisconnectingState()
    {
      lock (m_lock)
      {
        // Go back to the 'NotConnected' state
        if (this.StateInternal == SSHConnectionManager.States.Disconnecting)
        {
          this.AuthenticatedInternal = false;
          this.StateInternal = SSHConnectionManager.States.NotConnected;

          return (true);
        }
        else
        {
          return (false);
        }
      }
    }
    #endregion
    #endregion

    #region PacketIOManager Helper Methods

    #region ConnectPacketIOManager Method
    /// <summary>
    /// Connects the packet manager to this instance's IO and protocol managers under m_lock,
    /// without checking the state. Returns the same instance the PacketIOManager property exposes.
    /// </summary>
    public SSHPacketIOManager ConnectPacketIOManager()
    {
      lock (m_lock)
      {
        this.PacketIOManagerInternal.DoConnect(this, this.IOManagerInternal, this.ProtocolManagerInternal);
      }

      return (this.PacketIOManagerInternal);
    }

    #endregion

    #region DisconnectPacketIOManager Method
    /// <summary>
    /// Runs under m_lock so it cannot overlap with ConnectPacketIOManager.
    /// </summary>
    public void DisconnectPacketIOManager()
    {
      lock (m_lock)
      {
        this.PacketIOManagerInternal.DoDisconnect();
      }
    }

    #endregion
    #endregion

    #region Authenticate Helper Methods
    #region OnAuthenticateStarting Method
    /// <summary>
    /// Both checks and the move to Authenticating happen under one lock hold, so two concurrent
    /// attempts cannot both pass. An already authenticated connection, or any state other than
    /// Connected, throws InvalidOperationException and leaves the state unchanged.
    /// </summary>
    public void OnAuthenticateStarting()
    {
      lock (m_lock)
      {
        if (AuthenticatedInternal == true)
          throw (new InvalidOperationException("The SSH connection is already authenticated."));

        if (StateInternal != States.Connected)
          throw (new InvalidOperationException(
            string.Format("The SSH connection needs to be in a 'connected' state in order to authenticate. It is currently in the {0} state", StateInternal)));

        StateInternal = States.Authenticating;
      }
    }
    #endregion

    #region OnAuthenticateEnded
    /// <summary>
    /// A failed attempt leaves the authenticated flag as it was. The state returns to Connected
    /// only if it is still Authenticating, so a disconnect begun during authentication is not
    /// overwritten.
    /// </summary>
    public void OnAuthenticateEnded(bool success)
    {
      lock (m_lock)
      {
        if (success)
        {
          AuthenticatedInternal = true;
        }

        // See if we are still in the 'Authenticating' state, and if so, revert back to the 'Connected' state
        if (this.StateInternal == States.Authenticating)
        {
          this.StateInternal = States.Connected;
        }
      }
    }
    #endregion
    #endregion

    #endregion

    #region Private Fields
    /// <summary>
    /// Read and changed under m_lock by the state helper methods.
    /// </summary>
    protected States StateInternal = States.NotConnected;
    /// <summary>
    /// Created once in the constructor and never replaced, so every lock in this class uses the
    /// same object.
    /// </summary>
    private object m_lock;
    protected bool AuthenticatedInternal = false;
    protected SSHIOManager IOManagerInternal;
    protected SSHPacketIOManager PacketIOManagerInternal;
    protected SSHProtocolManager ProtocolManagerInternal;
    protected ISSHUtilityManager UtilityManagerInternal;
    protected ISSHSequenceNumberGenerator SendSequenceNumberGeneratorInternal;
    protected ISSHSequenceNumberGenerator ReceiveSequenceNumberGeneratorInternal;
    protected ISSHKeyExchangeProvider KeyExchangeProviderInternal;
    protected ISSHTraceWriter TraceWriterInternal;
    protected byte[] SessionIdentifierInternal;
    protected int ReceivePayloadTimeoutInternal;
    protected ProxyClient ProxyClientInternal = null;
    protected SSHAlgorithmList KeyExchangeAlgorithmListInternal;
    protected SSHAlgorithmList PublicKeyAlgorithmListInternal;
    protected SSHAlgorithmList EncryptionAlgorithmListClientToServerInternal;
    protected SSHAlgorithmList EncryptionAlgorithmListServerToClientInternal;
    protected SSHAlgorithmList DataIntegrityAlgorithmListClientToServerInternal;
    protected SSHAlgorithmList DataIntegrityAlgorithmListServerToClientInternal;
    protected SSHAlgorithmList CompressionAlgorithmListClientToServerInternal;
    protected SSHAlgorithmList CompressionAlgorithmListServerToClientInternal;
    protected SSHAlgorithmList LanguagesListClientToServerInternal;
    protected SSHAlgorithmList LanguagesListServerToClientInternal;
    #endregion
  }
}
