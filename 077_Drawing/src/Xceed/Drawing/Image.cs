using System;
using System.IO;
using System.Drawing.Imaging;

namespace Xceed.Drawing
{
  /// <summary>
  /// A raster image (over a GDI+ image): load, clone, JPEG compress and pixel access.
  /// </summary>
  public class Image : IDisposable
  {
    internal Image( System.Drawing.Image image )
    {
      if( image == null )
        throw new ArgumentNullException( "image" );

      m_image = image;
    }

    public int Width { get { return m_image.Width; } }
    public int Height { get { return m_image.Height; } }
    public float HorizontalResolution { get { return m_image.HorizontalResolution; } }
    public float VerticalResolution { get { return m_image.VerticalResolution; } }

    internal System.Drawing.Image InternalImage
    {
      get { return m_image; }
    }

    public static Image FromFile( string fileName )
    {
      // Read through a copy so the file is not kept locked.
      return Image.FromStream( new MemoryStream( File.ReadAllBytes( fileName ) ) );
    }

    public static Image FromStream( Stream stream )
    {
      return new Image( System.Drawing.Image.FromStream( stream ) );
    }

    public static Image FromBitmap( Bitmap bitmap )
    {
      if( bitmap == null )
        throw new ArgumentNullException( "bitmap" );

      return new Image( ( System.Drawing.Image )bitmap.InternalBitmap.Clone() );
    }

    public static Image Clone( Image image )
    {
      if( image == null )
        return null;

      return image.Clone();
    }

    public Image Clone()
    {
      return new Image( ( System.Drawing.Image )m_image.Clone() );
    }

    /// <summary>
    /// The image as a JPEG file of the given quality (0-100).
    /// </summary>
    public static MemoryStream CompressJPEG( Image image, int quality )
    {
      if( image == null )
        throw new ArgumentNullException( "image" );

      var stream = new MemoryStream();
      ImageCodecInfo codec = null;
      foreach( var encoder in ImageCodecInfo.GetImageEncoders() )
      {
        if( encoder.FormatID == ImageFormat.Jpeg.Guid )
        {
          codec = encoder;
          break;
        }
      }

      if( codec == null )
      {
        image.m_image.Save( stream, ImageFormat.Jpeg );
      }
      else
      {
        using( var parameters = new EncoderParameters( 1 ) )
        {
          parameters.Param[ 0 ] = new EncoderParameter( System.Drawing.Imaging.Encoder.Quality, ( long )Math.Max( 0, Math.Min( 100, quality ) ) );
          image.m_image.Save( stream, codec, parameters );
        }
      }
      stream.Position = 0;
      return stream;
    }

    public Color GetPixel( int x, int y )
    {
      return Color.FromSystemColor( this.GetBitmap().GetPixel( x, y ) );
    }

    /// <summary>
    /// The pixels as rows of 8-bit R, G, B triplets, top row first, Width * 3 bytes per row.
    /// </summary>
    public byte[] GetRgbRows()
    {
      var width = this.Width;
      var height = this.Height;
      var result = new byte[ width * height * 3 ];
      var bitmap = this.GetBitmap();
      var data = bitmap.LockBits( new System.Drawing.Rectangle( 0, 0, width, height ), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb );
      try
      {
        var row = new byte[ width * 4 ];
        for( int y = 0; y < height; y++ )
        {
          System.Runtime.InteropServices.Marshal.Copy( data.Scan0 + y * data.Stride, row, 0, row.Length );
          for( int x = 0; x < width; x++ )
          {
            // Format32bppArgb is stored B, G, R, A.
            var offset = ( y * width + x ) * 3;
            result[ offset ] = row[ x * 4 + 2 ];
            result[ offset + 1 ] = row[ x * 4 + 1 ];
            result[ offset + 2 ] = row[ x * 4 ];
          }
        }
      }
      finally
      {
        bitmap.UnlockBits( data );
      }
      return result;
    }

    /// <summary>
    /// The pixels as rows of 8-bit grey levels, top row first, Width bytes per row.
    /// </summary>
    public byte[] GetGrayRows()
    {
      var rgb = this.GetRgbRows();
      var result = new byte[ rgb.Length / 3 ];
      for( int i = 0; i < result.Length; i++ )
      {
        result[ i ] = ( byte )( ( rgb[ i * 3 ] * 299 + rgb[ i * 3 + 1 ] * 587 + rgb[ i * 3 + 2 ] * 114 ) / 1000 );
      }
      return result;
    }

    /// <summary>
    /// The pixels as rows of 1-bit values (1 = white), top row first, each row padded to a byte.
    /// </summary>
    public byte[] GetBlackWhiteRows()
    {
      var gray = this.GetGrayRows();
      var width = this.Width;
      var rowLength = ( width + 7 ) / 8;
      var result = new byte[ rowLength * this.Height ];
      for( int y = 0; y < this.Height; y++ )
      {
        for( int x = 0; x < width; x++ )
        {
          if( gray[ y * width + x ] >= 128 )
          {
            result[ y * rowLength + x / 8 ] |= ( byte )( 0x80 >> ( x % 8 ) );
          }
        }
      }
      return result;
    }

    public void Dispose()
    {
      if( m_bitmap != null && !object.ReferenceEquals( m_bitmap, m_image ) )
      {
        m_bitmap.Dispose();
      }
      m_bitmap = null;
      m_image.Dispose();
    }

    private System.Drawing.Bitmap GetBitmap()
    {
      if( m_bitmap == null )
      {
        m_bitmap = ( m_image as System.Drawing.Bitmap ) ?? new System.Drawing.Bitmap( m_image );
      }
      return m_bitmap;
    }

    private System.Drawing.Image m_image;
    private System.Drawing.Bitmap m_bitmap;
  }
}
