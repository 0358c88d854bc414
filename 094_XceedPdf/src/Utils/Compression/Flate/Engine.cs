using System;
using System.IO;
using System.IO.Compression;

namespace Xceed.Pdf.Utils.Compression.Flate
{
  /// <summary>
  /// Deflated data with the zlib wrapper (RFC 1950) that the FlateDecode filter reads: a two-byte
  /// header, the deflate stream of the framework, and the Adler-32 of the input.
  /// </summary>
  internal class Engine
  {
    internal Engine()
    {
    }

    internal OutputStream Deflate( byte[] buffer, int offset, int size )
    {
      MemoryStream memory = new MemoryStream();

      // 0x78 0x9C: deflate, 32K window, default level; the check bits make the pair divisible by 31.
      memory.WriteByte( 0x78 );
      memory.WriteByte( 0x9C );

      using( DeflateStream deflate = new DeflateStream( memory, CompressionMode.Compress, true ) )
      {
        deflate.Write( buffer, offset, size );
      }

      uint adler = Adler32( buffer, offset, size );

      memory.WriteByte( ( byte )( adler >> 24 ) );
      memory.WriteByte( ( byte )( adler >> 16 ) );
      memory.WriteByte( ( byte )( adler >> 8 ) );
      memory.WriteByte( ( byte )adler );

      return new OutputStream( memory.GetBuffer(), ( int )memory.Length );
    }

    internal static uint Adler32( byte[] buffer, int offset, int size )
    {
      uint a = 1;
      uint b = 0;

      for( int i = offset; i < offset + size; i++ )
      {
        a = ( a + buffer[ i ] ) % 65521;
        b = ( b + a ) % 65521;
      }
      return ( b << 16 ) | a;
    }
  }

  internal class OutputStream
  {
    internal OutputStream( byte[] buffer, int size )
    {
      _buffer = buffer;
      _size = size;
    }

    internal byte[] Buffer
    {
      get
      {
        return _buffer;
      }
    }

    internal int Size
    {
      get
      {
        return _size;
      }
    }

    private byte[] _buffer;
    private int _size;
  }
}
