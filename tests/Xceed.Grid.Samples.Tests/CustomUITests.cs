extern alias CustomUI;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class CustomUITests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( CustomUI::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void CustomUI_PaintsItsPartsOnlyWhileChecked()
    {
      Harness.Unlock();
      CustomUI::Xceed.Grid.Samples.CustomUI demo = ( CustomUI::Xceed.Grid.Samples.CustomUI )CustomUI::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.FindFirst<GridControl>( demo );
        Assert.IsType<CustomUI::Xceed.Grid.Samples.CustomDataRow>( grid.DataRows[ 0 ] );

        Bitmap custom = Draw( grid );
        demo.CheckDataRows.Checked = false;
        demo.CheckRowSelectionPane.Checked = false;
        Harness.Pump();
        Bitmap plain = Draw( grid );

        Assert.False( Same( custom, plain ) );
      }
    }

    private static Bitmap Draw( Control control )
    {
      Bitmap bitmap = new Bitmap( control.Width, control.Height );
      control.DrawToBitmap( bitmap, new Rectangle( Point.Empty, control.Size ) );
      return bitmap;
    }

    private static bool Same( Bitmap a, Bitmap b )
    {
      for( int y = 0; y < a.Height; y += 2 )
      {
        for( int x = 0; x < a.Width; x += 2 )
        {
          if( a.GetPixel( x, y ) != b.GetPixel( x, y ) )
            return false;
        }
      }

      return true;
    }
  }
}
