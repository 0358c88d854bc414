/*
 * Root of the layout element hierarchy. It holds the site, the style, the fill and stroke flags
 * and the rotation settings, and declares the Draw, Measure and DropLayout steps that subclasses
 * override; the base versions do nothing.
 */
namespace Xceed.Pdf.Layout
{
  using System.Drawing;

  public class Element
  {
    #region Constructors and destructor

    internal Element()
    {
      _site         = null;
      _style        = null;
      _fill         = false;
      _stroke       = false;
      // By default there is no rotation, and the rotation is about the center.
      _rotationAngle = 0;
      _rotationBase = RotationBase.Center;
    }

    #endregion Constructors and destructor

    #region Properties

    internal ISite Site
    {
      get
      {
        return _site;
      }
      set
      {
        _site = value;
      }
    }

    public Style Style
    {
      get
      {
        return _style;
      }
      set
      {
        _style = value;
      }
    }

    public bool Fill
    {
      get
      {
        return _fill;
      }
      set
      {
        _fill = value;
      }
    }

    public bool Stroke
    {
      get
      {
        return _stroke;
      }
      set
      {
        _stroke = value;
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

    /// <summary>
    /// The base element has no box of its own, so this yields a zero-size box at the origin
    /// carrying only the rotation; Block overrides it with its real bounds.
    /// </summary>
    internal virtual Location Location
    {
      get
      {
        return new Location( 0f, 0f, 0f, 0f, _rotationAngle, _rotationBase);
      }
    }

    #endregion Properties

    #region Methods

    public virtual void Draw( Graphics graphics )
    {
    }

    public virtual void Measure( Graphics graphics )
    {
    }

    public virtual void DropLayout()
    {
    }

    #endregion Methods

    #region Members

    /// <summary>
    /// Reachable by subclasses and from elsewhere in the assembly; Block uses it to map client
    /// coordinates to view coordinates.
    /// </summary>
    protected internal ISite _site;
    protected Style _style;
    protected bool _fill;
    protected bool _stroke;
    protected float _rotationAngle;
    protected RotationBase _rotationBase;

    #endregion Members
  }
}
