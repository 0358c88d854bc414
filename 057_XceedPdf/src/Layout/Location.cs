/*
 * Mutable holder for a box's position, size and rotation, built on demand by Element and Block
 * from their current fields. It keeps no link back to the element, so changing it changes nothing
 * else.
 */
namespace Xceed.Pdf.Layout
{
  internal class Location
  {
    #region Constructors and destructor

    /// <summary>
    /// The default is an empty box at the origin with no rotation, about the center.
    /// </summary>
    internal Location() : this( 0, 0, 0, 0, 0, RotationBase.Center )
    {
    }

    /// <summary>
    /// Values are stored exactly as given.
    /// </summary>
    internal Location( float left, float top, float width, float height, float rotationAngle, RotationBase rotationBase)
    {
      _left = left;
      _top = top;
      _width = width;
      _height = height;
      _rotationAngle = rotationAngle;
      _rotationBase = rotationBase;
    }

    #endregion Constructors and destructor

    #region Internal properties

    internal float Left
    {
      get
      {
        return _left;
      }
      set
      {
        _left = value;
      }
    }

    internal float Top
    {
      get
      {
        return _top;
      }
      set
      {
        _top = value;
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

    internal float RotationAngle
    {
      get
      {
        return _rotationAngle;
      }
      set
      {
        _rotationAngle = value;
      }
    }

    internal RotationBase RotationBase
    {
      get
      {
        return _rotationBase;
      }
      set
      {
        _rotationBase = value;
      }
    }

    #endregion Internal properties

    #region Members

    private float _left;
    private float _top;
    private float _width;
    private float _height;
    private float _rotationAngle;
    private RotationBase _rotationBase;

    #endregion Members
  }
}
