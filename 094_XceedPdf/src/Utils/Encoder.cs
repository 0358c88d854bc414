using System;

namespace Xceed.Pdf.Utils
{
  /// <summary>
  /// Base of the stream filters: Encode returns a new stream with the encoded bytes and leaves the
  /// input unchanged.
  /// </summary>
  internal class Encoder
  {
    internal Encoder()
    {
    }

    internal virtual OutputStream Encode( IOutputStream stream )
    {
      OutputStream outStream = new OutputStream( stream.Size + 1 );

      outStream.WriteUnchecked( stream.Buffer, stream.Size );
      return outStream;
    }
  }

  /// <summary>
  /// ASCII base-85: four bytes become five characters from '!' to 'u', four zero bytes become 'z';
  /// lines are broken every 80 characters and the data ends with "~>".
  /// </summary>
  internal class ASCII85Encoder : Encoder
  {
    internal ASCII85Encoder() : base()
    {
    }

    internal override OutputStream Encode( IOutputStream stream )
    {
      byte[] buffer = stream.Buffer;
      int size = stream.Size;
      OutputStream outStream = new OutputStream( size * 5 / 4 + size / 80 + 16 );
      byte[] group = new byte[ 5 ];
      int column = 0;
      int i = 0;

      while( i < size )
      {
        int count = Math.Min( 4, size - i );
        uint value = 0;

        for( int j = 0; j < 4; j++ )
        {
          value <<= 8;
          if( j < count )
            value |= buffer[ i + j ];
        }
        i += count;

        if( value == 0 && count == 4 )
        {
          outStream.WriteUnchecked( new byte[] { ( byte )'z' }, 1 );
          column++;
        }
        else
        {
          for( int j = 4; j >= 0; j-- )
          {
            group[ j ] = ( byte )( value % 85 + '!' );
            value /= 85;
          }
          // A final group of n bytes writes n + 1 characters.
          outStream.WriteUnchecked( group, 0, count + 1 );
          column += count + 1;
        }

        if( column >= 80 )
        {
          outStream.WriteUnchecked( new byte[] { 10 }, 1 );
          column = 0;
        }
      }
      outStream.WriteUnchecked( new byte[] { ( byte )'~', ( byte )'>' }, 2 );
      return outStream;
    }
  }
}
