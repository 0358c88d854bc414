/*
 * Opens the control connection to an FTP server and waits for its greeting instead of sending a
 * command. The target is given as host and port, as a host with an embedded ":port", or as an
 * IPEndPoint. GetRemoteAddress turns a host name into an IPv4 endpoint and caches it. Execute
 * attaches to the channel, connects the socket and runs StartConversation to read and process the
 * greeting. It then waits on the async result for the command timeout, maps failures to FTP
 * exceptions and detaches at the end. Subclasses override GetRemoteAddress and StartConversation
 * to add proxy and SSL steps.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;
using System.Threading;
using Xceed.Utils.Exceptions;

namespace Xceed.Ftp.Engine
{
  internal class ConnectFtpCommand : FtpCommand
  {
    /// <summary>
    /// May be null; it is passed unchanged to the channel's Connect.
    /// </summary>
    private IPEndPoint m_localAddress = null;
    /// <summary>
    /// Set either by the endpoint constructor or lazily by GetRemoteAddress; once set, it takes
    /// precedence over m_hostName and m_port in HostName and Port.
    /// </summary>
    private IPEndPoint m_serverAddress;
    private string m_hostName = String.Empty;
    private int m_port = 21;

    #region Constructors

    public ConnectFtpCommand( IPEndPoint localAddress, string hostName, int port )
    {
      if( hostName == null )
        throw new ArgumentNullException( "hostName" );
      if( hostName.Length == 0 )
        throw new ArgumentException( "The hostname cannot be empty.", "hostName" );

      // Port 0 passes this check; only values outside 0..65535 throw.
      if( ( port < 0 ) || ( port > 65535 ) )
        ThrowException.ThrowArgumentOutOfRangeException( "port", port,
          "The server port number must be between 0 and 65535 inclusively." );

      m_localAddress = localAddress;
      m_hostName = hostName;
      m_port = port;
    }

    public ConnectFtpCommand( IPEndPoint localAddress, string hostName )
    {
      if( hostName == null )
        throw new ArgumentNullException( "hostName" );
      if( hostName.Length == 0 )
        throw new ArgumentException( "The hostname cannot be empty.", "hostName" );

      int port = 21;
      // The last colon is used; "server:2121" gives port 2121 and host "server". Without a colon,
      // the default 21 stays.
      int index = hostName.LastIndexOf( ':' );

      if( index > -1 )
      {
        try
        {
          // NumberStyles.None allows digits only, so a sign, spaces or an empty part after the
          // colon throws and is reported as an invalid embedded port.
          port = Int32.Parse( hostName.Substring( index + 1 ), NumberStyles.None,
            CultureInfo.InvariantCulture );

          // The host is trimmed only after the port parses successfully.
          hostName = hostName.Substring( 0, index );
        }
        catch( Exception exc )
        {
          ThrowException.ThrowArgumentException( "Invalid port value embedded in the host name.", "hostName", exc );
        }
      }

      // Parsed digits can still exceed the range, as in "server:70000", so the range is checked
      // again here.
      if( ( port < 0 ) || ( port > 65535 ) )
        ThrowException.ThrowArgumentOutOfRangeException( "port", port,
          "The server port number must be between 0 and 65535 inclusively." );

      m_localAddress = localAddress;
      m_hostName = hostName;
      m_port = port;
    }

    public ConnectFtpCommand( IPEndPoint localAddress, IPEndPoint serverAddress )
    {
      if( serverAddress == null )
        throw new ArgumentNullException( "serverAddress" );

      m_localAddress = localAddress;
      m_serverAddress = serverAddress;
    }

    protected ConnectFtpCommand( ConnectFtpCommand template )
      : base( template )
    {
      m_localAddress = template.m_localAddress;
      m_hostName = template.m_hostName;
      m_port = template.m_port;
      m_serverAddress = template.m_serverAddress;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns the address text once an endpoint exists, otherwise the stored name. After
    /// GetRemoteAddress resolves a name, this yields the IP string rather than the name.
    /// </summary>
    public string HostName
    {
      get
      {
        if( ( m_serverAddress == null ) || ( m_serverAddress.Address == null ) )
        {
          if( m_hostName == null )
            m_hostName = String.Empty;

          return m_hostName;
        }
        else
          return m_serverAddress.Address.ToString();
      }
    }

    public IPEndPoint LocalAddress
    {
      [DebuggerStepThrough]
      get
      {
        return m_localAddress;
      }
    }

    /// <summary>
    /// Like HostName, this prefers the endpoint's port once an endpoint is set.
    /// </summary>
    public int Port
    {
      get
      {
        if( m_serverAddress == null )
        {
          return m_port;
        }
        else
          return m_serverAddress.Port;
      }
    }
    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new ConnectFtpCommand( this );
    }

    /// <summary>
    /// Empty because no command text is sent; connecting only waits for the server greeting.
    /// </summary>
    public override string ToString()
    {
      return string.Empty;
    }

    /// <summary>
    /// Order: attach, resolve, connect the socket, read the greeting through StartConversation,
    /// then wait up to Timeout. A timeout completes the async result with FtpTimeoutException.
    /// Errors caught below are recorded on the async result rather than thrown at once, and are
    /// rethrown after Detach runs.
    /// </summary>
    public override FtpReply Execute( FtpCommandChannel commandChannel )
    {
      if( commandChannel == null )
        throw new ArgumentNullException( "commandChannel" );

      Attach( commandChannel );

      FtpAsyncResult asyncResult = null;

      try
      {
        asyncResult = this.AsyncResult;

        IPEndPoint remoteAddress= GetRemoteAddress();

        commandChannel.Connect( m_localAddress, remoteAddress );

        this.StartConversation( null );

        if( !this.WaitOne( asyncResult.AsyncWaitHandle, this.Timeout ) )
          asyncResult.Complete( new FtpTimeoutException( "The FTP command execution timed-out." ), null );

        if( this.Aborted )
          throw new FtpAbortException( asyncResult.Error );

        if( asyncResult.Error != null )
          throw asyncResult.Error;

        return asyncResult.ReturnValue as FtpReply;
      }
      catch( FtpException exc )
      {
        this.OnCompleting( false );

        if( asyncResult != null )
          asyncResult.Complete( exc, null );
      }
      catch( SocketException exc )
      {
        this.OnCompleting( false );

        if( asyncResult != null )
          asyncResult.Complete( new FtpIOException( "An I/O error occurred while connecting to remote FTP server.", exc ), null );
      }
      catch( Exception exc )
      {
        this.OnCompleting( false );

        if( asyncResult != null )
          asyncResult.Complete( new FtpInternalException( "An unexpected error occurred while connecting to remote FTP server.", exc ), null );
      }
      finally
      {
        this.Detach();
      }

      // Reached only when the try block threw: the recorded error is rethrown, and a missing async
      // result is reported as an internal error.
      if( asyncResult != null )
      {
        if( asyncResult.Error != null )
          throw asyncResult.Error;

        asyncResult.Complete( null, null );
      }
      else
      {
        throw new FtpInternalException( "An invalid AsyncResult was received while executing a command." );
      }

      return null;
    }

    /// <summary>
    /// Accepts only this command's own FtpCommandAsyncResult. It waits with the same timeout and
    /// abort checks as Execute. On any failure it disconnects the channel before rethrowing, and it
    /// detaches in every case.
    /// </summary>
    public override FtpReply EndExecute( IAsyncResult asyncResult )
    {
      if( asyncResult == null )
        throw new ArgumentNullException( "asyncResult" );

      FtpCommandAsyncResult requestCommandAsyncResult = asyncResult as FtpCommandAsyncResult;

      if( requestCommandAsyncResult == null )
        throw new ArgumentException( "An invalid IAsyncResult object was provided.", "asyncResult" );

      if( ( requestCommandAsyncResult != this.AsyncResult ) || ( requestCommandAsyncResult.Command != this ) )
        throw new ArgumentException( "An invalid IAsyncResult object was provided.", "asyncResult" );

      try
      {
        if( !this.WaitOne( requestCommandAsyncResult.AsyncWaitHandle, this.Timeout ) )
          requestCommandAsyncResult.Complete( new FtpTimeoutException( "The FTP command execution timed-out." ), null );

        if( this.Aborted )
          throw new FtpAbortException( requestCommandAsyncResult.Error );

        if( requestCommandAsyncResult.Error != null )
          throw requestCommandAsyncResult.Error;

        return requestCommandAsyncResult.ReturnValue as FtpReply;
      }
      catch
      {
        CommandChannel.Disconnect();
        throw;
      }
      finally
      {
        base.Detach();
      }
    }

    /// <summary>
    /// First tries the name as an IP literal. If parsing throws, it falls back to DNS and takes the
    /// first IPv4 address, so a host with only IPv6 addresses is rejected. The result is cached in
    /// m_serverAddress, so later calls skip resolution.
    /// </summary>
    protected virtual IPEndPoint GetRemoteAddress()
    {
      if( m_serverAddress == null )
      {
        try
        {
          IPAddress address = IPAddress.Parse( m_hostName );
          m_serverAddress = new IPEndPoint( address, m_port );
        }
        catch
        {
          IPHostEntry entry = null;

          try
          {
            entry = Dns.GetHostEntry( m_hostName );
          }
          catch( SocketException exc )
          {
            throw new FtpIOException( "An error occurred while resolving the server hostname to a valid IP address.", exc );
          }
          catch( Exception exc )
          {
            throw new FtpInternalException( "An unexpected error occurred while resolving the server hostname.", exc );
          }

          if( entry.AddressList.Length == 0 )
            throw new ArgumentException( "Cannot find IP address for the provided host name." );

          // Strategy 1: if ANY of the provided IP address is IPv4 assume the host name has "similar" features.
          foreach( IPAddress address in entry.AddressList )
          {
            if( address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork )
            {
              m_serverAddress = new IPEndPoint( address, m_port );
              break;
            }
          }

          if( m_serverAddress == null )
            throw new ArgumentException( "Cannot find an IPv4 address for the specified host name." );
        }
      }
      return m_serverAddress;
    }

    /// <summary>
    /// Connect commands never send command text; the greeting exchange runs through
    /// StartConversation instead.
    /// </summary>
    protected override void SendCommand( FtpCommandChannel commandChannel )
    {
      throw new FtpInternalException( "This method should not get called for a ConnectFtpCommand." );
    }

    /// <summary>
    /// remainingBuffer holds bytes already read before the greeting, and the base Execute passes
    /// null. The receive is started before these bytes are handed to the channel, and the greeting
    /// is then processed like any reply.
    /// </summary>
    protected virtual void StartConversation( byte[] remainingBuffer )
    {
      var asyncResult = AsyncResult;
      FtpReply reply = null;

      try
      {
        var replyResult = BeginReceiveReply();

        CommandChannel.ProcessStartingBuffer( remainingBuffer );

        reply = EndReceiveReply( replyResult );

        // A null greeting is treated as a reply error.
        if( reply == null )
          throw new FtpReplyException( null, "A null reply was received during the connection process." );

        ProcessReply( CommandChannel, reply );

        if( asyncResult != null )
          asyncResult.Complete( null, reply );
      }
      catch( Exception exc )
      {
        if( asyncResult != null )
          asyncResult.Complete( exc, null );

        throw;
      }
      finally
      {
        // The command timeout is unregistered whether the greeting succeeded or failed.
        UnregisterCommandTimeout();
      }
    }
  }
}
