/*
 * Encodes characters to an OutputStream as the reverse of CharReader: each char is split into a
 * high and a low byte, and Order chooses which bytes are written and in what sequence.
 */
using System.IO;

using static Xceed.Pdf.Utils.Misc.Defs;

namespace Xceed.Pdf.Utils.IO
{
  internal class CharWriter
  {
    OutputStream _stream = null;
    ByteOrder _order = ByteOrder.HighFirst;


    internal CharWriter()
      : this( null )
    {
    }


    internal CharWriter( OutputStream stream )
    {
      _stream = stream;
      _order = ByteOrder.HighFirst;
    }


    internal OutputStream Stream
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


    internal void Write( char ch )
    {
      byte hi = (byte)( ch >> 8 );
      byte lo = (byte)ch;

      switch( _order )
      {
        // The single-byte orders write only one half, so the other byte is lost; 'A' (0x0041)
        // under HighOnly writes just 0x00.
        case ByteOrder.HighOnly:
          _stream.Write( hi );
          break;

        case ByteOrder.LowOnly:
          _stream.Write( lo );
          break;

        case ByteOrder.HighFirst:
          _stream.Write( hi );
          _stream.Write( lo );
          break;

        case ByteOrder.LowFirst:
          _stream.Write( lo );
          _stream.Write( hi );
          break;
      }
    }
  }
}
