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

    // The two scrolling text rows (top and bottom of the grid) tick every 15 ms and each tick
    // repaints the grid; under Mono a repaint takes longer than that, so a message pump that
    // runs until the queue is empty (Harness.Pump) never returns while they scroll. The form is
    // shown without pumping and the grid drawn on demand; the scrolling is checked in the
    // program's own message loop (CustomUI_ScrollsItsTextInItsMessageLoop).
    [Fact]
    public void CustomUI_PaintsItsPartsOnlyWhileChecked()
    {
      Harness.Unlock();
      CustomUI::Xceed.Grid.Samples.CustomUI demo = ( CustomUI::Xceed.Grid.Samples.CustomUI )CustomUI::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Show( demo ) )
      {
        GridControl grid = Harness.FindFirst<GridControl>( demo );
        Assert.IsType<CustomUI::Xceed.Grid.Samples.CustomDataRow>( grid.DataRows[ 0 ] );

        Bitmap custom = Draw( grid );

        // The column headers show their gradient (lighter at the top; the start of the first
        // header holds no text), the data rows their hatch (they differ from their plain look).
        Rectangle header = grid.FixedHeaderRows[ 1 ].Bounds;
        Assert.True( custom.GetPixel( header.X + 20, header.Y + 1 ).GetBrightness() > custom.GetPixel( header.X + 20, header.Y + header.Height / 2 ).GetBrightness() );

        Rectangle rows = new Rectangle( header.X, header.Bottom, header.Width, grid.Height - header.Bottom - 40 );
        demo.CheckDataRows.Checked = false;
        Assert.False( Same( custom.Clone( rows, custom.PixelFormat ), Draw( grid, rows ) ) );
        demo.CheckDataRows.Checked = true;

        foreach( CheckBox part in new CheckBox[] { demo.CheckColumnManager, demo.CheckDataRows, demo.CheckRowSelectionPane,
          demo.CheckHeaderFooterRows, demo.CheckGroupManagerRow, demo.CheckExpandGroupButton } )
        {
          part.Checked = false;
          Assert.False( Same( custom, Draw( grid ) ), part.Text );

          part.Checked = true;
          Assert.True( Same( custom, Draw( grid ) ), part.Text );
        }
      }
    }

    // As its user runs it, in the program's message loop: the header row's text scrolls; a click
    // on "Header and footer rows" stops the custom painting (the text stands still).
    [Fact]
    public void CustomUI_ScrollsItsTextInItsMessageLoop()
    {
      Harness.Unlock();
      CustomUI::Xceed.Grid.Samples.CustomUI demo = ( CustomUI::Xceed.Grid.Samples.CustomUI )CustomUI::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );
      Bitmap[] shots = new Bitmap[ 4 ];
      Exception error = null;

      using( Form form = new Form() )
      using( Timer timer = new Timer() )
      {
        form.StartPosition = FormStartPosition.Manual;
        form.Location = new Point( 0, 0 );
        form.ClientSize = new Size( 816, 590 );
        demo.Dock = DockStyle.Fill;
        form.Controls.Add( demo );

        int step = 0;
        timer.Interval = 500;
        timer.Tick += delegate
        {
          try
          {
            GridControl grid = Harness.FindFirst<GridControl>( demo );
            shots[ step ] = Draw( grid, grid.FixedHeaderRows[ 0 ].Bounds );

            if( step == 1 )
              Click( demo.CheckHeaderFooterRows.PointToScreen( new Point( 8, demo.CheckHeaderFooterRows.Height / 2 ) ) );
          }
          catch( Exception e )
          {
            error = e;
            step = shots.Length - 1;
          }

          if( ++step == shots.Length )
            form.Close();
        };
        form.Shown += delegate { timer.Start(); };

        Application.Run( form );
      }

      Assert.Null( error );
      Assert.False( Same( shots[ 0 ], shots[ 1 ] ), "the header text scrolls" );
      Assert.False( demo.CheckHeaderFooterRows.Checked, "the click unchecks the header and footer rows" );
      Assert.True( Same( shots[ 2 ], shots[ 3 ] ), "the text stands still" );
    }

    private static void Click( Point screen )
    {
      using( System.Diagnostics.Process process = System.Diagnostics.Process.Start( "xdotool", "mousemove " + screen.X + " " + screen.Y + " click 1" ) )
        process.WaitForExit();
    }

    private static Form Show( Control demo )
    {
      Form form = new Form();
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 0, 0 );
      form.ClientSize = new Size( 816, 590 );
      demo.Dock = DockStyle.Fill;
      form.Controls.Add( demo );
      form.Show();
      return form;
    }

    private static Bitmap Draw( Control control )
    {
      Bitmap bitmap = new Bitmap( control.Width, control.Height );
      control.DrawToBitmap( bitmap, new Rectangle( Point.Empty, control.Size ) );
      return bitmap;
    }

    private static Bitmap Draw( Control control, Rectangle part )
    {
      using( Bitmap whole = Draw( control ) )
        return whole.Clone( part, whole.PixelFormat );
    }

    private static bool Same( Bitmap a, Bitmap b )
    {
      for( int y = 0; y < a.Height; y++ )
      {
        for( int x = 0; x < a.Width; x++ )
        {
          if( a.GetPixel( x, y ) != b.GetPixel( x, y ) )
            return false;
        }
      }

      return true;
    }
  }
}
