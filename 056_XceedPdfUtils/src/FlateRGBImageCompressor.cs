/*
 * Writes an image as raw 8-bit RGB, three bytes per pixel, row after row, without any row padding
 * the locked bitmap carries. A source that is not a Bitmap is copied into a temporary Bitmap,
 * which is disposed after reading.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

namespace Xceed.Pdf.Utils
{
  public class FlateRGBImageCompressor : ImageCompressor
  {
    public FlateRGBImageCompressor() 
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

      BitmapData bmpData = bitmap.LockBits( new Rectangle( 0, 0, bitmap.Width, bitmap.Height ), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb );

      byte* src = ( byte* )( void* )( bmpData.Scan0 );
      int srcStride = bmpData.Stride;

      int width = bitmap.Width;
      int height = bitmap.Height;

      for( int j = 0; j < height; j++ )
      {
        int i = 0;
        // Rows start Stride bytes apart, and only width times three bytes of each row are read.
        byte* srcRow = ( byte* )( ( IntPtr )src + ( j * srcStride ) );

        for( int w = 0; w < width; w++ )
        {
          byte B = srcRow[ i++ ];
          byte G = srcRow[ i++ ]; 
          byte R = srcRow[ i++ ];

          // The locked memory holds blue, green, red, so the bytes are written out in red, green,
          // blue order.
          stream.Write( R );
          stream.Write( G );
          stream.Write( B );
        }
      }

      bitmap.UnlockBits( bmpData );

      if( disposeBitmap )
        bitmap.Dispose();
    }

    public override bool Equals( ImageCompressor compressor )
    {
      // There are no settings to compare, so the type alone decides equality.
      if( compressor != null && compressor is FlateRGBImageCompressor )
        return true;

      return false;
    }
  }
}
