using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class GroupingTests
  {
    [Fact]
    public void GroupsByOneAndTwoColumnsAndCollapses()
    {
      using( GridForm form = new GridForm( 520, 400 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = GridForm.CreateProducts();
        table.Columns.Add( "Discontinued", typeof( bool ) );

        // Even-indexed rows are true and odd ones false, so a category can split into both keys at
        // the second grouping level.
        for( int i = 0; i < table.Rows.Count; i++ )
          table.Rows[ i ][ "Discontinued" ] = ( i % 2 ) == 0;

        GroupByRow groupByRow = new GroupByRow();
        grid.FixedHeaderRows.Add( groupByRow );
        grid.DataSource = table;

        Group byCategory = new Group( "Category" );
        byCategory.HeaderRows.Add( new GroupManagerRow() );
        grid.GroupTemplates.Add( byCategory );
        grid.UpdateGrouping();

        // Three categories holding 2, 3 and 1 of the six rows, in ascending key order.
        Assert.Equal( 3, grid.Groups.Count );
        Assert.Equal( "Beverages", grid.Groups[ 0 ].Key );
        Assert.Equal( 2, grid.Groups[ 0 ].GetSortedDataRowCount( true ) );
        Assert.Equal( 3, grid.Groups[ 1 ].GetSortedDataRowCount( true ) );
        Assert.Equal( "Produce", grid.Groups[ 2 ].Key );
        Assert.Single( grid.Groups[ 2 ].HeaderRows );

        // Collapsing a group hides its data rows, not its header row.
        Xceed.Grid.DataRow chai = grid.Groups[ 0 ].GetSortedDataRows( true )[ 0 ];
        // Paintable turns false while the row sits inside a collapsed group, and comes back on
        // expand.
        Assert.True( chai.Paintable );
        grid.Groups[ 0 ].Collapsed = true;
        Assert.False( chai.Paintable );
        Assert.True( grid.Groups[ 0 ].HeaderRows[ 0 ].Paintable );
        grid.Groups[ 0 ].Collapsed = false;
        Assert.True( chai.Paintable );

        // A column header dropped on the group-by row adds a second grouping level.
        form.Drop( grid.Columns[ "Discontinued" ], GridForm.Center( groupByRow ), DragDropEffects.Link );

        // A drop with DragDropEffects.Link on the group-by row adds a grouping level instead of
        // moving the column.
        Assert.Equal( 2, grid.GroupTemplates.Count );
        Group condiments = grid.Groups[ 1 ];
        Assert.Equal( 2, condiments.Groups.Count );
        // The key false sorts before true. Condiments splits 1 false and 2 true.
        Assert.Equal( false, condiments.Groups[ 0 ].Key );
        Assert.Equal( 1, condiments.Groups[ 0 ].GetSortedDataRowCount( true ) );
        Assert.Equal( 2, condiments.Groups[ 1 ].GetSortedDataRowCount( true ) );

        using( Bitmap bitmap = form.Paint() )
        {
          // The group manager row of a group shows its title.
          Row header = grid.Groups[ 2 ].HeaderRows[ 0 ];
          // Default title format: column title, key and the group's data row count.
          int count = grid.Groups[ 2 ].GetSortedDataRowCount( true );
          Assert.True( count > 0 );
          Assert.Equal( "Category : Produce - " + count + " item(s)", ( ( GroupManagerRow )header ).Title );
          Rectangle title = header.Bounds;
          // More than 30 dark pixels in a 200-px strip past the first 20 px show that the title
          // text was actually painted.
          Assert.True( PaintingTests.CountDark( bitmap, new Rectangle( title.Left + 20, title.Top, 200, title.Height ) ) > 30 );
        }
      }
    }

    [Fact]
    public void SummaryRowsComputeStatisticsPerGroupAndForTheGrid()
    {
      using( GridForm form = new GridForm( 520, 400 ) )
      {
        GridControl grid = form.Grid;
        grid.DataSource = GridForm.CreateProducts();

        SummaryRow total = new SummaryRow();
        grid.FooterRows.Add( total );
        SummaryCell totalPrice = ( SummaryCell )total.Cells[ "UnitPrice" ];
        totalPrice.StatFunction = StatFunction.Sum;
        // 30 + 25 + 22 + 19 + 18 + 10 = 124.
        Assert.Equal( 124m, totalPrice.Value );

        Group byCategory = new Group( "Category" );
        grid.GroupTemplates.Add( byCategory );
        SummaryRow groupSummary = new SummaryRow();
        byCategory.FooterRows.Add( groupSummary );
        ( ( SummaryCell )groupSummary.Cells[ "UnitPrice" ] ).StatFunction = StatFunction.Average;
        ( ( SummaryCell )groupSummary.Cells[ "ProductID" ] ).StatFunction = StatFunction.Count;
        grid.UpdateGrouping();

        SummaryRow condiments = ( SummaryRow )grid.Groups[ 1 ].FooterRows[ 0 ];
        // Condiments average: 57 / 3 = 19.
        Assert.Equal( 19m, condiments.Cells[ "UnitPrice" ].Value );
        Assert.Equal( 3, condiments.Cells[ "ProductID" ].Value );
        Assert.Equal( 124m, totalPrice.Value );

        // The statistics follow the data; a title format shows them formatted.
        grid.DataRows[ 2 ].Cells[ "UnitPrice" ].Value = 13m;
        // DataRows[2] goes from 10 to 13, so the Condiments sum becomes 60 and the average 60 / 3
        // = 20.
        Assert.Equal( 20m, grid.Groups[ 1 ].FooterRows[ 0 ] is SummaryRow ? ( ( SummaryRow )grid.Groups[ 1 ].FooterRows[ 0 ] ).Cells[ "UnitPrice" ].Value : null );

        totalPrice.TitleFormat = "Max %MAX:UnitPrice:0.00% of %COUNT:UnitPrice%";
        // The max of 30 is formatted with "0.00"; the count covers all six rows.
        Assert.Equal( "Max 30.00 of 6", totalPrice.Title );
      }
    }
  }
}
