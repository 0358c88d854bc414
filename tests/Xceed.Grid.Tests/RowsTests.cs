using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class RowsTests
  {
    [Fact]
    public void BuildsAnUnboundGridInCode()
    {
      using( GridForm form = new GridForm() )
      {
        GridControl grid = form.Grid;
        grid.Columns.Add( new Column( "Name", typeof( string ) ) );
        grid.Columns.Add( new Column( "Age", typeof( int ) ) );
        System.Collections.Generic.List<Xceed.Grid.DataRow> adding = new System.Collections.Generic.List<Xceed.Grid.DataRow>();
        grid.AddingDataRow += delegate( object sender, AddingDataRowEventArgs e ) { adding.Add( e.DataRow ); };

        // A new row joins DataRows only on EndEdit. Until then the collection stays empty, as
        // checked below.
        Xceed.Grid.DataRow row = grid.DataRows.AddNew();
        row.Cells[ "Name" ].Value = "Ann";
        // The string is converted to the column's int type; it reads back as 42.
        row.Cells[ "Age" ].Value = "42";
        Assert.Empty( grid.DataRows );
        row.EndEdit();

        row = grid.DataRows.AddNew();
        row.Cells[ "Name" ].Value = "Bob";
        row.Cells[ "Age" ].Value = 7;
        row.EndEdit();

        Assert.Equal( 2, grid.DataRows.Count );
        Assert.Equal( 42, grid.DataRows[ 0 ].Cells[ "Age" ].Value );
        // Cells[0] is the first column, Name.
        Assert.Equal( "Bob", grid.DataRows[ 1 ].Cells[ 0 ].Value );

        // A cancelled new row never joins the grid; AddingDataRow told of the two that did.
        row = grid.DataRows.AddNew();
        row.Cells[ "Name" ].Value = "Cid";
        row.CancelEdit();
        Assert.Equal( 2, grid.DataRows.Count );
        // AddingDataRow fired once per committed row, in commit order, and never for the cancelled
        // one.
        Assert.Equal( new[] { grid.DataRows[ 0 ], grid.DataRows[ 1 ] }, adding.ToArray() );

        // A value that does not convert to the column's type is refused.
        Assert.ThrowsAny<FormatException>( () => grid.DataRows[ 0 ].Cells[ "Age" ].Value = "not a number" );
      }
    }

    [Fact]
    public void SortsByOneAndSeveralColumnsInCodeAndByHeaderClick()
    {
      using( GridForm form = new GridForm( 500, 300 ) )
      {
        GridControl grid = form.Grid;
        ColumnManagerRow headers = new ColumnManagerRow();
        grid.FixedHeaderRows.Add( headers );
        grid.DataSource = GridForm.CreateProducts();

        grid.SortedColumns.Add( grid.Columns[ "UnitPrice" ], SortDirection.Descending );
        // Prices in descending order across all six rows.
        Assert.Equal( new object[] { 30m, 25m, 22m, 19m, 18m, 10m }, Values( grid, "UnitPrice" ) );

        grid.SortedColumns.Clear();
        grid.SortedColumns.Add( grid.Columns[ "Category" ], SortDirection.Ascending );
        grid.SortedColumns.Add( grid.Columns[ "UnitPrice" ], SortDirection.Descending );
        // Category ascending first: Beverages {2, 1}, Condiments {5, 4, 3}, Produce {6}. Inside
        // each category, UnitPrice descending sets the order.
        Assert.Equal( new object[] { 2, 1, 5, 4, 3, 6 }, Values( grid, "ProductID" ) );

        // A click on the ProductName header sorts by that column alone; a second one reverses it.
        grid.SortedColumns.Clear();
        form.Click( GridForm.Center( headers.Cells[ "ProductName" ] ) );
        Assert.Equal( SortDirection.Ascending, grid.Columns[ "ProductName" ].SortDirection );
        Assert.Equal( "Aniseed Syrup", grid.GetSortedDataRows( true )[ 0 ].Cells[ "ProductName" ].Value );

        form.Click( GridForm.Center( headers.Cells[ "ProductName" ] ) );
        Assert.Equal( SortDirection.Descending, grid.Columns[ "ProductName" ].SortDirection );
        Assert.Equal( "Uncle Bob's Organic Dried Pears", grid.GetSortedDataRows( true )[ 0 ].Cells[ "ProductName" ].Value );
      }
    }

    private static object[] Values( GridControl grid, string fieldName )
    {
      // GetSortedDataRows(true) gives the rows in display order, which the expected arrays follow.
      ReadOnlyDataRowListAdapter rows = new ReadOnlyDataRowListAdapter( grid.GetSortedDataRows( true ) );
      return rows.Values( fieldName );
    }

    private sealed class ReadOnlyDataRowListAdapter
    {
      public ReadOnlyDataRowListAdapter( Xceed.Grid.Collections.ReadOnlyDataRowList rows )
      {
        m_rows = rows;
      }

      public object[] Values( string fieldName )
      {
        // One slot per row; an empty grid gives an empty array.
        object[] values = new object[ m_rows.Count ];

        for( int i = 0; i < values.Length; i++ )
          values[ i ] = m_rows[ i ].Cells[ fieldName ].Value;

        return values;
      }

      private Xceed.Grid.Collections.ReadOnlyDataRowList m_rows;
    }

    [Fact]
    public void InsertsDeletesAndMovesTheCurrentRowAndSelection()
    {
      using( GridForm form = new GridForm() )
      {
        GridControl grid = form.Grid;
        DataTable table = GridForm.CreateProducts();
        InsertionRow insertion = new InsertionRow();
        grid.FixedHeaderRows.Add( insertion );
        grid.DataSource = table;

        insertion.Cells[ "ProductID" ].Value = 7;
        insertion.Cells[ "ProductName" ].Value = "Ikura";
        // Setting a value on the insertion row puts it into edit mode.
        Assert.True( insertion.IsBeingEdited );
        insertion.EndEdit();

        Assert.Equal( 7, table.Rows.Count );
        Assert.Equal( "Ikura", table.Rows[ 6 ][ "ProductName" ] );
        Assert.Equal( 7, grid.DataRows.Count );
        // After the commit the insertion row is cleared for the next entry.
        Assert.Null( insertion.Cells[ "ProductName" ].Value );

        grid.DataRows[ 0 ].Remove();
        Assert.Equal( 6, table.Rows.Count );
        // Remove deletes the row from the bound DataTable too, so Chang moves up to index 0.
        Assert.Equal( "Chang", table.Rows[ 0 ][ "ProductName" ] );

        // A click makes the cell current with its row and selects the row; Ctrl+click adds a row.
        Cell cell = grid.DataRows[ 2 ].Cells[ "UnitPrice" ];
        form.Click( GridForm.Center( cell ) );
        Assert.Same( cell, grid.CurrentCell );
        Assert.Same( grid.DataRows[ 2 ], grid.CurrentRow );
        Assert.Same( grid.Columns[ "UnitPrice" ], grid.CurrentColumn );
        Assert.Single( grid.SelectedRows );

        grid.RootGrid.RefreshSelectionAfterMove( Keys.None, Keys.None, null );
        grid.CurrentRow = grid.DataRows[ 4 ];
        // With Control held and row 2 passed as the previous row, row 4 joins the selection, which
        // gives 2 selected rows.
        grid.RootGrid.RefreshSelectionAfterMove( Keys.Control, Keys.None, grid.DataRows[ 2 ] );
        Assert.Equal( 2, grid.SelectedRows.Count );
        Assert.Same( grid.DataRows[ 4 ].Cells[ "UnitPrice" ], grid.CurrentCell );

        // Removing the current row makes the row shown after it current.
        Xceed.Grid.DataRow next = grid.DataRows[ 5 ];
        grid.DataRows[ 4 ].Remove();
        // Removing DataRows[4] makes the row that followed it current, and the selection drops to
        // one row.
        Assert.Same( next, grid.CurrentRow );
        Assert.Single( grid.SelectedRows );
      }
    }

    [Fact]
    public void LicenserRefusesAKey()
    {
      // The setter throws LicenseException for this key and ArgumentNullException for null.
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "GRD43-XXXXX-XXXXX-XXXX" );
      Assert.Throws<ArgumentNullException>( () => Licenser.LicenseKey = null );
    }
  }
}
