using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class LayoutTests
  {
    [Fact]
    public void ScrollsVerticallyAndHorizontally()
    {
      using( GridForm form = new GridForm( 300, 200 ) )
      {
        GridControl grid = form.Grid;
        grid.FixedHeaderRows.Add( new ColumnManagerRow() );
        grid.DataSource = GridForm.CreateNumbers( 40, 12 );
        // A paint lays out the rows; scroll bar visibility and row bounds are read only after one.
        form.Paint().Dispose();

        Assert.True( grid.ScrollManager.VerticalScrollBar.Visible );
        Assert.True( grid.ScrollManager.HorizontalScrollBar.Visible );
        Assert.Same( grid.DataRows[ 0 ], grid.FirstVisibleRow );

        grid.Scroll( ScrollDirection.Down );
        Assert.Same( grid.DataRows[ 1 ], grid.FirstVisibleRow );
        // A row scrolled out of view reports empty Bounds.
        Assert.True( grid.DataRows[ 0 ].Bounds.IsEmpty );

        // The vertical scroll bar follows, and moving it scrolls the rows.
        Assert.Equal( 1, grid.ScrollManager.VerticalScrollBar.Value );
        // The scroll bar's Value equals the index of the first visible row, so 20 shows
        // DataRows[20] at the top.
        grid.ScrollManager.VerticalScrollBar.Value = 20;
        Assert.Same( grid.DataRows[ 20 ], grid.FirstVisibleRow );

        int top = grid.DataRows[ 20 ].Bounds.Top;
        grid.Scroll( ScrollDirection.Home );
        Assert.Same( grid.DataRows[ 0 ], grid.FirstVisibleRow );
        // After Home, row 0 takes back the top that row 20 had.
        Assert.Equal( top, grid.DataRows[ 0 ].Bounds.Top );

        // Horizontally, by column: the first visible column comes to the left.
        int left = grid.DataRows[ 0 ].Cells[ "C0" ].Bounds.Left;
        grid.FirstVisibleColumn = grid.Columns[ "C3" ];
        Assert.Same( grid.Columns[ "C3" ], grid.FirstVisibleColumn );
        // C3 takes the left that C0 had, and C0 is no longer laid out.
        Assert.Equal( left, grid.DataRows[ 0 ].Cells[ "C3" ].Bounds.Left );
        Assert.True( grid.DataRows[ 0 ].Cells[ "C0" ].Bounds.IsEmpty );

        // Making a cell current out of view brings it into view.
        grid.CurrentCell = grid.DataRows[ 35 ].Cells[ "C1" ];
        grid.CurrentCell.BringIntoView();
        Assert.False( grid.DataRows[ 35 ].Bounds.IsEmpty );
        Assert.False( grid.DataRows[ 35 ].Cells[ "C1" ].Bounds.IsEmpty );
      }
    }

    [Fact]
    public void ClickOnTheScrollBarOnlyScrolls()
    {
      using( GridForm form = new GridForm( 300, 200 ) )
      {
        GridControl grid = form.Grid;
        grid.DataSource = GridForm.CreateNumbers( 40, 3 );
        grid.CurrentCell = grid.DataRows[ 0 ].Cells[ "C0" ];
        form.Paint().Dispose();

        // The down arrow of the vertical scroll bar, above the last column's cells.
        Control bar = grid.ScrollManager.VerticalScrollBar;
        // The point is mapped from scroll bar to grid coordinates. 5 px above the bar's bottom
        // lands on its down arrow.
        form.ClickAt( grid.PointToClient( bar.PointToScreen( new Point( bar.Width / 2, bar.Height - 5 ) ) ) );
        Assert.Same( grid.DataRows[ 1 ], grid.FirstVisibleRow );
        // The current cell stays put, so the click reached only the scroll bar and not the cells.
        Assert.Same( grid.DataRows[ 0 ].Cells[ "C0" ], grid.CurrentCell );
      }
    }

    [Fact]
    public void NavigatesWithKeysAndFindsElementsAtPoints()
    {
      using( GridForm form = new GridForm( 400, 200 ) )
      {
        GridControl grid = form.Grid;
        ColumnManagerRow headers = new ColumnManagerRow();
        grid.FixedHeaderRows.Add( headers );
        grid.DataSource = GridForm.CreateNumbers( 30, 4 );
        grid.CurrentCell = grid.DataRows[ 0 ].Cells[ "C0" ];

        form.Key( Keys.Down );
        Assert.Same( grid.DataRows[ 1 ], grid.CurrentRow );
        Assert.Same( grid.DataRows[ 1 ].Cells[ "C0" ], grid.CurrentCell );

        form.Key( Keys.Right );
        form.Key( Keys.Right );
        Assert.Same( grid.DataRows[ 1 ].Cells[ "C2" ], grid.CurrentCell );

        form.Key( Keys.Left );
        Assert.Same( grid.DataRows[ 1 ].Cells[ "C1" ], grid.CurrentCell );

        form.Key( Keys.PageDown );
        // PageDown moves by a visible page. The exact row depends on the height, so only "past row
        // 3 and in view" is checked.
        Assert.True( grid.DataRows.IndexOf( ( Xceed.Grid.DataRow )grid.CurrentRow ) > 3 );
        Assert.False( grid.CurrentRow.Bounds.IsEmpty );

        form.Key( Keys.Control | Keys.End );
        Assert.Same( grid.DataRows[ 29 ], grid.CurrentRow );
        // Ctrl+End goes to both the last row and the last column.
        Assert.Same( grid.Columns[ "C3" ], grid.CurrentColumn );
        Assert.False( grid.CurrentRow.Bounds.IsEmpty );

        form.Key( Keys.Control | Keys.Home );
        Assert.Same( grid.DataRows[ 0 ].Cells[ "C0" ], grid.CurrentCell );

        // The element under a point: a header cell, a data cell, a row selector.
        Rectangle header = headers.Cells[ "C2" ].Bounds;
        Assert.Same( headers.Cells[ "C2" ], grid.GetVisualGridElementAtPoint( header.Left + 3, header.Top + 3 ) );
        Rectangle cell = grid.DataRows[ 2 ].Cells[ "C1" ].Bounds;
        Assert.Same( grid.DataRows[ 2 ].Cells[ "C1" ], grid.GetVisualGridElementAtPoint( cell.Left + 3, cell.Top + 3 ) );
        // x = 4 lies in the row selector pane at the grid's left edge.
        Assert.Same( grid.DataRows[ 2 ].RowSelector, grid.GetVisualGridElementAtPoint( 4, cell.Top + 3 ) );

        // A click on a cell makes it current.
        form.Click( GridForm.Center( grid.DataRows[ 3 ].Cells[ "C3" ] ) );
        Assert.Same( grid.DataRows[ 3 ].Cells[ "C3" ], grid.CurrentCell );
      }
    }

    [Fact]
    public void ResizesAndMovesColumnsAndFitsRowHeights()
    {
      using( GridForm form = new GridForm( 500, 250 ) )
      {
        GridControl grid = form.Grid;
        ColumnManagerRow headers = new ColumnManagerRow();
        grid.FixedHeaderRows.Add( headers );
        grid.DataSource = GridForm.CreateProducts();
        Column name = grid.Columns[ "ProductName" ];
        int width = name.Width;

        // Dragging the right edge of a header resizes its column.
        Rectangle bounds = headers.Cells[ "ProductName" ].Bounds;
        // 2 px inside the header's right edge, in the resize zone. The buttonless move comes first
        // so the grid sees the pointer over the edge before the press.
        Point edge = new Point( bounds.Right - 2, bounds.Top + bounds.Height / 2 );
        grid.DoMouseMove( new MouseEventArgs( MouseButtons.None, 0, edge.X, edge.Y, 0 ) );
        grid.DoMouseDown( new MouseEventArgs( MouseButtons.Left, 1, edge.X, edge.Y, 0 ) );
        grid.DoMouseMove( new MouseEventArgs( MouseButtons.Left, 0, edge.X + 40, edge.Y, 0 ) );
        grid.DoMouseUp( new MouseEventArgs( MouseButtons.Left, 1, edge.X + 40, edge.Y, 0 ) );
        // The width grows by the 40 px dragged.
        Assert.Equal( width + 40, name.Width );

        // A header dropped on another moves its column there.
        form.Drop( grid.Columns[ "UnitPrice" ], GridForm.Center( headers.Cells[ "ProductID" ] ), DragDropEffects.Move );
        // UnitPrice takes ProductID's place, and ProductID shifts to index 1.
        Assert.Equal( 0, grid.Columns[ "UnitPrice" ].VisibleIndex );
        Assert.Equal( 1, grid.Columns[ "ProductID" ].VisibleIndex );
        Assert.True( headers.Cells[ "UnitPrice" ].Bounds.Left < headers.Cells[ "ProductID" ].Bounds.Left );

        // A row fitting all its content grows with wrapped text.
        Xceed.Grid.DataRow row = grid.DataRows[ 5 ];
        int oneLine = row.Height;
        // At 60 px the long product name has to wrap.
        grid.Columns[ "ProductName" ].Width = 60;
        row.WordWrap = true;
        row.AutoHeightMode = AutoHeightMode.AllContent;
        Assert.True( row.Height > oneLine );

        // With FitHeightToEditors the fitted height also makes room for the cells' editors.
        Xceed.Grid.DataRow other = grid.DataRows[ 1 ];
        other.AutoHeightMode = AutoHeightMode.Minimum;
        int minimum = other.Height;
        Xceed.Grid.Editors.TextEditor tall = new Xceed.Grid.Editors.TextEditor();
        tall.QueryFittedHeight += delegate( object sender, Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e ) { e.FittedHeight = 40; };
        grid.Columns[ "Category" ].CellEditorManager = tall;
        // Changing the editor alone leaves the height as it was while FitHeightToEditors is off.
        Assert.Equal( minimum, other.Height );
        other.FitHeightToEditors = true;
        // The editor reports a fitted height of 40, so the row grows to at least that.
        Assert.True( other.Height >= 40 );
      }
    }

    /// <summary>
    /// A column running past the grid body is resized from its visible edge; a press and release
    /// there without a move leaves its width as it was.
    /// </summary>
    [Fact]
    public void PressOnTheClippedEdgeOfAColumnKeepsItsWidth()
    {
      using( GridForm form = new GridForm( 300, 200 ) )
      {
        GridControl grid = form.Grid;
        ColumnManagerRow headers = new ColumnManagerRow();
        grid.FixedHeaderRows.Add( headers );
        grid.DataSource = GridForm.CreateProducts();
        Column name = grid.Columns[ "ProductName" ];
        name.Width = 1000;
        form.Paint().Dispose();

        Rectangle bounds = headers.Cells[ "ProductName" ].Bounds;
        // The last pixel column of the grid body. The 1000-px column ends beyond it.
        int clipRight = grid.PaintManager.GridBodyRectangle.Right - 1;
        Assert.True( bounds.Right - 1 > clipRight );

        // Press one pixel inside the clipped edge, on the visible part of the resize zone.
        Point edge = new Point( clipRight - 1, bounds.Top + bounds.Height / 2 );
        grid.DoMouseMove( new MouseEventArgs( MouseButtons.None, 0, edge.X, edge.Y, 0 ) );
        grid.DoMouseDown( new MouseEventArgs( MouseButtons.Left, 1, edge.X, edge.Y, 0 ) );
        grid.DoMouseUp( new MouseEventArgs( MouseButtons.Left, 1, edge.X, edge.Y, 0 ) );
        // Press and release with no move in between must leave the width untouched.
        Assert.Equal( 1000, name.Width );
      }
    }

    [Fact]
    public void HeaderDragLeavesTheMouseToTheNextClick()
    {
      using( GridForm form = new GridForm( 500, 250 ) )
      {
        GridControl grid = form.Grid;
        ColumnManagerRow headers = new ColumnManagerRow();
        grid.FixedHeaderRows.Add( headers );
        grid.DataSource = GridForm.CreateProducts();
        form.Paint().Dispose();

        // A header dragged with the real mouse onto another moves its column there.
        form.DragHeader( headers.Cells[ "UnitPrice" ], headers.Cells[ "ProductID" ] );
        Assert.Equal( 0, grid.Columns[ "UnitPrice" ].VisibleIndex );

        // A second drag straight after it starts, and so does the click after that.
        form.DragHeader( headers.Cells[ "Category" ], headers.Cells[ "UnitPrice" ] );
        // The second drag starts right after the first, so the first one left no mouse state
        // behind.
        Assert.Equal( 0, grid.Columns[ "Category" ].VisibleIndex );
        form.ClickAt( GridForm.Center( grid.DataRows[ 3 ].Cells[ "Category" ] ) );
        // The click that follows is handled as a plain click.
        Assert.Same( grid.DataRows[ 3 ].Cells[ "Category" ], grid.CurrentCell );
      }
    }

    [Fact]
    public void FixedColumnsStayWhileTheOthersScroll()
    {
      using( GridForm form = new GridForm( 300, 200 ) )
      {
        GridControl grid = form.Grid;
        grid.FixedHeaderRows.Add( new ColumnManagerRow() );
        grid.DataSource = GridForm.CreateNumbers( 5, 10 );
        grid.Columns[ "C5" ].Fixed = true;

        // The fixed column comes first, then the splitter, then the scrolling columns.
        Rectangle fixedCell = grid.DataRows[ 0 ].Cells[ "C5" ].Bounds;
        Rectangle first = grid.DataRows[ 0 ].Cells[ "C0" ].Bounds;
        Assert.True( fixedCell.Left < first.Left );
        // The first scrolling column starts exactly where the splitter ends.
        Assert.Equal( fixedCell.Right + grid.FixedColumnSplitter.Width, first.Left );

        grid.FirstVisibleColumn = grid.Columns[ "C4" ];
        // Scrolling horizontally leaves the fixed cell's bounds unchanged.
        Assert.Equal( fixedCell, grid.DataRows[ 0 ].Cells[ "C5" ].Bounds );
        Assert.Equal( first.Left, grid.DataRows[ 0 ].Cells[ "C4" ].Bounds.Left );

        using( Bitmap bitmap = form.Paint() )
        {
          // The splitter is painted with its colour; the row selector pane shows left of the rows.
          Color splitter = bitmap.GetPixel( fixedCell.Right + 1, fixedCell.Top + 3 );
          // One pixel right of the fixed cell lies inside the splitter.
          Assert.Equal( grid.FixedColumnSplitter.BackColor.ToArgb(), splitter.ToArgb() );
          Rectangle selector = grid.DataRows[ 0 ].RowSelector.Bounds;
          Assert.Equal( grid.RowSelectorPane.Width, selector.Width );
          Assert.True( selector.Right <= fixedCell.Left );
        }

        grid.RowSelectorPane.Visible = false;
        // A hidden row selector pane gives every row selector empty bounds.
        Assert.True( grid.DataRows[ 0 ].RowSelector.Bounds.IsEmpty );

        // The splitter's position is the number of fixed columns; moving it fixes the first
        // columns in display order.
        Assert.Equal( 1, grid.FixedColumnSplitter.Position );
        // Position 2 fixes the first two columns in display order: C5, already first, and then C0.
        grid.FixedColumnSplitter.Position = 2;
        Assert.Equal( 2, grid.FixedColumnSplitter.Position );
        Assert.True( grid.Columns[ "C5" ].Fixed );
        Assert.True( grid.Columns[ "C0" ].Fixed );
        Assert.False( grid.Columns[ "C1" ].Fixed );
      }
    }

    [Fact]
    public void AccessibilityTreeNamesRowsAndCells()
    {
      using( GridForm form = new GridForm( 400, 200 ) )
      {
        GridControl grid = form.Grid;
        grid.FixedHeaderRows.Add( new ColumnManagerRow() );
        grid.DataSource = GridForm.CreateProducts();

        AccessibleObject root = grid.AccessibilityObject;
        // At least one child for each of the six data rows.
        Assert.True( root.GetChildCount() >= 6 );

        AccessibleObject rowObject = grid.DataRows[ 1 ].AccessibilityObject;
        Assert.Equal( AccessibleRole.Row, rowObject.Role );
        Assert.False( string.IsNullOrEmpty( rowObject.Name ) );

        AccessibleObject cellObject = grid.DataRows[ 1 ].Cells[ "ProductName" ].AccessibilityObject;
        Assert.Equal( AccessibleRole.Cell, cellObject.Role );
        // A cell's accessible Name is its column's field name; its Value is the cell content.
        Assert.Equal( "ProductName", cellObject.Name );
        Assert.Equal( "Chang", cellObject.Value );
        Assert.Same( rowObject, cellObject.Parent );
      }
    }
  }
}
