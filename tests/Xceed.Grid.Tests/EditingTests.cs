/*
 * Exercises cell editing on a grid shown in a real form. Each test binds the Products table from
 * GridForm, puts a cell in edit, drives the editor control that the root grid's editor manager has
 * focused, and then checks the cell, the row and the table. A cell's committed value reaches the
 * table only when the row's edit ends, so the tests pair LeaveEdit with EndEdit or CancelEdit. The
 * key-driven test sends real X input through GridForm.Input and reads back screen pixels.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class EditingTests
  {
    /// <summary>
    /// Only meaningful while a cell is in edit; each caller's cast states the control type that the
    /// column's editor manager is expected to give.
    /// </summary>
    private static Control EditorControl( GridControl grid )
    {
      return grid.RootGrid.CellEditorManagerCore.FocusedEditor.Control;
    }

    /// <summary>
    /// The pixels a control shows on the screen.
    /// </summary>
    private static Color[] ScreenPixels( Control control )
    {
      // Screen coordinates are needed because CopyFromScreen reads the screen itself, so anything
      // covering the control would be captured instead of it.
      Rectangle bounds = control.RectangleToScreen( control.ClientRectangle );

      using( Bitmap bitmap = new Bitmap( bounds.Width, bounds.Height ) )
      {
        using( Graphics graphics = Graphics.FromImage( bitmap ) )
          graphics.CopyFromScreen( bounds.Location, Point.Empty, bounds.Size );

        // Pixels are stored row by row: index i is x = i % width, y = i / width, so with a width
        // of 100, index 250 is the pixel at (50, 2).
        Color[] pixels = new Color[ bitmap.Width * bitmap.Height ];

        for( int i = 0; i < pixels.Length; i++ )
          pixels[ i ] = bitmap.GetPixel( i % bitmap.Width, i / bitmap.Width );

        return pixels;
      }
    }

    [Fact]
    public void EditsCellsWithTextNumericDateAndCheckBoxEditors()
    {
      using( GridForm form = new GridForm( 600, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = GridForm.CreateProducts();
        table.Columns.Add( "Received", typeof( DateTime ) );
        table.Columns.Add( "Discontinued", typeof( bool ) );
        table.Rows[ 0 ][ "Received" ] = new DateTime( 2020, 1, 2 );
        table.Rows[ 0 ][ "Discontinued" ] = false;
        grid.DataSource = table;
        Xceed.Grid.DataRow row = grid.DataRows[ 0 ];

        // These editor managers come from the bound column types: string gets a text editor,
        // decimal a numeric editor and bool a check box.
        Assert.IsType<TextEditor>( grid.Columns[ "ProductName" ].CellEditorManager );
        Assert.IsType<NumericEditor>( grid.Columns[ "UnitPrice" ].CellEditorManager );
        Assert.IsType<CheckBoxEditor>( grid.Columns[ "Discontinued" ].CellEditorManager );

        // Text: the editor shows the value; committing puts the typed text in the cell, then in
        // the table when the row's edit ends.
        Cell name = row.Cells[ "ProductName" ];
        name.EnterEdit();
        Assert.True( name.IsBeingEdited );
        Assert.True( row.IsBeingEdited );
        WinTextBox textBox = ( WinTextBox )EditorControl( grid );
        Assert.Equal( "Chai", textBox.Text );
        textBox.Text = "Chai tea";
        name.LeaveEdit( true );
        Assert.Equal( "Chai tea", name.Value );
        Assert.Equal( "Chai", table.Rows[ 0 ][ "ProductName" ] );
        row.EndEdit();
        Assert.Equal( "Chai tea", table.Rows[ 0 ][ "ProductName" ] );

        // Cancelling leaves the cell as it was.
        name.EnterEdit();
        ( ( WinTextBox )EditorControl( grid ) ).Text = "Other";
        name.LeaveEdit( false );
        // The cell was left without committing, and the row's edit is then cancelled, so the name
        // goes back to the value the last EndEdit stored.
        row.CancelEdit();
        Assert.Equal( "Chai tea", name.Value );

        // Numeric.
        Cell price = row.Cells[ "UnitPrice" ];
        price.EnterEdit();
        WinNumericTextBox numeric = ( WinNumericTextBox )EditorControl( grid );
        numeric.Value = 12.5m;
        price.LeaveEdit( true );
        row.EndEdit();
        Assert.Equal( 12.5m, table.Rows[ 0 ][ "UnitPrice" ] );

        // Date.
        Cell received = row.Cells[ "Received" ];
        received.EnterEdit();
        GridDateTimePicker picker = ( GridDateTimePicker )EditorControl( grid );
        // Only the date part is compared, so any time part the picker keeps does not affect the
        // check.
        Assert.Equal( new DateTime( 2020, 1, 2 ), picker.Value.Date );
        picker.Value = new DateTime( 2021, 3, 4 );
        received.LeaveEdit( true );
        row.EndEdit();
        Assert.Equal( new DateTime( 2021, 3, 4 ), ( ( DateTime )table.Rows[ 0 ][ "Received" ] ).Date );

        // Check box.
        Cell discontinued = row.Cells[ "Discontinued" ];
        discontinued.EnterEdit();
        WinCheckBox checkBox = ( WinCheckBox )EditorControl( grid );
        checkBox.Checked = true;
        discontinued.LeaveEdit( true );
        row.EndEdit();
        Assert.Equal( true, table.Rows[ 0 ][ "Discontinued" ] );

        // A read-only cell cannot be edited.
        grid.Columns[ "ProductID" ].ReadOnly = true;
        // A read-only column refuses EnterEdit with an exception.
        Assert.Throws<InvalidOperationException>( () => row.Cells[ "ProductID" ].EnterEdit() );
      }
    }

    [Fact]
    public void KeysStartAndEndEditsInTextNumericComboAndDateEditors()
    {
      using( GridForm form = new GridForm( 600, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = GridForm.CreateProducts();
        table.Columns.Add( "Received", typeof( DateTime ) );
        table.Rows[ 1 ][ "Received" ] = new DateTime( 2020, 1, 2 );
        grid.DataSource = table;
        DataTable categories = new DataTable( "Categories" );
        categories.Columns.Add( "CategoryName", typeof( string ) );
        categories.Rows.Add( "Beverages" );
        categories.Rows.Add( "Produce" );
        // The combo lists the rows of the categories table through its CategoryName column, with
        // an empty string as the data member.
        grid.Columns[ "Category" ].CellEditorManager = new ComboBoxEditor( categories, string.Empty, "CategoryName" );
        // Activation gives this form the keyboard focus, so the keys xdotool sends reach the grid.
        form.Form.Activate();
        Xceed.Grid.DataRow row = grid.DataRows[ 1 ];

        // F2 and Enter open the current cell's editor; Enter ends the edit.
        Cell name = row.Cells[ "ProductName" ];
        // The real click makes this cell the current one before any key is sent.
        form.ClickAt( GridForm.Center( name ) );
        form.Input( "key F2" );
        Assert.True( name.IsBeingEdited );
        form.Input( "type X" );
        // The editor of the selected row shows the typed text in the row's colours: light text
        // on the selection colour.
        Assert.True( row.IsSelected );
        WinTextBox textBox = ( WinTextBox )EditorControl( grid );
        Color[] shown = EditingTests.ScreenPixels( textBox.TextBoxArea );
        // With 1,000 pixels, for example, more than 500 must equal the box's back colour; the
        // pixel check below then requires light text somewhere in the box.
        Assert.True( Array.FindAll( shown, c => c.ToArgb() == textBox.BackColor.ToArgb() ).Length > shown.Length / 2, "the editor shows no selection colour" );
        Assert.Contains( shown, c => c.GetBrightness() > 0.9f );
        form.Input( "key Return" );
        Assert.False( name.IsBeingEdited );
        // Row 1's name was "Chang"; F2 keeps the existing text and X is added to its end.
        Assert.Equal( "ChangX", name.Value );
        // Enter on a cell that is not in edit opens its editor, Escape then cancels that edit, and
        // typing afterwards opens a new edit whose text is only what was typed.
        form.Input( "key Return" );
        Assert.True( name.IsBeingEdited );
        form.Input( "key Escape" );
        Assert.False( name.IsBeingEdited );
        form.Input( "type Tea" );
        form.Input( "key Return" );
        Assert.Equal( "Tea", name.Value );

        // A typed character opens the editor and is its first one.
        Cell price = row.Cells[ "UnitPrice" ];
        form.ClickAt( GridForm.Center( price ) );
        // The typed digits replace the old price of 19 instead of being added to it, which gives
        // exactly 42.
        form.Input( "type 42" );
        Assert.True( price.IsBeingEdited );
        form.Input( "key Return" );
        Assert.False( price.IsBeingEdited );
        Assert.Equal( 42m, price.Value );

        Cell category = row.Cells[ "Category" ];
        form.ClickAt( GridForm.Center( category ) );
        form.Input( "type Produce" );
        Assert.True( category.IsBeingEdited );
        form.Input( "key Return" );
        Assert.False( category.IsBeingEdited );
        Assert.Equal( "Produce", category.Value );

        // The date editor shows and takes a short date (Mono's picker moves between its parts with the arrow keys only).
        Cell received = row.Cells[ "Received" ];
        form.ClickAt( GridForm.Center( received ) );
        // Space opens the date editor on the current cell.
        form.Input( "key space" );
        Assert.True( received.IsBeingEdited );
        // Both the first and second parts are typed as 07, so the expected date holds whether the
        // culture puts month or day first.
        foreach( string keys in new string[] { "key Right", "type 07", "key Right", "type 07", "key Right", "type 2022", "key Return" } )
          form.Input( keys );
        Assert.Equal( new DateTime( 2022, 7, 7 ), received.Value );
      }
    }

    [Fact]
    public void ValidatingHandlerReceivesTheFailedControlValidation()
    {
      using( GridForm form = new GridForm( 600, 300 ) )
      {
        GridControl grid = form.Grid;
        grid.DataSource = GridForm.CreateProducts();
        Cell name = grid.DataRows[ 0 ].Cells[ "ProductName" ];
        // Starting at true means the false asserted below can only come from the handler.
        bool received = true;
        name.CellEditorManager.Validating += ( sender, e ) => received = e.Valid;
        name.EnterEdit();
        Control control = EditorControl( grid );
        // The control's own Validating handler cancels, so validation of the typed value fails.
        control.Validating += ( sender, e ) => e.Cancel = true;
        control.Text = "Bad";

        // The control refuses its value and the handler leaves the answer as it is: the cell keeps its value.
        Assert.Throws<GridValidationException>( () => name.LeaveEdit( true ) );
        Assert.False( received );
        Assert.Equal( "Chai", name.Value );
      }
    }
}
}
