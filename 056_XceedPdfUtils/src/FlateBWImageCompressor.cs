/*
 * Converts an image to one bit per pixel, packed eight to a byte, and writes the bytes to the
 * output stream row by row. A pixel gives 1 when its luminosity is above the level and 0
 * otherwise. Each row starts on a fresh byte. Equals treats two instances as the same only when
 * their levels match.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

namespace Xceed.Pdf.Utils
{
  public class FlateBWImageCompressor : ImageCompressor
  {
    /// <summary>
    /// Threshold on the 0–255 luminosity scale; the default constructor uses 120.
    /// </summary>
    private int _level;

    public FlateBWImageCompressor() : this( 120 )
		{
		}

    public FlateBWImageCompressor( int level )
    {
      _level = level;
    }

    public int Level
    {
      get
      {
        return _level;
      }
      set
      {
        _level = value;
      }
    }

    unsafe public override void Compress( System.Drawing.Image image, IOutputStream stream )
    {
      if( image == null )
        return;

      Bitmap bitmap = null;
      bool disposeBitmap = false;

      if( image is Bitmap )
        bitmap = ( Bitmap )image;
      else
      {
        bitmap = new Bitmap( image );
        disposeBitmap = true;
      }

      // Asking for 24bpp RGB gives three bytes per pixel in blue, green, red order. Rows are
      // Stride bytes apart, which can be more than width times three.
      BitmapData bmpData = bitmap.LockBits( new Rectangle( 0, 0, bitmap.Width, bitmap.Height ), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb );

      byte* src = ( byte* )( void* )( bmpData.Scan0 );
      int srcStride = bmpData.Stride;

      int width = bitmap.Width;
      int height = bitmap.Height;

      byte bitsOut = 0;
      byte shiftCount = 0;

      for( int j = 0; j < height; j++ )
      {
        int i = 0;
        byte* srcRow = ( byte* )( ( IntPtr )src + ( j * srcStride ) );

        for( int w = 0; w < width; w++ )
        {
          byte B = srcRow[ i++ ];
          byte G = srcRow[ i++ ];
          byte R = srcRow[ i++ ];

          // The weights sum to 10, so the result stays within 0–255. For example, R=200, G=100,
          // B=50 gives (600+600+50)/10 = 125, which is above 120 and sets the bit.
          byte luminosity = ( byte )( ( ( R * 3 ) + ( G * 6 ) + B ) / 10 );

          if( luminosity > _level )
            bitsOut |= 1;

          shiftCount++;
          if( shiftCount == 8 )
          {
            // Each later pixel shifts earlier ones left, so the first pixel of a group of eight
            // ends up in the most significant bit.
            stream.Write( bitsOut );
            bitsOut = 0;
            shiftCount = 0;
          }
          else
            bitsOut <<= 1;
        }

        // Left-aligns a partial byte so the next row starts byte-aligned. With three pixels
        // pending, the loop runs four times and moves the first pixel to the top bit.
        if( shiftCount > 0 )
        {
          for( int w = 7; w > shiftCount; w-- )
          {
            bitsOut <<= 1;
            bitsOut |= 1;
          }

          stream.Write( bitsOut );
          bitsOut = 0;
          shiftCount = 0;
        }
      }

      bitmap.UnlockBits( bmpData );

      if( disposeBitmap )
        bitmap.Dispose();
    }

    public override bool Equals( ImageCompressor compressor )
    {
      if( compressor != null && compressor is FlateBWImageCompressor )
      {
        FlateBWImageCompressor comp = ( FlateBWImageCompressor )compressor;
        if( _level == comp.Level )
          return true;
      }

      return false;
    }
  }
}
