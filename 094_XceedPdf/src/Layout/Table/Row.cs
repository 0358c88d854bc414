/*
 * Holds one table row: its cells in order, a height that can be recomputed or fixed, top and
 * bottom spacing, and split and header flags. New cells come from AddCell, which copies the owning
 * table's default cell settings. The row must therefore be attached to a table before cells are
 * added.
 */
namespace Xceed.Pdf.Layout.Table
{
  public class Row
  {
    private Table _table;
    private float _height;
    private bool _heightIsFixed;
    private float _topSpacing;
    private float _bottomSpacing;
    private CellCollection _cells;

    internal Row()
    {
      _table = null;
      _height = 0;
      _heightIsFixed = false;
      _topSpacing = 0;
      _bottomSpacing = 0;
      _cells = new CellCollection();
    }



    #region Internal Properties

    internal Table Table
    {
      get
      {
        return _table;
      }
      set
      {
        _table = value;
      }
    }

    #endregion

    #region Public Properties

    public float Height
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

    public bool HeightIsFixed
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

    public bool CantSplit
    {
      get;
      set;
    }

    public bool IsTableHeader
    {
      get;
      set;
    }

    public CellCollection Cells
    {
      get
      {
        return _cells;
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Reads its defaults from _table, so calling this while the row has no table throws. Each new
    /// cell gets a full 100 percent width and the table's spacings, borders, paddings and color,
    /// and is appended after the existing cells.
    /// </summary>
    public Cell AddCell()
    {
      Cell cell = new Cell();
      cell.Parent = _table;
      cell.Table = _table;
      cell.WidthPercentage = 100f;
      cell.Spacings.Value = _table.CellSpacings;
      cell.Borders.Value = _table.CellBorders;
      cell.Paddings.Value = _table.CellPaddings;
      cell.BackColor = _table.CellColor;
      _cells.Add( cell );

      return cell;
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Zeroes the height so it can be worked out again, unless HeightIsFixed keeps it, then asks
    /// every cell in the row to drop its own layout.
    /// </summary>
    internal void DropLayout()
    {
      if( !_heightIsFixed )
      {
        _height = 0;
      }

      int i = 0;
      int count = _cells.Size;
      while( i < count )
      {
        _cells[ i ].DropLayout();
        i++;
      }
    }

    #endregion
  }
}
