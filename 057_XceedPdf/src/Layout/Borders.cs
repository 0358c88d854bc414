/*
 * Holds the four sides of a block's border as separate Border objects. Bulk updates copy values
 * into the existing side objects rather than replacing them.
 */
namespace Xceed.Pdf.Layout
{
  using Xceed.Pdf.Layout;

  public class Borders
  {
    #region Constructors and destructor

    /// <summary>
    /// Every side starts as a zero-width Border, so a new set draws nothing and adds nothing to the
    /// insets that layout computes from border widths.
    /// </summary>
    public Borders() : base()
    {
      _left = new Border();
      _top = new Border();
      _right = new Border();
      _bottom = new Border();
    }

    #endregion Constructors and destructor

    #region Public properties

    public Border Left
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

    public Border Top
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

    public Border Right
    {
      get
      {
        return _right;
      }
      set
      {
        _right = value;
      }
    }

    public Border Bottom
    {
      get
      {
        return _bottom;
      }
      set
      {
        _bottom = value;
      }
    }

    /// <summary>
    /// Assigning copies each side's values from the source; a null source, or a null side within
    /// it, leaves the matching side unchanged.
    /// </summary>
    internal Borders Value
    {
      get
      {
        return this;
      }
      set
      {
        if( value != null )
        {
          _left.Value = value.Left;
          _top.Value = value.Top;
          _right.Value = value.Right;
          _bottom.Value = value.Bottom;
        }
      }
    }

    #endregion Public properties

    #region Methods

    /// <summary>
    /// The one border is copied into four distinct objects, so a later change to one side does not
    /// affect the others.
    /// </summary>
    public void SetBorders( Border border )
    {
      if( border != null )
      {
        _left.Value = border;
        _top.Value = border;
        _right.Value = border;
        _bottom.Value = border;
      }
    }

    /// <summary>
    /// Any null argument leaves that side as it was.
    /// </summary>
    public void SetBorders( Border leftBorder, Border topBorder, Border rightBorder, Border bottomBorder )
    {
      if( leftBorder != null )
        _left.Value = leftBorder;

      if( topBorder != null )
        _top.Value = topBorder;

      if( rightBorder != null )
        _right.Value = rightBorder;

      if( bottomBorder != null )
        _bottom.Value = bottomBorder;
    }

    #endregion Methods

    #region Members

    private Border _left;
    private Border _top;
    private Border _right;
    private Border _bottom;

    #endregion Members
  }
}
