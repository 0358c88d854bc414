/*
 * Tests Xceed.Grid's combo box editor and viewer and its image cells against an in-memory
 * categories table whose rows carry solid-colour bitmaps. Each test builds its own GridForm in a
 * using block, binds a DataTable, attaches an editor or viewer, then checks values in the bound
 * table, texts returned by the viewer, or pixels of a painted snapshot. CreateCategories supplies
 * the lookup rows, and Count measures how much of a cell's area shows a given colour.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class ComboAndImageEditorTests
  {
    /// <summary>
    /// Three rows with CategoryID 1 to 3, the names Beverages, Condiments and Produce, and a 16x16
    /// picture cleared to red, lime and blue in that order; the IDs are what viewers match values
    /// against, the colours what Count looks for.
    /// </summary>
    private static DataTable CreateCategories()
    {
      DataTable table = new DataTable( "Categories" );
      table.Columns.Add( "CategoryID", typeof( int ) );
      table.Columns.Add( "CategoryName", typeof( string ) );
      table.Columns.Add( "Picture", typeof( Image ) );

      // Colours and names pair by index, and the loop runs over names, so both arrays must keep
      // the same length.
      Color[] colors = new Color[] { Color.Red, Color.Lime, Color.Blue };
      string[] names = new string[] { "Beverages", "Condiments", "Produce" };

      for( int i = 0; i < names.Length; i++ )
      {
        Bitmap picture = new Bitmap( 16, 16 );

        using( Graphics graphics = Graphics.FromImage( picture ) )
          graphics.Clear( colors[ i ] );

        table.Rows.Add( i + 1, names[ i ], picture );
      }

      return table;
    }

    /// <summary>
    /// Counts the pixels in area for which match is true, clipping the area to the bitmap first; an
    /// area wholly outside the bitmap yields 0, and an area with Left -5 and Right 20 is scanned
    /// for x from 0 to 19.
    /// </summary>
    private static int Count( Bitmap bitmap, Rectangle area, Func<Color, bool> match )
    {
      int count = 0;

      for( int x = Math.Max( 0, area.Left ); x < Math.Min( bitmap.Width, area.Right ); x++ )
        for( int y = Math.Max( 0, area.Top ); y < Math.Min( bitmap.Height, area.Bottom ); y++ )
          if( match( bitmap.GetPixel( x, y ) ) )
            count++;

      return count;
    }

    [Fact]
    public void ComboEditorPicksFromItsDropDownAndCancelKeepsTheValue()
    {
      using( GridForm form = new GridForm( 600, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = GridForm.CreateProducts();
        grid.DataSource = table;
        // The value member is CategoryName, so the cell and the bound table store the category
        // name itself, as the asserts on "Produce" and "Beverages" show.
        grid.Columns[ "Category" ].CellEditorManager = new ComboBoxEditor( CreateCategories(), string.Empty, "CategoryName", "%CategoryName%" );

        // Drop down, pick the third item: the value lands in the bound table.
        Xceed.Grid.DataRow row = grid.DataRows[ 0 ];
        Cell category = row.Cells[ "Category" ];
        category.EnterEdit();
        // The editor control is reached through the root grid's focused editor, which is only set
        // while a cell is in edit.
        WinComboBox combo = Assert.IsType<WinComboBox>( grid.RootGrid.CellEditorManagerCore.FocusedEditor.Control );
        Assert.Equal( "Beverages", combo.SelectedValue );
        combo.DroppedDown = true;
        // Pumping messages lets the drop-down actually open before its rows are used.
        form.DoEvents();
        Assert.True( combo.DroppedDown );
        // Making the drop-down's row 2 current and then closing it turns that item, Produce, into
        // the combo's selection.
        combo.DropDownControl.CurrentRow = combo.DropDownControl.DataRows[ 2 ];
        combo.DroppedDown = false;
        Assert.Equal( "Produce", combo.SelectedValue );
        Assert.Equal( "Produce", combo.Text );
        // LeaveEdit(true) commits the editor's value to the cell; the table is read only after
        // row.EndEdit.
        category.LeaveEdit( true );
        row.EndEdit();
        Assert.Equal( "Produce", table.Rows[ 0 ][ "Category" ] );

        // A pick left without committing keeps the old value.
        Xceed.Grid.DataRow second = grid.DataRows[ 1 ];
        Cell secondCategory = second.Cells[ "Category" ];
        secondCategory.EnterEdit();
        combo = ( WinComboBox )grid.RootGrid.CellEditorManagerCore.FocusedEditor.Control;
        Assert.Equal( "Beverages", combo.SelectedValue );
        combo.SelectedValue = "Condiments";
        // LeaveEdit(false) discards the pick, so both the table and the cell keep Beverages.
        secondCategory.LeaveEdit( false );
        second.EndEdit();
        Assert.Equal( "Beverages", table.Rows[ 1 ][ "Category" ] );
        Assert.Equal( "Beverages", secondCategory.Value );

        // With an image member, the item's image takes a band of ImageSize (plus the editor's
        // one-pixel image padding) beside the text.
        grid.Columns[ "ProductID" ].CellEditorManager = new ComboBoxEditor( CreateCategories(), string.Empty, "CategoryID", "Picture", ImagePosition.Left, new Size( 16, 16 ), "%CategoryName%" );
        Cell id = grid.DataRows[ 2 ].Cells[ "ProductID" ];
        id.EnterEdit();
        combo = ( WinComboBox )grid.RootGrid.CellEditorManagerCore.FocusedEditor.Control;
        Assert.Equal( "Produce", combo.Text );
        int textWidth = combo.TextBoxArea.ClientSize.Width;
        combo.ImagePosition = ImagePosition.None;
        form.DoEvents();
        // The image band is the 16-pixel ImageSize plus one pixel of padding, so removing the
        // image widens the text area by 17.
        Assert.Equal( textWidth + 17, combo.TextBoxArea.ClientSize.Width );
        id.LeaveEdit( false );
      }
    }

    [Fact]
    public void ComboViewerShowsTheDisplayMemberAndImageOfAValue()
    {
      using( GridForm form = new GridForm( 600, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = new DataTable( "Products" );
        table.Columns.Add( "ProductName", typeof( string ) );
        table.Columns.Add( "CategoryID", typeof( int ) );
        table.Rows.Add( "Chai", 1 );
        table.Rows.Add( "Aniseed Syrup", 2 );
        table.Rows.Add( "Dried Pears", 7 );
        grid.DataSource = table;

        // CategoryID is the value member and ImageArea.Left puts each item's picture on the cell's
        // left side.
        ComboBoxViewer viewer = new ComboBoxViewer( CreateCategories(), string.Empty, "CategoryID", "Picture", ImageArea.Left, new Size( 16, 16 ), "%CategoryName%" );
        Column column = grid.Columns[ "CategoryID" ];
        column.CellViewerManager = viewer;
        column.Width = 140;

        // The value 2 is shown as its item's CategoryName; a value no item holds shows no text.
        Cell second = grid.DataRows[ 1 ].Cells[ "CategoryID" ];
        Assert.Equal( "Condiments", viewer.GetText( second.Value, second ) );
        Cell third = grid.DataRows[ 2 ].Cells[ "CategoryID" ];
        // The value 7 matches none of the IDs 1 to 3, so the viewer returns an empty string.
        Assert.Equal( string.Empty, viewer.GetText( third.Value, third ) );

        // The item's picture is painted on the left of the cell: red for Beverages, green for
        // Condiments.
        using( Bitmap bitmap = form.Paint() )
        {
          Rectangle first = grid.DataRows[ 0 ].Cells[ "CategoryID" ].Bounds;
          // More than 50 of a 16x16 picture's 256 pixels must show, leaving room for borders and
          // clipping; the first row's value 1 gives the red Beverages picture.
          Assert.True( Count( bitmap, first, c => c.R > 200 && c.G < 50 && c.B < 50 ) > 50 );
          Assert.True( Count( bitmap, second.Bounds, c => c.G > 200 && c.R < 50 && c.B < 50 ) > 50 );
          // The third row has no matching item, so no green picture may appear in its cell.
          Assert.Equal( 0, Count( bitmap, third.Bounds, c => c.G > 200 && c.R < 50 && c.B < 50 ) );
        }
      }
    }

    [Fact]
    public void ComboViewerForgetsTheTextsOfAResetValueMember()
    {
      using( GridForm form = new GridForm( 600, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = new DataTable( "Products" );
        table.Columns.Add( "CategoryID", typeof( int ) );
        table.Rows.Add( 2 );
        grid.DataSource = table;

        ComboBoxViewer viewer = new ComboBoxViewer( CreateCategories(), string.Empty, "CategoryID", "Picture", ImageArea.Left, new Size( 16, 16 ), "%CategoryName%" );
        grid.Columns[ "CategoryID" ].CellViewerManager = viewer;
        Cell cell = grid.DataRows[ 0 ].Cells[ "CategoryID" ];
        Assert.Equal( "Condiments", viewer.GetText( cell.Value, cell ) );

        // Without a value member no item matches the value any more.
        viewer.ResetValueMember();
        Assert.Equal( string.Empty, viewer.ValueMember );
        Assert.Equal( string.Empty, viewer.GetText( cell.Value, cell ) );
      }
    }

    [Fact]
    public void ComboViewerKeepsTheFirstOfRowsSharingAValue()
    {
      using( GridForm form = new GridForm( 600, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = new DataTable( "Products" );
        table.Columns.Add( "CategoryID", typeof( int ) );
        table.Rows.Add( 2 );
        table.Rows.Add( 4 );
        grid.DataSource = table;

        DataTable categories = CreateCategories();
        ComboBoxViewer viewer = new ComboBoxViewer( categories, string.Empty, "CategoryID", "Picture", ImageArea.Left, new Size( 16, 16 ), "%CategoryName%" );
        grid.Columns[ "CategoryID" ].CellViewerManager = viewer;

        // Items added after a second item with the value 2 and two items without a value are
        // still found.
        categories.Rows.Add( 2, "Seafood", null );
        categories.Rows.Add( null, "None", null );
        categories.Rows.Add( null, "Nothing", null );
        categories.Rows.Add( 4, "Grains", null );
        Cell first = grid.DataRows[ 0 ].Cells[ "CategoryID" ];
        Assert.Equal( "Condiments", viewer.GetText( first.Value, first ) );
        Cell second = grid.DataRows[ 1 ].Cells[ "CategoryID" ];
        Assert.Equal( "Grains", viewer.GetText( second.Value, second ) );
      }
    }

    [Fact]
    public void ImageCellsHaveTheImageViewerAndNoTextEditor()
    {
      using( GridForm form = new GridForm( 400, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = CreateCategories();
        grid.DataSource = table;
        Column picture = grid.Columns[ "Picture" ];
        picture.Width = 40;

        // An image column is shown by the image viewer and gets no editor, so it cannot be
        // edited in place; a new image set on the cell lands in the table and is painted.
        Assert.IsType<ImageViewer>( picture.CellViewerManager );
        Assert.Null( picture.CellEditorManager );

        Xceed.Grid.DataRow row = grid.DataRows[ 0 ];
        Cell cell = row.Cells[ "Picture" ];
        // With no editor, entering edit throws InvalidOperationException and no editor becomes
        // focused.
        Assert.Throws<InvalidOperationException>( () => cell.EnterEdit() );
        Assert.Null( grid.RootGrid.CellEditorManagerCore.FocusedEditor );

        Bitmap blue = new Bitmap( 16, 16 );

        using( Graphics graphics = Graphics.FromImage( blue ) )
          graphics.Clear( Color.Blue );

        cell.Value = blue;
        row.EndEdit();
        // Assert.Same shows the table holds the very bitmap instance set on the cell.
        Assert.Same( blue, table.Rows[ 0 ][ "Picture" ] );

        using( Bitmap bitmap = form.Paint() )
        {
          // The new blue picture is painted and none of the original red one remains in the cell.
          Assert.True( Count( bitmap, cell.Bounds, c => c.B > 200 && c.R < 50 && c.G < 50 ) > 50 );
          Assert.Equal( 0, Count( bitmap, cell.Bounds, c => c.R > 200 && c.G < 50 && c.B < 50 ) );
        }
      }
    }
  }
}
