using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabbedMdi;
using Xceed.DockingWindows.TabStrip;
using Xunit;

namespace Xceed.DockingWindows.Tests
{
  public class PaintTests
  {
    /// <summary>
    /// Draws the whole strip into a new bitmap on each call, so each sample shows the current
    /// appearance.
    /// </summary>
    private static Color PixelOf( TabbedMdiTabStrip strip, int x, int y )
    {
      using( Bitmap bitmap = Harness.Draw( strip ) )
        return bitmap.GetPixel( x, y );
    }

    /// <summary>
    /// The strips paint in the manager's style with its TabStripAppearance: the selected
    /// tab and the strip's background in their colours, VS2005's tab outline in the border colour;
    /// a changed appearance reaches the strips of every group.
    /// </summary>
    [Fact]
    public void StylesAndAppearancePaintTheStrips()
    {
      Form form = Harness.ShowMdiForm( 3 );

      try
      {
        TabbedMdiManager manager = new TabbedMdiManager( form );
        TabbedMdiTabGroup second = new TabbedMdiTabGroup();
        manager.TabGroups.Add( second );
        // The third child goes to a second group, so the appearance change below is checked on
        // more than one strip.
        second.MdiForms.Add( form.MdiChildren[ 2 ] );
        Harness.Pump();

        TabbedMdiTabStrip strip = manager.TabGroups[ 0 ].TabStrip;
        Rectangle selected = strip.SelectedTab.Bounds;
        // 3 pixels in from the selected tab's top-right corner: inside the tab, off its outline.
        Point inSelected = new Point( selected.Right - 3, selected.Top + 3 );
        // 40 pixels from the right edge at mid-height, taken to lie past the last tab.
        Point background = new Point( strip.Width - 40, strip.Height / 2 );
        TabbedMdiTabStripAppearance appearance = manager.TabStripAppearance;

        Assert.Equal( RenderStyle.VS2003, manager.Style );
        Assert.Equal( appearance.SelectedTabBackColor.ToArgb(), PixelOf( strip, inSelected.X, inSelected.Y ).ToArgb() );
        Assert.Equal( appearance.BackColor.ToArgb(), PixelOf( strip, background.X, background.Y ).ToArgb() );
        // Without this, the two pixel checks above could pass on a single colour.
        Assert.NotEqual( appearance.BackColor.ToArgb(), appearance.SelectedTabBackColor.ToArgb() );

        // VS2005: another default background, the tabs outlined in the border colour
        manager.Style = RenderStyle.VS2005;
        Harness.Pump();
        // Bounds are read again, because the style change can move the tab.
        selected = strip.SelectedTab.Bounds;
        Assert.Equal( SystemColors.Control.ToArgb(), appearance.BackColor.ToArgb() );
        // The middle of the tab's top edge lies on the VS2005 outline.
        Assert.Equal( appearance.TabBorderColor.ToArgb(), PixelOf( strip, selected.Left + selected.Width / 2, selected.Top ).ToArgb() );
        Assert.Equal( appearance.SelectedTabBackColor.ToArgb(), PixelOf( strip, selected.Right - 3, selected.Top + 3 ).ToArgb() );

        appearance.SelectedTabBackColor = Color.Red;
        appearance.BackColor = Color.Blue;
        Harness.Pump();

        foreach( TabbedMdiTabGroup group in manager.TabGroups )
        {
          selected = group.TabStrip.SelectedTab.Bounds;
          Assert.Equal( Color.Red.ToArgb(), PixelOf( group.TabStrip, selected.Right - 3, selected.Top + 3 ).ToArgb() );
          Assert.Equal( Color.Blue.ToArgb(), PixelOf( group.TabStrip, group.TabStrip.Width - 40, group.TabStrip.Height / 2 ).ToArgb() );
        }

        // Resetting returns to the style default, SystemColors.Control under VS2005.
        appearance.ResetBackColor();
        Harness.Pump();
        Assert.Equal( SystemColors.Control.ToArgb(), PixelOf( strip, background.X, background.Y ).ToArgb() );
      }
      finally
      {
        form.Close();
      }
    }
  }
}
