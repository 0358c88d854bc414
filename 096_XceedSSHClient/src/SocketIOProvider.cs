/*
 * Provides the TCP socket transport for an SSH connection. PrepareConnect resolves and stores the
 * endpoints. DoConnect opens a socket, either directly or through the manager's proxy, and exposes
 * a single NetworkStream as both input and output. DoDisconnect closes the stream and socket and
 * forgets the manager. PrepareException reads the manager stored by DoConnect, so it relies on a
 * prior DoConnect.
 */
namespace Xceed.SSH.Client {
  using System;
  using System.IO;
  using System.Net;
  using System.Net.Sockets;

  using Xceed.SSH.Core;

  public class SocketIOProvider : ISSHTcpIPIOProvider, ISSHIOProvider {
    protected SSHConnectionManager ConnectionManagerInternal;

    protected IPEndPoint LocalEndPointInternal;
    protected IPEndPoint ServerEndPointInternal;
    protected string ServerHostNameInternal;

    protected Socket SocketInternal;
    protected NetworkStream NetworkStreamInternal;

    #region ISSHTcpIPIOProvider Members

    public IPEndPoint LocalEndPoint {
      get {
        return this.LocalEndPointInternal;
      }

      set {
        this.LocalEndPointInternal = value;
      }
    }

    public IPEndPoint ServerEndPoint {
      get {
        return this.ServerEndPointInternal;
      }

      set {
        this.ServerEndPointInternal = value;
      }
    }

    public string ServerHostName {
      get {
        // Falls back to the address text when no name was stored, which happens when the server
        // was given as an IP literal.
        return this.ServerHostNameInternal ?? this.ServerEndPoint.Address.ToString();
      }

      set {
        this.ServerHostNameInternal = value;
      }
    }

    /// <summary>
    /// Resolves both addresses, then delegates to the endpoint overload. A null local address means
    /// no local binding, and the resolved local name is discarded. For example, a serverPort of 0
    /// becomes 22, and an IP literal leaves the host name null.
    /// </summary>
    public void PrepareConnect( string localAddress, int localPort, string serverAddress, int serverPort ) {
      IPEndPoint localEndPoint;
      if( localAddress != null ) {
        string localHostName;
        SocketIOProvider.ComputeIPEndPoint( localAddress, localPort, out localEndPoint, out localHostName );
      } else {
        localEndPoint = null;
      }

      // Prepare server endpoint infos
      if( serverPort <= 0 ) {
        serverPort = 22;
      }

      IPEndPoint serverEndPoint;
      string serverHostName;
      SocketIOProvider.ComputeIPEndPoint( serverAddress, serverPort, out serverEndPoint, out serverHostName );

      this.PrepareConnect( localEndPoint, serverEndPoint, serverHostName );
    }

    public void PrepareConnect( IPEndPoint localEndPoint, IPEndPoint serverEndPoint, string serverName ) {
      // A null local endpoint keeps any previously set LocalEndPoint rather than clearing it.
      if( localEndPoint != null ) {
        this.LocalEndPoint = localEndPoint;
      }

      this.ServerEndPoint = serverEndPoint;
      this.ServerHostName = serverName;
    }

    public void DoConnect( SSHConnectionManager connectionManager ) {
      this.ConnectionManagerInternal = connectionManager;
      Socket socket = null;
      ProxyClient proxyClient = connectionManager.Proxy;

      try {
        // Create the socket
        socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );

        if( this.LocalEndPointInternal != null ) {
          socket.Bind( this.LocalEndPointInternal );
        }

        // Without a proxy the socket goes straight to the server endpoint; with one it connects to
        // the proxy, which is then asked over the same stream to reach the server name and port.
        if( proxyClient == null ) {
          this.ConnectionManagerInternal.TraceWriter.WriteLine( "SocketIOProvider.DoConnect() using sockets. Local: {0}. Host: {1}", this.LocalEndPointInternal == null ? "<any>" : this.LocalEndPointInternal.ToString(), this.ServerEndPointInternal );

          // Connects the socket
          socket.Connect( this.ServerEndPointInternal );

          // Writing Stream
          this.NetworkStreamInternal = new NetworkStream( socket, FileAccess.ReadWrite, false );
        } else {
          this.ConnectionManagerInternal.TraceWriter.WriteLine( "SocketIOProvider.DoConnect() using sockets. Proxy server: {0}. Actual host: {1}:{2}", proxyClient.Address, this.ServerHostName, this.ServerEndPointInternal.Port );

          // Connects the proxy socket
          socket.Connect( proxyClient.Address );

          // Writing Stream
          this.NetworkStreamInternal = new NetworkStream( socket, FileAccess.ReadWrite, false );

          proxyClient.Handshake( this.NetworkStreamInternal, this.ServerHostName, this.ServerEndPointInternal.Port );
        }

      } catch {
        // On failure the socket is closed and nulled, so the finally block stores null instead of
        // a failed socket.
        if( socket != null ) {
          socket.Close();
          socket = null;
        }
        throw;
      } finally {
        this.SocketInternal = socket;
      }
    }

    /// <summary>
    /// The stream was created with ownsSocket false, so closing it leaves the socket open, and the
    /// socket is closed separately. Both fields are nulled, so a repeat call does nothing.
    /// </summary>
    public void DoDisconnect() {
      if( this.NetworkStreamInternal != null ) {
        this.NetworkStreamInternal.Close();
        this.NetworkStreamInternal = null;
      }

      if( this.SocketInternal != null ) {
        this.SocketInternal.Close();
        this.SocketInternal = null;
      }

      this.ConnectionManagerInternal = null;
    }

    /// <summary>
    /// Only an IOException wrapping a SocketException with TimedOut is replaced: the new
    /// SSHTimeoutException carries ReceivePayloadTimeout, the formatted message and the original.
    /// Every other exception is left as is.
    /// </summary>
    public void PrepareException( ref Exception exception, string format, params object[] args ) {
      IOException ioException = exception as IOException;
      if( ioException != null ) {
        if( ioException.InnerException is SocketException ) {
          SocketException socketException = ioException.InnerException as SocketException;
          if( socketException.SocketErrorCode == SocketError.TimedOut ) {
            string message = string.Format( format, args );
            exception = new SSHTimeoutException(
                this.ConnectionManagerInternal.ReceivePayloadTimeout,
                message,
                "data",
                exception );
          }
        }
      }
    }

    public Stream InputStream {
      get {
        return this.NetworkStreamInternal;
      }
    }

    public Stream OutputStream {
      get {
        return this.NetworkStreamInternal;
      }
    }

    public int InputStreamBufferSize {
      get {
        return 32768;
      }

      set {
        // not supported, does nothing.
      }
    }

    #endregion ISSHTcpIPIOProvider Members

    public override string ToString() {
      return "Socket";
    }

    /// <summary>
    /// Requires a non-empty host and a port from 0 to 65535. An IP literal is used directly and
    /// name stays null. Otherwise DNS is queried, name keeps the given host, and the first IPv4
    /// address wins. If DNS returns no IPv4 address, endPoint stays null.
    /// </summary>
    public static void ComputeIPEndPoint( string hostName, int port, out IPEndPoint endPoint, out string name ) {
      endPoint = null;
      name = null;

      if( string.IsNullOrEmpty( hostName ) ) {
        throw new ArgumentException( "The server address cannot be null or empty.", "serverAddress" );
      }

      if( port < 0 || port > 65535 ) {
        throw new ArgumentOutOfRangeException( "port", "The port number is out of range." );
      }

      IPAddress address;
      if( IPAddress.TryParse( hostName, out address ) ) {
        endPoint = new IPEndPoint( address, port );
      } else {
        IPHostEntry hostEntry = Dns.GetHostEntry( hostName );
        name = hostName;

        if( hostEntry.AddressList.Length == 0 ) {
          throw new ArgumentException( "Cannot find IP address for the provided host name." );
        }

        foreach( IPAddress naddress in hostEntry.AddressList ) {
          if( naddress.AddressFamily == AddressFamily.InterNetwork ) {
            endPoint = new IPEndPoint( naddress, port );
            break;
          }
        }
      }
    }
  }
}
