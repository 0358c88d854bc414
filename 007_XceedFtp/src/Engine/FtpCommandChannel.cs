using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Ftp;
using Xceed.Utils;
using Xceed.Utils.Threading;

namespace Xceed.Ftp.Engine
{
  internal class FtpCommandChannel
  {
    private class AsyncReceiveState
    {
      private byte[] m_buffer = new byte[ 4096 ];
      private System.Text.StringBuilder m_cache = new System.Text.StringBuilder();

      public byte[] Buffer
      {
        [System.Diagnostics.DebuggerStepThrough()]
        get
        {
          return m_buffer;
        }
      }

      /// <summary>
      /// Decodes the first count bytes of the shared 4096-byte buffer and appends them to the line
      /// cache. A zero count is rejected because a zero-byte read means the connection closed and
      /// must not be fed here.
      /// </summary>
      public void AddBuffer( int count, System.Text.Encoding encoding )
      {
        if( count == 0 )
          throw new FtpInternalException( "Cannot add empty buffer." );
        if( count > m_buffer.Length )
          throw new FtpInternalException( "Byte count out of range." );

        if( encoding == null )
          encoding = System.Text.Encoding.UTF8;

        m_cache.Append( encoding.GetString( m_buffer, 0, count ) );
      }

      public void AddStartingBuffer( byte[] buffer, int length, System.Text.Encoding encoding )
      {
        if( buffer == null )
          throw new ArgumentNullException( "buffer" );
        if( length > buffer.Length )
          throw new FtpInternalException( "Byte count out of range." );

        if( encoding == null )
          encoding = System.Text.Encoding.UTF8;

        m_cache.Append( encoding.GetString( buffer, 0, length ) );
      }

      /// <summary>
      /// Returns the text before the first CR and drops it from the cache, plus a following LF if
      /// one is already present. Returns null while no CR has arrived, or while the CR is the last
      /// cached character, so a partial line stays cached until more bytes come in.
      /// </summary>
      public string ReadLine()
      {
        string receivedString = m_cache.ToString();
        int cLF = receivedString.IndexOf( '\r' );
        if( ( cLF == -1 ) || ( cLF == receivedString.Length - 1 ) )
          return null;

        try
        {
          return receivedString.Substring( 0, cLF );
        }
        finally
        {
          // A CR at the end of the cache is kept until the next read, so its LF is consumed with it.
          if( ( receivedString.Length > ( cLF + 1 ) ) && ( receivedString[ cLF + 1 ] == '\n' ) )
            cLF++;
          m_cache.Remove( 0, cLF + 1 );
        }
      }
    }

    private class ConnectState
    {
      private IPEndPoint m_localAddress;
      private IPEndPoint m_remoteAddress;

      public ConnectState( IPEndPoint localAddress, IPEndPoint remoteAddress )
      {
        m_localAddress = localAddress;
        m_remoteAddress = remoteAddress;
      }

      public IPEndPoint LocalAddress
      {
        get
        {
          return m_localAddress;
        }
      }

      public IPEndPoint RemoteAddress
      {
        get
        {
          return m_remoteAddress;
        }
      }
    }

    public event EventHandler Disconnected;
    public event CommandSentEventHandler CommandSent;
    public event ReplyReceivedEventHandler ReplyReceived;
    public event CertificateReceivedEventHandler CertificateReceived;
    public event CertificateRequiredEventHandler CertificateRequired;

    private FtpEngine m_engine;
    private FtpDataFormat m_dataFormat;
    private ProxyClient m_proxy;
    private Socket m_socket;
    private NetworkStream m_socketNetworkStream;
    private Stream m_commandChannelStream; // Is of type SslStream when it has been established
    private IPEndPoint m_cachedServerAddress; // Store IPAddress and port
    private List<BaseFtpCommand> m_pendingCommands = new List<BaseFtpCommand>();
    private bool m_disconnecting;
    private object m_lock = new Object(); // Used for access to internal members expected to be thread-safe

    private FtpReply m_incompleteReply;
    private BackgroundWorkerWrapper m_asyncConnectBackgroundWorker;
    private FtpAsyncResult m_asyncConnectResult;
    private ReceiveReplyOperation m_receiveReplyOperation;
    private Queue<FtpReply> m_queuedReplies;

    private SslProtocols m_enabledCommandChannelProtocols;
    private SslProtocols m_enabledDataChannelProtocols;
    private string m_hostName = String.Empty;
    private VerificationFlags m_verificationFlags;
    private Certificate m_clientCertificate;
    private Certificate m_serverCertificate;

    private static NeutralReplyArbiter m_gNeutralReplyArbiter;
    private static FirstReplyArbiter m_gFirstReplyArbiter;
    private static LastReplyArbiter m_gLastReplyArbiter;

    public FtpCommandChannel( FtpEngine engine )
    {
      if( engine == null )
        throw new ArgumentNullException( "engine" );

      m_dataFormat = new FtpDataFormat( engine );
      m_engine = engine;
      m_queuedReplies = new Queue<FtpReply>( 2 );
    }

    public FtpEngine Engine
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get
      {
        return m_engine;
      }
    }

    public FtpDataFormat DataFormat
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get
      {
        return m_dataFormat;
      }
    }

    public IPEndPoint LocalAddress
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get
      {
        IPEndPoint localAddress = null;
        lock( m_lock )
        {
          if( m_socket != null )
            localAddress = m_socket.LocalEndPoint as IPEndPoint;
        }

        return localAddress;
      }
    }

    public ProxyClient Proxy
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get
      {
        return m_proxy;
      }

      set
      {
        lock( m_lock )
        {
          m_proxy = value;
        }
      }
    }

    public IPEndPoint CachedServerAddress
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get
      {
        return m_cachedServerAddress;
      }
    }

    /// <summary>
    /// Created lazily, one step at a time. First a NetworkStream is opened, using the engine's
    /// default timeout capped at Int32.MaxValue ms; for example, an infinite TimeSpan becomes
    /// Int32.MaxValue. Then, if protocols are enabled and the stream is not yet TLS, it is wrapped
    /// in SslStream and authenticated against OriginalHostName, or the cached server IP when no
    /// host name is set. Revocation is not checked.
    /// </summary>
    public Stream CommandChannelStream
    {
      get
      {
        Socket socket = null;
        Stream commandChannelStream = null;

        lock( m_lock )
        {
          socket = m_socket;
          commandChannelStream = m_commandChannelStream;
        }

        if( socket == null )
        {
          throw new FtpInternalException( "The command channel socket is not connected." );
        }

        if( commandChannelStream == null )
        {
          commandChannelStream = new NetworkStream( socket );

          double defaultTimeout = this.Engine.DefaultTimeout.TotalMilliseconds;
          int socketTimeout = ( defaultTimeout <= System.Int32.MaxValue ) ? ( int )defaultTimeout : System.Int32.MaxValue;
          socket.ReceiveTimeout = socketTimeout;
          socket.SendTimeout = socketTimeout;

          lock( m_lock )
            m_socketNetworkStream = commandChannelStream as NetworkStream; // May be null
        }

        // When TLS is enabled later through ChangeSecurityOptions, the next access upgrades the
        // existing plain stream in place.
        if( !( commandChannelStream is SslStream ) && m_enabledCommandChannelProtocols != SslProtocols.None )
        {
          SslStream sslStream;

          try
          {
            sslStream = new SslStream(
              commandChannelStream,
              false,
              new RemoteCertificateValidationCallback( this.OnServerCertificateValidationCallback ),
              new LocalCertificateSelectionCallback( this.OnLocalCertificateSelectionCallback ) );
          }
          catch( Exception ex )
          {
            throw new FtpSslException( "SslStream creation failed.", ex );
          }

          try
          {
            X509CertificateCollection clientCertificateCollection = null;
            if( m_clientCertificate != null )
              clientCertificateCollection = new X509CertificateCollection( new X509Certificate[] { m_clientCertificate } );

            sslStream.AuthenticateAsClient(
              String.IsNullOrEmpty( m_hostName ) ? this.CachedServerAddress.Address.ToString() : m_hostName,
              clientCertificateCollection,
              this.EnabledCommandChannelSecurityProtocols,
              false );
            commandChannelStream = sslStream;
          }
          catch( Exception ex )
          {
            throw new FtpSslException( "SslStream authentication failed. Possible causes: 1) The server requires a certificate in order to connect and none was provided. 2) The certificate provided was rejected by the .NET framework/Windows (usually because it doesn't contain a private key). 3) The certificate provided was rejected by the server.", ex );
          }
        }

        lock( m_lock )
          m_commandChannelStream = commandChannelStream;
        return commandChannelStream;
      }
    }

    public Certificate ClientCertificate
    {
      get
      {
        return m_clientCertificate;
      }
    }

    public Certificate ServerCertificate
    {
      get
      {
        return m_serverCertificate;
      }
    }

    public SslProtocols EnabledCommandChannelSecurityProtocols
    {
      get
      {
        return m_enabledCommandChannelProtocols;
      }
    }

    public SslProtocols EnabledDataChannelSecurityProtocols
    {
      get
      {
        return m_enabledDataChannelProtocols;
      }
    }

    public string OriginalHostName
    {
      get
      {
        return m_hostName;
      }
    }



    // NOTES: The use of the m_lock object is not trivial for handling the asynchronous methods, especially
    //        when disconnecting.
    public byte[] Connect( IPEndPoint localAddress, IPEndPoint remoteAddress )
    {
      if( remoteAddress == null )
        throw new ArgumentNullException( "remoteAddress" );

      Socket socket = null;

      lock( m_lock ) // Make sure connection has not been made while waiting for connection
      {
        // A disconnect in progress also blocks a new connect, which keeps its cleanup from racing
        // with the new socket.
        if( ( m_socket != null ) || ( m_disconnecting == true ) )
          throw new FtpInvalidStateException( "The FTP command channel is already connected." );

        m_socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
        socket = m_socket;
      }

      Exception exc = null;
      try
      {
        // Connect after registering the socket so that we can be interrupted if we take too much time.
        m_cachedServerAddress = remoteAddress; // Cache the original destination
        if( localAddress != null )
          socket.Bind( localAddress );

        socket.Connect( remoteAddress );
        if( socket == null )
        {
          throw new FtpIOException( "The socket was abruptly disconnected." );
        }

        if( remoteAddress != null )
        {
          // Cache the original destination
          m_cachedServerAddress = remoteAddress;
        }

        this.Engine.Tracing.WriteLine( "Connected to {0} on {1} @ {2}",
          m_cachedServerAddress.ToString(), System.DateTime.Now.ToShortDateString(), System.DateTime.Now.ToLongTimeString() );
      }
      catch( SocketException ex )
      {
        exc = new FtpIOException(
          "An error occurred while connecting to the FTP server.",
          ex );
      }
      catch( Exception ex )
      {
        exc = new FtpInternalException(
          "An unexpected error occurred while connecting to the FTP server.",
          ex );
      }
      finally
      {
        if( exc != null )
        {
          if( socket != null )
          {
            lock( m_lock )
            {
              if( m_socket == socket )
                m_socket = null;
            }
            socket.Close();
            socket = null;
          }

          throw exc;
        }
      }

      return null;
    }

    public IAsyncResult BeginConnect( IPEndPoint localAddress, IPEndPoint remoteAddress, AsyncCallback callback, object state )
    {
      FtpAsyncResult asyncResult = new FtpAsyncResult( this, callback, state );
      lock( m_lock )
      {
        m_asyncConnectResult = asyncResult;
        m_asyncConnectBackgroundWorker = new BackgroundWorkerWrapper();
        m_asyncConnectBackgroundWorker.DoWork += this.AsyncConnectBackgroundWorker_DoWork;
        m_asyncConnectBackgroundWorker.RunWorkerCompleted += this.AsyncConnectBackgroundWorker_RunWorkerCompleted;
        m_asyncConnectBackgroundWorker.RunWorkerAsync( new ConnectState( localAddress, remoteAddress ) );
      }
      return asyncResult;
    }

    public byte[] EndConnect( IAsyncResult asyncResult )
    {
      FtpAsyncResult ftpAsyncResult = asyncResult as FtpAsyncResult;
      if( ftpAsyncResult == null )
        throw new ArgumentException( "Invalid IAsyncResult object provided." );

      using( ftpAsyncResult )
      {
        if( !BaseFtpCommand.GlobalWaitOne( ftpAsyncResult.AsyncWaitHandle,
          this.Engine.DefaultTimeout ) )
        {
          throw new FtpTimeoutException( "Connection to the FTP server timed-out." );
        }

        if( ftpAsyncResult.Error != null )
          throw ftpAsyncResult.Error;

        return ftpAsyncResult.ReturnValue as byte[];
      }
    }

    /// <summary>
    /// Tears down the connection at most once: only the caller that takes the non-null socket
    /// raises Disconnected and disposes. Reading CommandChannelStream first can itself try a TLS
    /// handshake and throw. All exceptions are swallowed.
    /// </summary>
    public void Disconnect()
    {
      try
      {
        bool disconnected = false;
        Socket socket = null;
        // SslStream is a subclass of Stream, so the affectation of a new value to the
        // outter stream variable (below) would be valid. However, the inner stream object
        // is a member variable of SslStream that doesn't seem to be made inaccessible when
        // assigning a new Stream value to our outter variable, which makes it impossible
        // to destroy the object properly. That's why sslStream is a duplicate of the outter
        // stream object reference, that's intended to do a proper destroy call later on.
        Stream stream = null;
        try
        {
          stream = this.CommandChannelStream;
        }
        catch
        {
        }
        Stream sslStream = null;

        lock( m_lock )
        {
          sslStream = m_commandChannelStream;
          socket = m_socket;
          m_socketNetworkStream = null;
          m_commandChannelStream = null;
          m_socket = null;
        }

        if( socket != null )
        {
          // m_disconnecting stays true from here until cleanup finishes. While it is set, the
          // receive loop stops and Connect refuses to run.
          lock( m_lock )
            m_disconnecting = true;

          disconnected = true;
        }

        if( disconnected )
        {
          try
          {
            IPEndPoint cachedServerAddress = this.CachedServerAddress;
            this.Engine.Tracing.WriteLine( "Disconnected from {0} on {1} @ {2}",
              ( cachedServerAddress == null ) ? string.Empty : cachedServerAddress.ToString(),
              System.DateTime.Now.ToShortDateString(),
              System.DateTime.Now.ToLongTimeString() );
            OnDisconnected();
          }
          finally
          {
            if( stream != null )
            {
              stream.Dispose();
              stream = null;
            }

            if( sslStream != null )
            {
              sslStream.Dispose();
              sslStream = null;
            }

            if( socket != null )
              socket.Close();

            lock( m_lock )
              m_disconnecting = false;
          }
        }
      }
      catch
      {
        // Netstream has already been shut down.
      }
    }

    /// <summary>
    /// The parsed text goes into a local state and is then dropped. Nothing reaches the reply
    /// queue.
    /// </summary>
    public void ProcessStartingBuffer( byte[] startingBuffer )
    {
      if( startingBuffer != null )
      {
        AsyncReceiveState asyncReceiveState = new AsyncReceiveState();
        asyncReceiveState.AddStartingBuffer( startingBuffer, startingBuffer.Length, this.Engine.Encoding );
      }
    }

    /// <summary>
    /// Writes the command plus CRLF under m_lock, so concurrent commands never interleave on the
    /// wire. The password argument of PASS is masked in the trace. Socket, crypto and TLS errors
    /// are wrapped in Ftp exceptions.
    /// </summary>
    public int SendString( string command )
    {
      try
      {
        int sentCount = 0;
        lock( m_lock )
        {
          if( command.StartsWith( "PASS " ) )
            this.Engine.Tracing.WriteLine( "> PASS *****" );
          else
            this.Engine.Tracing.WriteLine( "> " + command );

          Stream stream = this.CommandChannelStream;
          if( stream == null )
            throw new FtpInvalidStateException( "The FtpCommandChannel is not connected." );

          // There is no western accent in a FTP command. So we can send it straight.
          Byte[] bytes = this.Engine.Encoding.GetBytes( command + "\r\n" );
          stream.Write( bytes, 0, bytes.Length );
          sentCount = bytes.Length;
        }

        OnCommandSent( command );
        return sentCount;
      }
      catch( FtpException ex )
      {
        this.Engine.Tracing.WriteLine( "Error sending command: " + ex.Message );
        throw;
      }
      catch( SocketException ex )
      {
        this.Engine.Tracing.WriteLine( "Error sending command: " + ex.Message );
        throw new FtpIOException( "An I/O error occurred while sending a command.", ex );
      }
      catch( System.Security.Cryptography.CryptographicException ex )
      {
        this.Engine.Tracing.WriteLine( "Error sending command: " + ex.Message );
        throw new FtpSslException( "An SSL error occurred while sending a command.", ex );
      }
      catch( System.Security.Authentication.AuthenticationException ex )
      {
        this.Engine.Tracing.WriteLine( "Error sending command: " + ex.Message );
        throw new FtpSslException(
          "An SSL error occurred while sending a command: unable to authenticate with the server.",
          ex );
      }
      catch( Exception ex )
      {
        this.Engine.Tracing.WriteLine( "Error sending command: " + ex.Message );
        throw new FtpInternalException( "An unexpected error occurred while sending a command.", ex );
      }
    }

    public int SendBytes( byte[] buffer )
    {
      try
      {
        lock( m_lock )
        {
          Stream stream = this.CommandChannelStream;
          if( stream == null )
            throw new FtpInvalidStateException( "The FtpCommandChannel is not connected." );

          stream.Write( buffer, 0, buffer.Length );
          return buffer.Length;
        }
      }
      catch( FtpException )
      {
        throw;
      }
      catch( SocketException ex )
      {
        throw new FtpIOException( "An I/O error occurred while sending a command.", ex );
      }
      catch( Exception ex )
      {
        throw new FtpInternalException( "An unexpected error occurred while sending a command.", ex );
      }
    }

    public void MonitorConnectionState()
    {
      this.BeginReceiveReply( null, true ); // This creates a ReceiveReplyOperation if one does not exist already,
      // or adds a ConnectionMonitorClient to the existing one. The monitor is kept by the
      // ReceiveReplyOperation object and tracks the connection state, so
      // we can just discard the object here.
    }

    public IAsyncResult BeginReceiveReply()
    {
      return this.BeginReceiveReply( null );
    }

    public IAsyncResult BeginReceiveReply( IReceiveReplyArbiter arbiter )
    {
      return this.BeginReceiveReply( arbiter, false );
    }

    /// <summary>
    /// Joins the single shared ReceiveReplyOperation, creating it if none exists. Either a
    /// reply-waiting client or a connection monitor is attached, never both. A null arbiter on a
    /// client is replaced by the neutral one, which only gets replies through in-order hand-out.
    /// </summary>
    private IAsyncResult BeginReceiveReply( IReceiveReplyArbiter arbiter, bool monitorOnly )
    {
      ReceiveReplyOperation asyncOperation;
      ReceiveReplyClient asyncClient = null;
      ConnectionMonitorClient monitor = null;
      if( ( arbiter == null ) && ( !monitorOnly ) )
        arbiter = FtpCommandChannel.ReceiveReplyArbiterNeutral;

      lock( m_lock ) // This is a COMPLICATED piece of code that you should avoid modifying unless you really know what you are doing. With regards to thread safety, at least.
      {
        if( m_receiveReplyOperation == null )
        {
          // Hand the queued replies (never null, possibly empty) and the incomplete reply over to the new operation.
          m_receiveReplyOperation = new ReceiveReplyOperation( this, m_queuedReplies, m_incompleteReply );
          // Clearing is safe because the constructor has already copied the replies into its own
          // list. Without the clear, each reply would be delivered twice.
          m_queuedReplies.Clear(); // Never null, the list is copied in the ReceiveReplyOperation constructor.
          m_incompleteReply = null;
        }
        // else => Another BeginReceiveReply method is executing in parallel, and the shared ReceiveReplyOperation
        // instance is thread-safe because we are currently holding on the lock (m_lock).

        asyncOperation = m_receiveReplyOperation;
        if( !monitorOnly )
        {
          asyncClient = new ReceiveReplyClient( asyncOperation, arbiter ); // Arbiters can be shared between multiple
          // simultaneous clients, so they should have no internal state whatsoever.
          asyncOperation.AddClient( asyncClient );
        }
        else
        {
          monitor = new ConnectionMonitorClient( asyncOperation );
          asyncOperation.AddMonitor( monitor );
        }
      }

      try
      {
        // Called outside m_lock with a null result. This tries to hand out already-queued replies
        // and starts the first read if no read is pending. Monitor-only calls return null.
        asyncOperation.ReadOperationCompleted( null );
        return asyncClient;
      }
      catch( Exception ex )
      {
        throw new FtpInternalException( "An unexpected error occurred while connecting to the FTP server.", ex );
      }
    }

    /// <summary>
    /// Blocks with no timeout until the client completes. Any receive error is rethrown wrapped,
    /// and the client is disposed in both the error and success paths.
    /// </summary>
    public FtpReply EndReceiveReply( IAsyncResult asyncResult )
    {
      ReceiveReplyClient asyncClient = asyncResult as ReceiveReplyClient;
      if( asyncClient == null )
        throw new ArgumentException( "Invalid IAsyncResult object provided." );

      if( !asyncClient.IsCompleted )
        asyncClient.AsyncWaitHandle.WaitOne();

      FtpReply returnValue;
      if( asyncClient.Exception != null )
      {
        Exception exception = asyncClient.Exception;
        asyncClient.Dispose();

        throw new FtpException( "A " + exception.GetType().FullName + " occurred while receiving a reply. Please see and report the value of the InnerException property, which contains the actual exception and stack trace.", exception );
      }

      returnValue = asyncClient.Reply;
      asyncClient.Dispose();
      return returnValue;
    }

    /// <summary>
    /// True only when the client has completed and carries an error. A client that is still pending
    /// reports false.
    /// </summary>
    public bool CheckReceiveReplyError( IAsyncResult asyncResult )
    {
      ReceiveReplyClient asyncClient = asyncResult as ReceiveReplyClient;
      if( asyncClient == null )
        throw new ArgumentException( "Invalid IAsyncResult object provided." );

      var result = asyncClient.IsCompleted;
      if( result )
        result = ( asyncClient.Exception != null );

      return result;
    }

    /// <summary>
    /// Finishes the pending reply, or a new one, with incoming lines. Lines after the finished
    /// reply are buffered as the next incomplete reply. Throws if the reply is still intermediate
    /// while extra lines were buffered.
    /// </summary>
    private FtpReply ProcessReceivedState( AsyncReceiveState state )
    {
      string receivedString = null;
      FtpReply reply = m_incompleteReply;
      m_incompleteReply = null;

      if( reply == null )
        reply = new FtpReply();

      while( ( receivedString = state.ReadLine() ) != null )
      {
        this.Engine.Tracing.WriteLine( "< " + receivedString );
        reply.AddLine( receivedString );

        if( reply.Type != FtpReplyType.Incomplete )
          break;
      }

      while( ( receivedString = state.ReadLine() ) != null )
      {
        if( m_incompleteReply == null )
          m_incompleteReply = new FtpReply();

        m_incompleteReply.AddLine( receivedString );
      }

      // If the reply is not an intermediate reply, the event is sent.
      if( reply.Type != FtpReplyType.Incomplete )
      {
        OnReplyReceived( reply );
      }
      else
      {
        if( m_incompleteReply != null )
          throw new FtpInternalException( "An unexpected exception occurred while reading the reply." );
        // else => The reply is intermediate and should be completed by the next reading operation.

        m_incompleteReply = reply;
      }

      return reply;
    }

    /// <summary>
    /// Splits every complete line into replies. The first non-intermediate line closes a reply, and
    /// a still-open reply stays in incompleteReply for the next read. Only the first line of a
    /// batch is traced, and only the first finished reply raises ReplyReceived. Returns null when
    /// no reply was finished.
    /// </summary>
    private ICollection<FtpReply> ProcessReceivedState( AsyncReceiveState state, ref FtpReply incompleteReply )
    {
      string receivedString = null;
      List<FtpReply> newReplies = null;

      while( ( receivedString = state.ReadLine() ) != null )
      {
        if( newReplies == null )
          this.Engine.Tracing.WriteLine( "< " + receivedString );

        if( incompleteReply == null )
          incompleteReply = new FtpReply();

        incompleteReply.AddLine( receivedString );

        if( incompleteReply.Type != FtpReplyType.Incomplete )
        {
          if( newReplies == null )
            newReplies = new List<FtpReply>();

          newReplies.Add( incompleteReply );
          incompleteReply = null;
        }
      }

      if( newReplies != null && newReplies.Count > 0 )
      {
        FtpReply reply = newReplies[ 0 ];
        if( reply.Type != FtpReplyType.Incomplete )
        {
          OnReplyReceived( reply );
        }
        //else => Not supposed to be possible because we have a collection of replies, which all have to be final. But ignore anyway.
      }

      return newReplies; // Can be null.
    }

    /// <summary>
    /// Stores the TLS settings used by the next access to CommandChannelStream. None is rejected
    /// here; use ChangeCommandChannelSecurityProtocol to drop TLS.
    /// </summary>
    public void ChangeSecurityOptions( SslProtocols enabledSslProtocols,
      string hostName, VerificationFlags verificationFlags, Certificate clientCertificate )
    {
      if( enabledSslProtocols == SslProtocols.None )
        throw new FtpInternalException( "SSL cannot be disabled once it is enabled." );

      m_enabledCommandChannelProtocols = enabledSslProtocols;
      m_hostName = hostName;
      m_verificationFlags = verificationFlags;
      m_clientCertificate = clientCertificate;
    }

    public void ChangeCommandChannelSecurityProtocol( SslProtocols enabledSslProtocols )
    {
      m_enabledCommandChannelProtocols = enabledSslProtocols;
      Socket socket = null;
      Stream commandChannelStream = null;

      lock( m_lock )
      {
        socket = m_socket;
        commandChannelStream = m_commandChannelStream;
      }

      if( socket == null )
      {
        throw new FtpInternalException( "An error occurred while changing the security protocol for the command channel: the inner socket is null." );
      }

      //
      // Only Allow switch from secure to non secure
      //
      if( enabledSslProtocols == SslProtocols.None && commandChannelStream != null && commandChannelStream is SslStream )
      {
        commandChannelStream.Close();
        commandChannelStream = null;

        lock( m_lock)
        {
          m_commandChannelStream = null;
          m_socketNetworkStream = null;
        }
        //
        // clear the data received by SSL that is not decrypted yet.
        //
        if( ( socket != null ) && ( socket.Available > 0 ) )
        {
          byte[] newData = new byte[ socket.Available ];
          socket.Receive( newData );
        }
      }
    }

    /// <summary>
    /// Clear always forces None. Private requires at least one protocol. Any other protection value
    /// keeps the given protocols.
    /// </summary>
    public void ChangeDataChannelSecurityProtocol( DataChannelProtection dataChannelProtection,
      SslProtocols enabledSslProtocols )
    {
      switch( dataChannelProtection )
      {
        case DataChannelProtection.Clear:
          if( enabledSslProtocols != SslProtocols.None )
            enabledSslProtocols = SslProtocols.None;
          break;

        case DataChannelProtection.Private:
          if( enabledSslProtocols == SslProtocols.None )
            throw new FtpException( "Cannot change the data channel protection to Private and specify None as SslProtocols." );
          break;
      }
      m_enabledDataChannelProtocols = enabledSslProtocols;
    }

    public void EnableDataChannelSecurity( bool enabled )
    {
      if( enabled )
        m_enabledDataChannelProtocols = m_enabledCommandChannelProtocols;
      else
        m_enabledDataChannelProtocols = SslProtocols.None;
    }

    public void KeepAlive()
    {
      NoopFtpCommand noopCommand = new NoopFtpCommand();
      try
      {
        noopCommand.Execute( this );
      }
      catch( System.Exception )
      {
      }
      finally
      {
        // don't really care about the result
        try
        {
          noopCommand.Dispose();
        }
        catch( System.Exception )
        {
        }
      }
    }

    public void AttachFtpCommand( BaseFtpCommand command )
    {
      lock( m_lock )
      {
        m_pendingCommands.Add( command );
      }
    }

    public void DetachFtpCommand( BaseFtpCommand command )
    {
      lock( m_lock )
      {
        m_pendingCommands.Remove( command );
      }
    }

    /// <summary>
    /// Aborts every FTP command currently attached to the command channel.
    /// </summary>
    public void AbortFtpCommands()
    {
      List<BaseFtpCommand> pendingCommands;

      lock( m_lock )
      {
        // The commands are snapshotted under the lock and aborted outside it, so an Abort that
        // detaches its own command does not change the list during iteration.
        pendingCommands = new List<BaseFtpCommand>( m_pendingCommands );
      }

      foreach( BaseFtpCommand command in pendingCommands )
      {
        command.Abort();
      }
    }

    protected virtual void OnDisconnected()
    {
      EventHandler eHandler = Disconnected;
      if( eHandler != null )
        eHandler( this, EventArgs.Empty );
    }

    protected virtual void OnCommandSent( string command )
    {
      CommandSentEventHandler eHandler = CommandSent;
      if( eHandler != null )
        eHandler( this, new CommandSentEventArgs( command ) );
    }

    protected virtual void OnReplyReceived( FtpReply reply )
    {
      ReplyReceivedEventHandler eHandler = ReplyReceived;
      if( eHandler != null )
        eHandler( this, new ReplyReceivedEventArgs( reply ) );
    }

    /// <summary>
    /// Records the server certificate and accepts it when there are no policy errors. A missing
    /// certificate is rejected. Any other error raises CertificateReceived with the merged chain
    /// status. VerifyAgain loops with the updated flags, but sslPolicyErrors is unchanged, so the
    /// event fires again. An action that is none of the three ends in an exception.
    /// </summary>
    private bool OnServerCertificateValidationCallback( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors )
    {
      m_serverCertificate = new Certificate( certificate );

      var certificateReceived = CertificateReceived;
      var restart = false;

      do
      {
        restart = false;

        switch( sslPolicyErrors )
        {
          case SslPolicyErrors.None:
            // Certificate passes validation
            return true;

          case SslPolicyErrors.RemoteCertificateNotAvailable:
            // The server does not provide a certificate
            return false;

          default:
            {
              X509ChainStatusFlags chainStatusFlags = X509ChainStatusFlags.NoError;
              foreach( X509ChainStatus chainStatus in chain.ChainStatus )
                chainStatusFlags |= chainStatus.Status;

              var e = new CertificateReceivedEventArgs( m_serverCertificate, m_verificationFlags, ( VerificationStatus )chainStatusFlags );
              if( certificateReceived != null )
                certificateReceived( this, e );

              switch( e.Action )
              {
                case VerificationAction.VerifyAgain:
                  m_verificationFlags = e.Flags;
                  restart = true;
                  break;

                case VerificationAction.Accept:
                  return true;

                case VerificationAction.Reject:
                  return false;
              }
            }
            break;
        }
      } while( restart );

      throw new FtpSslException( "An error occurred while verifying the client certificate." );
    }

    /// <summary>
    /// With no CertificateRequired handler, null is returned even if a client certificate was
    /// configured; the configured certificate is only offered through the collection given at
    /// authentication. A handler may replace the stored certificate.
    /// </summary>
    private X509Certificate OnLocalCertificateSelectionCallback( object sender,
      string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate,
      string[] acceptableIssuers )
    {
      CertificateRequiredEventHandler eHandler = CertificateRequired;
      if( eHandler != null )
      {
        CertificateRequiredEventArgs eventArgs = new CertificateRequiredEventArgs( m_clientCertificate );
        eHandler( this, eventArgs );
        if( eventArgs.Certificate != m_clientCertificate )
          m_clientCertificate = eventArgs.Certificate;

        // Return the local client certificate to the user.
        return m_clientCertificate;
      }

      // This will only apply in the very rare case that the server is requesting a client
      // certificate and we don't have one available to provide the server.
      return null;
    }


    private void AsyncConnectBackgroundWorker_DoWork( object sender, DoWorkEventArgs e )
    {
      ConnectState connection = e.Argument as ConnectState;
      if( connection == null )
        throw new FtpInternalException( "An unexpected exception occurred while connecting to the FTP server." );

      e.Result = this.Connect( connection.LocalAddress, connection.RemoteAddress );
    }

    /// <summary>
    /// Completes the async result stored by BeginConnect, then disposes the worker.
    /// </summary>
    private void AsyncConnectBackgroundWorker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
    {
      FtpAsyncResult asyncResult = null;
      lock( m_lock )
      {
        asyncResult = m_asyncConnectResult;
        m_asyncConnectResult = null;
      }
      try
      {
        Exception error = e.Error;
        object returnValue = null;
        if( error == null )
          returnValue = e.Result;

        if( asyncResult != null )
          asyncResult.Complete( error, returnValue );
      }
      catch( Exception ex )
      {
        if( asyncResult != null )
          asyncResult.Complete( ex, null );
      }
      finally
      {
        lock( m_lock )
        {
          if( m_asyncConnectBackgroundWorker != null )
          {
            m_asyncConnectBackgroundWorker.Dispose();
          }
          m_asyncConnectBackgroundWorker = null;
        }
      }
    }

    /// <summary>
    /// Lazy singletons without a lock. A race can create two instances, which is harmless because
    /// arbiters hold no state.
    /// </summary>
    public static IReceiveReplyArbiter ReceiveReplyArbiterNeutral
    {
      get
      {
        if( m_gNeutralReplyArbiter == null )
          m_gNeutralReplyArbiter = new NeutralReplyArbiter();

        return m_gNeutralReplyArbiter;
      }
    }

    public static IReceiveReplyArbiter ReceiveReplyArbiterFirstReply
    {
      get
      {
        if( m_gFirstReplyArbiter == null )
          m_gFirstReplyArbiter = new FirstReplyArbiter();

        return m_gFirstReplyArbiter;
      }
    }

    public static IReceiveReplyArbiter ReceiveReplyArbiterLastReply
    {
      get
      {
        if( m_gLastReplyArbiter == null )
          m_gLastReplyArbiter = new LastReplyArbiter();

        return m_gLastReplyArbiter;
      }
    }

    /// <summary>
    /// ClaimReply returns the index of the reply to claim, or -1 to claim none. The index must not
    /// exceed the list, or it is clamped to the last reply. The arbiter must not modify the list or
    /// keep state, because one instance is shared between clients.
    /// </summary>
    public interface IReceiveReplyArbiter
    {
      int ClaimReply( IList<FtpReply> replies, int clientIndex, int clientCount, FtpCommandChannel commandChannel );
      // Receives the list of available replies and the index of a pending client, and decides whether
      // that client claims one of the replies.

      // The parameter clientIndex indicates where the client is located in the list of pending clients.

      // If the client does not claim a reply, the method should return -1. If the client does claim a reply, it
      // should return the index of the reply being claimed. The method should not remove the claimed reply
      // from the list of replies; the ReceiveReplyOperation class removes it and completes the client.

      // The method should not keep references to any of the arguments.
    }

    private class NeutralReplyArbiter : IReceiveReplyArbiter
    {
      public int ClaimReply( IList<FtpReply> replies, int clientIndex, int clientCount, FtpCommandChannel commandChannel )
      {
        return -1; // Never claims anything; used as a fallback.
      }
    }

    private class FirstReplyArbiter : IReceiveReplyArbiter
    {
      public int ClaimReply( IList<FtpReply> replies, int clientIndex, int clientCount, FtpCommandChannel commandChannel )
      {
        return 0; // Always claims the first reply it finds.
      }
    }

    private class LastReplyArbiter : IReceiveReplyArbiter
    {
      public int ClaimReply( IList<FtpReply> replies, int clientIndex, int clientCount, FtpCommandChannel commandChannel )
      {
        int claimedIndex = -1; // Claim nothing by default.
        // With 3 clients and 3 replies, index 2 is claimed. With fewer replies than clients,
        // nothing is claimed.
        if( replies.Count >= clientCount ) // Only claim if all clients would complete with the claimed reply.
          claimedIndex = clientCount - 1; // Use the last reply (of all replies this client has enough to claim all of).

        return claimedIndex;
      }
    }

    /// <summary>
    /// A single instance at a time is shared by every waiting client and monitor of the channel.
    /// Its lists are guarded by the channel's m_lock.
    /// </summary>
    private class ReceiveReplyOperation : AsyncOperation // NOT thread-safe. All thread sychronization must be done by the user of the class!
    {
      public FtpCommandChannel CommandChannel;
      public Stream Stream;
      public IAsyncResult ReadOperation;
      public FtpReply IncompleteReply;
      public Exception Exception;

      protected List<ReceiveReplyClient> Clients;
      protected List<FtpReply> Replies;
      protected AsyncReceiveState ReceiveState;
      protected List<ConnectionMonitorClient> ConnectionMonitors;

      public ReceiveReplyOperation( FtpCommandChannel commandChannel, Queue<FtpReply> queuedReplies, FtpReply incompleteReply )
        : base( false ) // Never synchronous, as it awaits events.
      {
        if( commandChannel == null )
          throw new ArgumentNullException( "commandChannel" );

        this.CommandChannel = commandChannel;
        this.IncompleteReply = incompleteReply;

        ReceiveState = new AsyncReceiveState();

        Clients = new List<ReceiveReplyClient>( 2 );
        Replies = new List<FtpReply>( 2 );
        ConnectionMonitors = new List<ConnectionMonitorClient>( 2 );

        if( queuedReplies != null )
          Replies.AddRange( queuedReplies );
      }

      protected override void Dispose( bool manualDispose )
      {
        if( !m_disposed )
        {
          if( manualDispose )
          {
            Replies.Clear();
            Clients.Clear();
            ConnectionMonitors.Clear();
          }

          this.CommandChannel = null;
          this.Stream = null;
          this.ReadOperation = null;
          this.IncompleteReply = null;
          this.Exception = null;
          this.Clients = null;
          this.Replies = null;
          this.ReceiveState = null;
          this.ConnectionMonitors = null;
        }

        base.Dispose( manualDispose );
      }

      // These methods are only here to provide thread-safe access to the command channel and the lists;
      // they are not thread-safe for external access. All thread sychronization must handled outside.
      public int AddClient( ReceiveReplyClient client )
      {
        int numClients = 0;
        lock( this.CommandChannel.m_lock )
        {
          if( client != null )
            Clients.Add( client );

          numClients = Clients.Count;
        }
        return numClients;
      }

      public int RemoveClient( ReceiveReplyClient client )
      {
        int numClients = 0;
        lock( this.CommandChannel.m_lock )
        {
          if( client != null )
            Clients.Remove( client );

          numClients = Clients.Count;
        }
        return numClients;
      }

      public int AddMonitor( ConnectionMonitorClient client )
      {
        int numClients = 0;
        lock( this.CommandChannel.m_lock )
        {
          if( client != null )
            ConnectionMonitors.Add( client );

          numClients = ConnectionMonitors.Count;
        }
        return numClients;
      }

      public int RemoveMonitor( ConnectionMonitorClient client )
      {
        int numClients = 0;
        lock( this.CommandChannel.m_lock )
        {
          if( client != null )
            ConnectionMonitors.Remove( client );

          numClients = ConnectionMonitors.Count;
        }
        return numClients;
      }

      /// <summary>
      /// Drives the receive loop and is re-entered as the BeginRead callback. A null asyncResult
      /// means a caller from BeginReceiveReply is only trying to hand out replies that are already
      /// queued. A non-null asyncResult means data arrived, or zero bytes arrived and the server
      /// closed the link. Every path either starts a new read, or completes the operation so that
      /// leftover replies go back to the channel queue.
      /// </summary>
      public void ReadOperationCompleted( IAsyncResult asyncResult )
      {
        try
        {
          lock( this.CommandChannel.m_lock )
          {
            // A disconnect is under way, so no further reads are started. Queued replies are
            // returned to the channel, and every waiting client and monitor is released.
            if( this.CommandChannel.m_disconnecting )
            {
              OperationCompleted( asyncResult == null );
              return;
            }

            // The stream is fetched lazily on the first call. This may perform the TLS handshake
            // through CommandChannelStream while m_lock is held.
            if( ( asyncResult == null ) && ( this.Stream == null ) ) // THIS IS THE FIRST ITERATION OF EXECUTION
              this.Stream = CommandChannel.CommandChannelStream;

            int readCount = 0; // Just a helper for checking whether data was read or not
            if( asyncResult != null ) // DATA HAS ARRIVED THROUGH BeginRead
            {
              readCount = this.Stream.EndRead( asyncResult );
              ReadOperation = null;

              List<ConnectionMonitorClient> monitors = null; // Just a helper for concurrency
              int monitorCount;
              // m_lock is reentrant, so this nested lock succeeds on the same thread. The monitors
              // are moved out of the list so that each one completes exactly once per read.
              lock( this.CommandChannel.m_lock )
              {
                monitorCount = ConnectionMonitors.Count;
                if( monitorCount > 0 ) // Copies monitors, immediately. Updates using results can be done independently.
                {
                  monitors = new List<ConnectionMonitorClient>( ConnectionMonitors );
                  ConnectionMonitors.Clear();
                }
              }

              for( int mIndex = 0; mIndex < monitorCount; mIndex++ ) // Indirect update
              {
                ConnectionMonitorClient monitor = monitors[ mIndex ];
                // Every monitor completes on each read, not only when the link drops. Disconnected
                // is true only when the read returned zero bytes.
                monitor.Disconnected = ( readCount == 0 );
                monitor.OperationCompleted();

                /*Connection monitors are waiting for the connection to close, not for the
                arrival of a completed reply, so they are interested in zero byte reads.
                This is where zero byte reads are detected, so every monitor is completed
                here and told whether the connection was closed.*/
              }

              monitors = null; // clear for next use in this method
              monitorCount = 0; // only to be safe
            }
            // else => nothing was read, it is just the beginning of a loop where data will presumably arrive.

            if( ( readCount > 0 ) || ( asyncResult == null ) ) // Data was read, OR this is the first execution of the loop. readCount will equal zero the first time this is executed.
            {
              // Since there is enough data to be processed, attempt to process as much as possible before
              // attempting yet another read
              if( asyncResult != null )
              {
                ReceiveState.AddBuffer( readCount, CommandChannel.Engine.Encoding );
                ICollection<FtpReply> replies = CommandChannel.ProcessReceivedState( this.ReceiveState, ref IncompleteReply );
                // Null means no complete reply was found yet, so another read is started at once.
                // The hand-out step below is then skipped because ReadOperation is no longer null.
                if( replies == null )
                {
                  ReadOperation = Stream.BeginRead( ReceiveState.Buffer, 0, ReceiveState.Buffer.Length, this.ReadOperationCompleted, null );
                }
                else
                {
                  Replies.AddRange( replies );
                }
              }

              if( ( asyncResult == null ) || ( ReadOperation == null ) ) // Try to hand out replies unless a read is already pending for new data.
              {
                List<ReceiveReplyClient> claimingClients;
                int numClients, numReplies, numNewClients;
                bool stopMonitoring = false;

                // Match as many clients as possible with available replies, in the reasonable order in which they were added
                numReplies = Replies.Count; // Update early to provide a sanity shortcut
                claimingClients = null;

                lock( this.CommandChannel.m_lock )
                {
                  numClients = Clients.Count;
                  // Arbiters are only consulted when two or more clients wait. A single client is
                  // served by the in-order hand-out below.
                  if( ( numClients > 0 ) && ( numReplies > 0 ) && ( numClients > 1 ) ) // Anyone there???
                  {
                    claimingClients = new List<ReceiveReplyClient>( Clients );
                    Clients.Clear();
                  }
                }

                if( claimingClients != null ) // Let the arbiters of several waiting clients claim the replies.
                {
                  int cIndex = 0;
                  while( ( numReplies > 0 ) && ( cIndex < numClients ) )
                  {
                    ReceiveReplyClient client = claimingClients[ cIndex ];

                    int rIndex;
                    // The client is removed from claimingClients when it claims a reply, so cIndex
                    // is not advanced in that case. An index past the end of the list is clamped
                    // to the last reply.
                    if( ( rIndex = client.Arbiter.ClaimReply( Replies, cIndex, numClients, CommandChannel ) ) >= 0 ) // Don't increment cIndex since the claiming client is removed.
                    {
                      if( rIndex >= numReplies )
                        rIndex = numReplies - 1;
                      claimingClients.RemoveAt( cIndex );
                      numClients--;

                      client.Reply = Replies[ rIndex ];
                      Replies.RemoveAt( rIndex );
                      numReplies--;

                      client.OperationCompleted();
                    }
                    else
                    {
                      cIndex++; // This is the non-claiming reply arbiter, so let the next one try to claim the reply.
                    }
                  }

                  lock( this.CommandChannel.m_lock )
                  {
                    // Clients that claimed nothing go back to the front, ahead of any added while
                    // the lock was released, so their order of arrival is kept.
                    Clients.InsertRange( 0, claimingClients );
                  }
                  claimingClients = null;
                }

                // When there are at least as many replies as clients, each client gets the next reply in order.
                lock( this.CommandChannel.m_lock )
                {
                  numClients = Clients.Count;
                  // In-order hand-out runs only when every waiting client can get a reply. With 3
                  // clients and 2 replies nobody is served yet, and both replies stay queued.
                  if( ( numClients > 0 ) && ( numReplies >= numClients ) )
                  {
                    claimingClients = new List<ReceiveReplyClient>( Clients );
                    Clients.Clear();
                  }
                }

                if( claimingClients != null ) // Final reading behavior
                {
                  int cIndex = 0;
                  int rIndex = 0;

                  while( ( cIndex < numClients ) ) // Final claiming and normal release of clients
                  {
                    ReceiveReplyClient client = claimingClients[ cIndex ];
                    client.Reply = Replies[ rIndex ];
                    Replies.RemoveAt( rIndex ); // Remove reply assigned to client no matter what, because the reply handling is not *shared* between many clients.
                    numReplies--;

                    client.OperationCompleted();
                    cIndex++;
                  }

                  claimingClients = null;
                }

                // We continue reading if there are clients AND/OR monitors for the connection state
                lock( this.CommandChannel.m_lock )
                {
                  numClients = Clients.Count;
                  numNewClients = ConnectionMonitors.Count; // re-used - pretended to be named numMonitors
                  if( !stopMonitoring )
                    stopMonitoring = ( ( numClients <= 0 ) && ( numNewClients <= 0 ) ); // Nobody is waiting for data anymore

                  // Completing with lockCommandChannel false is required because m_lock is already
                  // held here. Completion moves the remaining replies back to the channel queue.
                  if( stopMonitoring )
                    OperationCompleted( asyncResult == null, false );
                }

                // A read is started only when none is pending, so at most one BeginRead is
                // outstanding per operation.
                if( !stopMonitoring && ( ReadOperation == null ) ) // Check before reading for new data
                  ReadOperation = Stream.BeginRead( ReceiveState.Buffer, 0, ReceiveState.Buffer.Length, this.ReadOperationCompleted, null );
              }
            }
            else // Zero bytes were read: the server closed the connection.
            {
              // Zero bytes read means the server closed the connection. Disconnect sets
              // m_disconnecting, so later callbacks take the early-exit path above.
              CommandChannel.Disconnect();
              OperationCompleted( asyncResult == null );
            }
          }
        }
        catch( Exception ex )
        {
          // The exception is stored before completion because OperationCompleted copies it into
          // every waiting client and monitor.
          this.Exception = ex;
          OperationCompleted( asyncResult == null );
        }
      }

      public void OperationCompleted( bool synchronous )
      {
        this.OperationCompleted( synchronous, true );
      }

      /// <summary>
      /// Returns unclaimed replies and the partial reply to the channel and clears
      /// m_receiveReplyOperation, so the next BeginReceiveReply builds a fresh operation that
      /// starts with them. Pass false for lockCommandChannel only when m_lock is already held by
      /// the caller.
      /// </summary>
      public void OperationCompleted( bool synchronous, bool lockCommandChannel )
      {
        if( lockCommandChannel )
          Monitor.Enter( this.CommandChannel.m_lock );
        try
        {
          int numReplies = Replies.Count;
          int index = -1;
          while( ( ++index ) < numReplies )
            this.CommandChannel.m_queuedReplies.Enqueue( Replies[ index ] );
          Replies.Clear();

          /*Any incomplete replies are now ready for the next operation to have a go at it. Also remove the
          ongoing receive reply operation so a new one can be created.*/
          this.CommandChannel.m_incompleteReply = this.IncompleteReply;
          this.CommandChannel.m_receiveReplyOperation = null;
        }
        finally
        {
          if( lockCommandChannel )
            Monitor.Exit( this.CommandChannel.m_lock );
        }

        // Clients and monitors are completed outside the lock. Each one receives the stored
        // exception, which is null on a normal stop.
        int numClients = Clients.Count;
        int clientIndex = -1;
        while( ( ++clientIndex ) < numClients )
        {
          ReceiveReplyClient client = Clients[ clientIndex ];
          client.Exception = this.Exception;
          client.OperationCompleted();
        }
        Clients.Clear();

        numClients = ConnectionMonitors.Count;
        clientIndex = -1;
        while( ( ++clientIndex ) < numClients )
        {
          ConnectionMonitorClient client = ConnectionMonitors[ clientIndex ];
          client.Exception = this.Exception;
          client.OperationCompleted();
        }

        // When completion happens during the caller's own call rather than from a read callback,
        // the base completion is not signalled. Only CompletedSynchronously is set.
        if( synchronous )
        {
          CompletedSynchronously = true;
        }
        else
        {
          OperationCompleted();
        }
      }

      public override void OperationCompleted()
      {
        base.OperationCompleted();
      }
    }

    private class ReceiveReplyClient : EventAsyncOperation
    {
      public ReceiveReplyOperation ReceiveReplyOperation;
      public IReceiveReplyArbiter Arbiter;

      public Exception Exception;
      public FtpReply Reply = null;

      public ReceiveReplyClient( ReceiveReplyOperation operation, IReceiveReplyArbiter arbiter )
        : base( false, true ) // Never synchronous, since it waits for events.
      {
        if( operation == null )
          throw new ArgumentNullException( "operation" );
        if( arbiter == null )
          throw new ArgumentNullException( "arbiter" );

        ReceiveReplyOperation = operation;
        this.Arbiter = arbiter;
      }

      protected override void Dispose( bool manualDispose )
      {
        if( !m_disposed )
        {
          this.ReceiveReplyOperation = null;
          this.Exception = null;
          this.Reply = null;
        }

        // Call parent's dispose method.
        base.Dispose( manualDispose );
      }
    }

    private class ConnectionMonitorClient : AsyncOperation
    {
      public ReceiveReplyOperation ReceiveReplyOperation;
      public Exception Exception;
      public bool Disconnected;

      public ConnectionMonitorClient( ReceiveReplyOperation operation )
        : base( false )
      {
        if( operation == null )
          throw new ArgumentNullException( "operation" );

        this.ReceiveReplyOperation = operation;
      }

      protected override void Dispose( bool manualDispose )
      {
        if( !m_disposed )
        {
          this.ReceiveReplyOperation = null;
          this.Exception = null;
        }

        // Call parent's dispose method.
        base.Dispose( manualDispose );
      }
    }
  }
}
