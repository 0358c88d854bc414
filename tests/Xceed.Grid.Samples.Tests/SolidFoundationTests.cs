extern alias SolidFoundation;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class SolidFoundationTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( SolidFoundation::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void SolidFoundation_ShowsAndHidesTheGridParts()
    {
      Harness.Unlock();
      Control demo = SolidFoundation::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        // All products are shown, with five columns.
        Assert.Equal( Harness.Northwind().Tables[ "Products" ].Rows.Count, grid.DataRows.Count );
        Assert.Equal( 5, grid.Columns.Count );

        // If one kind of row appeared twice, the last one found would be kept.
        Row textRow = null, groupByRow = null, columnManagerRow = null, insertionRow = null, spacerRow = null, summaryRow = null;

        foreach( Row row in grid.FixedHeaderRows )
        {
          if( row is TextRow ) textRow = row;
          else if( row is GroupByRow ) groupByRow = row;
          else if( row is ColumnManagerRow ) columnManagerRow = row;
          else if( row is InsertionRow ) insertionRow = row;
          else if( row is SpacerRow ) spacerRow = row;
        }

        // The summary row is the first fixed footer row.
        summaryRow = grid.FixedFooterRows[ 0 ];
        Assert.IsType<SummaryRow>( summaryRow );

        // Each check box shows or hides its part of the grid.
        Check( demo, "winCheckBoxTextRow", () => textRow.Visible );
        Check( demo, "winCheckBoxGroupByRow", () => groupByRow.Visible );
        Check( demo, "winCheckBoxColumnManagerRow", () => columnManagerRow.Visible );
        Check( demo, "winCheckBoxInsertionRow", () => insertionRow.Visible );
        Check( demo, "winCheckBoxSpacerRow", () => spacerRow.Visible );
        Check( demo, "winCheckBoxSummaryRow", () => summaryRow.Visible );
        Check( demo, "winCheckBoxRowSelectorPane", () => grid.RowSelectorPane.Visible );
        Check( demo, "winCheckBoxFixedColumnSplitter", () => grid.FixedColumnSplitter.Visible );

        // The summary row sums up the unit prices.
        decimal max = 0;
        // The cast throws if UnitPrice is not a decimal or is DBNull.
        foreach( System.Data.DataRow product in Harness.Northwind().Tables[ "Products" ].Rows )
          max = Math.Max( max, ( decimal )product[ "UnitPrice" ] );
        // The "c" format follows the current culture, and the summary text is expected to use that
        // same culture.
        Assert.Contains( "Highest price " + max.ToString( "c" ), ( ( SummaryRow )summaryRow ).Text );
      }
    }

    [Fact]
    public void SolidFoundation_InsertsAProductAndBringsItIntoView()
    {
      Harness.Unlock();
      DataSet northwind = Harness.Northwind();
      // The product key is numbered by the data source, as in the Northwind database.
      DataColumn key = northwind.Tables[ "Products" ].Columns[ "ProductID" ];
      // The seed is one past the row count. The new key follows the existing ones only if they run
      // from 1 to the count.
      key.AutoIncrement = true;
      key.AutoIncrementSeed = northwind.Tables[ "Products" ].Rows.Count + 1;
      Control demo = SolidFoundation::Xceed.Grid.Samples.DemoStarter.GetDemoControl( northwind );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        InsertionRow insertion = null;

        foreach( Row row in grid.FixedHeaderRows )
        {
          if( row is InsertionRow )
            insertion = ( InsertionRow )row;
        }

        int count = grid.DataRows.Count;
        // The last row starts out of view, which its empty bounds show.
        Assert.True( grid.DataRows[ count - 1 ].Bounds.IsEmpty );

        // The new product lands last, out of sight: RowInserted brings it into view.
        insertion.Cells[ "ProductName" ].Value = "Maple syrup";
        insertion.Cells[ "UnitPrice" ].Value = 12.5m;
        insertion.EndEdit();
        Harness.Pump();

        Assert.Equal( count + 1, grid.DataRows.Count );
        DataRow added = grid.DataRows[ count ];
        Assert.Equal( "Maple syrup", added.Cells[ "ProductName" ].Value );
        Assert.False( added.Bounds.IsEmpty );
        // The new row's top-left corner must fall inside the grid's client area.
        Assert.True( grid.ClientRectangle.Contains( added.Bounds.Location ) );
      }
    }

    [Fact]
    public void SolidFoundation_GroupsByADraggedColumnAndTogglesTheGroupParts()
    {
      Harness.Unlock();
      Control demo = SolidFoundation::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        GroupByRow groupByRow = null;

        foreach( Row row in grid.FixedHeaderRows )
        {
          if( row is GroupByRow )
            groupByRow = ( GroupByRow )row;
        }

        // The Category header dropped on the group-by row (the drop event the header drag raises;
        // the grid control does not accept drops from the pointer: AllowDrop is never set).
        DragEventArgs drop = new DragEventArgs( new DataObject( grid.Columns[ "CategoryID" ] ), 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link );
        // OnDragDrop is protected, so it is invoked through reflection.
        typeof( GroupByRow ).GetMethod( "OnDragDrop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).Invoke( groupByRow, new object[] { drop } );
        Harness.Pump();

        Assert.Single( grid.GroupTemplates );
        Assert.Equal( "CategoryID", grid.GroupTemplates[ 0 ].GroupBy );
        // There is one group per category.
        Assert.Equal( Harness.Northwind().Tables[ "Categories" ].Rows.Count, grid.Groups.Count );

        // The groups come from the group-by row's group template: a group manager row each.
        foreach( Group group in grid.Groups )
          Assert.IsType<GroupManagerRow>( group.HeaderRows[ 0 ] );

        WinCheckBox managerRows = Harness.Find<WinCheckBox>( demo, "winCheckBoxGroupManagerRows" );
        // The first sorted data row is made current, so the check after re-showing has a known
        // row.
        grid.CurrentRow = grid.GetSortedDataRows( true )[ 0 ];
        managerRows.Checked = false;
        Harness.Pump();
        Assert.False( groupByRow.GroupTemplate.HeaderRows[ 0 ].Visible );
        foreach( Group group in grid.Groups )
          Assert.False( group.HeaderRows[ 0 ].Visible );

        // Shown again while the first data row is at the top: the current row stays in view.
        Assert.Same( grid.GetSortedDataRows( true )[ 0 ], grid.FirstVisibleRow );
        managerRows.Checked = true;
        Harness.Pump();
        foreach( Group group in grid.Groups )
          Assert.True( group.HeaderRows[ 0 ].Visible );
        Assert.False( grid.CurrentRow.Bounds.IsEmpty );

        WinCheckBox margin = Harness.Find<WinCheckBox>( demo, "winCheckBoxGroupMargin" );
        // The width is kept so it can be compared once the margin is shown again.
        int width = grid.Groups[ 0 ].SideMargin.Width;
        Assert.True( width > 0 );
        margin.Checked = false;
        Harness.Pump();
        Assert.Equal( 0, grid.GroupTemplates[ 0 ].SideMargin.Width );
        foreach( Group group in grid.Groups )
          Assert.Equal( 0, group.SideMargin.Width );

        margin.Checked = true;
        Harness.Pump();
        foreach( Group group in grid.Groups )
          Assert.Equal( width, group.SideMargin.Width );
      }
    }

    [Fact]
    public void SolidFoundation_SwitchesUIStyles_TheXPThemeAssembliesAreAbsent()
    {
      Harness.Unlock();
      Control demo = SolidFoundation::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        WinComboBox style = Harness.Find<WinComboBox>( demo, "winComboBoxUIStyle" );

        // Load fills the ten styles and picks "Custom".
        Assert.Equal( 10, style.Items.Count );
        Assert.Equal( "Custom", style.SelectedValue );

        // The three XP colour schemes are left out here, since they throw below.
        foreach( string name in new string[] { "System", "Windows Classic", "Windows XP", "Vista Aero", "Office 2007 Blue", "Office 2007 Silver", "Custom" } )
        {
          style.SelectedValue = name;
          Harness.Pump();
          Assert.Equal( name, style.SelectedValue );
          // The CategoryID alignment stays Left through every style switch.
          Assert.Equal( HorizontalAlignment.Left, grid.Columns[ "CategoryID" ].HorizontalAlignment );
        }

        // Each style refits the columns to their content; the combo columns leave room for the button.
        Column productName = grid.Columns[ "ProductName" ];
        Assert.True( productName.Width > 50 );
        Assert.Equal( productName.GetFittedWidth(), productName.Width );
        // The combo column is its fitted width plus a scroll bar width plus 2 pixels for the
        // button.
        Assert.Equal( grid.Columns[ "SupplierID" ].GetFittedWidth() + SystemInformation.VerticalScrollBarWidth + 2, grid.Columns[ "SupplierID" ].Width );

        // The three XP colour schemes load their skin assembly beside the program: not shipped.
        foreach( string name in new string[] { "Windows XP Blue", "Windows XP Olive Green", "Windows XP Silver" } )
        {
          // The style change reaches the missing assembly through reflection, so the
          // FileNotFoundException arrives wrapped.
          Exception error = Assert.Throws<System.Reflection.TargetInvocationException>( () => style.SelectedValue = name );
          Assert.IsType<FileNotFoundException>( error.InnerException );
        }
      }
    }

    /// <summary>
    /// The box must start checked and its part shown. The box is left checked at the end.
    /// </summary>
    private static void Check( Control demo, string name, Func<bool> shown )
    {
      WinCheckBox box = Harness.Find<WinCheckBox>( demo, name );
      Assert.True( box.Checked );
      Assert.True( shown() );

      box.Checked = false;
      Harness.Pump();
      Assert.False( shown() );

      box.Checked = true;
      Harness.Pump();
      Assert.True( shown() );
    }
  }
}
