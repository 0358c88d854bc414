/*
 * Holds one grid row: its cells, its height and its vertical spacing. Grid.Measure fills in Height
 * unless HeightIsFixed is set, and adds TopSpacing and BottomSpacing around the row.
 */
namespace Xceed.Pdf.Layout.Grid
{
  internal class Row
  {
    internal Row()
    {
      _grid = null;
      _height = 0.0F;
      _heightIsFixed = false;   
      _topSpacing = 0.0F;
      _bottomSpacing = 0.0F;

      _cells = new CellCollection();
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

    /// <summary>
    /// When true, Measure uses Height as it is and fits the row's cells, including spanning cells
    /// that end here, to that height.
    /// </summary>
    internal bool HeightIsFixed
    {
      get
      {
        return _heightIsFixed;
      }
      set
      {
        _heightIsFixed = value;
      }
    }

    internal float TopSpacing
    {
      get
      {
        return _topSpacing;
      }
      set
      {
        _topSpacing = value;
      }
    }

    internal float BottomSpacing
    {
      get
      {
        return _bottomSpacing;
      }
      set
      {
        _bottomSpacing = value;
      }
    }

    internal CellCollection Cells
    {
      get
      {
        return _cells;
      }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Needs Grid set first, as Grid.AddRow does, because the new cell takes its parent and its
    /// starting spacings, borders, paddings and back color from the grid. The cell's width
    /// percentage starts at 100.
    /// </summary>
    internal Cell AddCell()
    {
      Cell cell = new Cell();
      
      cell.Parent = _grid;
      cell.Grid = _grid;

      cell.WidthPercentage = 100.0F;
      cell.Spacings.Value = _grid.CellSpacings;
      cell.Borders.Value = _grid.CellBorders;
      cell.Paddings.Value = _grid.CellPaddings;
      cell.BackColor = _grid.CellColor;

      _cells.Add( cell );

      return cell;
    }

    /// <summary>
    /// Clears a computed height but keeps a fixed one, then lets each cell drop its own layout.
    /// </summary>
    internal void DropLayout()
    {
      if( !_heightIsFixed )
        _height = 0.0F;

      for( int i = 0, count = _cells.Size; i < count; ++i )
        _cells[i].DropLayout();
    }         

    #endregion // Internal Methods

    #region Private Members

    private Grid _grid;
    private float _height;
    private bool _heightIsFixed;
    private float _topSpacing;
    private float _bottomSpacing;
    private CellCollection _cells;

    #endregion // Private Members
  }
}
