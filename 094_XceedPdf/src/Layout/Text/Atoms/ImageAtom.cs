/*
 * An inline atom holding an image with its display size, alignment, an optional position, a
 * compressor and an optional hyperlink. The shorter constructors chain down to the full one, which
 * tags the atom as an image.
 */
using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Text.Atoms
{
  using Image = Xceed.Drawing.Image;

  internal class ImageAtom : Atom
  {
    private Image _internalImage;
    private float _x;
    private float _y;
    private float _width;
    private float _height;
    private ImageAlignment _alignment;
    /// <summary>
    /// This class only stores the compressor and passes it along with the image.
    /// </summary>
    private ImageCompressor _compressor;


    /// <summary>
    /// No image, zero size, Bottom alignment, and no compressor or hyperlink. The position becomes
    /// -1, -1 through the size-only constructor.
    /// </summary>
    internal ImageAtom() : this( null, 0f, 0f, ImageAlignment.Bottom, null, null )
    {
    }

    /// <summary>
    /// Fills both X and Y with -1. Callers that have a position use the full constructor instead.
    /// </summary>
    internal ImageAtom( Image internalImage, float width, float height, ImageAlignment alignment, ImageCompressor compressor, Hyperlink hyperlink ) : this( internalImage, -1f, -1f, width, height, alignment, compressor, hyperlink )
    {
    }

    internal ImageAtom( Image internalImage, float x, float y, float width, float height, ImageAlignment alignment, ImageCompressor compressor, Hyperlink hyperlink )
    {
      _type = AtomType.Image;
      _internalImage = internalImage;
      _x = x;
      _y = y;
      _width = width;
      _height = height;
      _alignment = alignment;
      _hyperlink = hyperlink;
      _compressor = compressor;
    }



    #region Internal Properties

    internal Image InternalImage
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

    internal float X
    {
      get
      {
        return _x;
      }

      set
      {
        _x = value;
      }
    }

    internal float Y
    {
      get
      {
        return _y;
      }

      set
      {
        _y = value;
      }
    }

    internal float Width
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

    internal float Height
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

    internal ImageAlignment Alignment
    {
      get
      {
        return _alignment;
      }

      set
      {
        _alignment = value;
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

    #endregion
  }
}
