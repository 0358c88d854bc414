/*
 * Decodes an uncompressed device-independent bitmap from an InputStream into an
 * Xceed.Drawing.Bitmap, for 1-, 8- and 24-bit pixels. Load reads a BitmapHeader first. It then
 * uses GetRequiredLength to check that the remaining bytes can hold the palette and padded rows,
 * and only then allocates the image and sets it pixel by pixel. Rows are stored bottom-up, and
 * each is padded to a four-byte boundary, so every branch skips an addendum after each row.
 */
using Xceed.Drawing;

namespace Xceed.Pdf.Utils.WMF
{
  internal class Bitmap
  {
    /// <summary>
    /// Stays null when Load's length check fails, so Brush receives null for truncated data.
    /// </summary>
    Xceed.Drawing.Bitmap _internalBitmap;

    internal Bitmap()
    {
      _internalBitmap = null;
    }

    internal Xceed.Drawing.Bitmap InternalBitmap
    {
      get
      {
        return _internalBitmap;
      }
      set
      {
        _internalBitmap = value;
      }
    }

    internal void Load( InputStream stream )
    {
      BitmapHeader header = new BitmapHeader();
      header.Load( stream );
      int width = header.Width;
      int height = header.Height;

      // Position is already past the header, so only palette and pixels are measured. Any other
      // bit count yields 0, so the check passes, the image is allocated, and no case sets its
      // pixels.
      if( Bitmap.GetRequiredLength( header ) > ( (long)stream.Length - stream.Position ) )
        return;

      _internalBitmap = new Xceed.Drawing.Bitmap( width, height );

      switch( header.BitCount )
      {
        case 1:
          {
            Xceed.Drawing.Color color1 = stream.ReadColor();
            Xceed.Drawing.Color color2 = stream.ReadColor();

            // Example for width 10: linelength is 2 bytes, padded up to 4, so addendum is 2.
            int linelength = (width + 7) / 8;
            int addendum = (((linelength + 3) / 4) * 4) - linelength;

            byte mask = 0x80;

            for( int dy = height - 1; dy >= 0; dy-- )
            {
              int dx = 0;
              while( dx < width )
              {
                byte offset = 0;
                byte bits = stream.ReadByte();

                // The high bit is tested while bits shifts left, so pixels go from most to least
                // significant bit; the width test stops partway through a row's last byte.
                for( ; ( offset < 8 ) && ( dx < width ); ( offset )++, ( dx )++ )
                {
                  if( ( bits & mask ) == mask )
                  {
                    _internalBitmap.SetPixel( dx, dy, color2 );
                  }
                  else
                  {
                    _internalBitmap.SetPixel( dx, dy, color1 );
                  }

                  bits <<= 1;
                }
              }

              stream.Position += addendum;
            }

            break;
          }

        case 8:
          {
            int linelength = width;
            int addendum = (((linelength + 3) / 4) * 4) - linelength;

            // 0 means a full 256-entry palette, the same rule GetRequiredLength applies.
            int numpalettecolors = header.ClrUsed;
            if( numpalettecolors == 0 )
              numpalettecolors = 256;

            Xceed.Drawing.Color[] palettecolors = new Xceed.Drawing.Color[ numpalettecolors ];

            for( int i = 0; i < numpalettecolors; i++ )
            {
              palettecolors[ i ] = stream.ReadColor();
            }

            for( int y = height - 1; y >= 0; y-- )
            {
              for( int x = 0; x < width; x++ )
              {
                int colorindex = stream.ReadByte();

                if( colorindex < 0 )
                  colorindex = 0;
                // Indices past a short palette clamp to its last entry.
                if( colorindex > ( numpalettecolors - 1 ) )
                  colorindex = numpalettecolors - 1;

                Xceed.Drawing.Color color = palettecolors[ colorindex ];
                _internalBitmap.SetPixel( x, y, color );
              }

              stream.Position += addendum;
            }

            break;
          }

        case 24:
          {
            int linelength = width * 3;
            int addendum = (((linelength + 3) / 4) * 4) - linelength;

            for( int y = height - 1; y >= 0; y-- )
            {
              for( int x = 0; x < width; x++ )
              {
                // Pixel bytes are stored blue, green, red and are reordered for Color.Parse.
                int blue = stream.ReadByte();
                int green = stream.ReadByte();
                int red = stream.ReadByte();

                Xceed.Drawing.Color color = Xceed.Drawing.Color.Parse( red, green, blue );
                _internalBitmap.SetPixel( x, y, color );
              }

              stream.Position += addendum;
            }

            break;
          }
      }
    }

    /// <summary>
    /// Bytes needed after the header: palette plus height padded rows. Example for 1 bit, width 10,
    /// height 4: 8 + 4 * ((2 + 3) / 4) * 4 = 24. Longs keep large sizes from overflowing.
    /// </summary>
    private static long GetRequiredLength( BitmapHeader header )
    {
      long width = header.Width;
      long height = header.Height;

      switch( header.BitCount )
      {
        case 1:
          return 8L + height * ( ( ( ( width + 7 ) / 8 ) + 3 ) / 4 ) * 4;

        case 8:
          {
            long numpalettecolors = ( header.ClrUsed == 0 ) ? 256L : header.ClrUsed;
            return numpalettecolors * 4L + height * ( ( width + 3 ) / 4 ) * 4;
          }

        case 24:
          return height * ( ( width * 3 + 3 ) / 4 ) * 4;

        default:
          return 0L;
      }
    }
  }
}
