/*
 * Writes an image's pixels to a stream as 8-bit RGB triples, row by row with no row padding, so
 * the output is width x height x 3 bytes. An image that is not a Bitmap is copied to a temporary
 * Bitmap that is disposed at the end.
 */
using System.Drawing.Imaging;

namespace Xceed.Pdf.Utils
{
  // ############################################################################
  // ############################################################################

  		internal class FlateRGBImageCompressor : ImageCompressor
  		{
    			internal FlateRGBImageCompressor( ) : base( )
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

      				// The 24bpp lock gives three bytes per pixel in memory order blue, green, red.
      				BitmapData raster = bitmap.LockBits( new System.Drawing.Rectangle( 0, 0, bitmap.Width, bitmap.Height ), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb );

      				byte* rasterPtr = ( byte* )raster.Scan0;

      				int scanWidth = raster.Stride;

      				int width = bitmap.Width;
      				int height = bitmap.Height;

      				for( int i = 0; i < height; i++ )
      				{
        					int z = 0;

        					// Stride can exceed width x 3 because of row padding, so each row is
        					// addressed from Scan0 and its padding bytes are skipped.
        					byte* linePtr = rasterPtr + i * scanWidth;

        					for( int j = 0; j < width; j++ )
        					{
          						byte b = linePtr[ z++ ];
          						byte g = linePtr[ z++ ];
          						byte r = linePtr[ z++ ];

          						// Bytes go out reordered as red, green, blue, so memory bytes 10,
          						// 20, 30 are written as 30, 20, 10. Each one passes through
          						// Write(byte), so the stream's format applies.
          						stream.Write( r );
          						stream.Write( g );
          						stream.Write( b );
        					}
      				}

      				bitmap.UnlockBits( raster );

      				if( clone )
      				{
        					bitmap.Dispose( );
      				}
    			}

    			/// <summary>
    			/// Any other instance of this class is equal, since the class has no settings.
    			/// </summary>
    			internal override bool Equals( Xceed.Pdf.Utils.ImageCompressor compressor )
    			{
      				if( ( compressor != null ) && ( compressor is FlateRGBImageCompressor ) )
      				{
        					return true;
      				}

      				return false;
    			}
  		}

  // ############################################################################
  // ############################################################################

}
