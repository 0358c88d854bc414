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

      using( Form form = Harness.Show( demo ) )
      {
        GridRegions::Xceed.Grid.Samples.HotTrackGridControl grid = Harness.FindFirst<GridRegions::Xceed.Grid.Samples.HotTrackGridControl>( demo );
        Label legend = Harness.Find<Label>( demo, "labelLegendText1" );
        DataRow row = grid.DataRows[ 2 ];

        Harness.MoveTo( grid, new Point( grid.Width / 2, row.ClientRectangle.Y + row.ClientRectangle.Height / 2 ) );
        Assert.Equal( RowLocation.Data, grid.HorizontalHighlightedLocation );
        Assert.StartsWith( "Data Rows.", legend.Text );
      }
    }
  }
}
