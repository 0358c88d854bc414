extern alias RichCellEditors;

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class RichCellEditorsTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( RichCellEditors::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void RichCellEditors_ShowsOneRowPerEditorKind()
    {
      Harness.Unlock();
      Control demo = RichCellEditors::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        List<string> descriptions = new List<string>();

        foreach( DataRow row in grid.DataRows )
        {
          // Spacer rows have no description and are skipped, so only the editor rows are listed.
          if( row.Cells[ "Description" ].Value != null )
            descriptions.Add( ( string )row.Cells[ "Description" ].Value );
        }

        Assert.Equal( new string[] {
          "Simple Textbox", "Masked Textbox",
          "Simple NumericBox", "Calculator NumericBox", "InLine Calculator NumericBox",
          "Simple Combobox", "Auto-completing Combobox", "Multicolumn Combobox", "Complex Combobox",
          "Date Picker", "CheckBox", "Image",
          "Memo", "Numeric Up-Down",
          "Option picker", "Track bar", "Progress bar",
          "Calculator", "GridControl" }, descriptions.ToArray() );

        // One spacer row between the seven sections.
        Assert.Equal( descriptions.Count + 6, grid.DataRows.Count );

        // The Image row holds the picture as its raw bytes.
        Assert.IsType<byte[]>( RowOf( grid, "Image" ).Cells[ "Editors" ].Value );

        // The complex combo shows the employee's photo beside the name.
        Cell complex = RowOf( grid, "Complex Combobox" ).Cells[ "Editors" ];
        Assert.Equal( ImageArea.BeforeText, complex.CellViewerManager.ImageArea );
        // The image is looked up from the cell's value, which is the selected employee.
        Assert.NotNull( complex.CellViewerManager.GetImage( complex.Value ) );
      }
    }

    // The auto-completing combo completes the typed letters with the first last name starting
    // with them and keeps the completed part selected.
    [Fact]
    public void RichCellEditors_AutoCompletingComboCompletesTheTypedName()
    {
      Harness.Unlock();
      Control demo = RichCellEditors::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Cell cell = RowOf( grid, "Auto-completing Combobox" ).Cells[ "Editors" ];
        // The cell holds the key of the name, not the name itself.
        Assert.Equal( 4, cell.Value );

        ClickInto( grid, cell );
        WinComboBox combo = Assert.IsAssignableFrom<WinComboBox>( cell.CellEditorControl );
        Harness.Input( "type", "K" );

        Assert.Equal( "Keller", combo.TextBoxArea.Text );
        // "Keller" has 6 letters. The 1 typed letter is kept and the 5 completed letters are
        // selected.
        Assert.Equal( 1, combo.TextBoxArea.SelectionStart );
        Assert.Equal( 5, combo.TextBoxArea.SelectionLength );

        // "Ke" still fits Keller; no name starts with "Kex" and the editor takes no free text.
        Harness.Input( "type", "ex" );
        Assert.Equal( "Keller", combo.TextBoxArea.Text );
        // Two letters are kept and 4 are selected, which adds up to 6. The rejected "x" leaves the
        // text unchanged.
        Assert.Equal( 2, combo.TextBoxArea.SelectionStart );
        Assert.Equal( 4, combo.TextBoxArea.SelectionLength );

        // Backspace searches with one letter less; with none left, the first name is shown.
        Harness.Input( "key", "BackSpace" );
        // One backspace takes the kept part back to the single letter "K".
        Assert.Equal( 1, combo.TextBoxArea.SelectionStart );
        Harness.Input( "key", "BackSpace" );
        // With no letters left, the first name in the list is shown and nothing is kept.
        Assert.Equal( "Jansen", combo.TextBoxArea.Text );
        Assert.Equal( 0, combo.TextBoxArea.SelectionStart );

        Harness.Input( "type", "No" );
        Assert.Equal( "Novak", combo.TextBoxArea.Text );
        cell.LeaveEdit( true );
        // Committing "Novak" stores its key, 5.
        Assert.Equal( 5, cell.Value );
      }
    }

    // Numbers, a check box, the in-line calculator box and the calculator edited through their
    // editors.
    [Fact]
    public void RichCellEditors_EditsNumericCheckAndCalculatorCells()
    {
      Harness.Unlock();
      Control demo = RichCellEditors::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );

        Cell numeric = RowOf( grid, "Simple NumericBox" ).Cells[ "Editors" ];
        ClickInto( grid, numeric );
        Harness.Input( "type", "12.5" );
        numeric.LeaveEdit( true );
        // The typed text replaces the cell's value instead of being appended to it.
        Assert.Equal( 12.5, Convert.ToDouble( numeric.Value ) );

        // In-line calculator: the operators typed in the box are computed.
        Cell inLine = RowOf( grid, "InLine Calculator NumericBox" ).Cells[ "Editors" ];
        ClickInto( grid, inLine );
        Assert.Equal( NumericInputModes.InLineCalculator, ( ( WinNumericTextBox )inLine.CellEditorControl ).InputMode );
        // "*7=" multiplies the cell's value by 7; 42 means the cell held 6.
        Harness.Input( "type", "*7=" );
        inLine.LeaveEdit( true );
        Assert.Equal( 42.0, Convert.ToDouble( inLine.Value ) );

        Cell check = RowOf( grid, "CheckBox" ).Cells[ "Editors" ];
        Assert.Equal( true, check.Value );
        ClickInto( grid, check );
        // Space toggles the check box, from true to false.
        Harness.Input( "key", "space" );
        check.LeaveEdit( true );
        Harness.Pump();
        Assert.Equal( false, check.Value );

        Cell calculator = RowOf( grid, "Calculator" ).Cells[ "Editors" ];
        ClickInto( grid, calculator );
        Assert.IsType<WinCalculator>( calculator.CellEditorControl );
        // "*2=" doubles the value; 51.5 means the calculator started at 25.75.
        Harness.Input( "type", "*2=" );
        calculator.LeaveEdit( true );
        Harness.Pump();
        Assert.Equal( 51.5, calculator.Value );
      }
    }

    /// <summary>
    /// Throws ArgumentException when no row has that description.
    /// </summary>
    private static DataRow RowOf( GridControl grid, string description )
    {
      foreach( DataRow row in grid.DataRows )
      {
        if( object.Equals( row.Cells[ "Description" ].Value, description ) )
          return row;
      }

      throw new ArgumentException( description + " not found" );
    }

    private static void ClickInto( GridControl grid, Cell cell )
    {
      // Rows out of view have empty bounds, so the row is brought into view and pumped before
      // Bounds is read.
      cell.ParentRow.BringIntoView();
      Harness.Pump();
      Rectangle bounds = cell.Bounds;
      // The click lands at most 10 pixels below the cell's top. For tall cells such as the memo or
      // the grid, it hits the first line instead of the middle.
      Harness.MoveTo( grid, new Point( bounds.X + bounds.Width / 2, bounds.Y + Math.Min( bounds.Height / 2, 10 ) ) );
      Harness.Input( "click", 1 );
      // Every editor used with this helper must start editing on a single click.
      Assert.True( cell.IsBeingEdited );
    }
  }
}
