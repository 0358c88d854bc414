using System;

namespace Xceed.Pdf.Utils
{
  /// <summary>
  /// Writes the pixels as 8-bit R, G, B rows; the image object deflates them (FlateDecode,
  /// DeviceRGB).
  /// </summary>
  public class FlateRGBImageCompressor : ImageCompressor
  {
    public FlateRGBImageCompressor() : base()
    {
    }

    internal override void Compress( Xceed.Drawing.Image image, IOutputStream stream )
    {
      if( image == null )
        return;

      byte[] rows = image.GetRgbRows();

      stream.WriteUnchecked( rows, rows.Length );
    }

    internal override bool Equals( ImageCompressor compressor )
    {
      return ( compressor != null ) && ( compressor is FlateRGBImageCompressor );
    }
  }

  /// <summary>
  /// Writes the pixels as 8-bit grey rows (FlateDecode, DeviceGray).
  /// </summary>
  public class FlateGreyImageCompressor : ImageCompressor
  {
    public FlateGreyImageCompressor() : base()
    {
    }

    internal override void Compress( Xceed.Drawing.Image image, IOutputStream stream )
    {
      if( image == null )
        return;

      byte[] rows = image.GetGrayRows();

      stream.WriteUnchecked( rows, rows.Length );
    }

    internal override bool Equals( ImageCompressor compressor )
    {
      return ( compressor != null ) && ( compressor is FlateGreyImageCompressor );
    }
  }

  /// <summary>
  /// Writes the pixels as 1-bit rows: a pixel whose luminosity (3R + 6G + B) / 10 is above Level
  /// is white. Rows are padded to a byte with white bits (FlateDecode, DeviceGray, 1 bit).
  /// </summary>
  public class FlateBWImageCompressor : ImageCompressor
  {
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

    internal override void Compress( Xceed.Drawing.Image image, IOutputStream stream )
    {
      if( image == null )
        return;

      byte[] rgb = image.GetRgbRows();
      int width = image.Width;
      int height = image.Height;
      int rowLength = ( width + 7 ) / 8;
      byte[] rows = new byte[ rowLength * height ];

      for( int j = 0; j < height; j++ )
      {
        for( int w = 0; w < rowLength * 8; w++ )
        {
          bool white = true;

          if( w < width )
          {
            int i = ( j * width + w ) * 3;
            int luminosity = ( ( rgb[ i ] * 3 ) + ( rgb[ i + 1 ] * 6 ) + rgb[ i + 2 ] ) / 10;

            white = ( luminosity > _level );
          }
          if( white )
            rows[ j * rowLength + w / 8 ] |= ( byte )( 0x80 >> ( w % 8 ) );
        }
      }
      stream.WriteUnchecked( rows, rows.Length );
    }

    internal override bool Equals( ImageCompressor compressor )
    {
      FlateBWImageCompressor other = compressor as FlateBWImageCompressor;

      return ( other != null ) && ( other.Level == _level );
    }

    private int _level;
  }
}
