extern alias ErrorDisplay;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class ErrorDisplayTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( ErrorDisplay::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void ErrorDisplay_MarksTheSeededErrorsAndTogglesTheCues()
    {
      Harness.Unlock();
      Control demo = ErrorDisplay::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        // The first row in sort order holds the seeded -999 quantity, and its cell carries an
        // error description.
        CellRow first = ( CellRow )grid.GetSortedDataRows( true )[ 0 ];
        Assert.Equal( -999, Convert.ToInt32( first.Cells[ "Quantity" ].Value ) );
        Assert.False( string.IsNullOrEmpty( first.Cells[ "Quantity" ].ErrorDescription ) );

        WinCheckBox cellColor = Harness.Find<WinCheckBox>( demo, "checkBoxCellColor" );
        // Only the CellColor bit of the ErrorBehaviors flags is tested; the other cues are not
        // checked here.
        Assert.True( ( grid.ErrorBehaviors & ErrorBehaviors.CellColor ) != 0 );
        cellColor.Checked = false;
        Harness.Pump();
        Assert.True( ( grid.ErrorBehaviors & ErrorBehaviors.CellColor ) == 0 );
      }
    }
  }
}
