/*
 * Performs a SOCKS5 client handshake (RFC 1928) over an already connected stream, so that later
 * traffic on it reaches the target host through the proxy. Handshake first offers authentication
 * methods and runs username/password subnegotiation (RFC 1929) when the proxy picks that method.
 * It then sends a CONNECT request with an IPv4, IPv6 or domain-name address and parses the reply.
 * Credentials are converted to ASCII bytes once, in the constructor, and reused by each handshake;
 * protocol errors are raised as SSHProxyClientException through CreateException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;

namespace Xceed.SSH.Client
{
  public class SOCKS5ProxyClient : ProxyClient
  {
    /// <summary>
    /// These method codes are sent in the greeting, and the proxy's one-byte choice is cast back to
    /// this type.
    /// </summary>
    private enum AuthMethod : byte
    {
      NoAuth = 0 /* 0x00  */,
      UsernamePassword = 2/* 0x02  */,
    };

    /// <summary>
    /// Address type codes used in the CONNECT request and checked in the reply.
    /// </summary>
    private enum AddressType : byte
    {
      IPv4 = 0x01,
      DomainName = 0x03,
      IPv6 = 0x04
    };

    private byte[] m_userName;
    private byte[] m_password;

    /// <summary>
    /// Port 1080 is used when no port is given.
    /// </summary>
    public SOCKS5ProxyClient( string hostName )
      : this( hostName, 1080 )
    {
    }

    public SOCKS5ProxyClient( string hostName, int port )
      : this( hostName, port, null, null )
    {
    }

    public SOCKS5ProxyClient( string hostName, string username, string password )
      : this( hostName, 1080, username, password )
    {
    }

    /// <summary>
    /// Throws ArgumentException when TryGetAsciiBytes rejects the user name or the password.
    /// </summary>
    public SOCKS5ProxyClient( string hostName,
                                              int port,
                                              string userName,
                                              string password )
                                              : base( hostName, port )
    {
      // userName & password must be composed of voncible characters
      if( !SOCKS4ProxyClient.TryGetAsciiBytes( userName, out m_userName ) )
      {
        throw new ArgumentException( "must contain only ASCII compatible characters", "userName" );
      }
      if( !SOCKS4ProxyClient.TryGetAsciiBytes( password, out m_password ) )
      {
        throw new ArgumentException( "must contain only ASCII compatible characters", "password" );
      }
    }

    public override byte[] Handshake( Stream socketStream, string hostName, int port )
    {
      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      if( hostName.Length == 0 )
        throw new ArgumentException( "The hostName cannot be empty.", "hostName" );

      IPAddress HostAddressInternal = null;
      bool hostIsIPAddress = IPAddress.TryParse( hostName, out HostAddressInternal );
      if( hostIsIPAddress && ( ( HostAddressInternal.AddressFamily != AddressFamily.InterNetwork ) && ( HostAddressInternal.AddressFamily != AddressFamily.InterNetworkV6 ) ) )
        throw new ArgumentException( "Must be an IPv4, IPv6 address or hostname", "hostName" );

      // Convert.ToUInt16 throws OverflowException for ports outside 0..65535.
      ushort destPort = Convert.ToUInt16( port );

      // Username/password subnegotiation runs only when the proxy selects that method; after
      // NoAuth the request follows directly.
      AuthMethod authMethod = this.NegociateAuthentication( socketStream );
      if( authMethod == AuthMethod.UsernamePassword )
        this.Authenticate( socketStream );

      // Sends Request packet
      List<byte> buffer = new List<byte>();
      buffer.Add( 0x05 ); // SOCKS version
      buffer.Add( 0x01 ); // 0x01 = establish a TCP/IP stream connection
      buffer.Add( 0x00 ); // null byte

      byte[] destAddress;
      // Literal IP addresses are sent as their raw 4 or 16 bytes. Any other name is sent as
      // length-prefixed ASCII, so "abc" on port 8080 yields 05 01 00 03 03 61 62 63 1F 90.
      // Convert.ToByte throws OverflowException for names longer than 255 bytes.
      if( hostIsIPAddress )
      {
        bool isIPv6 = ( HostAddressInternal.AddressFamily == AddressFamily.InterNetworkV6 );
        buffer.Add( isIPv6 ? (byte)0x04 : (byte)0x01 );
        buffer.AddRange( HostAddressInternal.GetAddressBytes() );
      }
      else
      {
        if( !SOCKS4ProxyClient.TryGetAsciiBytes( hostName, out destAddress ) )
        {
          throw this.CreateException( "Hostname must contain only ASCII characters" );
        }
        buffer.Add( 0x03 ); // Domain name
        buffer.Add( Convert.ToByte( destAddress.Length ) );
        buffer.AddRange( destAddress );
      }

      // The port is written big-endian, high byte first.
      buffer.Add( (byte)( destPort >> 8 ) );
      buffer.Add( (byte)( destPort ) );

      socketStream.Write( buffer.ToArray(), 0, buffer.Count );

      // Parses the Response packet

      // First 4 bytes (1 + 1 + 1 + 1)
      byte[] firstFourBytes = ForceReadBytes( socketStream, 4 );
      byte expectedSOCKSVersion = firstFourBytes[ 0 ];
      byte status = firstFourBytes[ 1 ];
      // The 3rd byte should be 0x00
      byte addressType = firstFourBytes[ 3 ];

      // The reply has the same layout as the request. Its bound address and port are read and
      // discarded so the stream ends up positioned after the reply, and the version and reserved
      // byte are checked only once the whole reply has been consumed.
      switch( (AddressType)addressType )
      {
        case AddressType.IPv4:
        case AddressType.IPv6:
        case AddressType.DomainName:
          break;
        default:
          throw this.CreateException( "Connection response. Unsupported adress type. Must be an IPv4 address, IPv6 address or a Domain name" );
      }

      // Ignoring value
      if( addressType == (byte)AddressType.IPv4 )
        ForceReadBytes( socketStream, 4 );
      else if( addressType == (byte)AddressType.IPv6 )
        ForceReadBytes( socketStream, 16 );
      else
      {
        byte[] hostNameLength = ForceReadBytes( socketStream, 1 );
        ForceReadBytes( socketStream, hostNameLength[ 0 ] );
      }

      // Ignoring value
      ForceReadBytes( socketStream, 2 );

      if( expectedSOCKSVersion != 0x05 )
        throw this.CreateException( "Unexpected SOCKS version. Expecting 5" );

      if( firstFourBytes[ 2 ] != 0x00 )
        throw this.CreateException( "Unexpected response header byte. A null byte was expceted" );

      // Evaluates the status
      if( status == 0x00 )
        return null; // Success!
      // The remaining codes are the RFC 1928 reply failures 0x01 through 0x08, and any other value
      // is reported as unexpected; the 0x00 check above returns null on success.
      if( status == 0x01 )
      {
        throw this.CreateException( "general failure" );
      }
      if( status == 0x02 )
      {
        throw this.CreateException( "connection not allowed by ruleset" );
      }
      if( status == 0x03 )
      {
        throw this.CreateException( "network unreachable" );
      }
      if( status == 0x04 )
      {
        throw this.CreateException( "host unreachable" );
      }
      if( status == 0x05 )
      {
        throw this.CreateException( "connection refused by destination host" );
      }
      if( status == 0x06 )
      {
        throw this.CreateException( "TTL expired" );
      }
      if( status == 0x07 )
      {
        throw this.CreateException( "command not supported / protocol error" );
      }
      if( status == 0x08 )
      {
        throw this.CreateException( "address type not supported" );
      }
      throw this.CreateException( "Unexpected server status value" );
    }

    /// <summary>
    /// Offers NoAuth alone when m_userName is null; otherwise it offers NoAuth and
    /// UsernamePassword, sending 05 02 00 02. It then reads the two-byte answer. A choice outside
    /// the offered methods throws, including the 0xFF that RFC 1928 uses for "no acceptable
    /// methods".
    /// </summary>
    private AuthMethod NegociateAuthentication( Stream socketStream )
    {
      // sends an auth request packet
      List<byte> buffer = new List<byte>();
      buffer.Add( 0x05 ); // SOCKS version
      if( this.m_userName == null )
      {
        // Supporting only "no auth required"
        buffer.Add( 0x01 ); // Number of authentication methods supported
        buffer.Add( (byte)AuthMethod.NoAuth );
      }
      else
      {
        // Supporting "no auth required" and "username/password"
        buffer.Add( 0x02 ); // Number of authentication methods supported
        buffer.Add( (byte)AuthMethod.NoAuth );
        buffer.Add( (byte)AuthMethod.UsernamePassword );
      }
      socketStream.Write( buffer.ToArray(), 0, buffer.Count );

      // Gets the response
      byte[] response = this.ForceReadBytes( socketStream, 2 );
      if( response[ 0 ] != 0x05 )
      {
        throw this.CreateException( "Expecting SOCKS version 5 during Authentication negociation" );
      }

      AuthMethod result = (AuthMethod)response[ 1 ];
      if( this.m_userName == null )
      {
        // No username/password, the only accepted method is AuthMethod.NoAuth - 0x00
        if( (byte)result != 0x00 )
        {
          throw this.CreateException( "When no username/password are provided, proxy server must support the no authentication scheme" );
        }
      }
      else
      {
        if( ( result != AuthMethod.NoAuth ) && ( result != AuthMethod.UsernamePassword ) )
        {
          // Username/password are provided, the only accepted methods are AuthMethod.NoAuth - 0x00 or AuthMethod.UsernamePassword - 0x02
          throw this.CreateException( "Proxy server must support no authentication or username/password authentication" );
        }
      }
      return result;
    }

    /// <summary>
    /// Sends 01, then the user name length and bytes, then the password length and bytes; a null
    /// password goes as length zero, and lengths over 255 make Convert.ToByte throw. The reply must
    /// be 01 00, and any other status byte means the proxy rejected the credentials.
    /// </summary>
    private void Authenticate( Stream socketStream )
    {
      // Sends the Username/password request packet
      List<byte> buffer = new List<byte>();
      buffer.Add( 0x01 ); // authentication type version
      buffer.Add( Convert.ToByte( m_userName.Length ) );
      buffer.AddRange( m_userName );
      byte[] pass = m_password ?? new byte[ 0 ];
      buffer.Add( Convert.ToByte( pass.Length ) );
      buffer.AddRange( pass );

      socketStream.Write( buffer.ToArray(), 0, buffer.Count );

      // Gets the response
      byte[] response = this.ForceReadBytes( socketStream, 2 );
      if( response[ 0 ] != 0x01 )
      {
        throw this.CreateException( "Proxy Authentication: Expecting version " + ( (byte)0x01 ).ToString() + " in server response" );
      }
      if( response[ 1 ] != 0x00 )
      {
        throw this.CreateException( "Proxy Authentication failed" );
      }
    }

    /// <summary>
    /// Stream.Read may return fewer bytes than requested, so this loops until nbBytes have arrived.
    /// A zero-byte read means the stream has ended and throws.
    /// </summary>
    private byte[] ForceReadBytes( Stream stream, int nbBytes )
    {
      byte[] data = new byte[ nbBytes ];
      int nbReadTotal = 0;
      int nbRead = 0;
      while( ( nbRead = stream.Read( data, nbReadTotal, nbBytes - nbReadTotal ) ) != 0 )

      {
        nbReadTotal += nbRead;
        if( nbReadTotal >= nbBytes )
          return data;
      }
      throw this.CreateException( "Unexpected end of stream while reading server response" );
    }

    private Exception CreateException( string description )
    {
      return new SSHProxyClientException( "SOCK5: {0}", description );
    }
  }
}
