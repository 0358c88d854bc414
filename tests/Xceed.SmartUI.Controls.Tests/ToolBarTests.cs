using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Controls.ToolBar;
using Xunit;
using MenuItem = Xceed.SmartUI.Controls.MenuBar.MenuItem;

namespace Xceed.SmartUI.Controls.Tests
{
  public class ToolBarTests
  {
    [Fact]
    public void S3_ToolsCheckToolsMenuToolTextBoxComboBoxAndLabel()
    {
      SmartToolBar toolBar = new SmartToolBar();
      toolBar.Dock = DockStyle.Top;
      Tool save = new Tool( "Save" );
      save.Shortcut = Shortcut.CtrlS;
      CheckTool bold = new CheckTool( "Bold" );
      CheckTool left = new CheckTool( "Left" );
      CheckTool right = new CheckTool( "Right" );
      left.Grouped = right.Grouped = true;
      MenuTool view = new MenuTool( "View" );
      MenuItem large = new MenuItem( "Large" );
      view.Items.AddRange( new SmartItem[] { large, new MenuItem( "Small" ) } );
      MixedTool undo = new MixedTool( "Undo" );
      undo.Items.Add( new MenuItem( "Undo typing" ) );
      LabelTool label = new LabelTool( "Find:" );
      TextBoxTool find = new TextBoxTool();
      ComboBoxTool zoom = new ComboBoxTool( "Zoom" );
      ComboBoxItem half = new ComboBoxItem( "50%" );
      zoom.Items.AddRange( new SmartItem[] { half, new ComboBoxItem( "100%" ) } );
      toolBar.Items.AddRange( new SmartItem[] { save, new SeparatorTool(), bold, left, right, view, undo, label, find, zoom } );

      string clicked = null;
      Harness.WatchClicks( toolBar, text => clicked = text );
      using( Form form = Harness.Show( toolBar ) )
      {
        // a tool clicks with the mouse and with its shortcut
        Harness.Click( save );
        Assert.Equal( "Save", clicked );
        clicked = null;
        Harness.Key( "ctrl+s" );
        Assert.Equal( "Save", clicked );
        Assert.False( label.CanBeSelected, "line 45" );

        // a check tool toggles; grouped ones act as radio buttons
        Harness.Click( bold );
        Assert.True( bold.Checked, "line 49" );
        bold.DoClick( ClickSource.Keyboard );
        Assert.False( bold.Checked, "line 51" );
        Harness.Click( left );
        Harness.Click( right );
        Assert.True( right.Checked, "line 54" );
        Assert.False( left.Checked, "line 55" );
        right.DoClick( ClickSource.Keyboard );
        Assert.True( right.Checked, "line 57" );
        using( Bitmap bitmap = Harness.Draw( toolBar ) )
          Assert.NotEqual( Harness.Middle( bitmap, left.Bounds ), Harness.Middle( bitmap, right.Bounds ) );

        // a menu tool drops its menu below it; an entry clicks and closes it
        Harness.Click( view );
        Assert.True( view.IsDropDownOpen, "line 63" );
        Harness.Click( large );
        Assert.Equal( "Large", clicked );
        Assert.False( view.IsDropDownOpen, "line 66" );

        // a mixed tool clicks from its left part and drops down from its arrow
        Rectangle bounds = undo.Bounds;
        Harness.Click( toolBar, new Point( bounds.X + 5, bounds.Y + bounds.Height / 2 ) );
        Assert.Equal( "Undo", clicked );
        Assert.False( undo.IsDropDownOpen, "line 72" );
        Harness.Click( toolBar, new Point( bounds.Right - 4, bounds.Y + bounds.Height / 2 ) );
        Assert.True( undo.IsDropDownOpen, "line 74" );
        undo.CloseDropDown();

        // the text box tool carries a real text box that takes the keyboard
        TextBox box = find.VirtualTextBox.TextBox;
        Assert.Same( toolBar, box.Parent );
        Assert.True( find.Bounds.Contains( box.Bounds ), "line 80" );
        Harness.Click( toolBar, new Point( box.Left + 3, box.Top + box.Height / 2 ) );
        Harness.XDo( "type", "--delay", "15", "abc" );
        Assert.Equal( "abc", find.VirtualTextBox.Text );

        // the combo box drops its list; a click on an entry selects it and closes the list
        Harness.Click( toolBar, new Point( zoom.Bounds.Right - 8, zoom.Bounds.Y + zoom.Bounds.Height / 2 ) );
        Assert.True( zoom.IsDropDownOpen, "line 87" );
        Harness.Click( half );
        Assert.Same( half, zoom.SelectedItem );
        Assert.False( zoom.IsDropDownOpen, "line 90" );
      }
    }
  }
}
