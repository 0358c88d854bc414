/*
 * Converts an image to 8-bit grey and writes one luminosity byte per pixel, row after row, with no
 * padding between rows. An image that is not a Bitmap is first copied into a temporary Bitmap,
 * which is disposed afterwards.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

namespace Xceed.Pdf.Utils
{
  public class FlateGreyImageCompressor : ImageCompressor
  {
    public FlateGreyImageCompressor() 
    {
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

      // Requesting 24bpp RGB gives blue, green, red byte order for each pixel. Rows are separated
      // by Stride, not by width times three.
      BitmapData bmpData = bitmap.LockBits( new Rectangle( 0, 0, bitmap.Width, bitmap.Height ), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb );

      byte* src = ( byte* )( void* )( bmpData.Scan0 );
      int srcStride = bmpData.Stride;

      int width = bitmap.Width;
      int height = bitmap.Height;

      for( int j = 0; j < height; j++ )
      {
        int i = 0;
        byte* srcRow = ( byte* )( ( IntPtr )src + ( j * srcStride ) );

        for( int w = 0; w < width; w++ )
        {
          byte B = srcRow[ i++ ];
          byte G = srcRow[ i++ ]; 
          byte R = srcRow[ i++ ];

          // The channels are weighted 3:6:1 and divided by 10, so white (255, 255, 255) maps to
          // 255.
          byte luminosity = ( byte )( ( ( R * 3 ) + ( G * 6 ) + B ) / 10 );

          stream.Write( luminosity );
        }
      }
      
      bitmap.UnlockBits( bmpData );

      if( disposeBitmap )
        bitmap.Dispose();
    }

    public override bool Equals( ImageCompressor compressor )
    {
      // The compressor has no settings, so any other instance of this type counts as equal.
      if( compressor != null && compressor is FlateGreyImageCompressor )
        return true;

      return false;
    }
  }
}
