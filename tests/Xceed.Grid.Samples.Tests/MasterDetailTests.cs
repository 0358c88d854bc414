extern alias MasterDetail;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class MasterDetailTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( MasterDetail::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void MasterDetail_SwitchesItsThreeModes()
    {
      Harness.Unlock();
      Control demo = MasterDetail::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        WinComboBox style = Harness.Find<WinComboBox>( demo, "winComboBoxMasterDetailStyle" );

        // Synchronized: the three shippers, each with its orders.
        Assert.Equal( 0, style.SelectedIndex );
        Assert.Equal( 3, grid.DataRows.Count );
        Assert.NotEmpty( grid.DetailGridTemplates );

        style.SelectedIndex = 1;
        Harness.Pump();
        Assert.Equal( 3, grid.DataRows.Count );

        // File system: one row per logical drive.
        style.SelectedIndex = 2;
        Harness.Pump();
        Assert.Equal( System.IO.Directory.GetLogicalDrives().Length, grid.DataRows.Count );
      }
    }
  }
}
