using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabbedMdi;
using Xceed.DockingWindows.TabStrip;
using Xunit;

namespace Xceed.DockingWindows.Tests
{
  public class OverflowTests
  {
    /// <summary>
    /// Tabs that overflow a VS2003 strip scroll with its buttons; in VS2005 style the tab
    /// list drops down from its button and picks a child; Ctrl+Tab switches to the child used last.
    /// </summary>
    [Fact]
    public void OverflowingTabsScrollAndDropDownAndCtrlTabSwitches()
    {
      Form form = Harness.ShowMdiForm( 6 );

      try
      {
        form.ClientSize = new Size( 320, 240 );
        TabbedMdiManager manager = new TabbedMdiManager( form );
        Harness.Pump();

        TabbedMdiTabStrip strip = manager.TabGroups[ 0 ].TabStrip;
        Control next = strip.Controls[ 1 ], dropDown = strip.Controls[ 2 ], previous = strip.Controls[ 3 ];

        // VS2003: the scroll buttons, "previous" disabled at the start
        strip.SelectedTab = strip.Tabs[ 0 ];
        Harness.Pump();
        Assert.True( next.Visible && previous.Visible && !dropDown.Visible );
        Assert.True( next.Enabled );
        Assert.False( previous.Enabled );

        Point probe = new Point( 40, strip.Height / 2 );
        Assert.Same( strip.Tabs[ 0 ], strip.GetTabAtPoint( probe ) );

        Point point = next.PointToScreen( new Point( next.Width / 2, next.Height / 2 ) );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
        Assert.True( previous.Enabled );
        Assert.NotSame( strip.Tabs[ 0 ], strip.GetTabAtPoint( probe ) );

        point = previous.PointToScreen( new Point( previous.Width / 2, previous.Height / 2 ) );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
        Assert.Same( strip.Tabs[ 0 ], strip.GetTabAtPoint( probe ) );

        // VS2005: the drop-down button lists the tabs; picking the last one activates its child
        manager.Style = RenderStyle.VS2005;
        Harness.Pump();
        Assert.True( dropDown.Visible && !next.Visible && !previous.Visible );

        point = dropDown.PointToScreen( new Point( dropDown.Width / 2, dropDown.Height / 2 ) );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
        // the list opens under the button with an entry a tab, in the strip's order (laid out as such a
        // menu is): the sixth entry is the sixth child
        using( ContextMenuStrip list = new ContextMenuStrip() )
        {
          foreach( Tab tab in strip.Tabs )
            list.Items.Add( new ToolStripMenuItem( tab.Text, tab.Image ) );
          list.PerformLayout();
          Rectangle entry = list.Items[ 5 ].Bounds;
          point = dropDown.PointToScreen( new Point( entry.X + 20, dropDown.Height + 2 + entry.Y + entry.Height / 2 ) );
        }
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
        Assert.Equal( "Document 6", form.ActiveMdiChild.Text );

        // the selected tab is brought into view
        Assert.Same( strip.SelectedTab, strip.GetTabAtPoint( new Point( 40, strip.Height / 2 ) ) );

        // Ctrl+Tab goes back to the child used before
        Harness.Xdo( "keydown", "ctrl", "key", "Tab" );
        CtrlTabList mdiList = CtrlTabForm.Instanse.MdiList;
        Assert.True( CtrlTabForm.Instanse.Visible );
        Assert.Equal( 6, mdiList.Items.Count );
        Assert.Equal( "Document 6", mdiList.Items[ 0 ].Text );
        Assert.Same( mdiList.Items[ 1 ], mdiList.SelectedItem );
        Harness.Xdo( "keyup", "ctrl" );
        Assert.False( CtrlTabForm.Instanse.Visible );
        Assert.Equal( "Document 1", form.ActiveMdiChild.Text );
      }
      finally
      {
        form.Close();
      }
    }

    /// <summary>
    /// A Ctrl+Tab list only two slots tall, both its scroll buttons shown once it scrolls: picking
    /// an item below its window settles instead of scrolling back and forth for ever.
    /// </summary>
    [Fact]
    public void TwoSlotCtrlTabListSelectsAnItemBelowItsWindow()
    {
      using( CtrlTabList list = new CtrlTabList() )
      {
        for( int i = 1; i <= 5; i++ )
          list.Items.Add( new CtrlTabListItem( "Document " + i, null ) );

        list.Height = 2 * ( CtrlTabList.c_defaultItemSize.Height + 3 );
        list.SelectedItem = list.Items[ 3 ];

        Assert.Same( list.Items[ 3 ], list.SelectedItem );
        Assert.True( list.TopItemIndex > 0 );
      }
    }
  }
}
