using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using Xceed.Ftp.Engine;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Files;

namespace Xceed.Ftp
{
  /// <summary>
  /// The FTP client: one command connection to one server, used by one operation at a time. Each
  /// method builds the engine commands of its operation and runs them on the command channel;
  /// State tells which operation runs. Begin*/End* run the same operations on a pool thread.
  /// </summary>
  public class FtpClient : IProvideFtpCommands, IDisposable
  {
    /// <summary>
    /// Size of the buffer used to copy data to and from the data channel.
    /// </summary>
    internal const int DataTransferBufferSize = 32768;

    /// <summary>
    /// The four built-in parsers for standard listings; their ParsingListingLine is re-raised as
    /// this client's event.
    /// </summary>
    public FtpClient()
    {
      m_engine = new FtpEngine();
      m_listingParsers = new FtpListingParserList();
      m_listingParsers.Add( new FtpDosListingParser() );
      m_listingParsers.Add( new FtpUnixListingParser() );
      m_listingParsers.Add( new FtpAS400ListingParser() );
      m_listingParsers.Add( new FtpVmsListingParser() );
      m_listingParsers.ParsingListingLine += this.ListingParsers_ParsingListingLine;
    }

    #region Events

    public event EventHandler Disconnected;
    public event ParsingListingLineEventHandler ParsingListingLine;
    public event CertificateRequiredEventHandler CertificateRequired;
    public event CertificateReceivedEventHandler CertificateReceived;
    public event CommandSentEventHandler CommandSent;
    public event ReplyReceivedEventHandler ReplyReceived;
    public event FileTransferStatusEventHandler FileTransferStatus;
    public event TransferringFileEventHandler TransferringFile;
    public event MultipleFileTransferErrorEventHandler MultipleFileTransferError;

    #endregion

    #region Properties

    /// <summary>
    /// A channel counts as connected only while it has a local address; the field is read once into
    /// a local so both checks see the same channel.
    /// </summary>
    public bool Connected
    {
      get
      {
        FtpCommandChannel commandChannel = m_commandChannel;

        return ( commandChannel != null ) && ( commandChannel.LocalAddress != null );
      }
    }

    public FtpClientState State
    {
      get
      {
        lock( m_lock )
        {
          if( m_action == FtpClientAction.Connecting )
            return FtpClientState.Connecting;

          if( m_action != FtpClientAction.Idle )
            return ( FtpClientState )( ( int )m_action + 3 );
        }

        // Outside the lock: this part depends on the channel, not on m_action.
        return this.Connected ? FtpClientState.Connected : FtpClientState.NotConnected;
      }
    }

    /// <summary>
    /// Read without the lock, so the answer may already be stale when the caller acts on it.
    /// </summary>
    public bool Busy
    {
      get
      {
        return ( m_action != FtpClientAction.Idle );
      }
    }

    /// <summary>
    /// The host name given to Connect, or the address of the server.
    /// </summary>
    public string HostName
    {
      get
      {
        return m_hostName;
      }
    }

    public IPEndPoint ServerAddress
    {
      get
      {
        FtpCommandChannel commandChannel = m_commandChannel;

        return ( commandChannel == null ) ? null : commandChannel.CachedServerAddress;
      }
    }

    public Encoding Encoding
    {
      get
      {
        return m_engine.Encoding;
      }
      set
      {
        m_engine.Encoding = value;
      }
    }

    public IPEndPoint LocalAddress
    {
      get
      {
        return m_engine.LocalAddress;
      }
      set
      {
        m_engine.LocalAddress = value;
      }
    }

    public IPEndPoint LocalDataAddress
    {
      get
      {
        return m_engine.LocalDataAddress;
      }
      set
      {
        m_engine.LocalDataAddress = value;
      }
    }

    /// <summary>
    /// True (the default): PASV, the client connects to the server for data; false: PORT, the
    /// server connects to a listener of the client.
    /// </summary>
    public bool PassiveTransfer
    {
      get
      {
        return m_passiveTransfer;
      }
      set
      {
        m_passiveTransfer = value;
      }
    }

    /// <summary>
    /// Sends ALLO with the file size before each upload.
    /// </summary>
    public bool PreAllocateStorage
    {
      get
      {
        return m_preAllocateStorage;
      }
      set
      {
        m_preAllocateStorage = value;
      }
    }

    /// <summary>
    /// Sends TYPE before each transfer (the default); when false, the server's current type is
    /// used.
    /// </summary>
    public bool SendTypeCommand
    {
      get
      {
        return m_sendTypeCommand;
      }
      set
      {
        m_sendTypeCommand = value;
      }
    }

    /// <summary>
    /// The folder separator of the server; local separators in folder names are replaced by it.
    /// Zero turns the replacement off.
    /// </summary>
    public char ServerFolderSeparator
    {
      get
      {
        return m_serverFolderSeparator;
      }
      set
      {
        // Zero is the "off" value; other control characters and anything outside printable ASCII
        // are rejected.
        if( ( value != '\0' ) && ( ( value < 0x20 ) || ( value > 0x7E ) ) )
          throw new ArgumentOutOfRangeException( "ServerFolderSeparator", value, "The folder separator must be a printable ASCII character." );

        m_serverFolderSeparator = value;
      }
    }

    /// <summary>
    /// Seconds to wait for a reply or a data connection; 0 waits forever.
    /// </summary>
    public int Timeout
    {
      get
      {
        return ( int )m_engine.DefaultTimeout.TotalSeconds;
      }
      set
      {
        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "Timeout", value, "The Timeout cannot be less than zero." );

        // 0 is stored as -1 ms, the infinite wait; the getter's (int) of -0.001 seconds is 0, so 0
        // round-trips.
        m_engine.DefaultTimeout = ( value == 0 ) ? TimeSpan.FromMilliseconds( -1 ) : new TimeSpan( 0, 0, value );
      }
    }

    /// <summary>
    /// Seconds between the NOOP commands sent during long transfers; 0 (the default) sends none.
    /// </summary>
    public int KeepAliveInterval
    {
      get
      {
        return ( int )m_engine.KeepAliveInterval.TotalSeconds;
      }
      set
      {
        m_engine.KeepAliveInterval = new TimeSpan( 0, 0, value );
      }
    }

    /// <summary>
    /// In FxpCopy, true makes the source server listen (PASV) and the destination connect (PORT);
    /// false the reverse.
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

    /// <summary>
    /// Receives the commands, replies and connection messages of the session.
    /// </summary>
    public TextWriter TraceWriter
    {
      get
      {
        return m_engine.Tracing.Writer;
      }
      set
      {
        m_engine.Tracing.Writer = value;
      }
    }

    /// <summary>
    /// An HTTP proxy (HttpProxyClient) through which the command and data connections go.
    /// </summary>
    public ProxyClient Proxy
    {
      get
      {
        return m_proxy;
      }
      set
      {
        // Clearing the proxy needs no license; only setting one does.
        if( value != null )
          Licenser.VerifyLicense( FeatureID.Proxies );

        m_proxy = value;
      }
    }

    /// <summary>
    /// Events are raised through this object's Invoke when it requires it (e.g. a form).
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

    /// <summary>
    /// Connects passive data channels to the command channel's server address instead of the
    /// address in the PASV reply.
    /// </summary>
    public bool UseRemoteAddress
    {
      get
      {
        return m_engine.UseRemoteAddress;
      }
      set
      {
        m_engine.UseRemoteAddress = value;
      }
    }

    public FtpListingParserList ListingParsers
    {
      get
      {
        return m_listingParsers;
      }
    }

    public ListingMethod ListingMethod
    {
      get
      {
        return m_listingMethod;
      }
    }

    public RepresentationType RepresentationType
    {
      get
      {
        return m_representationType;
      }
      set
      {
        if( !Enum.IsDefined( typeof( RepresentationType ), value ) )
          throw new ArgumentException( "Invalid enumeration value.", "RepresentationType" );

        m_representationType = value;
      }
    }

    public TransferMode TransferMode
    {
      get
      {
        FtpCommandChannel commandChannel = m_commandChannel;

        // Stream until a channel exists.
        return ( commandChannel == null ) ? TransferMode.Stream : commandChannel.DataFormat.TransferMode;
      }
    }

    public DataChannelProtection DataChannelProtection
    {
      get
      {
        FtpCommandChannel commandChannel = m_commandChannel;

        // Clear when not connected or when no data channel protocol is enabled; any enabled
        // protocol reports Private.
        if( ( commandChannel == null ) || ( commandChannel.EnabledDataChannelSecurityProtocols == SslProtocols.None ) )
          return DataChannelProtection.Clear;

        return DataChannelProtection.Private;
      }
    }

    /// <summary>
    /// The certificate the server presented on the command channel, once secured.
    /// </summary>
    public Certificate ServerCertificate
    {
      get
      {
        FtpCommandChannel commandChannel = m_commandChannel;

        return ( commandChannel == null ) ? null : commandChannel.ServerCertificate;
      }
    }

    #endregion

    #region Connection

    public void Connect( string hostName )
    {
      this.Connect( hostName, -1 );
    }

    public void Connect( string hostName, int port )
    {
      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      // The proxy is chosen now, so changing Proxy later does not affect this connection; a
      // negative port selects the constructors that take no port.
      this.DoConnect( hostName, ( m_proxy == null )
        ? ( ( port < 0 ) ? new ConnectFtpCommand( this.LocalAddress, hostName ) : new ConnectFtpCommand( this.LocalAddress, hostName, port ) )
        : ( ( port < 0 ) ? new ConnectProxyFtpCommand( this.LocalAddress, hostName, m_proxy ) : new ConnectProxyFtpCommand( this.LocalAddress, hostName, port, m_proxy ) ) );
    }

    /// <summary>
    /// Implicit FTPS: the connection is secured before the server's greeting.
    /// </summary>
    public void Connect( string hostName, int port, AuthenticationMethod authenticationMethod, VerificationFlags verificationFlags, Certificate clientCertificate )
    {
      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      this.DoConnect( hostName, ( m_proxy == null )
        ? new ConnectSslFtpCommand( this.LocalAddress, hostName, port, authenticationMethod, verificationFlags, clientCertificate )
        : new ConnectSslProxyFtpCommand( this.LocalAddress, hostName, port, authenticationMethod, verificationFlags, clientCertificate, m_proxy ) );
    }

    public void Connect( IPEndPoint serverAddress )
    {
      if( serverAddress == null )
        throw new ArgumentNullException( "serverAddress" );

      // HostName becomes the text of the address.
      this.DoConnect( serverAddress.Address.ToString(), ( m_proxy == null )
        ? new ConnectFtpCommand( this.LocalAddress, serverAddress )
        : new ConnectProxyFtpCommand( this.LocalAddress, serverAddress, m_proxy ) );
    }

    /// <summary>
    /// Explicit FTPS (AUTH TLS or AUTH SSL), then PBSZ 0 and PROT for the data channel.
    /// </summary>
    public void Authenticate( AuthenticationMethod authenticationMethod, VerificationFlags verificationFlags, Certificate clientCertificate )
    {
      this.Authenticate( authenticationMethod, verificationFlags, clientCertificate, DataChannelProtection.Private );
    }

    public void Authenticate( AuthenticationMethod authenticationMethod, VerificationFlags verificationFlags, Certificate clientCertificate, DataChannelProtection dataChannelProtection )
    {
      // Goes through BeginAction, so it needs a connection and fails while another operation runs.
      this.BeginAction( FtpClientAction.Authenticating );

      try
      {
        this.Run( new AuthenticationFtpCommand( m_hostName, authenticationMethod, verificationFlags, clientCertificate ) );

        // The channel switches to TLS at its next use: do it now so that a failed handshake is
        // reported by Authenticate.
        Stream secured = m_commandChannel.CommandChannelStream;

        // PBSZ and PROT follow only once the TLS handshake of the command channel has succeeded.
        this.DoChangeDataChannelProtection( dataChannelProtection );
      }
      finally
      {
        this.EndAction();
      }
    }

    public void ChangeDataChannelProtection( DataChannelProtection dataChannelProtection )
    {
      this.BeginAction( FtpClientAction.ChangingDataChannelProtection );

      try
      {
        this.DoChangeDataChannelProtection( dataChannelProtection );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// CCC: the command channel goes back to clear text; the data channel keeps its protection.
    /// </summary>
    public void ClearCommandChannel()
    {
      this.BeginAction( FtpClientAction.ClearingCommandChannel );

      try
      {
        // Checked after BeginAction, so the busy and connected checks come first and the action is
        // still ended by the finally.
        if( m_commandChannel.EnabledCommandChannelSecurityProtocols == SslProtocols.None )
          throw new FtpInvalidStateException( "The command channel is not secured." );

        this.Run( new ClearCommandChannelFtpCommand() );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// Anonymous login.
    /// </summary>
    public void Login()
    {
      // Fixed anonymous credentials; there is no account.
      this.Login( "anonymous", "guest" );
    }

    public void Login( string userName, string password )
    {
      this.Login( userName, password, null );
    }

    /// <summary>
    /// USER, then PASS when the server asks for it (331), then ACCT when it asks for an account
    /// (332).
    /// </summary>
    public void Login( string userName, string password, string account )
    {
      if( userName == null )
        throw new ArgumentNullException( "userName" );

      if( password == null )
        throw new ArgumentNullException( "password" );

      this.BeginAction( FtpClientAction.LoggingIn );

      try
      {
        this.DoLogin( userName, password, account );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// REIN, then a new login on the same connection.
    /// </summary>
    public void ChangeUser( string userName, string password )
    {
      if( userName == null )
        throw new ArgumentNullException( "userName" );

      if( password == null )
        throw new ArgumentNullException( "password" );

      this.BeginAction( FtpClientAction.ChangingUser );

      try
      {
        this.Run( new ReinitFtpCommand() );
        this.DoLogin( userName, password, null );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// QUIT, then the connection is closed (even when QUIT fails).
    /// </summary>
    public void Disconnect()
    {
      // Sets Disconnecting directly instead of through BeginAction, so it runs even while another
      // operation holds the client.
      FtpCommandChannel commandChannel = m_commandChannel;

      if( commandChannel == null )
        return;

      lock( m_lock )
      {
        m_action = FtpClientAction.Disconnecting;
      }

      try
      {
        // QUIT only while connected; an FtpException from it is swallowed, other exceptions
        // propagate after the finally.
        if( this.Connected )
          this.Run( new QuitFtpCommand() );
      }
      catch( FtpException )
      {
      }
      finally
      {
        // The channel is closed whether QUIT succeeded, failed or was skipped.
        commandChannel.Disconnect();
        this.EndAction();
      }
    }

    /// <summary>
    /// Aborts the operation in progress (ABOR on the command channel). The data connection of a
    /// stream from GetDownloadStream/GetUploadStream is closed; closing the stream then throws
    /// FtpAbortException.
    /// </summary>
    public void Abort()
    {
      FtpCommandChannel commandChannel = m_commandChannel;

      // Nothing to abort when never connected or idle.
      if( ( commandChannel == null ) || !this.Busy )
        return;

      // Runs outside BeginAction because the client is busy with the very operation being aborted.
      AbortFtpCommand abort = new AbortFtpCommand( m_sendTelnetInterruptSignal );

      try
      {
        // Started asynchronously so the data connection can be closed while the ABOR reply is
        // awaited.
        IAsyncResult asyncResult = abort.BeginExecute( commandChannel, null, null );
        DataTransferStream transferStream = m_transferStream;

        // A server blocked on the data connection reads ABOR only once that connection closes.
        if( transferStream != null )
          transferStream.AbortDataStream( asyncResult );

        abort.EndExecute( asyncResult );
      }
      catch( FtpException )
      {
        // The transfer is aborted even if the server answers ABOR with an error.
      }
      finally
      {
        abort.Dispose();
      }
    }

    public void Dispose()
    {
      // Only disconnects; a client never connected has nothing to release.
      if( this.Connected )
        this.Disconnect();
    }

    #endregion

    #region Folders and files

    public void ChangeCurrentFolder( string folderName )
    {
      if( folderName == null )
        throw new ArgumentNullException( "folderName" );

      this.BeginAction( FtpClientAction.ChangingCurrentFolder );

      try
      {
        // ToServerPath turns local separators into the server's; null is rejected there.
        this.Run( new ChangeFolderFtpCommand( this.ToServerPath( folderName ) ) );
      }
      finally
      {
        this.EndAction();
      }
    }

    public void ChangeToParentFolder()
    {
      this.BeginAction( FtpClientAction.ChangingToParentFolder );

      try
      {
        this.Run( new ChangeToParentFolderFtpCommand() );
      }
      finally
      {
        this.EndAction();
      }
    }

    public string GetCurrentFolder()
    {
      this.BeginAction( FtpClientAction.GettingCurrentFolder );

      try
      {
        CurrentFolderFtpCommand command = new CurrentFolderFtpCommand();
        // Not disposed by Run, so CurrentFolder can still be read; disposed once read.
        this.Run( command, false );

        try
        {
          return command.CurrentFolder;
        }
        finally
        {
          command.Dispose();
        }
      }
      finally
      {
        this.EndAction();
      }
    }

    public void CreateFolder( string folderName )
    {
      this.BeginAction( FtpClientAction.CreatingFolder );

      try
      {
        this.Run( new CreateFolderFtpCommand( this.ToServerPath( folderName ) ) );
      }
      finally
      {
        this.EndAction();
      }
    }

    public void DeleteFolder( string folderName )
    {
      this.BeginAction( FtpClientAction.DeletingFolder );

      try
      {
        this.Run( new DeleteFolderFtpCommand( this.ToServerPath( folderName ) ) );
      }
      finally
      {
        this.EndAction();
      }
    }

    public void DeleteFile( string remoteFilename )
    {
      this.BeginAction( FtpClientAction.DeletingFile );

      try
      {
        // The file name goes out without separator conversion, unlike folder names.
        this.Run( new DeleteFileFtpCommand( remoteFilename ) );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// RNFR + RNTO; works for files and folders.
    /// </summary>
    public void RenameFile( string currentFilename, string newFilename )
    {
      this.BeginAction( FtpClientAction.RenamingFile );

      try
      {
        // Both commands run as one sequence, so RNTO directly follows its RNFR on the channel.
        this.Run( new FtpCommandSequence( new RenameFromFtpCommand( currentFilename ), new RenameToFtpCommand( newFilename ) ) );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// SIZE, in bytes of the current representation type (sent first when SendTypeCommand).
    /// </summary>
    public long GetFileSize( string remoteFilename )
    {
      // Runs under the GettingFolderContents action, so State reports that while the size is
      // fetched.
      this.BeginAction( FtpClientAction.GettingFolderContents );

      try
      {
        return this.DoGetFileSize( remoteFilename );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// Sends a command line as is and returns the server's reply text; an error reply (4yz, 5yz)
    /// throws FtpReplyException.
    /// </summary>
    public string SendCustomCommand( string command )
    {
      this.BeginAction( FtpClientAction.SendingCustomCommand );

      try
      {
        CustomFtpCommand custom = new CustomFtpCommand( command );
        // Not disposed by Run, so the reply text can still be read; disposed once read.
        this.Run( custom, false );

        try
        {
          return custom.ReplyMessage;
        }
        finally
        {
          custom.Dispose();
        }
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// FEAT: one feature per entry (e.g. "MLST type*;size*;modify*;", "MODE Z", "UTF8").
    /// </summary>
    public string[] GetExtendedFeatures()
    {
      this.BeginAction( FtpClientAction.GettingExtendedFeatures );

      try
      {
        return this.DoGetExtendedFeatures();
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// MODE S or MODE Z (zlib-compressed data connections).
    /// </summary>
    public void ChangeTransferMode( TransferMode transferMode )
    {
      this.BeginAction( FtpClientAction.ChangingTransferMode );

      try
      {
        this.Run( new ModeFtpCommand( transferMode ) );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// Standard lists with LIST and the listing parsers; MachineFormat with MLSD (after OPTS MLST
    /// selects the facts); Automatic uses MLSD when FEAT offers MLST.
    /// </summary>
    public void ChangeListingMethod( ListingMethod listingMethod )
    {
      if( !Enum.IsDefined( typeof( ListingMethod ), listingMethod ) )
        throw new ArgumentException( "Invalid enumeration value.", "listingMethod" );

      this.BeginAction( FtpClientAction.SetMachineListingFacts );

      try
      {
        // Automatic resolves to Standard unless some FEAT entry starts with MLST; m_listingMethod
        // stores the resolved value, never Automatic.
        if( listingMethod == ListingMethod.Automatic )
        {
          listingMethod = ListingMethod.Standard;

          foreach( string feature in this.DoGetExtendedFeatures() )
          {
            if( feature.StartsWith( "MLST", StringComparison.OrdinalIgnoreCase ) )
              listingMethod = ListingMethod.MachineFormat;
          }
        }

        if( listingMethod == ListingMethod.MachineFormat )
          this.Run( new SetMachineListingFactsCommand() );

        m_listingMethod = listingMethod;
      }
      finally
      {
        this.EndAction();
      }
    }

    public FtpItemInfoList GetFolderContents()
    {
      // An empty folder name lists the current folder.
      return this.GetFolderContents( string.Empty );
    }

    /// <summary>
    /// Lists the folder (or mask, e.g. "*.txt", when the server accepts one with LIST) and parses
    /// the lines into items.
    /// </summary>
    public FtpItemInfoList GetFolderContents( string folderName )
    {
      this.BeginAction( FtpClientAction.GettingFolderContents );

      try
      {
        return this.DoGetFolderContents( folderName );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// The raw lines of LIST (or NLST when namesOnly).
    /// </summary>
    public string[] GetRawFolderContents( string folderName, bool namesOnly )
    {
      this.BeginAction( FtpClientAction.GettingFolderContents );

      try
      {
        // Always a standard LIST or NLST, whatever ListingMethod is set; null lists the current
        // folder.
        StringList lines = this.DoList( ( folderName == null ) ? string.Empty : this.ToServerPath( folderName ), ListingMethod.Standard, namesOnly );
        string[] result = new string[ lines.Count ];

        for( int i = 0; i < result.Length; i++ )
          result[ i ] = lines[ i ];

        return result;
      }
      finally
      {
        this.EndAction();
      }
    }

    #endregion

    #region Transfers

    public void ReceiveFile( string remoteFilename, string localFilename )
    {
      // Offset 0: no REST is sent and the local file is created or replaced.
      this.ReceiveFile( remoteFilename, 0, localFilename );
    }

    /// <summary>
    /// Resumes (REST) the download at remoteFileOffset, writing from that offset of the local file.
    /// </summary>
    public void ReceiveFile( string remoteFilename, long remoteFileOffset, string localFilename )
    {
      if( localFilename == null )
        throw new ArgumentNullException( "localFilename" );

      this.BeginAction( FtpClientAction.ReceivingFile );

      try
      {
        this.DoReceiveFile( remoteFilename, remoteFileOffset, localFilename, null, null );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// Writes the file to the stream, which stays open.
    /// </summary>
    public void ReceiveFile( string remoteFilename, Stream destination )
    {
      this.ReceiveFile( remoteFilename, 0, destination );
    }

    public void ReceiveFile( string remoteFilename, long remoteFileOffset, Stream destination )
    {
      if( destination == null )
        throw new ArgumentNullException( "destination" );

      this.BeginAction( FtpClientAction.ReceivingFile );

      try
      {
        this.DoReceiveFile( remoteFilename, remoteFileOffset, null, destination, null );
      }
      finally
      {
        this.EndAction();
      }
    }

    public void SendFile( string localFilename, string remoteFilename )
    {
      this.SendFile( localFilename, remoteFilename, false );
    }

    /// <summary>
    /// With append, APPE adds the file to the end of the remote one (resuming an upload from a
    /// local stream positioned at the remote size goes through SendFile(Stream, name, true)).
    /// </summary>
    public void SendFile( string localFilename, string remoteFilename, bool append )
    {
      if( localFilename == null )
        throw new ArgumentNullException( "localFilename" );

      this.BeginAction( FtpClientAction.SendingFile );

      try
      {
        // The file is opened before anything is sent, so a missing file fails before any command;
        // FileShare.Read lets others read it meanwhile.
        using( FileStream source = new FileStream( localFilename, FileMode.Open, FileAccess.Read, FileShare.Read ) )
        {
          this.DoSendFile( source, localFilename, remoteFilename, append, null );
        }
      }
      catch( IOException exception )
      {
        throw new FtpIOException( "An error occurred while reading the source file.", exception );
      }
      finally
      {
        this.EndAction();
      }
    }

    public void SendFile( Stream source, string remoteFilename )
    {
      this.SendFile( source, remoteFilename, false );
    }

    /// <summary>
    /// Uploads from the stream's current position to its end; the stream stays open.
    /// </summary>
    public void SendFile( Stream source, string remoteFilename, bool append )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      this.BeginAction( FtpClientAction.SendingFile );

      try
      {
        // A stream has no local name, so events report an empty one.
        this.DoSendFile( source, string.Empty, remoteFilename, append, null );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// A stream reading the remote file; closing it ends the transfer. The client stays busy until
    /// then.
    /// </summary>
    public Stream GetDownloadStream( string remoteFilename )
    {
      return this.GetDownloadStream( remoteFilename, 0 );
    }

    public Stream GetDownloadStream( string remoteFilename, long remoteFileOffset )
    {
      this.BeginAction( FtpClientAction.ReceivingFile );

      try
      {
        List<BaseFtpCommand> commands = this.GetTransferCommands();

        if( remoteFileOffset > 0 )
          commands.Add( new RestartFtpCommand( remoteFileOffset ) );

        RetrieveFileFtpCommand retrieve = new RetrieveFileFtpCommand( remoteFilename );
        commands.Add( retrieve );

        // The action stays held after return; closing the returned stream ends it.
        return this.OpenDataTransferStream( commands, retrieve, true );
      }
      catch
      {
        // No stream exists to end the action, so it is ended here before rethrowing.
        this.EndAction();
        throw;
      }
    }

    /// <summary>
    /// A stream writing the remote file (appending to it with append); closing it ends the
    /// upload. The client stays busy until then.
    /// </summary>
    public Stream GetUploadStream( string remoteFilename, bool append )
    {
      this.BeginAction( FtpClientAction.SendingFile );

      try
      {
        List<BaseFtpCommand> commands = this.GetTransferCommands();
        BaseStoreFileFtpCommand store = append
          ? ( BaseStoreFileFtpCommand )new AppendFileFtpCommand( remoteFilename )
          : new StoreFileFtpCommand( remoteFilename );
        commands.Add( store );

        return this.OpenDataTransferStream( commands, store, true );
      }
      catch
      {
        this.EndAction();
        throw;
      }
    }

    /// <summary>
    /// Downloads the remote files matching the mask (e.g. "*.txt") of the current folder into the
    /// local folder; recursive also walks the sub-folders whose names match, recreating them.
    /// Errors are reported through MultipleFileTransferError, whose Action decides to go on.
    /// </summary>
    public void ReceiveMultipleFiles( string remoteMask, string localFolder, bool recursive )
    {
      if( remoteMask == null )
        throw new ArgumentNullException( "remoteMask" );

      if( localFolder == null )
        throw new ArgumentNullException( "localFolder" );

      this.BeginAction( FtpClientAction.ReceivingMultipleFiles );

      try
      {
        // Created up front; CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory( localFolder );

        FileTransferStatusEventArgs status = new FileTransferStatusEventArgs();
        this.ReceiveFolder( remoteMask, localFolder, recursive, status );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// Uploads the local files matching the mask (a folder and a file mask, e.g.
    /// "/data/*.txt") into the current remote folder; recursive also sends the sub-folders,
    /// creating them on the server.
    /// </summary>
    public void SendMultipleFiles( string localMask, bool recursive )
    {
      if( localMask == null )
        throw new ArgumentNullException( "localMask" );

      this.BeginAction( FtpClientAction.SendingMultipleFiles );

      try
      {
        string localFolder = System.IO.Path.GetDirectoryName( localMask );
        string mask = System.IO.Path.GetFileName( localMask );

        if( string.IsNullOrEmpty( localFolder ) )
          localFolder = Directory.GetCurrentDirectory();

        if( mask.Length == 0 )
          mask = "*";

        FileTransferStatusEventArgs status = new FileTransferStatusEventArgs();
        this.SendFolder( localFolder, mask, recursive, status );
      }
      finally
      {
        this.EndAction();
      }
    }

    /// <summary>
    /// Copies a file from one server to another (FXP): one server listens (PASV), the other
    /// connects to it (PORT), the data never passes through this machine.
    /// </summary>
    public static void FxpCopy( FtpClient sourceClient, string sourceFilename, FtpClient destinationClient, string destinationFilename )
    {
      if( sourceClient == null )
        throw new ArgumentNullException( "sourceClient" );

      if( destinationClient == null )
        throw new ArgumentNullException( "destinationClient" );

      // One client would need two operations on one command channel at once.
      if( sourceClient == destinationClient )
        throw new ArgumentException( "The source and destination clients must be different.", "destinationClient" );

      // Checked before either client is made busy.
      FtpException contextException = FtpClient.CreateFxpCopyContextException(
        sourceClient.DataChannelProtection, destinationClient.DataChannelProtection,
        sourceClient.RepresentationType, destinationClient.RepresentationType,
        sourceClient.TransferMode, destinationClient.TransferMode );

      if( contextException != null )
        throw contextException;

      FtpClient listening = sourceClient.FxpPassiveTransfer ? sourceClient : destinationClient;
      FtpClient connecting = sourceClient.FxpPassiveTransfer ? destinationClient : sourceClient;

      // The source is taken first; if the destination is busy, the outer finally still frees the
      // source.
      sourceClient.BeginAction( FtpClientAction.FxpSendingFile );

      try
      {
        destinationClient.BeginAction( FtpClientAction.FxpReceivingFile );

        try
        {
          FxpListenFtpCommandSequence listen = new FxpListenFtpCommandSequence( listening, false );
          // Not disposed by Run because the endpoint string is read from it afterwards.
          listening.Run( listen, false );

          string endpoint;

          try
          {
            endpoint = listen.ServerEndpointString;
          }
          finally
          {
            listen.Dispose();
          }

          // The connecting server gets its TYPE, then PORT with the endpoint the listening server
          // announced.
          connecting.Run( new FtpCommandSequence( connecting.GetTypeCommand( false ), new FxpPortFtpCommand( endpoint ) ) );

          // The destination waits for the data first (STOR), then the source sends it (RETR).
          FxpStoreFileFtpCommand store = new FxpStoreFileFtpCommand( destinationFilename );
          FxpRetrieveFileFtpCommand retrieve = new FxpRetrieveFileFtpCommand( sourceFilename );

          // Started asynchronously: STOR's final reply comes only after the data, which flows only
          // once the source runs RETR.
          IAsyncResult storeResult = store.BeginExecute( destinationClient.m_commandChannel, null, null );

          try
          {
            sourceClient.Run( retrieve );
          }
          catch
          {
            // Without the data, the destination would wait forever for it.
            destinationClient.Abort();
            throw;
          }
          finally
          {
            try
            {
              // Waits for the destination's final reply; an exception from it replaces the one
              // from RETR.
              store.EndExecute( storeResult );
            }
            finally
            {
              store.Dispose();
            }
          }
        }
        finally
        {
          destinationClient.EndAction();
        }
      }
      finally
      {
        sourceClient.EndAction();
      }
    }

    /// <summary>
    /// Null when two sessions with these settings can exchange a file by FXP; otherwise the
    /// exception telling why not.
    /// </summary>
    public static FtpException CreateFxpCopyContextException(
      DataChannelProtection sourceDataChannelProtection, DataChannelProtection destinationDataChannelProtection,
      RepresentationType sourceRepresentationType, RepresentationType destinationRepresentationType,
      TransferMode sourceTransferMode, TransferMode destinationTransferMode )
    {
      // The checks run in order, so only the first mismatch is reported.
      if( sourceDataChannelProtection != destinationDataChannelProtection )
        return new FtpException( "FXP requires the same data channel protection on both servers." );

      // Equal protection is required, and the only accepted one is Clear on both sides.
      if( sourceDataChannelProtection != DataChannelProtection.Clear )
        return new FtpException( "FXP between servers with a protected data channel is not supported." );

      if( sourceRepresentationType != destinationRepresentationType )
        return new FtpException( "FXP requires the same representation type on both servers." );

      if( sourceTransferMode != destinationTransferMode )
        return new FtpException( "FXP requires the same transfer mode on both servers." );

      return null;
    }

    #endregion

    #region Asynchronous operations

    public IAsyncResult BeginConnect( string hostName, int port, AsyncCallback callback, object state )
    {
      // Runs the synchronous method on a pool thread, so its BeginAction checks still apply; a
      // refusal, like any error, surfaces at the matching End call.
      return this.BeginOperation( delegate { this.Connect( hostName, port ); return null; }, callback, state );
    }

    public void EndConnect( IAsyncResult asyncResult )
    {
      this.EndOperation( asyncResult );
    }

    public IAsyncResult BeginLogin( string userName, string password, AsyncCallback callback, object state )
    {
      return this.BeginOperation( delegate { this.Login( userName, password ); return null; }, callback, state );
    }

    public void EndLogin( IAsyncResult asyncResult )
    {
      this.EndOperation( asyncResult );
    }

    public IAsyncResult BeginGetFolderContents( AsyncCallback callback, object state )
    {
      return this.BeginOperation( delegate { return this.GetFolderContents(); }, callback, state );
    }

    public FtpItemInfoList EndGetFolderContents( IAsyncResult asyncResult )
    {
      return ( FtpItemInfoList )this.EndOperation( asyncResult );
    }

    public IAsyncResult BeginReceiveFile( string remoteFilename, string localFilename, AsyncCallback callback, object state )
    {
      return this.BeginOperation( delegate { this.ReceiveFile( remoteFilename, localFilename ); return null; }, callback, state );
    }

    public void EndReceiveFile( IAsyncResult asyncResult )
    {
      this.EndOperation( asyncResult );
    }

    public IAsyncResult BeginSendFile( string localFilename, string remoteFilename, AsyncCallback callback, object state )
    {
      return this.BeginOperation( delegate { this.SendFile( localFilename, remoteFilename ); return null; }, callback, state );
    }

    public void EndSendFile( IAsyncResult asyncResult )
    {
      this.EndOperation( asyncResult );
    }

    public IAsyncResult BeginDisconnect( AsyncCallback callback, object state )
    {
      return this.BeginOperation( delegate { this.Disconnect(); return null; }, callback, state );
    }

    public void EndDisconnect( IAsyncResult asyncResult )
    {
      this.EndOperation( asyncResult );
    }

    #endregion

    #region IProvideFtpCommands Members

    ListingMethod IProvideFtpCommands.ListingMethod
    {
      get
      {
        return m_listingMethod;
      }
    }

    TypeFtpCommand IProvideFtpCommands.GetTypeCommand( bool forceAscii )
    {
      return this.GetTypeCommand( forceAscii );
    }

    DataFtpCommand IProvideFtpCommands.GetDataCommand()
    {
      return this.GetDataCommand();
    }

    internal TypeFtpCommand GetTypeCommand( bool forceAscii )
    {
      // forceAscii is used for listings; transfers use RepresentationType.
      return new TypeFtpCommand( forceAscii ? RepresentationType.Ascii : m_representationType );
    }

    internal DataFtpCommand GetDataCommand()
    {
      // PASV or PORT per PassiveTransfer, both with LocalDataAddress, which may be null.
      if( m_passiveTransfer )
        return new PassiveFtpCommand( this.LocalDataAddress );

      return new PortFtpCommand( this.LocalDataAddress );
    }

    #endregion

    #region Private Methods

    private delegate object Operation();

    private IAsyncResult BeginOperation( Operation operation, AsyncCallback callback, object state )
    {
      // The license is checked on the caller's thread, before anything is queued.
      Licenser.VerifyLicense( FeatureID.Async );

      FtpAsyncResult asyncResult = new FtpAsyncResult( this, callback, state );

      ThreadPool.QueueUserWorkItem( delegate
      {
        try
        {
          // Any exception, not only FtpException, is captured and rethrown by the End call.
          asyncResult.Complete( null, operation() );
        }
        catch( Exception exception )
        {
          asyncResult.Complete( exception, null );
        }
      } );

      return asyncResult;
    }

    private object EndOperation( IAsyncResult asyncResult )
    {
      FtpAsyncResult ftpAsyncResult = asyncResult as FtpAsyncResult;

      // UserState holds the client the result was built for, not the caller's state object, so a
      // result from another client is rejected.
      if( ( ftpAsyncResult == null ) || ( ftpAsyncResult.UserState != this ) )
        throw new ArgumentException( "An invalid IAsyncResult object was provided.", "asyncResult" );

      // Blocks until the pool thread has completed the operation.
      ftpAsyncResult.AsyncWaitHandle.WaitOne();

      try
      {
        if( ftpAsyncResult.Error != null )
          throw ftpAsyncResult.Error;

        return ftpAsyncResult.ReturnValue;
      }
      finally
      {
        // The result is disposed here, so each Begin call supports one End call.
        ftpAsyncResult.Dispose();
      }
    }

    private void DoConnect( string hostName, ConnectFtpCommand command )
    {
      // Connecting needs no connection; being already connected is checked inside the try so the
      // finally ends the action.
      this.BeginAction( FtpClientAction.Connecting, false );

      try
      {
        if( this.Connected )
          throw new FtpInvalidStateException( "The FtpClient is already connected." );

        FtpCommandChannel commandChannel = m_engine.CreateCommandChannel();
        // The handlers are attached before connecting, so the greeting reply and the certificate
        // events of implicit FTPS reach the client.
        commandChannel.Disconnected += this.CommandChannel_Disconnected;
        commandChannel.CommandSent += this.CommandChannel_CommandSent;
        commandChannel.ReplyReceived += this.CommandChannel_ReplyReceived;
        commandChannel.CertificateReceived += this.CommandChannel_CertificateReceived;
        commandChannel.CertificateRequired += this.CommandChannel_CertificateRequired;

        // The new channel replaces the old one before the connection succeeds; after a failure it
        // stays in place, disconnected, and Connected is false.
        m_commandChannel = commandChannel;
        m_hostName = hostName;
        // Each connection starts with Standard listings; MachineFormat has to be chosen again.
        m_listingMethod = ListingMethod.Standard;

        try
        {
          command.Execute( commandChannel );
        }
        catch
        {
          // A failed connect closes the channel before the error propagates.
          commandChannel.Disconnect();
          throw;
        }
        finally
        {
          command.Dispose();
        }
      }
      finally
      {
        this.EndAction();
      }
    }

    private void DoLogin( string userName, string password, string account )
    {
      FtpReply reply = this.Run( new UserFtpCommand( userName ) );

      // 331 asks for the password; any other reply to USER skips PASS.
      if( reply.ReplyCode == 331 )
        reply = this.Run( new PasswordFtpCommand( password ) );

      // 332 may answer either USER or PASS.
      if( reply.ReplyCode == 332 )
      {
        if( account == null )
          throw new FtpReplyException( reply, "The FTP server requires an account to log in." );

        reply = this.Run( new AccountFtpCommand( account ) );
      }

      // A reply still asking for more (3yz) ends the login as a failure.
      if( reply.Type != FtpReplyType.PositiveCompletion )
        throw new FtpReplyException( reply );
    }

    private void DoChangeDataChannelProtection( DataChannelProtection dataChannelProtection )
    {
      // PROT is sent with the command channel's protocols, or with the data channel's when the
      // command channel is clear, e.g. after CCC.
      SslProtocols protocols = m_commandChannel.EnabledCommandChannelSecurityProtocols;

      if( protocols == SslProtocols.None )
        protocols = m_commandChannel.EnabledDataChannelSecurityProtocols;

      // PBSZ and PROT run as one sequence so PBSZ always precedes PROT.
      this.Run( new FtpCommandSequence(
        new ProtectionBufferSizeFtpCommand(),
        new DataChannelProtectionFtpCommand( dataChannelProtection, protocols ) ) );
    }

    private string[] DoGetExtendedFeatures()
    {
      FeaturesFtpCommand command = new FeaturesFtpCommand();
      this.Run( command, false );

      try
      {
        List<string> features = new List<string>();

        foreach( string line in command.Lines )
        {
          // The feature lines are indented; the first and the last are the reply's own.
          if( line.StartsWith( " " ) )
            features.Add( line.Trim() );
        }

        return features.ToArray();
      }
      finally
      {
        command.Dispose();
      }
    }

    private long DoGetFileSize( string remoteFilename )
    {
      SizeFtpCommand size = new SizeFtpCommand( remoteFilename );

      // TYPE goes first because SIZE counts bytes of the current representation type.
      if( m_sendTypeCommand )
        this.Run( this.GetTypeCommand( false ) );

      // Not disposed by Run so Size can be read; disposed once read.
      this.Run( size, false );

      try
      {
        return size.Size;
      }
      finally
      {
        size.Dispose();
      }
    }

    private FtpItemInfoList DoGetFolderContents( string folderName )
    {
      string path = ( folderName == null ) ? string.Empty : this.ToServerPath( folderName );

      if( m_listingMethod == ListingMethod.MachineFormat )
      {
        // A fresh list holding only the machine parser, so parsers added to ListingParsers play no
        // part in MLSD listings; the line event is still forwarded.
        FtpListingParserList machineParsers = new FtpListingParserList();
        machineParsers.Add( new FtpMachineListingParser() );
        machineParsers.ParsingListingLine += this.ListingParsers_ParsingListingLine;

        return machineParsers.ParseListing( this.DoList( path, ListingMethod.MachineFormat, false ) );
      }

      return m_listingParsers.ParseListing( this.DoList( path, ListingMethod.Standard, false ) );
    }

    private StringList DoList( string path, ListingMethod listingMethod, bool namesOnly )
    {
      ListFtpCommand list = new ListFtpCommand( path, listingMethod, namesOnly );
      List<BaseFtpCommand> commands = new List<BaseFtpCommand>();

      // Listings travel in ASCII.
      if( m_sendTypeCommand )
        commands.Add( this.GetTypeCommand( true ) );

      // The PASV or PORT command must precede the listing command in the sequence.
      commands.Add( this.GetDataCommand() );
      commands.Add( list );

      FtpCommandSequence sequence = new FtpCommandSequence( commands.ToArray() );

      try
      {
        // Neither the sequence nor the list is disposed by Run, so Lines can be read first; both
        // are disposed afterwards.
        this.Run( sequence, false );
        return list.Lines;
      }
      finally
      {
        sequence.Dispose();
        list.Dispose();
      }
    }

    private List<BaseFtpCommand> GetTransferCommands()
    {
      // The common transfer prefix: optional TYPE, then PASV or PORT; callers append REST and
      // RETR, STOR or APPE.
      List<BaseFtpCommand> commands = new List<BaseFtpCommand>();

      if( m_sendTypeCommand )
        commands.Add( this.GetTypeCommand( false ) );

      commands.Add( this.GetDataCommand() );
      return commands;
    }

    private void DoReceiveFile( string remoteFilename, long remoteFileOffset, string localFilename, Stream destination, FileTransferStatusEventArgs status )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );

      if( remoteFileOffset < 0 )
        throw new ArgumentOutOfRangeException( "remoteFileOffset", remoteFileOffset, "The offset cannot be negative." );

      // Raised before any command is sent; a stream destination reports an empty local name.
      this.OnTransferringFile( ( localFilename == null ) ? string.Empty : localFilename, remoteFilename );

      List<BaseFtpCommand> commands = this.GetTransferCommands();

      if( remoteFileOffset > 0 )
        commands.Add( new RestartFtpCommand( remoteFileOffset ) );

      // -1: the expected size is unknown.
      RetrieveFileFtpCommand retrieve = ( localFilename != null )
        ? new RetrieveFileFtpCommand( remoteFilename, localFilename, remoteFileOffset, -1 )
        : new RetrieveFileFtpCommand( remoteFilename, destination, -1 );

      this.RunTransfer( commands, retrieve, ( localFilename == null ) ? string.Empty : localFilename, remoteFilename, remoteFileOffset, status );
    }

    private void DoSendFile( Stream source, string localFilename, string remoteFilename, bool append, FileTransferStatusEventArgs status )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );

      this.OnTransferringFile( localFilename, remoteFilename );

      List<BaseFtpCommand> commands = this.GetTransferCommands();

      // ALLO is put first, before TYPE and PASV or PORT; it counts the bytes left from the current
      // position, e.g. length 1000 at position 400 gives ALLO 600.
      if( m_preAllocateStorage && source.CanSeek )
        commands.Insert( 0, new AllocateFtpCommand( source.Length - source.Position ) );

      // The command reads the source through a non-closing view of it.
      BaseStoreFileFtpCommand store = append
        ? ( BaseStoreFileFtpCommand )new AppendFileFtpCommand( remoteFilename )
        : new StoreFileFtpCommand( remoteFilename );

      commands.Add( store );

      FileTransferStatusEventArgs args = ( status == null ) ? new FileTransferStatusEventArgs() : status;
      args.SetLocalFilename( localFilename );
      args.SetRemoteFilename( remoteFilename );
      // A non-seekable source reports a total of 0.
      args.SetBytesTotal( source.CanSeek ? source.Length - source.Position : 0 );
      args.SetStart();

      // endsAction false: the caller's BeginAction and EndAction own the action, not this stream.
      Stream upload = this.OpenDataTransferStream( commands, store, false );
      bool success = false;

      try
      {
        byte[] buffer = new byte[ DataTransferBufferSize ];
        int read;
        long transferred = 0;

        while( ( read = source.Read( buffer, 0, buffer.Length ) ) > 0 )
        {
          upload.Write( buffer, 0, read );
          transferred += read;
          args.SetBytesTransferred( transferred );
          this.OnFileTransferStatus( args );
        }

        success = true;
      }
      finally
      {
        try
        {
          // Closing the upload stream ends the transfer and reads the server's final reply.
          upload.Close();
        }
        catch
        {
          // A close error is rethrown only after a successful copy; after a failed copy, the
          // copy's exception is the one that propagates.
          if( success )
            throw;
        }
      }

      // The counters are applied only after a successful upload.
      args.ApplyBytes();
    }

    /// <summary>
    /// Runs a download to a file or a stream, reporting its progress as FileTransferStatus.
    /// </summary>
    private void RunTransfer( List<BaseFtpCommand> commands, RetrieveFileFtpCommand retrieve, string localFilename, string remoteFilename, long skipped, FileTransferStatusEventArgs status )
    {
      FileTransferStatusEventArgs args = ( status == null ) ? new FileTransferStatusEventArgs() : status;
      args.SetLocalFilename( localFilename );
      args.SetRemoteFilename( remoteFilename );
      // The REST offset counts as skipped, so progress starts from there.
      args.SetBytesSkipped( skipped );
      args.SetStart();

      // Runs on the thread copying the data; it is detached in the finally so a reused status
      // object gets no events from a finished command.
      ProgressionEventHandler progression = delegate( object sender, ProgressionEventArgs e )
      {
        args.SetBytesTransferred( e.Transferred );
        this.OnFileTransferStatus( args );
      };

      retrieve.Progression += progression;
      commands.Add( retrieve );

      try
      {
        // This Run disposes the sequence.
        this.Run( new FtpCommandSequence( commands.ToArray() ) );
      }
      finally
      {
        retrieve.Progression -= progression;
      }

      args.ApplyBytes();
    }

    /// <summary>
    /// Starts the sequence on a pool thread and returns the data stream of its consumer command,
    /// wrapped so that closing it ends the command and frees the client.
    /// </summary>
    private Stream OpenDataTransferStream( List<BaseFtpCommand> commands, FtpDataConsumerCommand consumer, bool endsAction )
    {
      FtpCommandSequence sequence = new FtpCommandSequence( commands.ToArray() );
      // Started asynchronously because the data stream is needed long before the sequence's final
      // reply.
      IAsyncResult asyncResult = sequence.BeginExecute( m_commandChannel, null, null );
      Stream dataStream = null;

      try
      {
        int timeout = this.Timeout;
        // A Timeout of 0 (forever) becomes int.MaxValue / 1000 = 2147483, the largest count of
        // seconds that still fits in an int once multiplied by 1000.
        dataStream = consumer.AcquireDataStream( ( timeout == 0 ) ? int.MaxValue / 1000 : timeout );
      }
      catch
      {
        // Any failure to get the stream aborts the consumer and leaves dataStream null.
        consumer.Abort();
      }

      if( dataStream == null )
      {
        // The sequence failed before the data connection: its error tells why.
        try
        {
          sequence.EndExecute( asyncResult );
        }
        catch( FtpException exception )
        {
          sequence.Dispose();
          // Unwrapped so the caller sees the failing command's own exception.
          throw FtpClient.Unwrap( exception );
        }

        sequence.Dispose();
        // The sequence ended without an FtpException, yet no data connection came up.
        throw new FtpIOException( "The data connection could not be established." );
      }

      DataTransferStream transferStream = new DataTransferStream( this, endsAction, sequence, asyncResult, consumer, dataStream );
      // Kept so Abort can close the data connection under a reader or writer.
      m_transferStream = transferStream;

      return transferStream;
    }

    private void ReceiveFolder( string remoteMask, string localFolder, bool recursive, FileTransferStatusEventArgs status )
    {
      // Always lists the current remote folder; recursion works by entering sub-folders with CWD
      // and leaving with CDUP.
      FtpItemInfoList items = this.DoGetFolderContents( string.Empty );

      foreach( FtpItemInfo item in items )
      {
        // Self and parent entries are skipped so recursion never loops on them.
        if( ( item.Name == "." ) || ( item.Name == ".." ) )
          continue;

        // The mask match is used only for files below; folders are entered whatever their names
        // when recursive.
        bool match = FileMatching.MatchName( item.Name, remoteMask, true );
        string localName = System.IO.Path.Combine( localFolder, item.Name );

        if( item.Type == FtpItemType.Folder )
        {
          if( !recursive )
            continue;

          this.RunMultipleFileItem( localName, item.Name, item.Type, delegate
          {
            Directory.CreateDirectory( localName );
            // The bare item name is a path relative to the current remote folder.
            this.Run( new ChangeFolderFtpCommand( item.Name ) );

            try
            {
              this.ReceiveFolder( remoteMask, localName, recursive, status );
            }
            finally
            {
              // CDUP in the finally restores the remote current folder even when a nested transfer
              // fails.
              this.Run( new ChangeToParentFolderFtpCommand() );
            }
          } );
        }
        else if( match )
        {
          // Totals grow before the attempt, so a skipped file still counts in FilesTotal and
          // AllBytesTotal.
          status.IncrementFilesTotal();
          status.AddAllBytesTotal( item.Size );
          status.SetBytesTotal( item.Size );

          if( this.RunMultipleFileItem( localName, item.Name, item.Type, delegate
          {
            // Always a full download: the local file is created or replaced from offset 0.
            this.DoReceiveFile( item.Name, 0, localName, null, status );
          } ) )
            status.IncrementFilesTransferred();
          else
            status.IncrementFilesSkipped();
        }
      }
    }

    private void SendFolder( string localFolder, string mask, bool recursive, FileTransferStatusEventArgs status )
    {
      // All files are listed and the mask applied by MatchName, not by the GetFiles pattern.
      foreach( string file in Directory.GetFiles( localFolder ) )
      {
        string name = System.IO.Path.GetFileName( file );

        if( !FileMatching.MatchName( name, mask, false ) )
          continue;

        status.IncrementFilesTotal();
        // The size is read before the transfer, as the file is when listed.
        status.AddAllBytesTotal( new FileInfo( file ).Length );

        if( this.RunMultipleFileItem( file, name, FtpItemType.File, delegate
        {
          using( FileStream source = new FileStream( file, FileMode.Open, FileAccess.Read, FileShare.Read ) )
          {
            this.DoSendFile( source, file, name, false, status );
          }
        } ) )
          status.IncrementFilesTransferred();
        else
          status.IncrementFilesSkipped();
      }

      if( !recursive )
        return;

      foreach( string folder in Directory.GetDirectories( localFolder ) )
      {
        string name = System.IO.Path.GetFileName( folder );

        this.RunMultipleFileItem( folder, name, FtpItemType.Folder, delegate
        {
          try
          {
            // A create refused by the server is ignored; the CWD below then fails if the folder
            // really is missing, and that error goes to MultipleFileTransferError.
            this.Run( new CreateFolderFtpCommand( name ) );
          }
          catch( FtpReplyException )
          {
            // The folder may exist already; entering it tells.
          }

          this.Run( new ChangeFolderFtpCommand( name ) );

          try
          {
            this.SendFolder( folder, mask, recursive, status );
          }
          finally
          {
            // CDUP in the finally restores the remote current folder even when a nested upload
            // fails.
            this.Run( new ChangeToParentFolderFtpCommand() );
          }
        } );
      }
    }

    private delegate void MultipleFileItem();

    /// <summary>
    /// Runs one item of a multi-file transfer; on error, MultipleFileTransferError decides:
    /// Abort (the default) rethrows, Ignore goes on with the next item, Retry runs it again.
    /// </summary>
    private bool RunMultipleFileItem( string localName, string remoteName, FtpItemType remoteType, MultipleFileItem item )
    {
      while( true )
      {
        try
        {
          item();
          return true;
        }
        catch( FtpException exception )
        {
          // A lost connection ends the whole batch with no event, since neither Ignore nor Retry
          // could succeed.
          if( !this.Connected )
            throw;

          MultipleFileTransferErrorEventArgs e = new MultipleFileTransferErrorEventArgs( localName, remoteName, remoteType, exception );
          // The handler may run on the synchronizing object's thread; it answers by setting
          // Action.
          this.RaiseEvent( this.MultipleFileTransferError, e );

          switch( e.Action )
          {
            case MultipleFileTransferErrorAction.Ignore:
              return false;

            case MultipleFileTransferErrorAction.Retry:
              // Retry has no limit: a handler that always answers Retry loops for as long as the
              // error persists.
              continue;

            default:
              // Abort and any other value rethrow the original exception.
              throw;
          }
        }
      }
    }

    private FtpReply Run( BaseFtpCommand command )
    {
      return this.Run( command, true );
    }

    /// <summary>
    /// Executes the command on the channel (disposing it unless told not to). A timeout leaves
    /// the channel out of step, so it disconnects.
    /// </summary>
    private FtpReply Run( BaseFtpCommand command, bool dispose )
    {
      FtpCommandChannel commandChannel = m_commandChannel;

      if( commandChannel == null )
        throw new FtpInvalidStateException( "The FtpClient is not connected." );

      try
      {
        // The field is read once, so the whole command runs on the same channel.
        return command.Execute( commandChannel );
      }
      catch( FtpTimeoutException )
      {
        // After a timeout the late reply would be read as the next command's, so the channel is
        // closed.
        commandChannel.Disconnect();
        throw;
      }
      finally
      {
        // Callers pass false when they still need the command's results; they then dispose it
        // themselves.
        if( dispose )
          command.Dispose();
      }
    }

    private void BeginAction( FtpClientAction action )
    {
      this.BeginAction( action, true );
    }

    private void BeginAction( FtpClientAction action, bool connectionRequired )
    {
      lock( m_lock )
      {
        // The check and the set share one lock, so two threads can never both start an operation.
        if( m_action != FtpClientAction.Idle )
          throw new FtpInvalidStateException( "The FtpClient is busy: another operation is in progress." );

        if( connectionRequired && !this.Connected )
          throw new FtpInvalidStateException( "The FtpClient is not connected." );

        m_action = action;
      }
    }

    /// <summary>
    /// Resets unconditionally; each call must pair with a successful BeginAction.
    /// </summary>
    private void EndAction()
    {
      lock( m_lock )
      {
        m_action = FtpClientAction.Idle;
      }
    }

    private string ToServerPath( string path )
    {
      if( path == null )
        throw new ArgumentNullException( "path" );

      // Zero, or a server separator equal to the local one, leaves the path unchanged; otherwise
      // e.g. "a\b" becomes "a/b" when the local separator is '\' and the server's '/'.
      if( ( m_serverFolderSeparator == '\0' ) || ( m_serverFolderSeparator == System.IO.Path.DirectorySeparatorChar ) )
        return path;

      return path.Replace( System.IO.Path.DirectorySeparatorChar, m_serverFolderSeparator );
    }

    /// <summary>
    /// Gives the data stream back to its command, which disconnects the data channel. A command
    /// that already ended (aborted) has closed its events: only the disconnect matters then.
    /// </summary>
    private static void Release( FtpDataConsumerCommand consumer, Stream dataStream )
    {
      try
      {
        consumer.ReleaseDataStream( dataStream );
      }
      catch( ObjectDisposedException )
      {
      }
    }

    private static Exception Unwrap( FtpException exception )
    {
      // A command sequence run asynchronously wraps the failing command's error.
      if( ( exception.GetType() == typeof( FtpException ) ) && ( exception.InnerException is FtpException ) )
        return exception.InnerException;

      return exception;
    }

    private void RaiseEvent( Delegate handler, EventArgs e )
    {
      if( handler == null )
        return;

      ISynchronizeInvoke synchronizingObject = m_synchronizingObject;

      // Invoke blocks until the handler has run on the object's thread; handlers always get the
      // client as sender.
      if( ( synchronizingObject != null ) && synchronizingObject.InvokeRequired )
        synchronizingObject.Invoke( handler, new object[] { this, e } );
      else
        handler.DynamicInvoke( this, e );
    }

    private void OnTransferringFile( string localFilename, string remoteFilename )
    {
      this.RaiseEvent( this.TransferringFile, new TransferringFileEventArgs( localFilename, remoteFilename ) );
    }

    private void OnFileTransferStatus( FileTransferStatusEventArgs e )
    {
      this.RaiseEvent( this.FileTransferStatus, e );
    }

    private void CommandChannel_Disconnected( object sender, EventArgs e )
    {
      // The channel's events are re-raised with the client as sender.
      this.RaiseEvent( this.Disconnected, e );
    }

    private void CommandChannel_CommandSent( object sender, CommandSentEventArgs e )
    {
      this.RaiseEvent( this.CommandSent, e );
    }

    private void CommandChannel_ReplyReceived( object sender, ReplyReceivedEventArgs e )
    {
      this.RaiseEvent( this.ReplyReceived, e );
    }

    private void CommandChannel_CertificateReceived( object sender, CertificateReceivedEventArgs e )
    {
      this.RaiseEvent( this.CertificateReceived, e );
    }

    private void CommandChannel_CertificateRequired( object sender, CertificateRequiredEventArgs e )
    {
      this.RaiseEvent( this.CertificateRequired, e );
    }

    private void ListingParsers_ParsingListingLine( object sender, ParsingListingLineEventArgs e )
    {
      this.RaiseEvent( this.ParsingListingLine, e );
    }

    #endregion

    #region DataTransferStream Class

    /// <summary>
    /// The data stream of a download or upload started by GetDownloadStream/GetUploadStream.
    /// Closing it closes the data connection, waits for the server's final reply (throwing its
    /// error) and, when it ends the action, frees the client.
    /// </summary>
    private class DataTransferStream : Stream
    {
      public DataTransferStream( FtpClient client, bool endsAction, FtpCommandSequence sequence, IAsyncResult asyncResult, FtpDataConsumerCommand consumer, Stream dataStream )
      {
        m_client = client;
        m_endsAction = endsAction;
        m_sequence = sequence;
        m_asyncResult = asyncResult;
        m_consumer = consumer;
        m_dataStream = dataStream;
      }

      public override bool CanRead
      {
        get
        {
          return ( m_dataStream != null ) && m_dataStream.CanRead;
        }
      }

      public override bool CanSeek
      {
        get
        {
          return false;
        }
      }

      public override bool CanWrite
      {
        get
        {
          return ( m_dataStream != null ) && m_dataStream.CanWrite;
        }
      }

      public override long Length
      {
        get
        {
          throw new NotSupportedException();
        }
      }

      public override long Position
      {
        get
        {
          throw new NotSupportedException();
        }
        set
        {
          throw new NotSupportedException();
        }
      }

      public override void Flush()
      {
        this.CheckIfClosed();
        m_dataStream.Flush();
      }

      public override int Read( byte[] buffer, int offset, int count )
      {
        this.CheckIfClosed();
        return m_dataStream.Read( buffer, offset, count );
      }

      public override void Write( byte[] buffer, int offset, int count )
      {
        this.CheckIfClosed();
        m_dataStream.Write( buffer, offset, count );
      }

      public override long Seek( long offset, SeekOrigin origin )
      {
        throw new NotSupportedException();
      }

      public override void SetLength( long value )
      {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Once the ABOR is sent (the consumer is aborted), closes the data connection under the
      /// caller.
      /// </summary>
      public void AbortDataStream( IAsyncResult abortResult )
      {
        Stream dataStream = m_dataStream;

        // Nothing to do once the stream is closed or already released.
        if( ( dataStream == null ) || m_released )
          return;

        // Waits up to 500 * 10 ms = 5 s for the ABOR to reach the consumer, or for it to complete,
        // before closing.
        for( int i = 0; ( i < 500 ) && !m_consumer.Aborted && !abortResult.IsCompleted; i++ )
          Thread.Sleep( 10 );

        // Set before closing so Dispose neither closes nor releases the stream a second time.
        m_released = true;

        try
        {
          // Close errors are ignored here; only the abort's outcome matters.
          dataStream.Close();
        }
        catch( Exception )
        {
        }
        finally
        {
          FtpClient.Release( m_consumer, dataStream );
        }
      }

      protected override void Dispose( bool disposing )
      {
        Stream dataStream = m_dataStream;
        // Cleared first, so a second Dispose does nothing and Read, Write and Flush throw
        // ObjectDisposedException.
        m_dataStream = null;

        if( disposing && ( dataStream != null ) )
        {
          Exception closeError = null;

          try
          {
            // Skipped when AbortDataStream has already closed and released the data connection.
            if( !m_released )
            {
              m_released = true;

              try
              {
                dataStream.Close();
              }
              catch( Exception exception )
              {
                closeError = exception;
              }
              finally
              {
                FtpClient.Release( m_consumer, dataStream );
              }
            }

            try
            {
              // Waits for the final reply, which the server sends once the data connection has
              // closed.
              m_sequence.EndExecute( m_asyncResult );
            }
            catch( FtpException exception )
            {
              // The server's error takes precedence over an error from closing the data
              // connection.
              throw FtpClient.Unwrap( exception );
            }

            // A close error is reported only when the server's final reply was fine.
            if( closeError != null )
              throw new FtpIOException( "An error occurred while closing the data connection.", closeError );
          }
          finally
          {
            // Runs whatever failed above, so the sequence is disposed and the client freed even on
            // error.
            m_sequence.Dispose();

            // Cleared only if no newer transfer stream has replaced this one.
            if( m_client.m_transferStream == this )
              m_client.m_transferStream = null;

            if( m_endsAction )
              m_client.EndAction();
          }
        }

        base.Dispose( disposing );
      }

      private void CheckIfClosed()
      {
        if( m_dataStream == null )
          throw new ObjectDisposedException( "DataTransferStream", "Cannot access a stream once it has been closed." );
      }

      private FtpClient m_client;
      private bool m_endsAction;
      /// <summary>
      /// volatile because Abort's thread writes it while another thread closes the stream.
      /// </summary>
      private volatile bool m_released;
      private FtpCommandSequence m_sequence;
      private IAsyncResult m_asyncResult;
      private FtpDataConsumerCommand m_consumer;
      private Stream m_dataStream;
    }

    #endregion

    #region Private Fields

    private FtpEngine m_engine;
    private FtpCommandChannel m_commandChannel;
    private DataTransferStream m_transferStream;
    /// <summary>
    /// Every operation moves this from Idle to its action and back.
    /// </summary>
    private FtpClientAction m_action = FtpClientAction.Idle;
    private string m_hostName = string.Empty;
    private bool m_passiveTransfer = true;
    private bool m_preAllocateStorage;
    private bool m_sendTypeCommand = true;
    private char m_serverFolderSeparator = '/';
    private bool m_fxpPassiveTransfer = true;
    private bool m_sendTelnetInterruptSignal;
    private ProxyClient m_proxy;
    private ISynchronizeInvoke m_synchronizingObject;
    private FtpListingParserList m_listingParsers;
    private ListingMethod m_listingMethod = ListingMethod.Standard;
    private RepresentationType m_representationType = RepresentationType.Binary;
    /// <summary>
    /// Guards m_action in BeginAction, EndAction, Disconnect and State.
    /// </summary>
    private object m_lock = new object();

    #endregion
  }
}
