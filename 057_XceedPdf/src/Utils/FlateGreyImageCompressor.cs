/*
 * Converts an image to 8-bit grey samples and writes them to a stream, one byte per pixel, row by
 * row from the first scan line. An image that is not a Bitmap is first copied into a temporary
 * Bitmap, which is disposed at the end. A Bitmap passed in is read in place and left to its owner.
 */
using System.Drawing.Imaging;

namespace Xceed.Pdf.Utils
{
  // ############################################################################
  // ############################################################################

  		internal class FlateGreyImageCompressor : ImageCompressor
  		{
    			internal FlateGreyImageCompressor( ) : base( )
    			{
    			}

    			internal override unsafe void Compress( System.Drawing.Image image, Xceed.Pdf.Utils.IOutputStream stream )
    			{
      				if( image == null )
      				{
        					return;
      				}

      				System.Drawing.Bitmap bitmap = null;

      				bool clone = false;

      				// verify if the bitmap was passed
      				if( image is System.Drawing.Bitmap )
      				{
        					bitmap = ( System.Drawing.Bitmap )image;
      				}
      				else
      				{
        					bitmap = new System.Drawing.Bitmap( image );

        					clone = true;
      				}

      				// Locking as 24bpp RGB makes every pixel three bytes in blue, green, red
      				// order, whatever the bitmap's own format.
      				BitmapData raster = bitmap.LockBits( new System.Drawing.Rectangle( 0, 0, bitmap.Width, bitmap.Height ), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb );

      				byte* rasterPtr = ( byte* )raster.Scan0;

      				int scanWidth = raster.Stride;

      				int width = bitmap.Width;
      				int height = bitmap.Height;

      				for( int i = 0; i < height; i++ )
      				{
        					int z = 0;

        					// Rows start Stride bytes apart because Stride can include padding, so
        					// z restarts at 0 on each row.
        					byte* linePtr = rasterPtr + i * scanWidth;

        					for( int j = 0; j < width; j++ )
        					{
          						byte b = linePtr[ z++ ];
          						byte g = linePtr[ z++ ];

          						// Red is read inline as the third byte. The weights 3:6:1 sum to
          						// 10, so the result stays within 0..255; R=200, G=100, B=50 gives
          						// (600+600+50)/10 = 125.
          						byte color = ( byte )( ( linePtr[ z++ ] * 3 + g * 6 + b ) / 10 );

          						stream.Write( color );
        					}
      				}

      				bitmap.UnlockBits( raster );

      				if( clone )
      				{
        					bitmap.Dispose( );
      				}
    			}

    			/// <summary>
    			/// The class has no settings, so any other instance of it counts as equal.
    			/// </summary>
    			internal override bool Equals( Xceed.Pdf.Utils.ImageCompressor compressor )
    			{
      				if( ( compressor != null ) && ( compressor is FlateGreyImageCompressor ) )
      				{
        					return true;
      				}

      				return false;
    			}
  		}

  // ############################################################################
  // ############################################################################

}
