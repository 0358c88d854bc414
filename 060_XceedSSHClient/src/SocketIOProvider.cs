/*
 * Supplies the byte stream for an SSH connection over an IPv4 TCP socket, either directly or
 * through a proxy after its handshake. DoConnect creates the socket and a single NetworkStream
 * that serves as both input and output, and DoDisconnect closes both. PrepareException turns
 * socket timeouts into SSH timeout exceptions, and ComputeIPEndPoint turns a host string and port
 * into an endpoint.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace Xceed.SSH.Client
{
  public class SocketIOProvider : Xceed.SSH.Core.ISSHIOProvider
  {
    #region Public methods

    public IPEndPoint LocalEndPoint
    {
      get
      {
        return this.LocalEndPointInternal;
      }
      set
      {
        this.LocalEndPointInternal = value;
      }
    }

    public IPEndPoint ServerEndPoint
    {
      get
      {
        return this.ServerEndPointInternal;
      }
      set
      {
        this.ServerEndPointInternal = value;
      }
    }

    public string ServerHostName
    {
      get
      {
        // With no explicit host name, the server address text is used; the proxy handshake
        // receives this value as the target host.
        return ( this.ServerHostNameInternal != null ) ? this.ServerHostNameInternal : this.ServerEndPoint.Address.ToString();
      }
      set
      {
        this.ServerHostNameInternal = value;
      }
    }     

    #endregion Public methods

    #region ISSHConnectionProvider Members

    /// <summary>
    /// The manager is stored so PrepareException can read its timeout. The socket is always IPv4
    /// and is bound to LocalEndPoint only when one is set.
    /// </summary>
    public void DoConnect( Xceed.SSH.Core.SSHConnectionManager connectionManager )
    {
      this.ConnectionManagerInternal = connectionManager;
      Socket socket = null;

      Xceed.SSH.Core.ProxyClient proxy = connectionManager.Proxy;

      try
      {
        socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
        if( this.LocalEndPointInternal != null )
        {
          socket.Bind( this.LocalEndPointInternal );
        }

        if( proxy != null )
        {
          // use the given proxy
          socket.Connect( proxy.Address );

          // The stream does not own the socket, so closing it leaves the socket open; this is why
          // DoDisconnect closes both.
          this.NetworkStreamInternal = new NetworkStream( socket, FileAccess.ReadWrite, false );
          proxy.Handshake( this.NetworkStreamInternal, this.ServerHostName, this.ServerEndPointInternal.Port );
        }
        else
        {
          // connect directly
          socket.Connect( this.ServerEndPointInternal );
          this.NetworkStreamInternal = new NetworkStream( socket, FileAccess.ReadWrite, false );
        }
      }
      catch
      {
        // On any failure the socket is closed and nulled, so the finally block stores null instead
        // of a half-connected socket.
        if( socket != null )
        {
          socket.Close();
          socket = null;
        }
        throw;
      }
      finally
      {
        this.SocketInternal = socket;
      }
    }

    public void DoDisconnect()
    {
      // The stream is closed before the socket; both fields are nulled so that calling this again
      // does nothing.
      if( this.NetworkStreamInternal != null )
      {
        this.NetworkStreamInternal.Close();
        this.NetworkStreamInternal = null;
      }

      if( this.SocketInternal != null )
      {
        this.SocketInternal.Close();
        this.SocketInternal = null;
      }

      this.ConnectionManagerInternal = null;
    }

    /// <summary>
    /// Replaces the exception only when it is an IOException whose inner SocketException reports
    /// TimedOut. The new timeout exception keeps the original as its inner exception and uses the
    /// manager's ReceivePayloadTimeout. Every other exception is left unchanged.
    /// </summary>
    public void PrepareException( ref Exception exception, string format, params object[] args )
    {
      if( exception is IOException )
      {
        SocketException socketException = exception.InnerException as SocketException;

        if( ( socketException != null ) && ( socketException.SocketErrorCode == SocketError.TimedOut ) )
        {
          string message = string.Format( format, args );

          exception = new Xceed.SSH.Core.SSHTimeoutException( this.ConnectionManagerInternal.ReceivePayloadTimeout, message, "data", exception );
        }
      }
    }

    #endregion ISSHProvider Members

    #region Properties

    public Stream InputStream
    {
      get
      {
        return this.NetworkStreamInternal;
      }
    }

    public Stream OutputStream
    {
      get
      {
        return this.NetworkStreamInternal;
      }
    }

    /// <summary>
    /// Always reports 32768 bytes, whatever value was set.
    /// </summary>
    public int InputStreamBufferSize
    {
      get
      {
        return 32768;
      }
      set
      {
        // The buffer size is fixed; the given value is ignored.
      }
    }

    #endregion Properties

    #region Protected fields

    protected Xceed.SSH.Core.SSHConnectionManager ConnectionManagerInternal;

    protected IPEndPoint LocalEndPointInternal;
    protected IPEndPoint ServerEndPointInternal;
    protected string ServerHostNameInternal;
    protected Socket SocketInternal;

    protected NetworkStream NetworkStreamInternal;

    #endregion Protected fields

    #region Static methods

    public static void ComputeIPEndPoint( string hostName, int port, out IPEndPoint endPoint, out string name )
    {
      endPoint = null;
      name = null;

      if( string.IsNullOrEmpty( hostName ) )
        throw new ArgumentException( "The server address cannot be null or empty.", "serverAddress" );

      if( ( port < IPEndPoint.MinPort ) || ( port > IPEndPoint.MaxPort ) )
        throw new ArgumentOutOfRangeException( "port", "The port number is out of range." );

      // We first need to see if the given hostName is an IP address, because
      // IPHostEntry.HostName returns an IP address resolution failed (if it
      // is an IP address).
      try
      {
        // if ipAddress is a valid IP address, then fine, we have everything.
        IPAddress address = IPAddress.Parse( hostName );
        endPoint = new IPEndPoint( address, port );
        // the name stays null because no DNS resolution was done.
      }
      catch
      {
        // ipAddress is not an IP address, try to resolve the DNS
        // Let the exception be thrown if the DNS resolution fails
        IPHostEntry hostEntry = null;

        // Any DNS failure propagates to the caller unchanged.
        hostEntry = Dns.GetHostEntry( hostName );
        name = hostName;

        if( hostEntry.AddressList.Length == 0 )
          throw new ArgumentException( "Cannot find IP address for the provided host name." );

        foreach( IPAddress address in hostEntry.AddressList )
        {
          // Non-IPv4 addresses are skipped because DoConnect always creates an IPv4 socket.
          if( address.AddressFamily == AddressFamily.InterNetwork )
          {
            // we generate the IPEndPoint with the first address that is of the
            // appropriate family
            endPoint = new IPEndPoint( address, port );
            break;
          }
        }
      }
    }

    #endregion Static methods
  }
}
