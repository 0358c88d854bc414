using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Controls.MenuBar;
using Xunit;
using MenuItem = Xceed.SmartUI.Controls.MenuBar.MenuItem;

namespace Xceed.SmartUI.Controls.Tests
{
  public class MenuBarTests
  {
    [Fact]
    public void S1_MenusDropDownSubMenusOpenAndItemsClickByMouseShortcutAndMnemonic()
    {
      SmartMenuBar menuBar = new SmartMenuBar();
      MainMenuItem file = new MainMenuItem( "&File" );
      MenuItem newItem = new MenuItem( "&New" );
      newItem.Shortcut = Shortcut.CtrlN;
      PopupMenuItem recent = new PopupMenuItem( "&Recent" );
      MenuItem a = new MenuItem( "a.txt" );
      recent.Items.Add( a );
      SeparatorMenuItem separator = new SeparatorMenuItem();
      MenuItem exit = new MenuItem( "E&xit" );
      file.Items.AddRange( new SmartItem[] { newItem, recent, separator, exit } );
      MainMenuItem edit = new MainMenuItem( "&Edit" );
      edit.Items.Add( new MenuItem( "&Copy" ) );
      menuBar.Items.AddRange( new SmartItem[] { file, edit } );
      TextBox focus = new TextBox();
      focus.Dock = DockStyle.Bottom;

      string clicked = null;
      Harness.WatchClicks( menuBar, text => clicked = text );
      using( Form form = Harness.Show( menuBar, focus ) )
      {
        Assert.Equal( "Ctrl+N", newItem.ShortcutText );
        Assert.True( file.Bounds.Right <= edit.Bounds.Left, "line 36" );

        // the mouse opens File below the bar; its items, the separator too, are laid out one under the other
        Harness.Click( file );
        Assert.True( file.IsDropDownOpen, "line 40" );
        Assert.Same( file, menuBar.Items.DroppedDownItem );
        Assert.True( newItem.Bounds.Bottom <= recent.Bounds.Top && recent.Bounds.Bottom <= separator.Bounds.Top, "line 42" );
        Assert.True( newItem.ParentSmartControl.PointToScreen( Point.Empty ).Y == menuBar.PointToScreen( new Point( 0, file.Bounds.Bottom ) ).Y, "line 43" );
        Assert.False( separator.CanBeSelected, "line 44" );

        // the pointer over Recent opens its sub-menu; a click on Recent leaves it open
        Harness.Click( recent );
        Assert.True( recent.IsDropDownOpen, "click on Recent" );

        // the keyboard moves past the separator; the sub-menu opens to the right
        newItem.Select();
        Harness.Pump();
        recent.DoClick( ClickSource.Keyboard );
        Assert.True( recent.IsDropDownOpen, "line 50" );
        Assert.True( a.ParentSmartControl.PointToScreen( Point.Empty ).X >= newItem.ParentSmartControl.PointToScreen( Point.Empty ).X + recent.Bounds.Width - 2, "line 51" );

        // clicking an entry of the sub-menu clicks it and closes every menu
        Harness.Click( a );
        Assert.Equal( "a.txt", clicked );
        Assert.False( recent.IsDropDownOpen, "line 56" );
        Assert.False( file.IsDropDownOpen, "line 57" );

        // the shortcut fires with the focus elsewhere on the form
        clicked = null;
        focus.Focus();
        Harness.Pump();
        Harness.Key( "ctrl+n" );
        Assert.Equal( "&New", clicked );

        // the keyboard walks the menus: Alt+F opens File on its first entry, Down moves, Enter opens the
        // sub-menu, Enter clicks its entry; Escape closes a menu, a click elsewhere closes them all
        clicked = null;
        Harness.Key( "alt+f" );
        Assert.True( file.IsDropDownOpen, "alt+f" );
        Assert.True( newItem.Selected, "first entry" );
        Harness.Key( "Down" );
        Assert.True( recent.Selected, "down" );
        Harness.Key( "Return" );
        Assert.True( recent.IsDropDownOpen, "enter opens" );
        Harness.Key( "Escape" );
        Assert.False( recent.IsDropDownOpen, "escape" );
        Assert.True( file.IsDropDownOpen, "escape closes one" );
        Harness.Key( "Return" );
        Harness.Key( "Return" );
        Assert.Equal( "a.txt", clicked );
        Assert.False( file.IsDropDownOpen, "closed after click" );
        Harness.Click( file );
        Harness.Click( focus, new Point( 5, 5 ) );
        Assert.False( file.IsDropDownOpen, "click elsewhere" );

        // Alt+E opens Edit; Right moves to the next menu (wrapping to File)
        Harness.Key( "alt+e" );
        Assert.True( edit.IsDropDownOpen, "line 68" );
        edit.SelectNextItem();
        Harness.Pump();
        Assert.False( edit.IsDropDownOpen, "line 71" );
        Assert.True( file.IsDropDownOpen, "line 72" );
        file.CloseDropDown();

        // a disabled entry does not click
        clicked = null;
        exit.Enabled = false;
        exit.DoClick( ClickSource.Keyboard );
        Assert.Null( clicked );
      }
    }

    [Fact]
    public void S2_MdiButtonsComeWithAMaximizedChildAndActOnIt()
    {
      Form form = new Form();
      form.IsMdiContainer = true;
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 10, 10 );
      form.Size = new Size( 500, 400 );
      SmartMenuBar menuBar = new SmartMenuBar();
      menuBar.Items.Add( new MainMenuItem( "&Window" ) );
      form.Controls.Add( menuBar );
      menuBar.HandleMdiControlButtons = true;
      using( form )
      {
        form.Show();
        Harness.Pump();
        Form child = new Form();
        child.MdiParent = form;
        child.Text = "child";
        child.Show();
        child.WindowState = FormWindowState.Maximized;
        Harness.Pump();
        Assert.Equal( 4, menuBar.Items.Count );
        Assert.IsType<MDICloseButtonItem>( menuBar.Items[ 3 ] );
        Assert.True( menuBar.Items[ 3 ].Bounds.Right >= menuBar.ClientSize.Width - 4, "line 107" );

        // the restore button restores the child, and the buttons go
        SmartItem restore = menuBar.Items[ 2 ];
        Assert.IsType<MDIRestoreButtonItem>( restore );
        Harness.Click( restore );
        Assert.Equal( FormWindowState.Normal, child.WindowState );
        Assert.Single( menuBar.Items );

        child.WindowState = FormWindowState.Maximized;
        Harness.Pump();
        menuBar.Items[ 3 ].DoClick( ClickSource.Mouse );
        Harness.Pump();
        Assert.True( child.IsDisposed || !child.Visible, "line 120" );
      }
    }
  }
}
