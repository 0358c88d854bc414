extern alias Validation;

using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;
using ValidationConfig = Validation::Xceed.Grid.Samples.Validation.ValidationConfig;

namespace Xceed.Grid.Samples.Tests
{
  public class ValidationTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( Validation::Xceed.Grid.Samples.MainEntry ) );
    }

    // Manual level: "Data rows" checks each column's criterion and flags exactly the seeded
    // faults (4-digit product ID, weight above 20, quantity above inventory); a value made valid
    // loses its mark at the next check.
    [Fact]
    public void Validation_ManualLevel_FlagsTheInvalidCellsOfEachRow()
    {
      Harness.Unlock();
      Control demo = Validation::Xceed.Grid.Samples.DemoStarter.GetDemoControl( null );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Label hint = Harness.Find<Label>( demo, "lblHint" );
        WinButton dataRows = Harness.Find<WinButton>( demo, "btnAllDataRows" );
        Assert.False( dataRows.Enabled );

        ValidationTests.SelectManualLevel( demo );
        Assert.True( dataRows.Enabled );
        dataRows.PerformClick();
        Harness.Pump();

        Assert.Contains( "some fields were invalid", hint.Text );
        Assert.Equal( new string[] { "", "", "", "Weight" }, ValidationTests.Errors( grid.DataRows[ 0 ] ) );
        Assert.Equal( new string[] { "ProductNumber", "", "", "" }, ValidationTests.Errors( grid.DataRows[ 1 ] ) );
        Assert.Equal( new string[] { "", "Quantity", "", "" }, ValidationTests.Errors( grid.DataRows[ 2 ] ) );
        Assert.Contains( "Inventory", grid.DataRows[ 2 ].Cells[ "Quantity" ].ErrorDescription );

        grid.DataRows[ 1 ].Cells[ "ProductNumber" ].Value = "12345";
        grid.DataRows[ 0 ].Cells[ "Weight" ].Value = "20";
        grid.DataRows[ 2 ].Cells[ "Inventory" ].Value = "300";
        dataRows.PerformClick();
        Harness.Pump();

        Assert.Contains( "all fields were valid", hint.Text );

        for( int i = 0; i < 3; i++ )
          Assert.Equal( new string[] { "", "", "", "" }, ValidationTests.Errors( grid.DataRows[ i ] ) );

        // "All grid" leaves the idle insertion row out; "Insertion row" flags its empty required cells.
        Harness.Find<WinButton>( demo, "btnAllGrid" ).PerformClick();
        Assert.Contains( "all fields were valid", hint.Text );
        InsertionRow insertion = ( InsertionRow )grid.FooterRows[ 0 ];
        Assert.Equal( new string[] { "", "", "", "" }, ValidationTests.Errors( insertion ) );

        Harness.Find<WinButton>( demo, "btnInsertionRow" ).PerformClick();
        Assert.Contains( "some fields were invalid", hint.Text );
        Assert.Equal( new string[] { "ProductNumber", "Quantity", "Inventory", "Weight" }, ValidationTests.Errors( insertion ) );
      }
    }

    // Automatic level: ending the insertion row's edit checks every cell and keeps the row in
    // edit while one fails; once all pass the row is added.
    [Fact]
    public void Validation_AutomaticLevel_KeepsAnInvalidInsertionRowInEdit()
    {
      Harness.Unlock();
      Control demo = Validation::Xceed.Grid.Samples.DemoStarter.GetDemoControl( null );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        InsertionRow insertion = ( InsertionRow )grid.FooterRows[ 0 ];

        insertion.Cells[ "ProductNumber" ].Value = "123";
        insertion.Cells[ "Quantity" ].Value = "5";
        insertion.Cells[ "Inventory" ].Value = "4";
        insertion.Cells[ "Weight" ].Value = "-1";
        Assert.True( insertion.IsBeingEdited );
        insertion.EndEdit();
        Harness.Pump();

        Assert.True( insertion.IsBeingEdited );
        Assert.Equal( 3, grid.DataRows.Count );
        Assert.Equal( new string[] { "ProductNumber", "Quantity", "", "" }, ValidationTests.Errors( insertion ) );

        insertion.Cells[ "ProductNumber" ].Value = "12345";
        insertion.Cells[ "Inventory" ].Value = "10";
        insertion.Cells[ "Weight" ].Value = "2";
        insertion.EndEdit();
        Harness.Pump();

        Assert.False( insertion.IsBeingEdited );
        Assert.Equal( 4, grid.DataRows.Count );
        Assert.Equal( "12345", grid.DataRows[ 3 ].Cells[ "ProductNumber" ].Value );
        Assert.Equal( "2", grid.DataRows[ 3 ].Cells[ "Weight" ].Value );
      }
    }

    // Automatic level: leaving a cell's editor checks its value (the criterion set on the
    // template cell follows the data cells made from it).
    [Fact]
    public void Validation_AutomaticLevel_ChecksACellWhenItsEditIsLeft()
    {
      Harness.Unlock();
      Control demo = Validation::Xceed.Grid.Samples.DemoStarter.GetDemoControl( null );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Cell weight = grid.DataRows[ 1 ].Cells[ "Weight" ];
        Assert.Equal( "", weight.ErrorDescription );

        ValidationTests.ClickInto( grid, weight );
        Assert.True( weight.IsBeingEdited );
        Harness.Input( "key", "End", "BackSpace", "BackSpace" );
        Harness.Input( "type", "50" );
        Assert.Equal( "", weight.ErrorDescription );

        // Clicking another cell leaves the edit.
        ValidationTests.ClickInto( grid, grid.DataRows[ 0 ].Cells[ "ProductNumber" ] );
        Assert.False( weight.IsBeingEdited );
        Assert.Equal( "50", weight.Value );
        Assert.Contains( "Weight Criterion", weight.ErrorDescription );
      }
    }

    // Apply rebuilds the criteria from the set-up lines; an entry that cannot build a criterion
    // (a constant that is no number) keeps the previous ones.
    [Fact]
    public void Validation_ApplyTakesTheCriteriaFromTheSetUpLines()
    {
      Harness.Unlock();
      Control demo = Validation::Xceed.Grid.Samples.DemoStarter.GetDemoControl( null );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        ValidationConfig weightLine = Harness.Find<ValidationConfig>( demo, "validationWeight" );
        TextBox constant = Harness.Find<TextBox>( weightLine, "txtArgument" );
        WinButton dataRows = Harness.Find<WinButton>( demo, "btnAllDataRows" );
        Assert.Equal( "20", constant.Text );
        Assert.Contains( "less than or equal to 20", weightLine.SuggestionText );

        constant.Text = "many";
        Assert.False( weightLine.EntriesAreValid );
        ValidationTests.SelectManualLevel( demo );
        Assert.False( dataRows.Enabled );

        constant.Text = "150";
        ValidationTests.SelectManualLevel( demo );
        Assert.True( dataRows.Enabled );
        dataRows.PerformClick();
        Harness.Pump();

        Assert.Equal( "", grid.DataRows[ 0 ].Cells[ "Weight" ].ErrorDescription );
        Assert.Equal( new string[] { "ProductNumber", "", "", "" }, ValidationTests.Errors( grid.DataRows[ 1 ] ) );
      }
    }

    private static void ClickInto( GridControl grid, Cell cell )
    {
      Rectangle bounds = cell.Bounds;
      Harness.MoveTo( grid, new Point( bounds.X + bounds.Width / 2, bounds.Y + Math.Min( bounds.Height / 2, 10 ) ) );
      Harness.Input( "click", 1 );
    }

    private static void SelectManualLevel( Control demo )
    {
      Harness.Find<WinComboBox>( demo, "cbxValidationLevel" ).SelectedIndex = 1;
      Harness.Find<WinButton>( demo, "btnSave" ).PerformClick();
      Harness.Pump();
    }

    // The field name of each cell in error, "" for the others.
    private static string[] Errors( CellRow row )
    {
      string[] errors = new string[ row.Cells.Count ];

      for( int i = 0; i < errors.Length; i++ )
        errors[ i ] = ( row.Cells[ i ].ErrorDescription.Length > 0 ) ? row.Cells[ i ].FieldName : "";

      return errors;
    }
  }
}
