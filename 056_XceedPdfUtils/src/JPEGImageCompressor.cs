/*
 * Encodes an image as JPEG with the GDI+ encoder at a set quality and writes the encoded bytes to
 * the output stream. Two instances are equal only when their quality values match.
 */
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Xceed.Pdf.Utils
{
  public class JPEGImageCompressor : ImageCompressor
  {
    private int _quality;

    public JPEGImageCompressor() : this( 75 )
		{
		}

    public JPEGImageCompressor( int quality )
    {
      _quality = quality;
    }

    public int Quality
    {
      get
      {
        return( _quality );
      }
      set
      {
	      _quality = value;
      }
    }

    /// <summary>
    /// Scans the installed encoders for an exact MIME type match and returns null when none has it.
    /// </summary>
    private static ImageCodecInfo GetEncoderInfo( string mimeType )
    {
      int j;
      ImageCodecInfo[] encoders;

      encoders = ImageCodecInfo.GetImageEncoders();
      for( j = 0; j < encoders.Length; ++j )
      {
        if( encoders[ j ].MimeType == mimeType )
          return( encoders[ j ] );
      }
      return( null );
    }

    public override void Compress( System.Drawing.Image image, IOutputStream stream )
    {
      if( image == null )
        return;

      ImageCodecInfo jgpEncoder = GetEncoderInfo( "image/jpeg" );

      System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
      EncoderParameters myEncoderParameters = new EncoderParameters( 1 );
      // Quality is passed as a long because the Quality encoder parameter takes that type; the
      // default is 75.
      EncoderParameter myEncoderParameter = new EncoderParameter( myEncoder, ( long )_quality );
      myEncoderParameters.Param[ 0 ] = myEncoderParameter;

      MemoryStream bufferStream = new MemoryStream();
      image.Save( bufferStream, jgpEncoder, myEncoderParameters );
      bufferStream.Flush();

      // GetBuffer returns the stream's whole backing array, which can be longer than the data, so
      // Length limits how many bytes are written.
      stream.WriteUnchecked( bufferStream.GetBuffer(), ( int )bufferStream.Length );
    }

    public override bool Equals( ImageCompressor compressor )
    {
      if( compressor != null && compressor is JPEGImageCompressor )
      {
        JPEGImageCompressor comp = ( JPEGImageCompressor )compressor;
        if( _quality == comp.Quality )
          return true;
      }

      return false;
    }
  }
}
