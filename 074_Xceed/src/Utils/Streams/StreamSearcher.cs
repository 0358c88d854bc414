using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Looks for a 32-bit little-endian signature in a seekable stream, backwards from the current
  /// position. When found, the stream stands just after the signature.
  /// </summary>
  internal class StreamSearcher
  {
    /// <summary>
    /// How far back a full search goes: the end of central directory record (22 bytes) plus the
    /// longest comment.
    /// </summary>
    private const int MaxSearchLength = 22 + 65535 + 4;

    /// <summary>
    /// How far back a near search goes.
    /// </summary>
    private const int NearSearchLength = 32;

    public StreamSearcher( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      m_stream = stream;
    }

    public bool ReverseFind( uint signature )
    {
      return this.ReverseFind( signature, false );
    }

    /// <summary>
    /// The signature must end at or before the current position. A near search only looks at the
    /// few bytes before it.
    /// </summary>
    public bool ReverseFind( uint signature, bool near )
    {
      long end = m_stream.Position;
      long start = Math.Max( 0, end - ( near ? NearSearchLength : MaxSearchLength ) );
      int length = ( int )( end - start );

      if( length < 4 )
        return false;

      byte[] buffer = new byte[ length ];
      m_stream.Seek( start, SeekOrigin.Begin );

      int total = 0;

      while( total < length )
      {
        int read = m_stream.Read( buffer, total, length - total );

        if( read == 0 )
          break;

        total += read;
      }

      byte b0 = ( byte )signature;
      byte b1 = ( byte )( signature >> 8 );
      byte b2 = ( byte )( signature >> 16 );
      byte b3 = ( byte )( signature >> 24 );

      for( int i = total - 4; i >= 0; i-- )
      {
        if( ( buffer[ i ] == b0 ) && ( buffer[ i + 1 ] == b1 ) && ( buffer[ i + 2 ] == b2 ) && ( buffer[ i + 3 ] == b3 ) )
        {
          m_stream.Seek( start + i + 4, SeekOrigin.Begin );
          return true;
        }
      }

      m_stream.Seek( end, SeekOrigin.Begin );
      return false;
    }

    /// <summary>
    /// Reads forward from the current position until one of the signatures is found; the stream
    /// then stands just after it. At the end of the stream it returns false.
    /// </summary>
    public bool Find( out int signatureIndexFound, params uint[] signatures )
    {
      signatureIndexFound = -1;

      if( ( signatures == null ) || ( signatures.Length == 0 ) )
        return false;

      uint window = 0;
      int count = 0;
      int value;

      while( ( value = m_stream.ReadByte() ) != -1 )
      {
        window = ( window >> 8 ) | ( ( uint )value << 24 );
        count++;

        if( count < 4 )
          continue;

        for( int i = 0; i < signatures.Length; i++ )
        {
          if( signatures[ i ] == window )
          {
            signatureIndexFound = i;
            return true;
          }
        }
      }

      return false;
    }

    private Stream m_stream;
  }
}
