/*
 * Reads little-endian values from an in-memory byte array and advances Position; Buffer must be
 * set before any read or use of Length. The readers do not throw on a short buffer. ReadByte
 * returns 0 at the end, and the multi-byte readers return 0 or Black without moving Position. The
 * block readers copy only what remains. Position is not bounds-checked, so callers may skip past
 * the end, and later reads then return zeros.
 */
using System;
using Xceed.Drawing;

namespace Xceed.Pdf.Utils.WMF
{
  internal class InputStream
  {
    byte[] _buffer;
    int _position;

    internal InputStream()
    {
      _buffer = null;
      _position = 0;
    }

    internal byte[] Buffer
    {
      get
      {
        return _buffer;
      }

      set
      {
        _buffer = value;
      }
    }

    internal int Position
    {
      get
      {
        return _position;
      }
      set
      {
        _position = value;
      }
    }

    internal int Length
    {
      get
      {
        return _buffer.Length;
      }
    }

    internal byte ReadByte()
    {
      if( _position >= _buffer.Length )
        return 0;

      return _buffer[ _position++ ];
    }

    /// <summary>
    /// Always returns an array of size bytes, and any tail beyond the remaining data stays zero.
    /// Example: 3 bytes left and size 5 give 3 copied bytes and 2 zeros.
    /// </summary>
    internal byte[] ReadBlock( int size )
    {
      byte[] buf = new byte[ size ];

      int length = _buffer.Length - _position;

      if( length > size )
        length = size;

      for( int i = 0; i < length; i++ )
      {
        buf[ i ] = _buffer[ _position ];
        _position++;
      }

      return buf;
    }

    internal void ReadBlock( byte[] buffer )
    {
      ReadBlock( buffer, 0, buffer.Length );
    }

    internal void ReadBlock( byte[] buffer, int size )
    {
      ReadBlock( buffer, 0, size );
    }

    /// <summary>
    /// Copies the smallest of three counts: the room after offset, the bytes remaining and size.
    /// Parts of buffer that are not filled keep their earlier contents.
    /// </summary>
    internal void ReadBlock( byte[] buffer, int offset, int size )
    {
      int start = offset;
      int stop = buffer.Length;

      int length = _buffer.Length - _position;
      if( stop > offset + length )
        stop = offset + length;

      if( stop > ( offset + size ) )
        stop = offset + size;

      while( start < stop )
      {
        buffer[ start ] = _buffer[ _position ];
        _position++;
        start++;
      }
    }

    internal ushort ReadUnsignedShort()
    {
      // reads a 16 bits quantity

      if( _position + 2 > _buffer.Length )
        return 0;

      int c1 = _buffer[ _position++ ];
      int c2 = ( ( _buffer[ _position++ ] ) << 8 );

      ushort vsh = (ushort)( c2 | c1 );

      return vsh;
    }

    internal short ReadShort()
    {
      // reads a 16 bits quantity

      if( _position + 2 > _buffer.Length )
        return 0;

      int c1 = _buffer[ _position++ ];
      int c2 = ( ( _buffer[ _position++ ] ) << 8 );

      // Example: bytes 0xFF 0xFF give -1 here, and 65535 from ReadUnsignedShort.
      short vsh = (short)( c2 | c1 );

      return vsh;
    }

    internal uint ReadUnsignedInt()
    {
      // reads a 32 bits quantity

      if( _position + 4 > _buffer.Length )
        return 0;

      int c1 = _buffer[ _position++ ];
      int c2 = ( ( _buffer[ _position++ ] ) << 8 );
      int c3 = ( ( _buffer[ _position++ ] ) << 16 );
      int c4 = ( ( _buffer[ _position++ ] ) << 24 );

      uint vi = (uint)( c4 | c3 | c2 | c1 );

      return vi;
    }

    internal int ReadInt()
    {
      // reads a 32 bits quantity

      if( _position + 4 > _buffer.Length )
        return 0;

      int c1 = _buffer[ _position++ ];
      int c2 = ( ( _buffer[ _position++ ] ) << 8 );
      int c3 = ( ( _buffer[ _position++ ] ) << 16 );
      int c4 = ( ( _buffer[ _position++ ] ) << 24 );

      int vi = c4 | c3 | c2 | c1;

      return vi;
    }

    internal Color ReadColor()
    {
      // reads a 32 bits quantity (COLORREF)

      if( _position + 4 > _buffer.Length )
        return Color.Black;

      byte red = _buffer[ _position++ ];
      int green = _buffer[ _position++ ];
      int blue = _buffer[ _position++ ];
      // The fourth COLORREF byte is skipped.
      _position++;

      return Color.Parse( red, green, blue );
    }
  }
}
