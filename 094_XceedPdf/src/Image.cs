using System;

using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
  /// <summary>
  /// Image XObject. Init compresses the source image with its compressor; the compressor decides
  /// the colour space and filter (JPEG: DCTDecode; Flate compressors: raw rows deflated here).
  /// A colour-key Mask hides one colour.
  /// </summary>
  internal class Image : Object
  {
    internal Image( int index )
    {
      _index = index;
      _internalImage = null;
      _compressor = null;
      _mask = null;
      _data = null;
      _width = 0;
      _height = 0;
      _maskColor = Xceed.Drawing.Color.Transparent;
    }

    internal int Index
    {
      get
      {
        return _index;
      }
    }

    internal Xceed.Drawing.Image InternalImage
    {
      get
      {
        return _internalImage;
      }
      set
      {
        _internalImage = value;
      }
    }

    internal ImageCompressor Compressor
    {
      get
      {
        return _compressor;
      }
      set
      {
        _compressor = value;
      }
    }

    /// <summary>
    /// A mask image listed with this one on the pages that show it.
    /// </summary>
    internal Image Mask
    {
      get
      {
        return _mask;
      }
      set
      {
        _mask = value;
      }
    }

    /// <summary>
    /// Colour shown transparent (Transparent: none).
    /// </summary>
    internal Xceed.Drawing.Color MaskColor
    {
      get
      {
        return _maskColor;
      }
      set
      {
        _maskColor = value;
      }
    }

    internal override void Init()
    {
      // The stream is made before the early return, so WriteBody always has data to read. With no
      // image or compressor it stays empty and Width and Height stay 0.
      _data = new Xceed.Pdf.Utils.OutputStream( 1024 );

      if( _internalImage == null || _compressor == null )
        return;

      _width = _internalImage.Width;
      _height = _internalImage.Height;
      _compressor.Compress( _internalImage, _data );
    }

    internal override string ResourceName()
    {
      // Index 3 gives "I3", so indexes must be unique for resource names not to clash.
      return "I" + _index.ToString();
    }

    protected override void WriteBody( IOutputStream stream )
    {
      string colorSpace = "DeviceRGB";
      int bits = 8;
      string filter = null;
      OutputStream data = _data;

      if( _compressor is JPEGImageCompressor )
      {
        filter = "DCTDecode";
      }
      else
      {
        if( _compressor is FlateGreyImageCompressor )
          colorSpace = "DeviceGray";
        if( _compressor is FlateBWImageCompressor )
        {
          colorSpace = "DeviceGray";
          bits = 1;
        }
        filter = "FlateDecode";
        // Flate compressors leave raw rows, so they are deflated here at write time rather than in
        // Init. JPEG data already carries its own DCT encoding and is written as is.
        data = new FlateEncoder().Encode( _data );
      }

      byte[] bytes = data.Buffer;
      int size = data.Size;
      Encryptor encryptor = stream.Encryptor;

      // Empty data is not encrypted. Size is read again afterwards because Length must match the
      // bytes actually written.
      if( encryptor != null && size > 0 )
      {
        bytes = encryptor.RC4Encryptor.Encrypt( bytes, size, encryptor.Key, Encryptor.KeyLength );
        size = bytes.Length;
      }

      Dictionary d = new Dictionary();
      d.WrapBound = 1;

      Dictionary.EntryCollection c = d.Content;

      c.Add( new Name( "Type" ), new Name( "XObject" ) );
      c.Add( new Name( "Subtype" ), new Name( "Image" ) );
      c.Add( new Name( "Width" ), new Integer( _width ) );
      c.Add( new Name( "Height" ), new Integer( _height ) );
      c.Add( new Name( "ColorSpace" ), new Name( colorSpace ) );
      c.Add( new Name( "BitsPerComponent" ), new Integer( bits ) );

      // A colour key takes precedence, and the SMask is written only when MaskColor is fully
      // transparent.
      if( _maskColor.A != 0 )
      {
        Xceed.Pdf.Atoms.Array mask = new Xceed.Pdf.Atoms.Array();
        // Grey spaces take a weighted luma shifted down to the bit depth. For example, white
        // (255,255,255) gives 255; at 1 bit 255 >> 7 = 1, and at 8 bits it stays 255.
        int[] values = ( colorSpace == "DeviceRGB" ) ? new int[] { _maskColor.R, _maskColor.G, _maskColor.B }
          : new int[] { ( _maskColor.R * 299 + _maskColor.G * 587 + _maskColor.B * 114 ) / 1000 >> ( 8 - bits ) };

        // Each component is written twice, as both the low and high end of its range, so only that
        // exact colour is hidden.
        foreach( int value in values )
        {
          mask.Content.Add( new Integer( value ) );
          mask.Content.Add( new Integer( value ) );
        }
        c.Add( new Name( "Mask" ), mask );
      }
      else if( _mask != null )
      {
        c.Add( new Name( "SMask" ), new Reference( _mask ) );
      }

      c.Add( new Name( "Filter" ), new Name( filter ) );
      c.Add( new Name( "Length" ), new Integer( size ) );
      d.Write( stream );
      // Line feeds separate the stream keyword from the data and the data from endstream.
      stream.Write( ( byte )10 );
      stream.Write( "stream" );
      stream.Write( ( byte )10 );
      stream.WriteUnchecked( bytes, 0, size );
      stream.Write( ( byte )10 );
      stream.Write( "endstream" );
    }

    private int _index;
    private Xceed.Drawing.Image _internalImage;
    private ImageCompressor _compressor;
    private Image _mask;
    private OutputStream _data;
    private int _width;
    private int _height;
    private Xceed.Drawing.Color _maskColor;
  }

  public class ImageCollection
  {
    internal ImageCollection()
    {
      _list = new System.Collections.Generic.List<Image>();
    }

    internal int Size
    {
      get
      {
        return _list.Count;
      }
    }

    internal Image this[ int index ]
    {
      get
      {
        return _list[ index ];
      }
    }

    internal int Add( Image value )
    {
      _list.Add( value );
      // The return value is the new entry's position, usable with the indexer.
      return _list.Count - 1;
    }

    internal void Clear()
    {
      _list.Clear();
    }

    private System.Collections.Generic.List<Image> _list;
  }
}
