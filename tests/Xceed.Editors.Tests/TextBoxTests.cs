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
        surface.BeginLoad( typeof( Form ) );
        System.ComponentModel.Design.IDesignerHost host = ( System.ComponentModel.Design.IDesignerHost )surface.GetService( typeof( System.ComponentModel.Design.IDesignerHost ) );
        WinTextBox box = ( WinTextBox )host.CreateComponent( typeof( WinTextBox ) );

        Xceed.Editors.Design.WinTextBoxDesigner designer = Assert.IsType<Xceed.Editors.Design.WinTextBoxDesigner>( host.GetDesigner( box ) );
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
        Assert.Equal( "J4N1L6", box.TextBoxArea.RawText );
        Assert.Equal( "J4N 1L6", box.Text );

        // The raw text does not fit a digits-only mask: the mask is refused and kept.
        Assert.Throws<ArgumentException>( () => box.TextBoxArea.Mask = "999999" );
        Assert.Equal( ">@9@ 9@9", box.TextBoxArea.Mask );

        box.TextBoxArea.Mask = string.Empty;
        Assert.Equal( "J4N1L6", box.Text );
      }
    }
  }
}
