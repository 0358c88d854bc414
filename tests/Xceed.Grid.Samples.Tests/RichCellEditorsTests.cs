extern alias RichCellEditors;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class RichCellEditorsTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( RichCellEditors::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void RichCellEditors_ShowsOneRowPerEditorKind()
    {
      Harness.Unlock();
      Control demo = RichCellEditors::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Assert.True( grid.DataRows.Count >= 10 );

        bool photo = false;
        foreach( DataRow row in grid.DataRows )
          photo |= row.Cells[ "Editors" ].Value is byte[];
        Assert.True( photo );
      }
    }
  }
}
