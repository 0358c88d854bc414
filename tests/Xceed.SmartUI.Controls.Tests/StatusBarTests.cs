using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Controls.StatusBar;
using Xunit;
using Panel = Xceed.SmartUI.Controls.StatusBar.Panel;

namespace Xceed.SmartUI.Controls.Tests
{
  public class StatusBarTests
  {
    [Fact]
    public void S6_PanelsSpringProgressDateTimeAndKeyStates()
    {
      SmartStatusBar statusBar = new SmartStatusBar();
      statusBar.Dock = DockStyle.Bottom;
      Panel text = new Panel( "Ready" );
      SpringPanel spring = new SpringPanel();
      ProgressPanel progress = new ProgressPanel();
      progress.Value = 25;
      CapsStatePanel caps = new CapsStatePanel();
      InsStatePanel ins = new InsStatePanel();
      DateTimePanel clock = new DateTimePanel();
      statusBar.Items.AddRange( new SmartItem[] { text, spring, progress, caps, ins, clock } );

      using( Form form = Harness.Show( statusBar ) )
      {
        // the spring takes the room the others leave; the last panel ends at the right edge
        Assert.True( spring.Bounds.Width > spring.IdealSize.Width, "spring" );
        Assert.True( clock.Bounds.Right >= statusBar.ClientSize.Width - 4, "right" );
        Assert.Equal( "CAPS", caps.Text );

        // the progress bar fills in proportion to the value
        int quarter, threeQuarters;
        using( Bitmap bitmap = Harness.Draw( statusBar ) )
          quarter = Harness.Count( bitmap, progress.Bounds, SystemColors.Highlight );
        progress.Value = 75;
        Harness.Pump();
        using( Bitmap bitmap = Harness.Draw( statusBar ) )
          threeQuarters = Harness.Count( bitmap, progress.Bounds, SystemColors.Highlight );
        Assert.True( quarter > 0 && threeQuarters > 2 * quarter, "progress " + quarter + " " + threeQuarters );
        progress.PerformStep();
        Assert.Equal( 85, progress.Value );

        // the clock shows the time in its format
        clock.Format = "yyyy";
        Assert.Equal( DateTime.Now.Year.ToString(), clock.Text );

        // Insert toggles the insert panel's own state, and the panel grays while it is off (Mono under Xvfb
        // reports no Caps Lock state: that panel stays off here)
        bool insert = ins.KeyState;
        int inkOff, inkOn;
        using( Bitmap bitmap = Harness.Draw( statusBar ) )
          inkOff = Harness.Count( bitmap, ins.Bounds, SystemColors.GrayText );
        Harness.Key( "Insert" );
        Assert.NotEqual( insert, ins.KeyState );
        using( Bitmap bitmap = Harness.Draw( statusBar ) )
          inkOn = Harness.Count( bitmap, ins.Bounds, SystemColors.GrayText );
        Assert.True( insert ? inkOn > inkOff : inkOff > inkOn, "gray " + inkOff + " " + inkOn );
        Assert.False( caps.KeyState, "caps" );
      }
    }

    // A format that date formatting rejects is refused and the panel keeps the format it had, so
    // its timer goes on ticking.
    [Fact]
    public void S6_DateTimePanelRefusesABadFormat()
    {
      using( DateTimePanel clock = new DateTimePanel() )
      {
        clock.Format = "yyyy";
        Assert.Throws<FormatException>( () => clock.Format = "q" );
        Assert.Equal( "yyyy", clock.Format );
      }
    }
  }
}
