extern alias StandardPrinting;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class StandardPrintingTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( StandardPrinting::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void StandardPrinting_BindsCategoriesWithTheirProducts()
    {
      Harness.Unlock();
      Control demo = StandardPrinting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Assert.Equal( 8, grid.DataRows.Count );
        Assert.NotEmpty( grid.DetailGridTemplates );

        using( StandardPrinting::Xceed.Grid.Samples.MyGridPrintDocument document = new StandardPrinting::Xceed.Grid.Samples.MyGridPrintDocument( grid ) )
          Assert.Same( grid, document.Grid );
      }
    }
  }
}
