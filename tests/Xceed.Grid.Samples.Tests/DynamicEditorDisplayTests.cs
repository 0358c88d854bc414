extern alias DynamicEditorDisplay;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class DynamicEditorDisplayTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( DynamicEditorDisplay::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void DynamicEditorDisplay_TogglesSingleClickEdit()
    {
      Harness.Unlock();
      Control demo = DynamicEditorDisplay::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        WinCheckBox singleClick = Harness.Find<WinCheckBox>( demo, "winCheckBoxSingleClickEdit" );

        // Single-click edit starts on, and clearing the check box turns it off on the grid.
        Assert.True( grid.SingleClickEdit );
        singleClick.Checked = false;
        Harness.Pump();
        Assert.False( grid.SingleClickEdit );
      }
    }
  }
}
