/*
 * Holds one grid column's width settings and its left and right spacing. Grid.Measure reads these
 * to split the grid's width and writes back Width for every column whose width is not fixed.
 */
namespace Xceed.Pdf.Layout.Grid
{
  internal class Column
  {
    internal Column()
    {
      _grid = null;
      _width = 0.0F;
      _widthPercentage = 0.0F;
      _widthIsFixed = false;
      _leftSpacing = 0.0F;
      _rightSpacing = 0.0F;
    }

    #region Internal Properties

    internal Grid Grid
    {
      get
      {
        return _grid;
      }
      set
      {
        _grid = value;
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

    /// <summary>
    /// The column's share of the width left after fixed widths and all column spacings. It is
    /// weighed against the sum over the non-fixed columns and ignored when WidthIsFixed is set.
    /// </summary>
    internal float WidthPercentage
    {
      get
      {
        return _widthPercentage;
      }
      set
      {
        _widthPercentage = value;
      }
    }

    internal bool WidthIsFixed
    {
      get
      {
        return _widthIsFixed;
      }
      set
      {
        _widthIsFixed = value;
      }
    }

    internal float LeftSpacing
    {
      get
      {
        return _leftSpacing;
      }
      set
      {
        _leftSpacing = value;
      }
    }

    internal float RightSpacing
    {
      get
      {
        return _rightSpacing;
      }
      set
      {
        _rightSpacing = value;
      }
    }

    #endregion Internal Properties

    #region Internal Methods

    /// <summary>
    /// Clears only a computed width, so the next Measure recalculates it while a fixed width
    /// survives.
    /// </summary>
    internal void DropLayout()
    {
      if( !_widthIsFixed )
        _width = 0.0F;
    }         

    #endregion // Internal Methods

    #region Private Members

    private Grid _grid;
    private float _width;
    private float _widthPercentage;
    private bool _widthIsFixed;   
    private float _leftSpacing;
    private float _rightSpacing;

    #endregion // Private Members
  }
}
