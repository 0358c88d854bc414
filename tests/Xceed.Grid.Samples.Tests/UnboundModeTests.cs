extern alias UnboundMode;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class UnboundModeTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( UnboundMode::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void UnboundMode_AddsRowsAndTypedColumns()
    {
      Harness.Unlock();
      Control demo = UnboundMode::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Assert.Equal( 5, grid.DataRows.Count );
        int columns = grid.Columns.Count;

        Harness.Find<WinButton>( demo, "btnAddItem" ).PerformClick();
        Harness.Pump();
        Assert.Equal( 6, grid.DataRows.Count );

        // Picking Int32 in the type list adds an Int32 column filled with random values.
        Harness.Find<ListBox>( demo, "dataTypeBox" ).SelectedIndex = 7;
        Harness.Pump();
        Assert.Equal( columns + 1, grid.Columns.Count );

        Column added = null;
        foreach( Column column in grid.Columns )
        {
          if( column.DataType == typeof( int ) )
            added = column;
        }

        Assert.NotNull( added );
        foreach( DataRow row in grid.DataRows )
          Assert.IsType<int>( row.Cells[ added.Index ].Value );
      }
    }
  }
}
