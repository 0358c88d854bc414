using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabbedMdi;
using Xunit;

namespace Xceed.DockingWindows.Tests
{
  public class TabGroupTests
  {
    private static void ClickMenuItem( ContextMenuStrip menu, string text )
    {
      foreach( ToolStripItem item in menu.Items )
      {
        if( item.Text.Replace( "&", "" ) == text )
        {
          Point point = menu.PointToScreen( new Point( item.Bounds.X + 20, item.Bounds.Y + item.Bounds.Height / 2 ) );
          Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
          return;
        }
      }

      throw new InvalidOperationException( "No menu item " + text );
    }

    private static List<string> Texts( ToolStripItemCollection items )
    {
      List<string> texts = new List<string>();

      foreach( ToolStripItem item in items )
      {
        if( !( item is ToolStripSeparator ) )
          texts.Add( item.Text.Replace( "&", "" ) );
      }

      return texts;
    }

    /// <summary>
    /// The tab menu makes a new vertical group, moves a form to the next group, the splitter
    /// moves the edge between the groups, a tab dropped outside its strip opens the drag menu, and
    /// the group events follow.
    /// </summary>
    [Fact]
    public void TabMenuSplitsGroupsAndSplitterMovesTheirEdge()
    {
      Form form = Harness.ShowMdiForm( 3 );

      try
      {
        TabbedMdiManager manager = new TabbedMdiManager( form );
        Harness.Pump();

        List<string> events = new List<string>();
        ContextMenuStrip shownMenu = null;
        manager.AddingGroup += delegate( object sender, AddingGroupEventArgs e ) { events.Add( "adding " + e.Index ); };
        manager.GroupAdded += delegate( object sender, GroupAddedEventArgs e ) { events.Add( "added " + e.Index ); };
        manager.RemovingGroup += delegate( object sender, RemovingGroupEventArgs e ) { events.Add( "removing " + e.Index ); };
        manager.GroupRemoved += delegate( object sender, GroupRemovedEventArgs e ) { events.Add( "removed " + e.Index ); };
        manager.ShowingTabMenu += delegate( object sender, ShowingMenuEventArgs e ) { shownMenu = e.TabMenu; };

        TabbedMdiTabGroup first = manager.TabGroups[ 0 ];
        Point point = Harness.TabCenter( first.TabStrip.Tabs[ 2 ] );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 3 );

        Assert.NotNull( shownMenu );
        Assert.Equal( new[] { "Close", "New Horizontal Tab Group", "New Vertical Tab Group" }, Texts( shownMenu.Items ) );
        ClickMenuItem( shownMenu, "New Vertical Tab Group" );

        Assert.Equal( 2, manager.TabGroups.Count );
        Assert.Equal( Orientation.Vertical, manager.TabGroupOrientation );
        TabbedMdiTabGroup second = manager.TabGroups[ 1 ];
        Assert.Equal( new[] { "Document 3" }, Harness.TabTexts( second ) );
        Assert.Equal( new[] { "Document 1", "Document 2" }, Harness.TabTexts( first ) );
        Assert.Equal( first.Bounds.Right, second.Bounds.Left );
        // the first group keeps half of the client area, the new one reaches the client's right end
        Assert.Equal( manager.MdiClient.ClientSize.Width / 2, first.Bounds.Width );
        Assert.Equal( manager.MdiClient.Width, second.Bounds.Right );
        Assert.Equal( new[] { "adding 1", "added 1" }, events );

        // the form of the new group lies right of the splitter, under its own strip, inside the client's
        // edge (Mono keeps a 2-pixel one): no scroll bars come
        Form third = second.MdiForms[ 0 ];
        Assert.True( third.Right <= manager.MdiClient.ClientSize.Width && third.Bottom <= manager.MdiClient.ClientSize.Height, "inside the edge" );
        Assert.Equal( second.Bounds.Left + TabbedMdiTabGroup.SplitterSize, third.Left );
        Assert.Equal( second.TabStrip.Bottom - manager.MdiClient.Top, third.Top );

        // the splitter drags the edge 100 pixels left
        int edge = second.Bounds.Left;
        Point splitter = manager.MdiClient.PointToScreen( new Point( edge + 2, 200 ) );
        Harness.Xdo( "mousemove", splitter.X, splitter.Y, "mousedown", 1 );
        Harness.Xdo( "mousemove", splitter.X - 50, splitter.Y );
        Harness.Xdo( "mousemove", splitter.X - 100, splitter.Y, "mouseup", 1 );
        Assert.Equal( edge - 100, second.Bounds.Left );
        Assert.Equal( edge - 100, first.Bounds.Right );
        Assert.Equal( edge - 100 + TabbedMdiTabGroup.SplitterSize, third.Left );

        // Document 1 moves to the next group through the tab menu
        shownMenu = null;
        point = Harness.TabCenter( first.TabStrip.Tabs[ 0 ] );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 3 );
        Assert.Equal( new[] { "Close", "New Vertical Tab Group", "Move to Next Tab Group" }, Texts( shownMenu.Items ) );
        ClickMenuItem( shownMenu, "Move to Next Tab Group" );
        Assert.Equal( new[] { "Document 3", "Document 1" }, Harness.TabTexts( second ) );
        Assert.Equal( new[] { "Document 2" }, Harness.TabTexts( first ) );

        // a tab dragged out of its strip onto the client area opens the drag menu
        ContextMenuStrip dragMenu = null;
        manager.ShowingDragMenu += delegate( object sender, ShowingMenuEventArgs e ) { dragMenu = e.TabMenu; e.Cancel = true; };
        point = Harness.TabCenter( first.TabStrip.Tabs[ 0 ] );
        Harness.Xdo( "mousemove", point.X, point.Y, "mousedown", 1 );
        Harness.Xdo( "mousemove", point.X + 5, point.Y + 60 );
        Harness.Xdo( "mousemove", point.X + 10, point.Y + 120, "mouseup", 1 );
        Assert.NotNull( dragMenu );
        Assert.Equal( new[] { "Move to Next Tab Group", "Cancel" }, Texts( dragMenu.Items ) );

        // moving the last form of a group removes the group; the other takes its space
        events.Clear();
        second.MdiForms.Add( first.MdiForms[ 0 ] );
        Assert.Single( manager.TabGroups );
        Assert.Same( second, manager.TabGroups[ 0 ] );
        Assert.Equal( new[] { "removing 0", "removed 0" }, events );
        Assert.Equal( 0, second.Bounds.Left );
        Assert.Equal( manager.MdiClient.Width, second.Bounds.Width );
        Assert.Equal( 0, third.Left );
        Assert.True( third.Right <= manager.MdiClient.ClientSize.Width, "one group inside the edge" );
      }
      finally
      {
        form.Close();
      }
    }
  }
}
