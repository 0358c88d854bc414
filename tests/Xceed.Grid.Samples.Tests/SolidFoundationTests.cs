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
        WinCheckBox selectorPane = Harness.Find<WinCheckBox>( demo, "winCheckBoxRowSelectorPane" );

        Assert.Equal( selectorPane.Checked, grid.RowSelectorPane.Visible );
        selectorPane.Checked = !selectorPane.Checked;
        Harness.Pump();
        Assert.Equal( selectorPane.Checked, grid.RowSelectorPane.Visible );
      }
    }
  }
}
