/*
 * Describes the stroke of one side: width, color, dash style with an optional custom pattern, an
 * outward offset, and whether a second inner line is drawn. Block.DrawBorders reads these values
 * to draw a side, and Borders keeps one per side, updating them in place through Value.
 */
namespace Xceed.Pdf.Layout
{
  using System.Drawing;
  using System.Drawing.Drawing2D;

  public class Border
  {
    #region Constructors and destructors

    /// <summary>
    /// The parameterless form has width 0, which DrawBorders skips, so a default side is invisible.
    /// </summary>
    public Border() : this( 0f, Color.Transparent, 0f, DashStyle.Solid, null, false ) { }
    public Border( float width, Color color ) : this( width, color, 0f, DashStyle.Solid, null, false ) { }
    public Border( float width, Color color, float distance ) : this( width, color, distance, DashStyle.Solid, null, false ) { }
    public Border( float width, Color color, float distance, DashStyle dashStyle ) : this( width, color, distance, dashStyle, null, false ) { }

    public Border( float width, Color color, float distance, DashStyle dashStyle, float[] dashPattern, bool isDouble )
    {
      _width = width;
      _color = color;
      _dashStyle = dashStyle;
      _dashPattern = dashPattern;
      _distance = distance;
      _isDouble = isDouble;
    }

    #endregion Constructors and destructors

    #region Public properties

    public float Width
    {
      get { return _width; }
      set { _width = value; }
    }

    internal Color Color
    {
      get { return _color; }
      set { _color = value; }
    }

    internal DashStyle DashStyle
    {
      get { return _dashStyle; }
      set { _dashStyle = value; }
    }

    /// <summary>
    /// Used only when DashStyle is Custom; the array is stored by reference, not copied.
    /// </summary>
    internal float[] DashPattern
    {
      get { return _dashPattern; }
      set { _dashPattern = value; }
    }

    /// <summary>
    /// Distance by which DrawBorders moves this side outward from the box edge before drawing it.
    /// </summary>
    internal float Distance
    {
      get { return _distance; }
      set { _distance = value; }
    }

    public bool IsDouble
    {
      get { return _isDouble; }
      set { _isDouble = value; }
    }

    /// <summary>
    /// Reading returns this same instance. Assigning copies every field of the given border into
    /// this one, so references held elsewhere see the new values. A null assignment is ignored.
    /// </summary>
    internal Border Value
    {
      get
      {
        return this;
      }
      set
      {
        if (value != null)
        {
          _width = value.Width;
          _color = value.Color;
          _dashStyle = value.DashStyle;
          _dashPattern = value.DashPattern;
          _distance = value.Distance;
          _isDouble = value.IsDouble;
        }
      }
    }

    #endregion Public properties

    #region Methods

    /// <summary>
    /// Shallow copy: the clone gets its own fields but shares the same DashPattern array.
    /// </summary>
    public Border Clone()
    {
      return new Border()
      {
        Width = _width,
        Color = _color,
        DashStyle = _dashStyle,
        DashPattern = _dashPattern,
        Distance = _distance,
        IsDouble = _isDouble
      };
    }

    #endregion Methods

    #region Members

    private float _width;
    private Color _color;
    private DashStyle _dashStyle;
    private float _distance;
    private float[] _dashPattern;
    private bool _isDouble;

    #endregion Members
  }
}
