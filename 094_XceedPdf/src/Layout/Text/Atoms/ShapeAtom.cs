/*
 * An inline atom wrapping a layout shape with its display size, alignment, an optional position
 * and an optional hyperlink. The shorter constructors chain to the full one, which tags the atom
 * as a shape.
 */
using Xceed.Pdf.Layout.Shape;

namespace Xceed.Pdf.Layout.Text.Atoms
{
  internal class ShapeAtom : Atom
  {
    /// <summary>
    /// Inside this namespace a bare Shape binds to the Xceed.Pdf.Layout.Shape namespace, so the
    /// class has to be written as Shape.Shape.
    /// </summary>
    private Shape.Shape _internalShape;
    private float _x;
    private float _y;
    private float _width;
    private float _height;
    private ImageAlignment _alignment;

    /// <summary>
    /// No shape, zero size, Bottom alignment and no hyperlink. Both coordinates become -1 through
    /// the size-only constructor.
    /// </summary>
    internal ShapeAtom() : this( null, 0f, 0f, ImageAlignment.Bottom, null )
    {
    }

    /// <summary>
    /// Fills X and Y with -1. The full constructor takes an explicit position.
    /// </summary>
    internal ShapeAtom( Shape.Shape internalShape, float width, float height, ImageAlignment alignment, Hyperlink hyperlink ) : this( internalShape, -1f, -1f, width, height, alignment, hyperlink )
    {
    }

    internal ShapeAtom( Shape.Shape internalShape, float x, float y, float width, float height, ImageAlignment alignment, Hyperlink hyperlink )
    {
      _type = AtomType.Shape;
      _internalShape = internalShape;
      _x = x;
      _y = y;
      _width = width;
      _height = height;
      _alignment = alignment;
      _hyperlink = hyperlink;
    }



    #region Internal Properties

    internal Shape.Shape InternalShape
    {
      get
      {
        return _internalShape;
      }

      set
      {
        _internalShape = value;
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

    #endregion
  }
}
