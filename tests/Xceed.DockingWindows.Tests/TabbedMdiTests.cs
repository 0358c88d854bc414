using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabbedMdi;
using Xunit;

namespace Xceed.DockingWindows.Tests
{
  public class TabbedMdiTests
  {
    /// <summary>
    /// A tab per child; tabs follow opening and closing; a tab click activates its child,
    /// activating a child selects its tab; the close button closes the selected child.
    /// </summary>
    [Fact]
    public void ManagerKeepsATabPerChildAndFollowsActivation()
    {
      Form form = Harness.ShowMdiForm( 2 );

      try
      {
        TabbedMdiManager manager = new TabbedMdiManager( form );
        Harness.Pump();

        Assert.Same( manager, TabbedMdiManager.GetTabbedMdiManager( form ) );
        Assert.Single( manager.TabGroups );
        TabbedMdiTabGroup group = manager.TabGroups[ 0 ];
        Assert.Equal( new[] { "Document 1", "Document 2" }, Harness.TabTexts( group ) );

        Form third = Harness.ShowChild( form, "Document 3" );
        Assert.Equal( new[] { "Document 1", "Document 2", "Document 3" }, Harness.TabTexts( group ) );
        Assert.Same( third, ( ( MdiChildTab )group.TabStrip.SelectedTab ).MdiChild );

        // the child fills the group under its strip
        Assert.Equal( group.TabStrip.Bottom - manager.MdiClient.Top, third.Top );
        Assert.Equal( manager.MdiClient.ClientSize.Width, third.Width );

        Form selected = null;
        manager.FormSelected += delegate( object sender, FormSelectedEventArgs e ) { selected = e.Form; };

        // a click on the first tab activates its child
        Point point = Harness.TabCenter( group.TabStrip.Tabs[ 0 ] );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
        Assert.Same( form.MdiChildren[ 0 ], form.ActiveMdiChild );
        Assert.Same( form.MdiChildren[ 0 ], selected );

        // activating a child selects its tab
        third.Activate();
        Harness.Pump();
        Assert.Same( group.TabStrip.Tabs[ 2 ], group.TabStrip.SelectedTab );

        third.Text = "Renamed";
        Assert.Equal( "Renamed", group.TabStrip.Tabs[ 2 ].Text );

        // the close button closes the selected child and its tab goes
        Control closeButton = group.TabStrip.Controls[ 0 ];
        Assert.True( closeButton.Visible );
        point = closeButton.PointToScreen( new Point( closeButton.Width / 2, closeButton.Height / 2 ) );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
        Assert.True( third.IsDisposed );
        Assert.Equal( new[] { "Document 1", "Document 2" }, Harness.TabTexts( group ) );

        manager.UnsubscribeFromHostForm();
        Assert.Null( TabbedMdiManager.GetTabbedMdiManager( form ) );
        Assert.Equal( FormBorderStyle.Sizable, form.MdiChildren[ 0 ].FormBorderStyle );
      }
      finally
      {
        form.Close();
      }
    }
  }
}
