extern alias GridReporting;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class GridReportingTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( GridReporting::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void GridReporting_GroupsTheProductsBySupplierAndCategory()
    {
      Harness.Unlock();
      Control demo = GridReporting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Assert.Equal( 40, grid.DataRows.Count );
        Assert.Equal( 2, grid.GroupTemplates.Count );
        Assert.NotEmpty( grid.Groups );
      }
    }
  }
}
