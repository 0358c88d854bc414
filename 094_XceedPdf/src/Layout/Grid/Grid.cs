/*
 * Lays out and draws a table of cells as a block. Columns and rows are created through AddColumn
 * and AddRow, which tie them to this grid. Measure splits the width among the columns, places each
 * row's cells from left to right while a SpanManager tracks cells that span rows, and sets row
 * heights and the grid's height. Draw paints the background, cells and borders inside a clip, and
 * DropLayout clears computed sizes so Measure can run again.
 */
using Xceed.Pdf.Utils;
using Xceed.Drawing;

namespace Xceed.Pdf.Layout.Grid
{
  public class Grid : Block
  {
    internal Grid()
    {
      _cellSpacings = new Spacings();
      _cellBorders = new Borders();
      _cellPaddings = new Paddings();
      _cellColor = Color.Transparent;

      _columns = new ColumnCollection();
      _rows = new RowCollection();
    }

    #region Internal Properties

    internal Spacings CellSpacings
    {
      get
      {
        return _cellSpacings;
      }
    }

    internal Borders CellBorders
    {
      get
      {
        return _cellBorders;
      }
    }

    internal Paddings CellPaddings
    {
      get
      {
        return _cellPaddings;
      }
    }

    internal Color CellColor
    {
      get
      {
        return _cellColor;
      }
      set
      {
        _cellColor = value;
      }
    }

    internal ColumnCollection Columns
    {
      get
      {
        return _columns;
      }
    }

    internal RowCollection Rows
    {
      get
      {
        return _rows;
      }
    }

    #endregion

    #region Internal Methods

    internal Column AddColumn()
    {
      Column column = new Column();
      column.Grid = this;

      _columns.Add( column );

      return column;
    }

    internal Row AddRow()
    {
      Row row = new Row();
      row.Grid = this;

      _rows.Add( row );

      return row;
    }
    #endregion Internal Methods
    #region Public Methods

    /// <summary>
    /// Cells are drawn after the background and before the borders, and the graphics state saved at
    /// the start is put back at the end.
    /// </summary>
    public override void Draw( Graphics graphics )
    {
      GraphicsState gs = graphics.State;

      PointF point = this.ClientToView( 0.0F, 0.0F );
      float x = point.X;
      float y = point.Y;

      graphics.SaveClip( x, y, _width, _height );

      Block.DrawBackground( graphics, x, y, _width, _height, _backColor );

      for( int i = 0, count = _rows.Size; i < count; ++i )
      {
        CellCollection cells = _rows[i].Cells;

        for( int j = 0, innerCount = cells.Size; j < innerCount; ++j )
        {
          cells[j].Draw( graphics );
        }
      }

      Block.DrawBorders( graphics, x, y, _width, _height, _borders );

      graphics.RestoreClip();

      graphics.State = gs;
    }

    /// <summary>
    /// Positions are measured from the grid's top-left corner, and content starts half a border
    /// width plus the padding inside each edge.
    /// </summary>
    public override void Measure( Graphics graphics )
    {
      float x = 0.0F;
      float y = _borders.Top.Width / 2.0F + _paddings.Top;

      float availableWidth = _width - _borders.Left.Width / 2.0F - _borders.Right.Width / 2.0F - _paddings.Left - _paddings.Right;

      float height;
      Column column = null;

      float totalFixedWidth = 0.0F;
      float toDistribute = 0.0F;
      float totalPercent = 0.0F;

      int i, count;

      // Every column's left and right spacing is reserved, plus the width of each fixed column;
      // the rest is shared out by percentage.
      for( i = 0, count = _columns.Size; i < count; ++i )
      {
        column = _columns[i];

        totalFixedWidth += column.LeftSpacing + column.RightSpacing;

        if( column.WidthIsFixed )
        {
          totalFixedWidth += column.Width;
          continue;
        }

        totalPercent += column.WidthPercentage;
      }

      toDistribute = availableWidth - totalFixedWidth;

      if( toDistribute < 0.0F )
        toDistribute = 0.0F;

      // Percentages are scaled by their own sum, so they fill the remaining width: with 400 to
      // share and percentages of 20 and 30, the columns get 160 and 240. When the percentages sum
      // to zero or less, the divisor falls back to 100, so columns whose percentages are all zero
      // get width 0.
      if( totalPercent <= 0.0F )
        totalPercent = 100.0F;

      for( i = 0; i < count; ++i )
      {
        column = _columns[i];

        if( !column.WidthIsFixed )
          column.Width = toDistribute / totalPercent * column.WidthPercentage;
      }

      Row row;

      CellCollection cells;
      CellCollection activeCells;

      SpanManager manager = new SpanManager( count );

      for( int c = 0, cCount = _rows.Size; c < cCount; ++c )
      {
        row = _rows[c];

        cells = row.Cells;
        // Cells whose row span ends in this row, taken before this row's cells are entered into
        // the manager.
        activeCells = manager.ActiveCells();

        x = _borders.Left.Width / 2.0F + _paddings.Left;
        y += row.TopSpacing;

        float maxHeight = 0.0F;

        int j = 0;
        int jCount = cells.Size;

        for( i = 0; ( i < count ) && ( j < jCount ); ++j )
        {
          int innerCounter = 1;

          // Columns still covered by a cell from a row above are stepped over, with x advanced by
          // their spacings and width.
          while( ( innerCounter > 0 ) && ( i < count ) )
          {
            column = _columns[i];

            innerCounter = manager[i].SkipCounter;
            if( innerCounter > 0 )
            {
              x += column.LeftSpacing + column.Width + column.RightSpacing;
              ++i;
            }
          }

          Cell cell = cells[j];

          int colSpan = cell.ColSpan;
          int rowSpan = cell.RowSpan;

          float cellWidth = 0.0F;

          // The cell claims colSpan columns and marks each with its row span. Its width includes
          // the spacing between those columns but not the outer spacing: two columns of width 100
          // with spacing 5 on each side give 210.
          for( int n = 0; ( n < colSpan ) && ( i < count ); ++n, ++i )
          {
            column = _columns[i];

            SpanManager.Entry entry = manager[i];

            entry.SkipCounter = rowSpan;
            entry.Cell = cell;

            if( n == 0 )
              x += column.LeftSpacing;

            cellWidth += column.Width;

            if( n < colSpan - 1 )
              cellWidth += column.RightSpacing;

            if( n > 0 )
              cellWidth += column.LeftSpacing;
          }

          x += cell.Spacings.Left;
          cell.Left = x;
          cell.Top = y + cell.Spacings.Top;
          cell.Width = cellWidth - cell.Spacings.Left - cell.Spacings.Right;

          cell.Measure( graphics );

          height = cell.Height + cell.Spacings.Top + cell.Spacings.Bottom;
          // Only single-row cells set the row's natural height; spanning cells are settled in
          // their last row.
          if( ( rowSpan == 1 ) && ( maxHeight < height ) )
            maxHeight = height;

          x += cell.Width + cell.Spacings.Right + column.RightSpacing;
        }

        if( row.HeightIsFixed )
        {
          maxHeight = row.Height;
        }
        else
          row.Height = maxHeight;

        jCount = activeCells.Size;
        float bottom = y + maxHeight;

        // A spanning cell that ends here can push the row's bottom down, unless the row height is
        // fixed.
        if( !row.HeightIsFixed )
        {
          for( j = 0; j < jCount; ++j )
          {
            Cell cell = activeCells[j];
            float cellBottom = cell.Top + cell.Height + cell.Spacings.Bottom;

            if( bottom < cellBottom )
              bottom = cellBottom;
          }
        }

        // Those spanning cells are then stretched or shrunk to end at the row's bottom.
        for( j = 0; j < jCount; ++j )
        {
          Cell cell = activeCells[j];

          cell.Height = bottom - cell.Top - cell.Spacings.Bottom;
          cell.Align();
        }

        // Single-row cells are resized to the final row height less their own spacings, so in a
        // row of 45 with top and bottom spacing 2 a cell gets height 41. A zero-height row leaves
        // its cells as measured.
        maxHeight = bottom - y;
        if( maxHeight > 0.0F )
        {
          jCount = cells.Size;

          for( j = 0; j < jCount; ++j )
          {
            Cell cell = cells[j];

            if( cell.RowSpan == 1 )
            {
              cell.Height = maxHeight - cell.Spacings.Top - cell.Spacings.Bottom;
              cell.Align();
            }
          }

          row.Height = maxHeight;
        }

        // Counts each column's remaining span down by one row before the next row is laid out.
        manager.Next();
        y += row.Height + row.BottomSpacing;
      }

      y += _borders.Bottom.Width / 2.0F + _paddings.Bottom;

      if( !_heightIsFixed )
        _height = y;
    }

    /// <summary>
    /// Clears column and row layouts first, then the block's own layout.
    /// </summary>
    public override void DropLayout()
    {
      int i, count;

      for( i = 0, count = _columns.Size; i < count; ++i )
        _columns[i].DropLayout();

      for( i = 0, count = _rows.Size; i < count; ++i )
        _rows[i].DropLayout();

      base.DropLayout();
    }         

    #endregion // Public Methods

    #region Private Members

    private Spacings _cellSpacings;
    private Borders _cellBorders;
    private Paddings _cellPaddings;
    private Color _cellColor;
    private ColumnCollection _columns;
    private RowCollection _rows;

    #endregion // Private Members
  }
}
