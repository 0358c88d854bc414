extern alias DataBinding;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid.Editors;
using Xunit;
using Composers = DataBinding::Xceed.Grid.Samples.ComposersBindingListComplete;
using Period = DataBinding::Xceed.Grid.Samples.Period;

namespace Xceed.Grid.Samples.Tests
{
  /// <summary>
  /// Controls are looked up by the names the demo gives them, so renaming one in the demo breaks
  /// these lookups.
  /// </summary>
  public class DataBindingTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( DataBinding::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void DataBinding_SwitchesItsFiveSources()
    {
      Harness.Unlock();
      DataSet northwind = Harness.Northwind();
      Control demo = DataBinding::Xceed.Grid.Samples.DemoStarter.GetDemoControl( northwind );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        WinComboBox type = Harness.Find<WinComboBox>( demo, "winComboBoxDataBindingType" );
        WinTextBox description = Harness.Find<WinTextBox>( demo, "winTextBoxDescription" );
        // The jagged-array, collection and binding-list sources each hold one row per entry of
        // this array, so their row counts are checked against its length.
        int composers = DataBinding::Xceed.Grid.Samples.Data.Composers.Length;

        // Each source is picked through the combo, as a user would pick it. Pump is called after
        // each pick, before the grid is read.
        type.SelectedIndex = 0;
        Harness.Pump();
        Assert.IsType<string[]>( grid.DataSource );
        Assert.Single( grid.Columns );
        // A string array binds as a single column with one row per entry. Enum.GetNames returns
        // every name of Keys, including names that share a value.
        Assert.Equal( Enum.GetNames( typeof( Keys ) ).Length, grid.DataRows.Count );
        Assert.Equal( DataBinding::Xceed.Grid.Samples.Data.StringArrayText, description.Text );

        type.SelectedIndex = 1;
        Harness.Pump();
        Assert.IsType<string[][]>( grid.DataSource );
        Assert.Equal( 5, grid.Columns.Count );
        Assert.Equal( composers, grid.DataRows.Count );
        // Bach is expected at row 5 in both the jagged array and the collection, so both must keep
        // the same entry order.
        Assert.Equal( "Bach", grid.DataRows[ 5 ].Cells[ 0 ].Value );

        type.SelectedIndex = 2;
        Harness.Pump();
        Assert.IsType<DataBinding::Xceed.Grid.Samples.ComposersCollection>( grid.DataSource );
        Assert.Equal( composers, grid.DataRows.Count );
        Assert.Equal( Period.Baroque, grid.DataRows[ 5 ].Cells[ "Period" ].Value );

        type.SelectedIndex = 3;
        Harness.Pump();
        Composers list = Assert.IsType<Composers>( grid.DataSource );
        Assert.Equal( composers, grid.DataRows.Count );

        type.SelectedIndex = 4;
        Harness.Pump();
        // The DataSet itself is the source and DataMember picks the table, so the row count
        // follows the Products table.
        Assert.Same( northwind, grid.DataSource );
        Assert.Equal( "Products", grid.DataMember );
        Assert.Equal( northwind.Tables[ "Products" ].Rows.Count, grid.DataRows.Count );
        // SupplierID is shown through a combo viewer, and the ProductID key column is hidden.
        Assert.IsType<Xceed.Grid.Viewers.ComboBoxViewer>( grid.Columns[ "SupplierID" ].CellViewerManager );
        Assert.False( grid.Columns[ "ProductID" ].Visible );
      }
    }

    // The period combo lists each period once; picking a period in the insertion row fills the empty years
    // with that period's span, and the row goes into the binding list. Delete removes the clicked row from it.
    [Fact]
    public void DataBinding_PeriodComboInsertionAndDelete()
    {
      Harness.Unlock();
      Control demo = DataBinding::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        // Index 3 selects the binding list.
        Harness.Find<WinComboBox>( demo, "winComboBoxDataBindingType" ).SelectedIndex = 3;
        Harness.Pump();
        Composers list = Assert.IsType<Composers>( grid.DataSource );
        int composers = list.Count;

        ComboBoxEditor periods = Assert.IsType<ComboBoxEditor>( grid.Columns[ "Period" ].CellEditorManager );
        // The combo holds one item per Period value; a repeated period would make the counts
        // differ.
        Assert.Equal( Enum.GetValues( typeof( Period ) ).Length, periods.TemplateControl.Items.Count );
        // The item is given as a one-element array, the shape the combo's items take here.
        Assert.True( periods.TemplateControl.Items.Contains( new object[] { Period.Modern } ) );

        InsertionRow insertion = null;
        // If several insertion rows existed, the last one found would be kept.
        foreach( Row row in grid.FixedHeaderRows )
        {
          if( row is InsertionRow )
            insertion = ( InsertionRow )row;
        }

        Assert.NotNull( insertion );
        insertion.Cells[ "LastName" ].Value = "Corelli";
        insertion.Cells[ "Period" ].Value = Period.Baroque;
        // The years were empty, so picking Baroque fills them with its span, 1567 to 1759.
        Assert.Equal( 1567, insertion.Cells[ "BirthYear" ].Value );
        Assert.Equal( 1759, insertion.Cells[ "DeathYear" ].Value );
        insertion.EndEdit();
        Harness.Pump();
        Assert.Equal( composers + 1, list.Count );
        // The committed row is appended, so it sits at index composers, the old count.
        Assert.Equal( "Corelli", list[ composers ].LastName );
        Assert.Equal( composers + 1, grid.DataRows.Count );

        // A click on a row selector makes the row current and selects it; Delete removes it from the list.
        DataRow clicked = grid.DataRows[ 1 ];
        string name = ( string )clicked.Cells[ "LastName" ].Value;
        // The click goes to the centre of the row selector, not to a cell.
        Rectangle bounds = clicked.RowSelector.Bounds;
        Harness.MoveTo( grid, new Point( bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2 ) );
        Harness.Input( "click", 1 );
        Assert.Same( clicked, grid.CurrentRow );
        Harness.Input( "key", "Delete" );
        // Inserting one row and deleting one brings both counts back to the first count.
        Assert.Equal( composers, list.Count );
        Assert.Equal( composers, grid.DataRows.Count );
        foreach( DataBinding::Xceed.Grid.Samples.ComposerEditable composer in list )
          Assert.NotEqual( name, composer.LastName );
      }
    }
  }
}
