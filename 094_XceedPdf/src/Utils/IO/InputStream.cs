/*
 * Reads bytes and big-endian integers from an in-memory byte array, advancing a position that
 * callers can also set, rewind or move to the end. When too few bytes remain, single-value reads
 * return 0 and array reads fill only what is available.
 */
using System;

namespace Xceed.Pdf.Utils.IO
{
  internal class InputStream
  {
    private byte[] _buffer = null;
    private int    _position = 0;


    internal InputStream()
      : this( null )
    {
    }


    internal InputStream( byte[] buffer )
    {
      _buffer = buffer;
      _position = 0;
    }


    internal byte[] Buffer
    {
      set
      {
        _buffer = value;
      }
      get
      {
        return _buffer;
      }
    }


    internal int Size
    {
      get
      {
        return _buffer.Length;
      }
    }


    internal int Position
    {
      set
      {
        _position = value;
      }
      get
      {
        return _position;
      }
    }


    internal bool AtStart
    {
      get
      {
        if( _position == 0 )
          return true;
        else
          return false;
      }
    }


    internal bool AtEnd
    {
      get
      {
        if( _position >= _buffer.Length )
          return true;
        else
          return false;
      }
    }


    internal void ToStart()
    {
      _position = 0;
    }


    internal void ToEnd()
    {
      _position = _buffer.Length;
    }


    internal byte Read()
    {
      if( _position >= _buffer.Length )
        return 0;

      return _buffer[ _position++ ];
    }


    internal byte[] Read( int size )
    {
      byte[] buffer = new byte[ size ];

      // Copies at most the remaining bytes, and the rest of the returned array stays zero. Asking
      // for 8 bytes with 3 left gives 3 data bytes and 5 zeros.
      int avSize = _buffer.Length - _position;
      if( avSize > size )
        avSize = size;

      for( int i = 0; i < avSize; i++ )
      {
        buffer[ i ] = _buffer[ _position ];
        _position++;
      }

      return buffer;
    }


    internal void Read( byte[] buffer )
    {
      this.Read( buffer, 0, buffer.Length );
    }


    internal void Read( byte[] buffer, int size )
    {
      this.Read( buffer, 0, size );
    }


    internal void Read( byte[] buffer, int offset, int size )
    {
      int i = offset;
      int length = buffer.Length;

      // The copy stops at the earliest of three limits: the end of the destination, offset plus
      // the remaining bytes, and offset plus size. For example, a 10-byte buffer, offset 2, size 4
      // and 100 bytes left fills indexes 2 to 5.
      int avSize = _buffer.Length - _position;
      if( offset + avSize < length )
        length = offset + avSize;
      if( offset + size < length )
        length = offset + size;

      while( i < length )
      {
        buffer[ i ] = _buffer[ _position ];
        _position++;

        i++;
      }
    }


    internal ushort ReadUnsignedShort()
    {
      // If fewer than two bytes remain, returns 0 without moving the position.
      if( _position + 2 > _buffer.Length )
        return 0;

      int temp1 = ( _buffer[ _position++ ] << 8 );
      int temp2 = _buffer[ _position++ ];

      return (ushort)( temp1 | temp2 );
    }


    internal short ReadShort()
    {
      if( _position + 2 > _buffer.Length )
        return 0;

      int temp1 = ( _buffer[ _position++ ] << 8 );
      int temp2 = _buffer[ _position++ ];

      // Bytes 0xFF 0xFE give 0xFFFE, which the short cast turns into -2.
      return (short)( temp1 | temp2 );
    }


    internal uint ReadUnsignedInt()
    {
      // Needs four bytes left, otherwise returns 0 with the position unchanged. The first byte
      // read is the most significant.
      if( _position + 4 > _buffer.Length )
        return 0;

      int temp1 = ( _buffer[ _position++ ] << 24 );
      int temp2 = ( _buffer[ _position++ ] << 16 );
      int temp3 = ( _buffer[ _position++ ] << 8 );
      int temp4 = _buffer[ _position++ ];

      return (uint)( temp1 | temp2 | temp3 | temp4 );
    }


    internal int ReadInt()
    {
      if( _position + 4 > _buffer.Length )
        return 0;

      int temp1 = ( _buffer[ _position++ ] << 24 );
      int temp2 = ( _buffer[ _position++ ] << 16 );
      int temp3 = ( _buffer[ _position++ ] << 8 );
      int temp4 = _buffer[ _position++ ];

      return temp1 | temp2 | temp3 | temp4;
    }
  }
}
