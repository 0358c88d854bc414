using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Xceed.Ftp.Engine;

namespace Xceed.Ftp
{
  /// <summary>
  /// An HTTP proxy reached with CONNECT: the command connection and every data connection are
  /// tunnelled through it to the FTP server. With a user name, Basic credentials are sent in
  /// Proxy-Authorization.
  /// </summary>
  public class HttpProxyClient : ProxyClient
  {
    public HttpProxyClient( string hostName, int port )
      : base( hostName, port )
    {
    }

    public HttpProxyClient( string hostName, int port, string userName, string password )
      : base( hostName, port )
    {
      this.SetCredentials( userName, password );
    }

    public HttpProxyClient( IPEndPoint address )
      : base( address )
    {
    }

    public HttpProxyClient( IPEndPoint address, string userName, string password )
      : base( address )
    {
      this.SetCredentials( userName, password );
    }

    public string UserName
    {
      get
      {
        return m_userName;
      }
    }

    /// <summary>
    /// Sends CONNECT host:port and reads the proxy's reply up to the end of its header, byte by
    /// byte, so nothing of the tunnelled data is consumed; a reply other than 2xx throws
    /// HttpReplyException. Returns the bytes received past the header (none).
    /// </summary>
    internal override byte[] Handshake( FtpCommandChannel commandChannel, Stream socketStream, string hostName, int port )
    {
      if( socketStream == null )
        throw new ArgumentNullException( "socketStream" );

      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      string target = hostName + ":" + port.ToString( CultureInfo.InvariantCulture );
      StringBuilder request = new StringBuilder();
      request.Append( "CONNECT " ).Append( target ).Append( " HTTP/1.1\r\n" );
      request.Append( "Host: " ).Append( target ).Append( "\r\n" );

      if( m_userName != null )
      {
        string credentials = Convert.ToBase64String( Encoding.UTF8.GetBytes( m_userName + ":" + m_password ) );
        request.Append( "Proxy-Authorization: Basic " ).Append( credentials ).Append( "\r\n" );
      }

      request.Append( "\r\n" );

      byte[] bytes = Encoding.ASCII.GetBytes( request.ToString() );

      try
      {
        socketStream.Write( bytes, 0, bytes.Length );
        socketStream.Flush();

        if( commandChannel != null )
          commandChannel.Engine.Tracing.WriteLine( "> CONNECT " + target );

        HttpReply reply = new HttpReply();

        while( reply.Type == HttpReplyType.Incomplete )
        {
          string line = HttpProxyClient.ReadLine( socketStream );

          if( commandChannel != null )
            commandChannel.Engine.Tracing.WriteLine( "< " + line );

          reply.AddLine( line );
        }

        if( reply.Type != HttpReplyType.Success )
        {
          // Keep the body of the refusal (its text tells why).
          if( reply.ContentLength > 0 )
          {
            byte[] content = new byte[ reply.ContentLength ];
            int offset = 0;
            int read;

            while( ( offset < content.Length ) && ( ( read = socketStream.Read( content, offset, content.Length - offset ) ) > 0 ) )
              offset += read;

            reply.AddContent( content, 0, offset );
          }

          throw new HttpReplyException( reply, "The HTTP proxy refused the connection to " + target + ": " + reply.ReplyCode.ToString( CultureInfo.InvariantCulture ) + " " + reply.ReasonPhrase );
        }

        return null;
      }
      catch( IOException exception )
      {
        throw new FtpIOException( "An I/O error occurred during the HTTP proxy handshake.", exception );
      }
    }

    private static string ReadLine( Stream stream )
    {
      MemoryStream line = new MemoryStream();

      while( true )
      {
        int value = stream.ReadByte();

        if( value == -1 )
          throw new FtpIOException( "The HTTP proxy closed the connection during the handshake." );

        if( value == '\n' )
          break;

        if( value != '\r' )
          line.WriteByte( ( byte )value );
      }

      return Encoding.ASCII.GetString( line.ToArray() );
    }

    private void SetCredentials( string userName, string password )
    {
      if( userName == null )
        throw new ArgumentNullException( "userName" );

      m_userName = userName;
      m_password = ( password == null ) ? string.Empty : password;
    }

    private string m_userName;
    private string m_password = string.Empty;
  }
}
