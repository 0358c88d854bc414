using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Xceed.SSH.Core
{
  /// <summary>
  /// A proxy the SSH connection goes through: the socket connects to Address, then Handshake
  /// asks the proxy for the tunnel to the SSH server.
  /// </summary>
  public abstract class ProxyClient
  {
    private string m_hostName;
    private int m_port;
    private IPEndPoint m_address;

    /// <summary>
    /// A port after the last colon in hostName overrides the port argument: "proxy:8080" gives host
    /// "proxy", port 8080.
    /// </summary>
    protected ProxyClient( string hostName, int port )
    {
      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      if( hostName.Length == 0 )
        throw new ArgumentException( "The hostName cannot be empty.", "hostName" );

      int colonIndex = hostName.LastIndexOf( ':' );

      if( colonIndex > -1 )
      {
        // NumberStyles.None allows digits only, so "proxy:" or "proxy:-1" throws here.
        if( !int.TryParse( hostName.Substring( colonIndex + 1 ), NumberStyles.None, CultureInfo.InvariantCulture, out port ) )
          throw new ArgumentException( "Invalid port value embedded in the host name.", "hostName" );

        hostName = hostName.Substring( 0, colonIndex );
      }

      // Checked after parsing, so an embedded "99999" parses but is refused here.
      if( ( port < 0 ) || ( port > ushort.MaxValue ) )
        throw new ArgumentOutOfRangeException( "port", port, "The port number must be between 0 and 65535 inclusively." );

      m_hostName = hostName;
      m_port = port;
    }

    protected ProxyClient( IPEndPoint address )
    {
      if( address == null )
        throw new ArgumentNullException( "address" );

      m_address = address;
      // An endpoint given directly is used as is; no name lookup ever happens.
      m_hostName = address.Address.ToString();
      m_port = address.Port;
    }

    public string HostName
    {
      get { return m_hostName; }
    }

    public int Port
    {
      get { return m_port; }
    }

    /// <summary>
    /// The proxy's endpoint, resolved on first use (the first IPv4 address of the name).
    /// </summary>
    public IPEndPoint Address
    {
      get
      {
        if( m_address == null )
        {
          IPAddress ip;

          // An IP literal is used without a DNS lookup.
          if( !IPAddress.TryParse( m_hostName, out ip ) )
          {
            ip = null;

            // IPv6 addresses are skipped, so a name with only IPv6 addresses throws.
            foreach( IPAddress candidate in Dns.GetHostEntry( m_hostName ).AddressList )
            {
              if( candidate.AddressFamily == AddressFamily.InterNetwork )
              {
                ip = candidate;
                break;
              }
            }

            if( ip == null )
              throw new SSHProxyClientException( "Cannot find an IPv4 address for the proxy host name " + m_hostName );
          }

          // Resolved once; later DNS changes are not seen by this instance.
          m_address = new IPEndPoint( ip, m_port );
        }

        return m_address;
      }
    }

    public abstract byte[] Handshake( Stream socketStream, string hostName, int port );

    public override string ToString()
    {
      return string.Format( CultureInfo.InvariantCulture, "{0} {1}:{2}", this.GetType().Name, m_hostName, m_port );
    }
  }

  /// <summary>
  /// A read-only view of the next bytes of a stream. Closing it closes the inner stream unless
  /// Transient.
  /// </summary>
  public class WindowStream : Stream
  {
    private Stream m_stream;
    private long m_remaining;

    /// <summary>
    /// A zero or negative length reads nothing.
    /// </summary>
    public WindowStream( Stream stream, int length )
    {
      m_stream = stream;
      m_remaining = length;
    }

    public bool Transient { get; set; }

    public override bool CanRead { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

    public override int Read( byte[] buffer, int offset, int count )
    {
      if( m_remaining <= 0 )
        return 0;

      // Never asks for more than is left, so bytes past the window stay in the inner stream for
      // the next reader.
      int read = m_stream.Read( buffer, offset, (int)Math.Min( count, m_remaining ) );
      m_remaining -= read;
      return read;
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && !this.Transient && ( m_stream != null ) )
        m_stream.Close();

      // Dropped even when Transient, so after disposal the instance no longer holds the inner
      // stream.
      m_stream = null;
      base.Dispose( disposing );
    }

    public override void Flush() { }
    public override long Seek( long offset, SeekOrigin origin ) { throw new NotSupportedException(); }
    public override void SetLength( long value ) { throw new NotSupportedException(); }
    public override void Write( byte[] buffer, int offset, int count ) { throw new NotSupportedException(); }
  }
}
