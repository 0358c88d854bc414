using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xceed.SSH.Core;

namespace Xceed.SSH.Client
{
  /// <summary>
  /// Client side of the SOCKS4 CONNECT request; a host name that isn't an IPv4 address is sent
  /// for the proxy to resolve (SOCKS4a). Reply code 90 grants the connection.
  /// </summary>
  public class SOCKS4ProxyClient : ProxyClient
  {
    private byte[] m_userID;

    public SOCKS4ProxyClient( string hostName )
      : this( hostName, 1080, null )
    {
    }

    public SOCKS4ProxyClient( string hostName, int port, string userID )
      : base( hostName, port )
    {
      if( !SOCKS4ProxyClient.TryGetAsciiBytes( userID, out m_userID ) )
        throw new ArgumentException( "must contain only ASCII compatible characters", "userID" );
    }

    /// <summary>
    /// The ASCII bytes of a text; null gives null. False when a character is outside ASCII.
    /// </summary>
    public static bool TryGetAsciiBytes( string value, out byte[] bytes )
    {
      bytes = null;

      if( value == null )
        return true;

      foreach( char c in value )
      {
        if( c > 0x7F )
          return false;
      }

      bytes = Encoding.ASCII.GetBytes( value );
      return true;
    }

    public override byte[] Handshake( Stream socketStream, string hostName, int port )
    {
      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      IPAddress address;
      byte[] hostNameBytes = null;

      if( !IPAddress.TryParse( hostName, out address ) || ( address.AddressFamily != AddressFamily.InterNetwork ) )
      {
        if( !SOCKS4ProxyClient.TryGetAsciiBytes( hostName, out hostNameBytes ) )
          throw new SSHProxyClientException( "SOCKS4: {0}", "Hostname must contain only ASCII characters" );

        // 0.0.0.1 tells a SOCKS4a proxy that the name follows the user id.
        address = new IPAddress( new byte[] { 0, 0, 0, 1 } );
      }

      MemoryStream request = new MemoryStream();
      request.WriteByte( 0x04 ); // SOCKS version
      request.WriteByte( 0x01 ); // CONNECT
      ushort destPort = Convert.ToUInt16( port );
      request.WriteByte( ( byte )( destPort >> 8 ) );
      request.WriteByte( ( byte )destPort );
      request.Write( address.GetAddressBytes(), 0, 4 );

      if( m_userID != null )
        request.Write( m_userID, 0, m_userID.Length );

      request.WriteByte( 0x00 );

      if( hostNameBytes != null )
      {
        request.Write( hostNameBytes, 0, hostNameBytes.Length );
        request.WriteByte( 0x00 );
      }

      socketStream.Write( request.ToArray(), 0, ( int )request.Length );

      byte[] reply = new byte[ 8 ];
      int read = 0;

      while( read < reply.Length )
      {
        int count = socketStream.Read( reply, read, reply.Length - read );

        if( count == 0 )
          throw new SSHProxyClientException( "SOCKS4: {0}", "Unexpected end of stream while reading server response" );

        read += count;
      }

      if( reply[ 1 ] != 90 )
        throw new SSHProxyClientException( "SOCKS4: request refused with code {0}", reply[ 1 ] );

      return null;
    }
  }
}
