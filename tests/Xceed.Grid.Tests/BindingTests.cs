using System;
using System.Collections.Generic;
using System.Data;
using Xceed.Grid;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class BindingTests
  {
    [Fact]
    public void BindsDataTableDataSetArrayAndList()
    {
      using( GridForm form = new GridForm() )
      {
        GridControl grid = form.Grid;
        DataTable table = GridForm.CreateProducts();

        grid.DataSource = table;
        Assert.Equal( 4, grid.Columns.Count );
        Assert.Equal( typeof( decimal ), grid.Columns[ "UnitPrice" ].DataType );
        Assert.Equal( 6, grid.DataRows.Count );
        Assert.Equal( "Chang", grid.DataRows[ 1 ].Cells[ "ProductName" ].Value );

        DataSet set = new DataSet();
        // The data member names the table inside the set, so this binding relies on the products
        // table being called Products.
        set.Tables.Add( table );
        grid.SetDataBinding( set, "Products" );
        Assert.Equal( 6, grid.DataRows.Count );
        Assert.Equal( 25m, grid.DataRows[ 4 ].Cells[ "UnitPrice" ].Value );

        // An array of a simple type binds as a single column holding the elements themselves.
        grid.SetDataBinding( new int[] { 7, 8, 9 }, string.Empty );
        Assert.Single( grid.Columns );
        Assert.Equal( 9, grid.DataRows[ 2 ].Cells[ 0 ].Value );

        List<Item> items = new List<Item> { new Item { Name = "a", Quantity = 1 }, new Item { Name = "b", Quantity = 2 } };
        // A list of objects gets one column per public property, here Name and Quantity.
        grid.SetDataBinding( items, string.Empty );
        Assert.Equal( 2, grid.DataRows.Count );
        Assert.Equal( "b", grid.DataRows[ 1 ].Cells[ "Name" ].Value );
        Assert.Equal( 2, grid.DataRows[ 1 ].Cells[ "Quantity" ].Value );
      }
    }

    [Fact]
    public void FollowsTheDataTableAndWritesValuesBack()
    {
      using( GridForm form = new GridForm() )
      {
        DataTable table = GridForm.CreateProducts();
        form.Grid.DataSource = table;

        // A row added to the bound table shows up without rebinding: six rows become seven.
        table.Rows.Add( 7, "Northwoods Cranberry Sauce", "Condiments", 40m );
        Assert.Equal( 7, form.Grid.DataRows.Count );

        // The test expects Delete to take row 0 out of the table, as it does for a row added since
        // the last AcceptChanges. The remaining rows shift up, so Chang becomes index 0 in both
        // the grid and table.Rows.
        table.Rows[ 0 ].Delete();
        Assert.Equal( 6, form.Grid.DataRows.Count );
        Assert.Equal( "Chang", form.Grid.DataRows[ 0 ].Cells[ "ProductName" ].Value );

        // Unlike edits made through an editor, this direct assignment is expected to reach the
        // table with no row EndEdit before the reads below.
        form.Grid.DataRows[ 0 ].Cells[ "UnitPrice" ].Value = 21m;
        Assert.Equal( "Chang", table.Rows[ 0 ][ "ProductName" ] );
        Assert.Equal( 21m, table.Rows[ 0 ][ "UnitPrice" ] );
      }
    }

    /// <summary>
    /// A jagged array takes its columns from its first row; with no row, or a null first row, it
    /// binds as an empty grid.
    /// </summary>
    [Fact]
    public void BindsAJaggedArrayWithNoRowsAsAnEmptyGrid()
    {
      using( GridForm form = new GridForm() )
      {
        GridControl grid = form.Grid;

        grid.SetDataBinding( new int[ 0 ][], string.Empty );
        Assert.Empty( grid.Columns );
        Assert.Empty( grid.DataRows );

        // A null first row gives no columns either, since the columns come from that row.
        grid.SetDataBinding( new int[][] { null }, string.Empty );
        Assert.Empty( grid.Columns );

        grid.SetDataBinding( new int[][] { new int[] { 1, 2 }, new int[] { 3, 4 } }, string.Empty );
        Assert.Equal( 2, grid.Columns.Count );
        Assert.Equal( 4, grid.DataRows[ 1 ].Cells[ 1 ].Value );
      }
    }

    public class Item
    {
      public string Name { get; set; }
      public int Quantity { get; set; }
    }
  }
}
