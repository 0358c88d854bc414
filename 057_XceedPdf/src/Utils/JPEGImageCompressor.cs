/*
 * Encodes an image as JPEG through the installed GDI+ encoder at a set quality and appends the
 * encoded bytes to a stream. Two compressors match when their quality values are equal, which
 * ImageLink relies on when it checks for an image already encoded the same way.
 */
using System.IO;

namespace Xceed.Pdf.Utils
{
  // ############################################################################
  // ############################################################################

  public class JPEGImageCompressor : ImageCompressor
  {
    private int _quality = 0;

    public JPEGImageCompressor( ) : this( 75 )
    {
    }

    /// <summary>
    /// The quality is passed to the encoder without any check; GDI+ reads it on a 0..100 scale.
    /// </summary>
    internal JPEGImageCompressor( int quality ) : base( )
    {
      _quality = quality;
    }

    internal int Quality
    {
      get
      {
        return _quality;
      }
      set
      {
        _quality = value;
      }
    }

    /// <summary>
    /// Searches the installed encoders one by one for the MIME type and returns null when none
    /// matches.
    /// </summary>
    private static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo( string mimeType )
    {
      System.Drawing.Imaging.ImageCodecInfo[] encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders( );

      for( int i = 0; i < encoders.Length; i++ )
      {
        if( encoders[ i ].MimeType == mimeType )
        {
          return encoders[ i ];
        }
      }

      return null;
    }

    internal override void Compress( System.Drawing.Image image, Xceed.Pdf.Utils.IOutputStream stream )
    {
      if( image == null )
      {
        return;
      }

      System.Drawing.Imaging.ImageCodecInfo codecInfo = GetEncoderInfo( "image/jpeg" );

      System.Drawing.Imaging.Encoder qualityEncoder = System.Drawing.Imaging.Encoder.Quality;

      System.Drawing.Imaging.EncoderParameters parameters = new System.Drawing.Imaging.EncoderParameters( 1 );
      // The quality goes in as a long, the value type the JPEG Quality parameter expects.
      System.Drawing.Imaging.EncoderParameter parameter = new System.Drawing.Imaging.EncoderParameter( qualityEncoder, ( long )_quality );

      parameters.Param[ 0 ] = parameter;

      MemoryStream memoryStream = new MemoryStream( );

      image.Save( memoryStream, codecInfo, parameters );

      memoryStream.Flush( );

      // GetBuffer returns the stream's whole internal array, which can be longer than the data, so
      // Length bounds the copy. WriteUnchecked keeps the JPEG bytes unformatted.
      stream.WriteUnchecked( memoryStream.GetBuffer( ), ( int )memoryStream.Length );
    }

    internal override bool Equals( Xceed.Pdf.Utils.ImageCompressor compressor )
    {
      if( ( compressor != null ) && ( compressor is JPEGImageCompressor ) )
      {
        JPEGImageCompressor jpegCompressor = ( JPEGImageCompressor )compressor;

        if( _quality == jpegCompressor.Quality )
        {
          return true;
        }
      }

      return false;
    }
  }

  // ############################################################################
  // ############################################################################

}
