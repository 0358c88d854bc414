extern alias Extensibility;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class ExtensibilityTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( Extensibility::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void Extensibility_FilterRowHidesTheRowsOfOtherValues()
    {
      Harness.Unlock();
      Control demo = Extensibility::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Extensibility::Xceed.Grid.Samples.FilterRow filterRow = null;

        foreach( Row row in grid.FixedHeaderRows )
          filterRow = filterRow ?? row as Extensibility::Xceed.Grid.Samples.FilterRow;

        Assert.NotNull( filterRow );
        int total = grid.DataRows.Count;
        Assert.Equal( total, Harness.VisibleDataRows( grid ) );

        filterRow.Cells[ "ShipVia" ].Value = new Extensibility::Xceed.Grid.Samples.FilterKey( Extensibility::Xceed.Grid.Samples.FilterKeyType.TrueValue, 1 );
        Harness.Pump();

        int visible = Harness.VisibleDataRows( grid );
        Assert.InRange( visible, 1, total - 1 );
        foreach( DataRow row in grid.DataRows )
          Assert.Equal( object.Equals( row.Cells[ "ShipVia" ].Value, 1 ), ( ( GridElement )row ).Visible );

        filterRow.Cells[ "ShipVia" ].Value = Extensibility::Xceed.Grid.Samples.FilterKey.AnyKey;
        Assert.Equal( total, Harness.VisibleDataRows( grid ) );
      }
    }
  }
}
