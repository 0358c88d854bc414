/*
 * Decodes characters from an InputStream one or two bytes at a time, following the ByteOrder
 * setting. It keeps the most recently read characters in a small list so callers can step back
 * with Unread and read them again. Read replays from that list while the position is behind its
 * end, and only then pulls new bytes. More reports whether either source still has characters.
 */
using System.IO;

using Xceed.Pdf.Utils.Collections;
using static Xceed.Pdf.Utils.Misc.Defs;

namespace Xceed.Pdf.Utils.IO
{
  internal class CharReader
  {
    InputStream _stream = null;
    ByteOrder _order = ByteOrder.HighFirst;

    /// <summary>
    /// Lookback list of decoded characters. _bufferPos is the index of the next one Read returns;
    /// it equals the list size when nothing is waiting to be replayed.
    /// </summary>
    CharList _buffer = null;
    int _bufferCapacity = 0;
    int _bufferPos = 0;


    internal CharReader()
      : this( null )
    {
    }


    internal CharReader( InputStream stream )
    {
      _stream = stream;
      _order = ByteOrder.HighFirst;

      _buffer = new CharList();
      _bufferCapacity = 25;
      _bufferPos = 0;
    }


    internal InputStream Stream
    {
      set
      {
        _stream = value;
      }
      get
      {
        return _stream;
      }
    }


    internal ByteOrder Order
    {
      set
      {
        _order = value;
      }
      get
      {
        return _order;
      }
    }


    internal int BufferCapacity
    {
      set
      {
        _bufferCapacity = value;

        int count = _buffer.Size;

        if( count > _bufferCapacity )
        {
          int i = 0;

          // Drops the oldest characters and moves the position back by the same amount. For
          // example, size 25, position 25 and a new capacity of 10 remove 15 characters and leave
          // the position at 10.
          int temp = count - _bufferCapacity;
          _bufferPos -= temp;
          if( _bufferPos < 0 )
            _bufferPos = 0;

          while( i < temp )
          {
            _buffer.Remove( 0 );
            i++;
          }
        }
      }
      get
      {
        return _bufferCapacity;
      }
    }


    internal char Read()
    {
      char ch = (char)0;

      if( _bufferPos < _buffer.Size )
      {
        ch = _buffer[ _bufferPos ];
        _bufferPos++;
      }
      else
      {
        byte temp1 = 0;
        byte temp2 = 0;

        switch( _order )
        {
          case ByteOrder.HighOnly:
            temp1 = _stream.Read();
            break;

          case ByteOrder.LowOnly:
            temp2 = _stream.Read();
            break;

          case ByteOrder.HighFirst:
            temp1 = _stream.Read();
            temp2 = _stream.Read();
            break;

          case ByteOrder.LowFirst:
            temp2 = _stream.Read();
            temp1 = _stream.Read();
            break;
        }

        // temp1 is always the high byte, so HighFirst bytes 0x00 0x41 and the LowOnly byte 0x41
        // both give 'A'.
        ch = (char)( ( temp1 << 8 ) | temp2 );

        if( _bufferPos < _bufferCapacity )
        {
          _buffer.Add( ch );
          _bufferPos++;
        }
        else
        {
          _buffer.Remove( 0 );
          _buffer.Add( ch );
        }
      }

      return ch;
    }


    internal void Unread()
    {
      _bufferPos--;

      if( _bufferPos < 0 )
        _bufferPos = 0;
    }


    internal bool More()
    {
      if( !_stream.AtEnd || _bufferPos < _buffer.Size )
        return true;
      else
        return false;
    }
  }
}
