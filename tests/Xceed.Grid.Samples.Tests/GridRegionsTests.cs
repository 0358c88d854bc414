extern alias GridRegions;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class GridRegionsTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( GridRegions::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void GridRegions_ReportsTheRegionUnderTheMouse()
    {
      Harness.Unlock();
      Control demo = GridRegions::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      // The program's own window: its last body row is partly shown under the fixed footer.
      using( Form form = GridRegions::Xceed.Grid.Samples.XceedUnifiedLook.GetStartUpForm( demo, "Grid regions" ) )
      {
        form.StartPosition = FormStartPosition.Manual;
        form.Location = Point.Empty;
        form.Show();
        Harness.Pump();
        GridRegions::Xceed.Grid.Samples.HotTrackGridControl grid = Harness.FindFirst<GridRegions::Xceed.Grid.Samples.HotTrackGridControl>( demo );
        Label legend = Harness.Find<Label>( demo, "labelLegendText1" );
        Label legend2 = Harness.Find<Label>( demo, "labelLegendText2" );
        DataRow row = grid.DataRows[ 2 ];
        Rectangle rowBounds = row.Bounds;
        Point inScrollingColumns = new Point( grid.Width / 2, rowBounds.Y + rowBounds.Height / 2 );

        // The pointer starts outside the grid (the legend): nothing is shaded.
        Harness.MoveTo( legend, new Point( 1, 1 ) );
        Assert.Equal( RowLocation.None, grid.HorizontalHighlightedLocation );
        Assert.StartsWith( "Hover mouse over a grid region", legend.Text );
        Color before = Draw( grid ).GetPixel( inScrollingColumns.X, inScrollingColumns.Y );

        // A data row: its group's data rows are shaded and described.
        Harness.MoveTo( grid, inScrollingColumns );
        Assert.Equal( RowLocation.Data, grid.HorizontalHighlightedLocation );
        Assert.Equal( GridRegions::Xceed.Grid.Samples.VerticalHighlightedLocation.None, grid.VerticalHighlightedLocation );
        Assert.StartsWith( "Data Rows.", legend.Text );
        Assert.Equal( "", legend2.Text );
        Assert.NotEqual( before, Draw( grid ).GetPixel( inScrollingColumns.X, inScrollingColumns.Y ) );

        // The fixed Category column of the same row: both regions, the row first.
        Rectangle fixedCell = row.Cells[ "CategoryID" ].Bounds;
        Harness.MoveTo( grid, new Point( fixedCell.X + fixedCell.Width / 2, fixedCell.Y + fixedCell.Height / 2 ) );
        Assert.Equal( GridRegions::Xceed.Grid.Samples.VerticalHighlightedLocation.FixedColumns, grid.VerticalHighlightedLocation );
        Assert.StartsWith( "Data Rows.", legend.Text );
        Assert.StartsWith( "Fixed Columns.", legend2.Text );

        // The fixed footer (grid summary row).
        Rectangle footer = grid.FixedFooterRows[ 0 ].Bounds;
        Harness.MoveTo( grid, new Point( grid.Width / 2, footer.Y + footer.Height / 2 ) );
        Assert.Equal( RowLocation.FixedFooter, grid.HorizontalHighlightedLocation );
        Assert.StartsWith( "Fixed Footer Rows.", legend.Text );
      }
    }

    private static Bitmap Draw( Control control )
    {
      Bitmap bitmap = new Bitmap( control.Width, control.Height );
      control.DrawToBitmap( bitmap, new Rectangle( Point.Empty, control.Size ) );
      return bitmap;
    }
  }
}
