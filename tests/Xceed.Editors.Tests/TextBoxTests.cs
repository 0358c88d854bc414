using System;
using System.Windows.Forms;
using Xunit;

namespace Xceed.Editors.Tests
{
  public class TextBoxTests
  {
    [Fact]
    public void E1_TextBoxWithSideButtonsDropsDownItsControl()
    {
      WinTextBox box = new WinTextBox();
      box.Width = 200;
      WinButton side = new WinButton( "..." );
      box.SideButtons.Add( side );
      ListBox list = new ListBox();
      list.Items.Add( "one" );
      box.DropDownControl = list;
      box.Text = "hello";

      using( Form form = Harness.Show( box ) )
      {
        Assert.Equal( "hello", box.Text );
        Assert.Equal( 1, box.SideButtons.Count );

        int changed = 0;
        // Counting starts only after the text is set, so the two toggles below give exactly 2.
        box.DroppedDownChanged += delegate { changed++; };
        box.DroppedDown = true;
        Harness.Pump();
        Assert.True( box.DroppedDown );
        Assert.True( list.Visible );

        box.DroppedDown = false;
        Harness.Pump();
        Assert.False( box.DroppedDown );
        Assert.Equal( 2, changed );

        // A click outside the drop-down closes it.
        box.DroppedDown = true;
        Harness.Pump();
        // The point must stay off the 200-pixel-wide box and its drop-down for the click to count
        // as outside.
        System.Drawing.Point outside = form.PointToScreen( new System.Drawing.Point( 400, 300 ) );
        Harness.Mouse( "mousemove", outside.X, outside.Y, "click", 1 );
        Assert.False( box.DroppedDown );
      }
    }

    /// <summary>
    /// A text box put on a design surface gets its designer (a forms designer creates it through its
    /// public constructor), with its verbs.
    /// </summary>
    [Fact]
    public void D1_TextBoxGoesOnADesignSurfaceWithItsDesigner()
    {
      Harness.Unlock();

      using( System.ComponentModel.Design.DesignSurface surface = new System.ComponentModel.Design.DesignSurface() )
      {
        // Loading with a Form type gives the surface a root component, so the host can create
        // components on it.
        surface.BeginLoad( typeof( Form ) );
        System.ComponentModel.Design.IDesignerHost host = ( System.ComponentModel.Design.IDesignerHost )surface.GetService( typeof( System.ComponentModel.Design.IDesignerHost ) );
        WinTextBox box = ( WinTextBox )host.CreateComponent( typeof( WinTextBox ) );

        Xceed.Editors.Design.WinTextBoxDesigner designer = Assert.IsType<Xceed.Editors.Design.WinTextBoxDesigner>( host.GetDesigner( box ) );
        // The add-button verb must stay first in the verb list.
        Assert.Equal( "Add button", designer.Verbs[ 0 ].Text );
      }
    }

    [Fact]
    public void E2_MaskedInputFormatsTypedText()
    {
      WinTextBox box = new WinTextBox();
      box.Width = 200;
      box.TextBoxArea.Mask = "(999) 999-9999";

      using( Form form = Harness.Show( box ) )
      {
        Harness.Type( box, "5551234567" );

        // RawText keeps only the typed digits, and Text adds the mask's literals, e.g. 5551234567
        // gives (555) 123-4567.
        Assert.Equal( "5551234567", box.TextBoxArea.RawText );
        Assert.Equal( "(555) 123-4567", box.Text );
      }
    }
  
    [Fact]
    public void E2_MaskRefusesWrongCharactersSkipsTypedLiteralsAndKeepsItsMaskOnConflict()
    {
      WinTextBox box = new WinTextBox();
      box.Width = 200;
      box.TextBoxArea.Mask = ">@9@ 9@9";

      using( Form form = Harness.Show( box ) )
      {
        // A digit where a letter goes is refused; the leading '>' upper-cases.
        Harness.Type( box, "1j4n 1l6" );
        // The leading '1' is dropped and the typed space matches the literal and is skipped, so
        // the raw text is J4N1L6.
        Assert.Equal( "J4N1L6", box.TextBoxArea.RawText );
        Assert.Equal( "J4N 1L6", box.Text );

        // The raw text does not fit a digits-only mask: the mask is refused and kept.
        Assert.Throws<ArgumentException>( () => box.TextBoxArea.Mask = "999999" );
        Assert.Equal( ">@9@ 9@9", box.TextBoxArea.Mask );

        // Clearing the mask leaves the raw text as Text, without the literal space.
        box.TextBoxArea.Mask = string.Empty;
        Assert.Equal( "J4N1L6", box.Text );
      }
    }

    [Fact]
    public void E1_SideButtonsAreInsertedAndReplacedAtTheirIndex()
    {
      Harness.Unlock();
      WinTextBox box = new WinTextBox();
      WinButton first = new WinButton( "1" );
      WinButton second = new WinButton( "2" );
      box.SideButtons.Add( first );
      box.SideButtons.Add( second );

      WinButton inserted = new WinButton( "0" );
      // Insert shifts later buttons up by one, while the indexer replaces in place without
      // shifting.
      box.SideButtons.Insert( 0, inserted );
      Assert.Same( inserted, box.SideButtons[ 0 ] );
      Assert.Same( first, box.SideButtons[ 1 ] );

      WinButton replacement = new WinButton( "R" );
      box.SideButtons[ 1 ] = replacement;
      Assert.Same( replacement, box.SideButtons[ 1 ] );
      Assert.Same( second, box.SideButtons[ 2 ] );
    }

    [Fact]
    public void E2_TextAreaOutsideATextBoxTakesItsParentsColorChange()
    {
      Harness.Unlock();
      TextBoxArea area = new TextBoxArea();
      Panel panel = new Panel();
      panel.Controls.Add( area );

      // The area's parent is a plain Panel, and a colour change there must not detach it.
      panel.BackColor = System.Drawing.Color.Red;
      Assert.Same( panel, area.Parent );
    }

    [Fact]
    public void E1_ClickOnTheBorderIsReportedAtItsClientPointWithItsButton()
    {
      WinTextBox box = new WinTextBox();
      box.Width = 200;

      using( Form form = Harness.Show( box ) )
      {
        // MinValue marks "no event seen", so a missed MouseDown fails the location check.
        System.Drawing.Point location = new System.Drawing.Point( int.MinValue, int.MinValue );
        MouseButtons button = MouseButtons.None;
        box.MouseDown += delegate( object sender, MouseEventArgs e ) { location = e.Location; button = e.Button; };

        // The box's left edge at half height, in form client coordinates, converted to screen for
        // the harness.
        System.Drawing.Point border = form.PointToScreen( new System.Drawing.Point( box.Left, box.Top + ( box.Height / 2 ) ) );
        Harness.Mouse( "mousemove", border.X, border.Y, "click", 1 );

        // The event must report the box's client coordinates, not screen or form ones.
        Assert.Equal( box.PointToClient( border ), location );
        Assert.Equal( MouseButtons.Left, button );
      }
    }
  }
}
