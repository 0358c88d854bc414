/*
 * Holds the fields of a 40-byte bitmap information header, read by Load as little-endian values
 * through InputStream: three 32-bit values, two 16-bit values, then six 32-bit values. Bitmap.Load
 * calls Load, then uses Width, Height, BitCount and ClrUsed to check the data length and decode
 * the pixels. Bitmap.Load does not read the other fields, such as Compression.
 */
namespace Xceed.Pdf.Utils.WMF
{
  internal class BitmapHeader
  {
    int _size;
    int _width;
    int _height;
    int _planes;
    int _bitCount;
    int _compression;
    int _sizeImage;
    int _xPelsPerMeter;
    int _yPelsPerMeter;
    int _clrUsed;
    int _clrImportant;

    internal BitmapHeader()
    {
      _size = 0;
      _width = 0;
      _height = 0;
      _planes = 0;
      _bitCount = 0;
      _compression = 0;
      _sizeImage = 0;
      _xPelsPerMeter = 0;
      _yPelsPerMeter = 0;
      _clrUsed = 0;
      _clrImportant = 0;
    }

    internal int Size
    {
      get
      {
        return _size;
      }
      set
      {
        _size = value;
      }
    }

    internal int Width
    {
      get
      {
        return _width;
      }
      set
      {
        _width = value;
      }
    }

    internal int Height
    {
      get
      {
        return _height;
      }
      set
      {
        _height = value;
      }
    }

    internal int Planes
    {
      get
      {
        return _planes;
      }
      set
      {
        _planes = value;
      }
    }

    internal int BitCount
    {
      get
      {
        return _bitCount;
      }
      set
      {
        _bitCount = value;
      }
    }

    internal int Compression
    {
      get
      {
        return _compression;
      }
      set
      {
        _compression = value;
      }
    }

    internal int SizeImage
    {
      get
      {
        return _sizeImage;
      }
      set
      {
        _sizeImage = value;
      }
    }

    internal int XPelsPerMeter
    {
      get
      {
        return _xPelsPerMeter;
      }
      set
      {
        _xPelsPerMeter = value;
      }
    }

    internal int YPelsPerMeter
    {
      get
      {
        return _yPelsPerMeter;
      }
      set
      {
        _yPelsPerMeter = value;
      }
    }

    internal int ClrUsed
    {
      get
      {
        return _clrUsed;
      }
      set
      {
        _clrUsed = value;
      }
    }

    internal int ClrImportant
    {
      get
      {
        return _clrImportant;
      }
      set
      {
        _clrImportant = value;
      }
    }

    /// <summary>
    /// Reads in a fixed field order without checking Size, so the stream must sit at the start of
    /// the header. Fields beyond the end of the buffer come back as 0, and Position stays where the
    /// buffer ran short.
    /// </summary>
    internal void Load( InputStream stream )
    {
      _size = stream.ReadInt();
      _width = stream.ReadInt();
      _height = stream.ReadInt();
      _planes = stream.ReadShort();
      _bitCount = stream.ReadShort();
      _compression = stream.ReadInt();
      _sizeImage = stream.ReadInt();
      _xPelsPerMeter = stream.ReadInt();
      _yPelsPerMeter = stream.ReadInt();
      _clrUsed = stream.ReadInt();
      _clrImportant = stream.ReadInt();

      // A zero, negative or missing width or height becomes 1. Bitmap therefore always allocates
      // at least a 1 x 1 image, and its row and column loops run at least once.
      if( _width < 1 )
        _width = 1;

      if( _height < 1 )
        _height = 1;
    }
  }
}
