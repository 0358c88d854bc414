/*
 * Holds the settings of a pooled FTP connection and the constructors that set them. Constructors
 * check and store either a host name and port or a server endpoint, plus optional credentials and
 * SSL/TLS settings, then register the default listing parsers. Most properties only store a field.
 * CreateConnection copies some settings onto each new FtpClient, and UpdateProperties copies
 * others each time a client is acquired, so the two kinds take effect at different times.
 * TransferMode, Proxy and ListingMethod refuse changes while idle clients sit in m_connections.
 * Setting LocalAddress disconnects the pooled clients.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;

namespace Xceed.Ftp
{
  public sealed partial class FtpConnection
    : IDisposable
  {
    #region Private Members

    private IPEndPoint m_localAddress;
    private IPEndPoint m_localDataAddress;
    private bool m_preAllocateStorage;
    private TextWriter m_traceWriter;
    private int m_keepAliveInterval;
    private bool m_useRemoteAddress;
    private bool m_clearCommandChannel;
    private FxpTransferPolicy m_fxpTransferPolicy;
    /// <summary>
    /// Lifetime of five minutes given to every cached folder listing by GetItemInfo and
    /// UpdateFolderInfo.
    /// </summary>
    private readonly static TimeSpan DefaultItemInfoDuration = new( 0, 5, 0 );

    /// <summary>
    /// Null when the connection was built from a host name; when set, CreateConnection connects to
    /// this endpoint and ignores m_hostName and m_port.
    /// </summary>
    private IPEndPoint m_serverAddress;
    private string m_hostName;
    private string m_userName;
    private string m_password;
    private TransferMode m_transferMode;
    private ListingMethod m_listingMethod;
    private ISynchronizeInvoke m_synchronizingObject;
    private bool m_sendTelnetInterruptSignal;
    private AuthenticationMethod m_authenticationMethod;
    private VerificationFlags m_verificationFlags;
    private Certificate m_clientCertificate;
    private bool m_implicitSsl;
    private ProxyClient m_proxy;
    private bool m_passiveTransfer = true;
    private FtpListingParserList m_listingParsers = new FtpListingParserList();
    private bool m_sendTypeCommand = true;
    private char m_serverFolderSeparator = '/';
    /// <summary>
    /// Must be zero or more; it is copied to each client, and no upper bound is enforced.
    /// </summary>
    private int m_timeout = 30;
    private RepresentationType m_defaultRepresentationType = RepresentationType.Binary;
    private Encoding m_encoding = Encoding.UTF8;
    private bool m_fxpPassiveTransfer = true;
    /// <summary>
    /// Zero passes the constructor range check. CreateConnection then lets the client pick its
    /// default port, or uses 990 for implicit SSL.
    /// </summary>
    private int m_port = 21;
    private DataChannelProtection m_dataChannelProtection = DataChannelProtection.Private;

    #endregion

    #region Private Connection-Related Members

    /// <summary>
    /// Set once by Dispose. CheckIfDisposed and ReleaseConnection read it under m_connectionsLock.
    /// </summary>
    private bool m_disposed;

    #endregion

    /// <summary>
    /// Checks the licence before any argument, so a missing licence throws even for valid input.
    /// Rejects a null or empty host, a port outside 0 to 65535, and null credentials. It then
    /// registers the four default listing parsers.
    /// </summary>
    public FtpConnection( string hostName, int port, string userName, string password )
    {
      Licenser.VerifyLicense( FeatureID.FileSystem );

      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      if( hostName.Length == 0 )
        throw new ArgumentException( "The hostName cannot be empty.", "hostName" );

      if( port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort )
        ThrowException.ThrowArgumentOutOfRangeException( "port", port, "The port is out of range." );

      if( userName == null )
        throw new ArgumentNullException( "userName" );

      if( password == null )
        throw new ArgumentNullException( "password" );

      m_hostName = hostName;
      m_port = port;
      m_userName = userName;
      m_password = password;

      InitParsers();
    }

    /// <summary>
    /// Uses port 21.
    /// </summary>
    public FtpConnection( string hostName, string userName, string password )
      : this( hostName, 21, userName, password )
    {
    }

    /// <summary>
    /// Leaves m_userName null, which makes CreateConnection call the argument-less client.Login().
    /// </summary>
    public FtpConnection( string hostName, int port )
    {
      Licenser.VerifyLicense( FeatureID.FileSystem );

      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      if( hostName.Length == 0 )
        throw new ArgumentException( "The hostName cannot be empty.", "hostName" );

      if( port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort )
        ThrowException.ThrowArgumentOutOfRangeException( "port", port, "The port is out of range." );

      m_hostName = hostName;
      m_port = port;

      InitParsers();
    }

    public FtpConnection( string hostName )
      : this( hostName, 21 )
    {
    }

    /// <summary>
    /// m_hostName stays null until UpdateProperties copies client.HostName after the first acquire,
    /// and m_port keeps 21 until then. The object cast makes the null test a plain reference
    /// comparison.
    /// </summary>
    public FtpConnection( IPEndPoint serverAddress, string userName, string password )
    {
      Licenser.VerifyLicense( FeatureID.FileSystem );


      if( (object) serverAddress == null )
        throw new ArgumentNullException( "serverAddress" );

      if( userName == null )
        throw new ArgumentNullException( "userName" );

      if( password == null )
        throw new ArgumentNullException( "password" );

      m_serverAddress = serverAddress;
      m_userName = userName;
      m_password = password;

      InitParsers();
    }

    /// <summary>
    /// Endpoint with no credentials, so login goes through client.Login() with no arguments.
    /// </summary>
    public FtpConnection( IPEndPoint serverAddress )
    {
      Licenser.VerifyLicense( FeatureID.FileSystem );


      if( (object) serverAddress == null )
        throw new ArgumentNullException( "serverAddress" );

      m_serverAddress = serverAddress;

      InitParsers();
    }


    /// <summary>
    /// Runs the credential constructor's checks and parser setup first, then validates and stores
    /// the security settings.
    /// </summary>
    public FtpConnection( string hostName, int port, string userName, string password,
      AuthenticationMethod authenticationMethod,
      VerificationFlags verificationFlags,
      Certificate clientCertificate,
      DataChannelProtection dataChannelProtection,
      bool implicitAuthentication )
      : this( hostName, port, userName, password )
    {
      // Any bit outside mask 0xFFC fails, so a value of 1, 2, 3 or 0x1000 throws, while 0 (None)
      // passes.
      if( ( (int) authenticationMethod & ~0xFFC ) != 0 )
        throw new ArgumentException( "Invalid enumeration value.", "authenticationMethod" );

      // SslAuto and TlsAuto together are rejected, even when each is otherwise valid.
      if( ( authenticationMethod & AuthenticationMethod.SslAuto ) != 0 && ( authenticationMethod & AuthenticationMethod.TlsAuto ) != 0 )
        throw new ArgumentException( "Invalid authentication method.  Can't use SSL and TLS value at the same time.", "authenticationMethod" );

      // Protection is validated only when authentication is in use. With None, any value is stored
      // unchecked.
      if( authenticationMethod != AuthenticationMethod.None && !Enum.IsDefined( typeof( DataChannelProtection ), dataChannelProtection ) )
        throw new ArgumentException( "Unknown data channel protection.", "dataChannelProtection" );

      m_authenticationMethod = authenticationMethod;
      m_verificationFlags = verificationFlags;
      m_clientCertificate = clientCertificate;
      m_dataChannelProtection = dataChannelProtection;
      // True makes CreateConnection secure the socket during Connect. False makes it connect
      // plainly and then call Authenticate before login.
      m_implicitSsl = implicitAuthentication;
    }

    /// <summary>
    /// Same validation as the credential overload, but login later goes through client.Login() with
    /// no arguments.
    /// </summary>
    public FtpConnection( string hostName, int port,
      AuthenticationMethod authenticationMethod,
      VerificationFlags verificationFlags,
      Certificate clientCertificate,
      DataChannelProtection dataChannelProtection,
      bool implicitAuthentication )
      : this( hostName, port )
    {
      if( ( (int) authenticationMethod & ~0xFFC ) != 0 )
        throw new ArgumentException( "Invalid enumeration value.", "authenticationMethod" );

      if( ( authenticationMethod & AuthenticationMethod.SslAuto ) != 0 && ( authenticationMethod & AuthenticationMethod.TlsAuto ) != 0 )
        throw new ArgumentException( "Invalid authentication method.  Can't use SSL and TLS value at the same time.", "authenticationMethod" );

      if( authenticationMethod != AuthenticationMethod.None && !Enum.IsDefined( typeof( DataChannelProtection ), dataChannelProtection ) )
        throw new ArgumentException( "Unknown data channel protection.", "dataChannelProtection" );

      m_authenticationMethod = authenticationMethod;
      m_verificationFlags = verificationFlags;
      m_clientCertificate = clientCertificate;
      m_dataChannelProtection = dataChannelProtection;
      m_implicitSsl = implicitAuthentication;
    }
    public string HostName
    {
      get
      {
        return m_hostName;
      }
    }

    /// <summary>
    /// Applied only in CreateConnection, so a change could not reach pooled clients, and the setter
    /// refuses it while any are pooled. Clients that are currently acquired are not in
    /// m_connections and do not block the change. ZLibCompressed needs its own licence check, which
    /// runs before the disposal check.
    /// </summary>
    public TransferMode TransferMode
    {
      get
      {
        return m_transferMode;
      }
      set
      {
        if( value == TransferMode.ZLibCompressed )
        {
          Licenser.VerifyLicense( FeatureID.ModeZ );
        }

        CheckIfDisposed();

        if( m_connections.Count > 0 )
          throw new NotSupportedException( "Cannot set TransferMode once connections have been made to the FTP server." );

        m_transferMode = value;
      }
    }

    /// <summary>
    /// No disposal check. UpdateProperties copies the value onto a client on every acquire.
    /// </summary>
    public bool SendTelnetInterruptSignal
    {
      get
      {
        return m_sendTelnetInterruptSignal;
      }
      set
      {
        m_sendTelnetInterruptSignal = value;
      }
    }

    public int Port
    {
      get
      {
        return m_port;
      }
    }

    /// <summary>
    /// Accepts one non-null proxy, set before any client is pooled. CreateConnection hands it only
    /// to newly created clients.
    /// </summary>
    public ProxyClient Proxy
    {
      get
      {
        return m_proxy;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Proxy" );

        if( m_proxy != null )
          throw new NotSupportedException( "Cannot set a proxy more than once on an FtpConnection." );

        if( m_connections.Count > 0 )
          throw new NotSupportedException( "Cannot set a proxy once connections have been made to the FTP server." );

        m_proxy = value;
      }
    }

    public string UserName
    {
      get
      {
        return m_userName;
      }
    }

    public string Password
    {
      get
      {
        return m_password;
      }
    }

    /// <summary>
    /// After a connection is made, UpdateProperties replaces a non-null value with the client's own
    /// endpoint.
    /// </summary>
    public IPEndPoint ServerAddress
    {
      get
      {
        return m_serverAddress;
      }
    }

    /// <summary>
    /// Given only to clients created after the change. Pooled clients keep the object they were
    /// created with.
    /// </summary>
    public ISynchronizeInvoke SynchronizingObject
    {
      get
      {
        return m_synchronizingObject;
      }
      set
      {
        m_synchronizingObject = value;
      }
    }

    [Obsolete( "This event is obsolete and has been replaced with the SynchronizingObject property. If the SynchronizingObject property has been set, this event will be ignored." )]
    public event EventHandler WaitingForAsyncOperation;

    /// <summary>
    /// Copied on every acquire, so it affects the next connection handed out, including pooled
    /// ones.
    /// </summary>
    public bool PassiveTransfer
    {
      get
      {
        return m_passiveTransfer;
      }
      set
      {
        CheckIfDisposed();
        m_passiveTransfer = value;
      }
    }

    /// <summary>
    /// A live list. UpdateProperties builds a new instance of each parser's type for every acquired
    /// client, so each added parser type needs a public parameterless constructor, and state set on
    /// the stored instance is not carried over.
    /// </summary>
    public FtpListingParserList ListingParsers
    {
      get
      {
        return m_listingParsers;
      }
    }

    /// <summary>
    /// Adds the DOS, Unix, AS400 and VMS parsers in that order. Every constructor reaches this
    /// exactly once, directly or through chaining.
    /// </summary>
    private void InitParsers()
    {
      m_listingParsers.Add( new FtpDosListingParser() );
      m_listingParsers.Add( new FtpUnixListingParser() );
      m_listingParsers.Add( new FtpAS400ListingParser() );
      m_listingParsers.Add( new FtpVmsListingParser() );
    }

    #region Connection Properties

    /// <summary>
    /// The local endpoint is bound only when CreateConnection opens a client, so the setter
    /// disconnects the pooled clients to force new ones. Clients currently acquired keep the old
    /// binding.
    /// </summary>
    public IPEndPoint LocalAddress
    {
      get
      {
        return m_localAddress;
      }
      set
      {
        CheckIfDisposed();
        m_localAddress = value;
        ClearConnections();
      }
    }

    /// <summary>
    /// Applied through UpdateProperties on each acquire, so pooled clients pick it up and no
    /// reconnect is needed.
    /// </summary>
    public IPEndPoint LocalDataAddress
    {
      get
      {
        return m_localDataAddress;
      }
      set
      {
        CheckIfDisposed();
        m_localDataAddress = value;
      }
    }

    public bool PreAllocateStorage
    {
      get
      {
        return m_preAllocateStorage;
      }
      set
      {
        CheckIfDisposed();
        m_preAllocateStorage = value;
      }
    }

    public bool SendTypeCommand
    {
      get
      {
        return m_sendTypeCommand;
      }
      set
      {
        CheckIfDisposed();
        m_sendTypeCommand = value;
      }
    }

    /// <summary>
    /// Accepts '\0' or a character from 32 to 127 inclusive. For example '\\' (92) passes and '\t'
    /// (9) throws. The value is copied both at creation and on each acquire.
    /// </summary>
    public char ServerFolderSeparator
    {
      get
      {
        return m_serverFolderSeparator;
      }
      set
      {
        CheckIfDisposed();

        if( value != '\0' )
        {
          if( value < 32 || value > 127 )
            throw new ArgumentException( "Only standard ASCII chars are permitted, or zero to disable folder separator replacement.", "ServerFolderSeparator" );
        }

        m_serverFolderSeparator = value;
      }
    }

    /// <summary>
    /// Zero is allowed. Only negative values throw.
    /// </summary>
    public int Timeout
    {
      get
      {
        return m_timeout;
      }
      set
      {
        CheckIfDisposed();

        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "Timeout", value, "The timeout value cannot be less than zero." );

        m_timeout = value;
      }
    }

    /// <summary>
    /// Pushes the new writer, null included, to every pooled client under the lock. Acquired
    /// clients keep their old writer until they are released and the writer is set again.
    /// </summary>
    public TextWriter TraceWriter
    {
      get
      {
        return m_traceWriter;
      }
      set
      {
        CheckIfDisposed();

        m_traceWriter = value;

        lock( m_connectionsLock )
        {
          foreach( FtpClient connection in m_connections )
          {
            connection.TraceWriter = value;
          }
        }
      }
    }

    /// <summary>
    /// Read-only. It keeps its Private default unless one of the secure constructors supplied a
    /// value.
    /// </summary>
    public DataChannelProtection DataChannelProtection
    {
      get
      {
        return m_dataChannelProtection;
      }
    }

    public RepresentationType DefaultRepresentationType
    {
      get
      {
        return m_defaultRepresentationType;
      }
      set
      {
        CheckIfDisposed();

        // Enum.IsDefined rejects numeric values that match no named member.
        if( !Enum.IsDefined( typeof( RepresentationType ), value ) )
          throw new ArgumentException( "Unknown representation type.", "RepresentationType" );

        m_defaultRepresentationType = value;
      }
    }

    /// <summary>
    /// Default 0. Negative values throw; the value is copied to clients on each acquire.
    /// </summary>
    public int KeepAliveInterval
    {
      get
      {
        return m_keepAliveInterval;
      }
      set
      {
        CheckIfDisposed();

        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "KeepAliveInterval", value, "The keep alive interval value cannot be less than zero." );

        m_keepAliveInterval = value;
      }
    }

    /// <summary>
    /// Rejects null. No disposal check. CreateConnection and UpdateProperties both copy it to
    /// clients.
    /// </summary>
    public Encoding Encoding
    {
      get
      {
        return m_encoding;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Encoding" );

        m_encoding = value;
      }
    }

    /// <summary>
    /// Read only when CreateConnection builds a client.
    /// </summary>
    public bool UseRemoteAddress
    {
      get
      {
        return m_useRemoteAddress;
      }
      set
      {
        m_useRemoteAddress = value;
      }
    }

    /// <summary>
    /// Takes effect only on secured sessions, where CreateConnection clears the command channel
    /// after login.
    /// </summary>
    public bool ClearCommandChannel
    {
      get
      {
        return m_clearCommandChannel;
      }
      set
      {
        m_clearCommandChannel = value;
      }
    }

    public FxpTransferPolicy FxpTransferPolicy
    {
      get
      {
        return m_fxpTransferPolicy;
      }
      set
      {
        m_fxpTransferPolicy = value;
      }
    }

    /// <summary>
    /// Copied to clients on every acquire.
    /// </summary>
    public bool FxpPassiveTransfer
    {
      get
      {
        return m_fxpPassiveTransfer;
      }
      set
      {
        m_fxpPassiveTransfer = value;
      }
    }

    /// <summary>
    /// Applied in CreateConnection only when it differs from the new client's method, so it is
    /// locked once clients are pooled, like TransferMode.
    /// </summary>
    public ListingMethod ListingMethod
    {
      get
      {
        return m_listingMethod;
      }
      set
      {
        CheckIfDisposed();

        if( m_connections.Count > 0 )
          throw new NotSupportedException( "Cannot set ListingMethod once connections have been made to the FTP server." );

        m_listingMethod = value;
      }
    }
    #endregion
  }
}
