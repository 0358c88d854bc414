using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Controls.OfficeTaskPane;
using Xceed.SmartUI.Controls.OutlookShortcutBar;
using Xceed.SmartUI.Controls.TabStrip;
using Xunit;
using OutlookGroup = Xceed.SmartUI.Controls.OutlookShortcutBar.Group;
using TaskGroup = Xceed.SmartUI.Controls.OfficeTaskPane.Group;
using Shortcut = Xceed.SmartUI.Controls.OutlookShortcutBar.Shortcut;

namespace Xceed.SmartUI.Controls.Tests
{
  public class PaneTests
  {
    [Fact]
    public void S7_S8_S9_OutlookGroupsTabsAndTaskPaneGroupsSelectAndClick()
    {
      SmartOutlookShortcutBar outlook = new SmartOutlookShortcutBar();
      outlook.Dock = DockStyle.Left;
      outlook.Width = 150;
      OutlookGroup mail = new OutlookGroup( "Mail" );
      Shortcut inbox = new Shortcut( "Inbox" );
      mail.Items.Add( inbox );
      OutlookGroup notes = new OutlookGroup( "Notes" );
      Shortcut today = new Shortcut( "Today" );
      notes.Items.Add( today );
      outlook.Items.AddRange( new SmartItem[] { mail, notes } );
      // Expanded is set after the group joins the bar.
      mail.Expanded = true;

      SmartTabStrip tabs = new SmartTabStrip();
      tabs.Dock = DockStyle.Top;
      Tab first = new Tab( "First" );
      Tab second = new Tab( "Second" );
      tabs.Items.AddRange( new SmartItem[] { first, second } );

      SmartOfficeTaskPane pane = new SmartOfficeTaskPane();
      pane.Dock = DockStyle.Fill;
      TaskGroup open = new TaskGroup( "Open a document" );
      Task recent = new Task( "recent.doc" );
      open.Items.AddRange( new SmartItem[] { recent, new Task( "More documents..." ) } );
      TaskGroup create = new TaskGroup( "New" );
      create.Items.Add( new Task( "Blank document" ) );
      pane.Items.AddRange( new SmartItem[] { open, create } );

      string clicked = null;
      // One handler is shared by all three controls, so clicked holds the text of the last item
      // clicked anywhere.
      Action<string> handler = text => clicked = text;
      Harness.WatchClicks( outlook, handler );
      Harness.WatchClicks( tabs, handler );
      Harness.WatchClicks( pane, handler );
      using( Form form = Harness.Show( pane, tabs, outlook ) )
      {
        // Outlook bar: the open group shows its shortcuts between the headers; the other header sits at the bottom
        Assert.True( inbox.Bounds.Top > mail.Bounds.Bottom && notes.Bounds.Top > inbox.Bounds.Bottom, "open group" );
        // 4 pixels of slack allow for the control's border.
        Assert.True( notes.Bounds.Bottom >= outlook.ClientSize.Height - 4, "bottom" );
        Harness.Click( inbox );
        Assert.Equal( "Inbox", clicked );
        Harness.Click( notes );
        Assert.True( notes.Expanded, "notes" );
        Assert.False( mail.Expanded, "mail" );
        // Layout after the expansion change runs on the message loop, so it is pumped before
        // bounds are read.
        Harness.Pump();
        // With notes open, its header moves into the upper half and its shortcut shows beneath it.
        Assert.True( today.Bounds.Top > notes.Bounds.Bottom && notes.Bounds.Top < outlook.ClientSize.Height / 2, "moved" );

        // tab strip: the first tab starts selected; a click selects another
        Assert.True( first.Selected, "first" );
        Assert.True( second.Bounds.Left >= first.Bounds.Right, "side by side" );
        Harness.Click( second );
        Assert.True( second.Selected, "second" );
        Assert.False( first.Selected, "first off" );
        // Keys go to the focused control, so the strip needs focus before Left.
        tabs.Focus();
        Harness.Key( "Left" );
        Assert.True( first.Selected, "left" );

        // task pane: each group's tasks under its title; a click on a task clicks it, not on its empty icon strip
        Assert.True( recent.Bounds.Top >= open.Bounds.Bottom && create.Bounds.Top > recent.Bounds.Bottom, "tasks" );
        Harness.Click( recent );
        Assert.Equal( "recent.doc", clicked );
        clicked = null;
        // One pixel inside the task's left edge lies on its icon strip, which holds no icon, so no
        // click may be raised.
        Harness.Click( pane, new Point( recent.Bounds.Left + 1, recent.Bounds.Top + recent.Bounds.Height / 2 ) );
        Assert.Null( clicked );
        // The task pane does not take Whidbey and must refuse it with ArgumentException.
        Assert.Throws<ArgumentException>( () => pane.UIStyle = Xceed.SmartUI.UIStyle.UIStyle.Whidbey );
      }
    }
  }
}
