using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Xceed.Editors.Tests
{
  public class ControlsTests
  {
    private static void Click( Control control )
    {
      Point point = control.PointToScreen( new Point( control.Width / 2, control.Height / 2 ) );
      Harness.Mouse( "mousemove", point.X, point.Y, "click", 1 );
    }

    /// <summary>
    /// Renders the control off screen at its own size.
    /// </summary>
    private static Bitmap Draw( Control control )
    {
      Bitmap bitmap = new Bitmap( control.Width, control.Height );
      control.DrawToBitmap( bitmap, new Rectangle( Point.Empty, control.Size ) );
      return bitmap;
    }

    [Fact]
    public void E8_ThemedButtonPaintsItsGlyphsAndIconsClicksAndDropsDown()
    {
      Harness.Unlock();
      WinButton button = new WinButton( "Go" );
      button.Size = new Size( 80, 24 );
      WinButton glyph = new WinButton( new ButtonType( ButtonBackgroundImageType.Standard, ButtonImageType.ScrollDown ) );
      glyph.Size = new Size( 24, 24 );
      WinButton icon = new WinButton( new ButtonType( ButtonBackgroundImageType.Standard, ButtonImageType.Save ) );
      icon.Size = new Size( 24, 24 );
      ListBox list = new ListBox();
      list.Items.Add( "a" );
      button.DropDownControl = list;

      using( Form form = Harness.Show( button, glyph, icon ) )
      {
        // The glyph and icon types must paint without throwing; the width only confirms a bitmap
        // came back.
        using( Bitmap bitmap = Draw( glyph ) )
          Assert.Equal( 24, bitmap.Width );

        using( Bitmap bitmap = Draw( icon ) )
          Assert.Equal( 24, bitmap.Width );

        int clicks = 0;
        glyph.Click += delegate { clicks++; };
        // One real click raises Click once.
        Click( glyph );
        Assert.Equal( 1, clicks );

        button.DroppedDown = true;
        // Pump lets the drop-down window show before Visible is read.
        Harness.Pump();
        Assert.True( list.Visible );
        button.DroppedDown = false;
        Harness.Pump();
        Assert.False( button.DroppedDown );
      }
    }

    [Fact]
    public void E9_CheckBoxCyclesItsStatesWhenClicked()
    {
      Harness.Unlock();
      WinCheckBox box = new WinCheckBox( "Check" );
      box.Size = new Size( 120, 24 );
      box.ThreeState = true;

      using( Form form = Harness.Show( box ) )
      {
        int changes = 0;
        box.CheckStateChanged += delegate { changes++; };

        // With ThreeState, clicks cycle Unchecked, Checked, Indeterminate and back to Unchecked,
        // raising CheckStateChanged once each.
        Click( box );
        Assert.Equal( CheckState.Checked, box.CheckState );
        Click( box );
        Assert.Equal( CheckState.Indeterminate, box.CheckState );
        Click( box );
        Assert.Equal( CheckState.Unchecked, box.CheckState );
        Assert.False( box.Checked );
        Assert.Equal( 3, changes );
      }
    }

    [Fact]
    public void E10_PanelHoldsControlsAndDropsDownAsAContainer()
    {
      Harness.Unlock();
      WinPanel panel = new WinPanel();
      panel.Size = new Size( 150, 60 );
      panel.BorderStyle = EnhancedBorderStyle.FixedSingle;
      Button inner = new Button();
      inner.Text = "inner";
      panel.Controls.Add( inner );
      Label content = new Label();
      content.Text = "drop";
      panel.DropDownControl = content;

      using( Form form = Harness.Show( panel ) )
      {
        Assert.Same( panel, inner.Parent );
        // The display rectangle lies inside the border, so it is no wider than the panel.
        Assert.True( panel.DisplayRectangle.Width <= panel.Width );

        panel.DroppedDown = true;
        Harness.Pump();
        Assert.True( content.Visible );
        panel.DroppedDown = false;
        Harness.Pump();
        Assert.False( panel.DroppedDown );
      }
    }

    [Fact]
    public void E11_ScrollBarsMoveByButtonsShaftAndRange()
    {
      Harness.Unlock();
      WinHorizontalScrollBar horizontal = new WinHorizontalScrollBar();
      horizontal.Width = 200;
      WinVerticalScrollBar vertical = new WinVerticalScrollBar();
      vertical.Height = 150;

      using( Form form = Harness.Show( horizontal, vertical ) )
      {
        horizontal.Minimum = 0;
        horizontal.Maximum = 100;
        horizontal.LargeChange = 10;
        horizontal.SmallChange = 1;

        int scrolls = 0;
        horizontal.Scroll += delegate { scrolls++; };

        horizontal.PerformScroll( ScrollType.SmallIncrement );
        Assert.Equal( 1, horizontal.Value );
        horizontal.PerformScroll( ScrollType.LargeIncrement );
        // From 1, a LargeChange of 10 gives 11.
        Assert.Equal( 11, horizontal.Value );
        // Last jumps to Maximum itself, without a Scroll event.
        horizontal.PerformScroll( ScrollType.Last );
        Assert.Equal( 100, horizontal.Value );
        // Two Scroll events: the small and the large increment.
        Assert.Equal( 2, scrolls );

        // A click on the right arrow moves one small step; the range caps LargeChange.
        horizontal.Value = 0;
        Harness.Pump();
        // 4 pixels in from the right edge falls on the right arrow.
        Point arrow = horizontal.PointToScreen( new Point( horizontal.Width - 4, horizontal.Height / 2 ) );
        Harness.Mouse( "mousemove", arrow.X, arrow.Y, "click", 1 );
        Assert.Equal( 1, horizontal.Value );

        vertical.Maximum = 5;
        vertical.LargeChange = 50;
        // With Maximum 5 the range holds 6 values, so LargeChange is capped at 6.
        Assert.Equal( 6, vertical.LargeChange );
        vertical.PerformScroll( ScrollType.LargeIncrement );
        // A large step as big as the range leaves the value at Maximum - LargeChange + 1 = 5 - 6 +
        // 1 = 0.
        Assert.Equal( 0, vertical.Value );
      }
    }

    [Fact]
    public void E9_CheckBoxRaisesCheckedChangedOncePerChange()
    {
      Harness.Unlock();
      WinCheckBox box = new WinCheckBox( "Check" );

      int changes = 0;
      box.CheckedChanged += delegate { changes++; };

      box.Checked = true;
      // Each real change raises CheckedChanged exactly once.
      Assert.Equal( 1, changes );
      box.Checked = false;
      Assert.Equal( 2, changes );
    }

    [Fact]
    public void CheckBoxHandlersOfCheckStateChangedReadTheNewChecked()
    {
      Harness.Unlock();
      WinCheckBox box = new WinCheckBox( "Check" );

      bool seen = false;
      // Checked must already hold the new state when CheckStateChanged handlers run.
      box.CheckStateChanged += delegate { seen = box.Checked; };

      box.CheckState = CheckState.Checked;
      Assert.True( seen );
      box.CheckState = CheckState.Unchecked;
      Assert.False( seen );
    }

    /// <summary>
    /// A panel that builds its own drop-down control when none has been assigned.
    /// </summary>
    private class DefaultDropDownPanel : WinPanel
    {
      protected override Control CreateDefaultDropDownControl()
      {
        Label label = new Label();
        label.Size = new Size( 100, 40 );
        return label;
      }
    }

    [Fact]
    public void E10_PanelCreatesItsDefaultDropDownControl()
    {
      Harness.Unlock();
      DefaultDropDownPanel panel = new DefaultDropDownPanel();

      // Reading DropDownControl with none assigned creates the default one.
      Control control = panel.DropDownControl;
      Assert.IsType<Label>( control );
      // The label's 100 x 40 grows by 2 in each direction: 102 x 42.
      Assert.Equal( new Size( 102, 42 ), panel.DropDownSize );
    }
  }
}
