using System.Drawing;
using System;
using System.Data;
using Xceed.Grid;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class MasterDetailTests
  {
    private static DataSet CreateCategories()
    {
      DataSet set = new DataSet();
      DataTable categories = set.Tables.Add( "Categories" );
      categories.Columns.Add( "CategoryID", typeof( int ) );
      categories.Columns.Add( "CategoryName", typeof( string ) );
      categories.Rows.Add( 1, "Beverages" );
      categories.Rows.Add( 2, "Condiments" );

      DataTable products = GridForm.CreateProducts();
      products.Columns.Add( "CategoryID", typeof( int ) );

      // Beverages maps to 1 and every other category to 2, so Condiments and Produce share
      // category 2.
      foreach( System.Data.DataRow row in products.Rows )
        row[ "CategoryID" ] = ( ( string )row[ "Category" ] == "Beverages" ) ? 1 : 2;

      set.Tables.Add( products );
      // The relation name is what the detail grid's data member "Categories.CategoriesProducts"
      // refers to.
      set.Relations.Add( "CategoriesProducts", categories.Columns[ "CategoryID" ], products.Columns[ "CategoryID" ] );
      return set;
    }

    [Fact]
    public void ShowsADetailGridPerMasterRowAndExpandsIt()
    {
      using( GridForm form = new GridForm( 520, 400 ) )
      {
        GridControl grid = form.Grid;
        DataSet set = CreateCategories();
        grid.FixedHeaderRows.Add( new ColumnManagerRow() );
        grid.SetDataBinding( set, "Categories" );
        // Only the two Categories columns appear; the relation adds no column.
        Assert.Equal( 2, grid.Columns.Count );

        DetailGrid products = new DetailGrid();
        products.HeaderRows.Add( new ColumnManagerRow() );
        products.SetDataBinding( set, "Categories.CategoriesProducts" );
        Assert.NotNull( products.Columns[ "ProductName" ] );
        grid.DetailGridTemplates.Add( products );

        DetailGrid names = new DetailGrid();
        names.Columns.Add( new Column( "Note", typeof( string ) ) );
        // An unbound template with its own column, not tied to the relation.
        grid.DetailGridTemplates.Add( names );
        grid.UpdateDetailGrids();

        Xceed.Grid.DataRow condiments = grid.DataRows[ 1 ];
        Assert.Equal( 2, condiments.DetailGrids.Count );

        DetailGrid detail = condiments.DetailGrids[ 0 ];
        // 4 rows: the three Condiments products and the Produce one, all with CategoryID 2.
        Assert.Equal( 4, detail.DataRows.Count );
        // The first detail row is Products row 2, Aniseed Syrup.
        Assert.Equal( "Aniseed Syrup", detail.DataRows[ 0 ].Cells[ "ProductName" ].Value );
        Assert.Same( condiments, detail.ParentDataRow );
        Assert.Same( grid.RootGrid, detail.GetRootGrid() );

        // The independent (unbound) template gives each row its own empty grid.
        Assert.Empty( condiments.DetailGrids[ 1 ].DataRows );
        Assert.NotSame( condiments.DetailGrids[ 1 ], grid.DataRows[ 0 ].DetailGrids[ 1 ] );

        // Collapsed at first; expanding shows the detail rows below their master row.
        Assert.True( condiments.GetDetailGridsAreCollapsed() );
        Assert.False( detail.DataRows[ 0 ].Paintable );
        condiments.ExpandDetailGrids();
        Assert.True( detail.DataRows[ 0 ].Paintable );
        // The detail rows are laid out below their master row's bottom edge.
        Assert.True( detail.DataRows[ 0 ].Bounds.Top > condiments.Bounds.Bottom - 1 );

        // Top and bottom margins leave room around a detail grid.
        int top = detail.DataRows[ 0 ].Bounds.Top;
        detail.TopMargin.Height = 6;
        detail.BottomMargin.Height = 4;
        Assert.Equal( RowLocation.TopMargin, detail.TopMargin.Location );
        // The top margin pushes the first detail row down by its 6 px.
        Assert.Equal( top + 6, detail.DataRows[ 0 ].Bounds.Top );
        Assert.Equal( 4, detail.BottomMargin.Height );
        condiments.CollapseDetailGrids();
        Assert.False( detail.DataRows[ 0 ].Paintable );

        // The plus/minus button left of a master row expands and collapses its detail grids.
        Xceed.Grid.DataRow beveragesRow = grid.DataRows[ 0 ];
        Point button = GridForm.Center( beveragesRow.DetailGridManager );
        // The centre of the plus/minus area hit-tests to the master row's DetailGridManager.
        Assert.Same( beveragesRow.DetailGridManager, grid.GetVisualGridElementAtPoint( button ) );
        form.Click( button );
        Assert.False( beveragesRow.GetDetailGridsAreCollapsed() );
        form.Click( GridForm.Center( beveragesRow.DetailGridManager ) );
        Assert.True( beveragesRow.GetDetailGridsAreCollapsed() );

        // ShowPlusMinus.False hides it.
        beveragesRow.ShowPlusMinus = ShowPlusMinus.False;
        // With the button hidden, the same point no longer hits a DetailGridManager.
        Assert.IsNotType<DetailGridManager>( grid.GetVisualGridElementAtPoint( button ) );
        beveragesRow.ShowPlusMinus = ShowPlusMinus.WhenApplicable;

        // Synchronized detail grids (the default): a column resized in one detail grid is
        // resized in the others made from the same template; independent ones keep their own.
        DetailGrid beverages = grid.DataRows[ 0 ].DetailGrids[ 0 ];
        detail.Columns[ "ProductName" ].Width = 180;
        Assert.Equal( 180, beverages.Columns[ "ProductName" ].Width );
        // The template itself follows as well.
        Assert.Equal( 180, products.Columns[ "ProductName" ].Width );
        grid.SynchronizeDetailGrids = false;
        detail.Columns[ "ProductName" ].Width = 90;
        // With synchronization off, the other detail grid keeps 180.
        Assert.Equal( 180, beverages.Columns[ "ProductName" ].Width );
        grid.SynchronizeDetailGrids = true;

        // A value changed in the detail grid goes to the related table.
        detail.DataRows[ 0 ].Cells[ "UnitPrice" ].Value = 11m;
        // The first detail row of category 2 is Products row 2, so the value lands there.
        Assert.Equal( 11m, set.Tables[ "Products" ].Rows[ 2 ][ "UnitPrice" ] );
      }
    }
  }
}
