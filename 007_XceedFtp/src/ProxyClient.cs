/*
 * Holds the location of an FTP proxy, given either as a host name with a port or as an IP
 * endpoint, and leaves the proxy negotiation to subclasses through the abstract Handshake. A port
 * written after the last colon of the host name overrides the port argument. For name-based
 * instances, Address stays null until UpdateProxyAddress turns an IP literal or a DNS result into
 * an IPEndPoint.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Globalization;

using Xceed.Ftp.Engine;
using Xceed.Utils.Exceptions;
using System.IO;

namespace Xceed.Ftp
{
  public abstract class ProxyClient
  {
    private string m_hostName = null;
    private int    m_port;
    private IPEndPoint m_address = null;

    /// <summary>
    /// Subclasses run the proxy-specific exchange over the already open socket stream toward the
    /// given target host and port.
    /// </summary>
    internal abstract byte[] Handshake(FtpCommandChannel commandChannel, Stream socketStream, string hostName, int port);

    protected ProxyClient()
    {
    }

    protected ProxyClient( string hostName, int port )
    {
      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      if( hostName.Length == 0 )
        throw new ArgumentException( "The hostName cannot be empty.", "hostName" );

      // The text after the last colon becomes the port, so "proxy:8080" with port 21 gives host
      // "proxy" and port 8080. NumberStyles.None accepts digits only, so "proxy: 80" fails and is
      // rethrown as an ArgumentException.
      int colonIndex = hostName.LastIndexOf( ':' );
      if( colonIndex > -1 )
      {
        try
        {
          port = int.Parse( hostName.Substring( colonIndex + 1 ), NumberStyles.None, CultureInfo.InvariantCulture );
          hostName = hostName.Substring( 0, colonIndex );
        }
        catch( Exception ex )
        {
          ThrowException.ThrowArgumentException( "Invalid port value embedded in the host name.", "hostName", ex );
        }
      }

      // This check runs after any embedded port is applied, so the port must be in 0 to 65535
      // whichever way it was given.
      if( ( port < 0 ) || ( port > ushort.MaxValue ) )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "port", port, "The port number must be between "
          + ushort.MinValue.ToString( CultureInfo.InvariantCulture ) + " and " + ushort.MaxValue.ToString( CultureInfo.InvariantCulture ) + " inclusively." );
      }

      m_hostName = hostName;
      m_port = port;
    }

    protected ProxyClient( IPEndPoint address )
    {
      if( address == null )
        throw new ArgumentNullException( "address" );

      m_address = address;
    }
    
    public string HostName
    {
      get
      {
        // A null host name means the endpoint constructor was used, so the endpoint supplies the
        // value.
        if( m_hostName == null )
          return m_address.Address.ToString();

        return m_hostName;
      }
    }

    public int Port
    {
      get
      {
        if( m_hostName == null )
          return m_address.Port;

        return m_port;
      }
    }

    public IPEndPoint Address
    {
      get
      {
        return m_address;
      }
    }

    internal void UpdateProxyAddress()
    {
      // Instances built from an endpoint skip resolution, and name-based instances resolve once
      // and keep the result.
      if( m_address == null )
      {
        //Initial test, to see if the hostname is already in IP form.
        try
        {
          // IPAddress.Parse throws on a string that is not an IP literal, which sends control to
          // the DNS lookup.
          IPAddress ip = IPAddress.Parse( m_hostName );
          m_address = new IPEndPoint( ip, m_port );
        }
        catch
        {
          //If not, try to resolve it to an IP
          IPHostEntry hostEntry = null;
          try
          {
            hostEntry = Dns.GetHostEntry( m_hostName );
          }
          catch( SocketException e )
          {
            throw new FtpIOException( "An error occurred while resolving the server hostname to a valid IP address.", e );
          }
          catch( Exception e )
          {
            throw new FtpInternalException( "An unexpected error occurred while resolving the server hostname.", e );
          }

          if( hostEntry.AddressList.Length == 0 )
            throw new ArgumentException( "Cannot find IP address for the provided host name." );

          // Only the first IPv4 entry in DNS order is kept, and a host with no IPv4 entry reaches
          // the exception below.
          foreach( IPAddress address in hostEntry.AddressList )
          {
            if( address.AddressFamily == AddressFamily.InterNetwork )
            {
              m_address = new IPEndPoint( address, m_port );
              break;
            }
          }

          if( m_address == null )
            throw new ArgumentException( "Cannot find an IPv4 address for the specified host name." );
        }
      }
    }
  }
}
