using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Xceed.DockingWindows.Tests
{
  public class ToolWindowTests
  {
    /// <summary>
    /// Over the docking stand-in: tool windows dock, join a group, switch by their tabs and
    /// by Ctrl+Tab, float, dock back, auto-hide and show from their anchor, tear off into a floating window,
    /// and the layout is saved.
    /// </summary>
    [Fact]
    public void ToolWindowsDockFloatAutoHideAndSaveTheLayout()
    {
      Harness.Unlock();
      Form form = new Form();
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 10, 10 );
      form.ClientSize = new Size( 600, 400 );
      Panel client = new Panel();
      client.Dock = DockStyle.Fill;
      TextBox box = new TextBox();
      box.Location = new Point( 300, 10 );
      client.Controls.Add( box );
      form.Controls.Add( client );
      form.Show();
      Harness.Pump();

      try
      {
        DockLayoutManager manager = new DockLayoutManager( form );
        manager.Style = DockingStyle.VS2005;
        ToolWindow solution = new ToolWindow( "solution", "Solution" );
        ToolWindow properties = new ToolWindow( "properties", "Properties" );
        manager.ToolWindows.Add( solution );
        manager.ToolWindows.Add( properties );
        Harness.Pump();

        Assert.Equal( ToolWindowState.Docked, solution.State );
        ToolWindowGroup propertiesGroup = properties.ParentGroup;
        Assert.NotSame( solution.ParentGroup, propertiesGroup );

        // Properties joins Solution's group; its old group is no longer valid
        propertiesGroup.DockTo( solution, DockPosition.Group );
        Harness.Pump();
        ToolWindowGroup group = solution.ParentGroup;
        Assert.Same( group, properties.ParentGroup );
        Assert.Equal( 2, group.ToolWindows.Count );
        Assert.Same( properties, group.SelectedToolWindow );
        Assert.Throws<InvalidOperationException>( () => propertiesGroup.State );

        // a click on Solution's tab selects it
        DockedWindowTabStrip strip = ( ( DockedWindow )solution.Parent ).TabStrip;
        Point point = Harness.TabCenter( strip.Tabs[ 0 ] );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
        Assert.Same( solution, group.SelectedToolWindow );
        Assert.True( solution.Visible );
        Assert.False( properties.Visible );
        Assert.Throws<ArgumentException>( () => group.SelectedToolWindow = new ToolWindow() );

        // Ctrl+Tab lists the tool windows; releasing Ctrl picks the second one
        CtrlTabForm.Instanse.ShowMdiList = false; // no tabbed MDI here (another test's manager may have left it on)
        form.Activate();
        Harness.Pump();
        Harness.Xdo( "keydown", "ctrl", "key", "Tab" );
        Assert.Equal( new[] { "Solution", "Properties" }, new[] { CtrlTabForm.Instanse.DockingList.Items[ 0 ].Text, CtrlTabForm.Instanse.DockingList.Items[ 1 ].Text } );
        Harness.Xdo( "keyup", "ctrl" );
        Assert.Same( properties, group.SelectedToolWindow );

        // the Floating item of the tab's menu (a right click on the tab) floats the group
        point = Harness.TabCenter( strip.Tabs[ 0 ] );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 3 );
        Rectangle item = manager.ContextMenu.Items[ 0 ].Bounds;
        point = manager.ContextMenu.PointToScreen( new Point( item.X + 20, item.Y + item.Height / 2 ) );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
        Assert.Equal( ToolWindowState.Floating, properties.State );
        Assert.True( solution.FloatingWindow.Visible );

        group.State = ToolWindowState.Docked;
        Harness.Pump();
        Assert.Equal( ToolWindowState.Docked, solution.State );
        Assert.Null( solution.FloatingWindow );
        Assert.Equal( 0, solution.Parent.Left );

        // auto-hide: a tab on the left anchor; hovering it shows the group beside the anchor
        group.State = ToolWindowState.AutoHide;
        Harness.Pump();
        Assert.Equal( ToolWindowState.AutoHide, solution.State );
        Assert.Null( manager.CurrentVisibleAutoHideWindow );
        AutoHideAnchor anchor = null;

        foreach( Control control in form.Controls )
        {
          if( control is AutoHideAnchor )
            anchor = ( AutoHideAnchor )control;
        }

        Assert.Equal( AutoHidePosition.Left, anchor.AutoHidePosition );
        Assert.Equal( manager.AutoHideFrameAppearance.LeftRightWidth, anchor.Width );
        manager.AutoHideFrameAppearance.LeftRightWidth = 30;
        Assert.Equal( 30, anchor.Width );
        Assert.Equal( anchor.Right, client.Left );
        TabStrip.TabStrip anchorStrip = ( TabStrip.TabStrip )anchor.Controls[ 0 ];
        Assert.Equal( 2, anchorStrip.Tabs.Count );

        point = Harness.TabCenter( anchorStrip.Tabs[ 1 ] );
        Harness.Xdo( "mousemove", point.X, point.Y );
        Assert.NotNull( manager.CurrentVisibleAutoHideWindow );
        Assert.True( manager.CurrentVisibleAutoHideWindow.Visible );
        Assert.Equal( anchor.Right, manager.CurrentVisibleAutoHideWindow.Left );
        Assert.Same( properties, group.SelectedToolWindow );

        // the mouse going into the flyout and out of it again hides it, once it no longer holds the
        // focus (Ctrl+Tab gave it to Properties)
        AutoHideWindow flyout = manager.CurrentVisibleAutoHideWindow;
        point = flyout.PointToScreen( new Point( flyout.Width / 2, flyout.Height / 2 ) );
        Harness.Xdo( "mousemove", point.X, point.Y );
        Harness.Xdo( "mousemove", point.X + flyout.Width, point.Y );
        Assert.Same( flyout, manager.CurrentVisibleAutoHideWindow );
        box.Focus();
        Harness.Xdo( "mousemove", point.X, point.Y );
        Harness.Xdo( "mousemove", point.X + flyout.Width, point.Y );
        Assert.Null( manager.CurrentVisibleAutoHideWindow );
        Assert.False( flyout.Visible );

        group.State = ToolWindowState.Docked;
        Harness.Pump();
        Assert.False( anchor.Visible );

        // a tab dragged out of its strip floats its tool window alone (VS2005)
        strip = ( ( DockedWindow )solution.Parent ).TabStrip;
        point = Harness.TabCenter( strip.Tabs[ 0 ] );
        Harness.Xdo( "mousemove", point.X, point.Y, "mousedown", 1 );
        Harness.Xdo( "mousemove", point.X + 10, point.Y - 60 );
        Harness.Xdo( "mousemove", point.X + 150, point.Y - 100, "mouseup", 1 );
        Assert.Equal( ToolWindowState.Floating, solution.State );
        Assert.Equal( ToolWindowState.Docked, properties.State );
        Assert.NotSame( solution.ParentGroup, properties.ParentGroup );

        // VS2003: the drag shows an outline and drops the window floating where the mouse is let go
        manager.Style = DockingStyle.VS2003;
        strip = ( ( DockedWindow )properties.Parent ).TabStrip;
        point = Harness.TabCenter( strip.Tabs[ 0 ] );
        Harness.Xdo( "mousemove", point.X, point.Y, "mousedown", 1 );
        Harness.Xdo( "mousemove", point.X + 10, point.Y - 60 );
        Harness.Xdo( "mousemove", point.X + 200, point.Y - 120, "mouseup", 1 );
        Assert.Equal( ToolWindowState.Floating, properties.State );
        Assert.Equal( new Point( point.X + 200, point.Y - 120 ), properties.FloatingWindow.Location );
        solution.ParentGroup.State = ToolWindowState.Docked;

        StringWriter text = new StringWriter();

        using( XmlWriter writer = XmlWriter.Create( text ) )
          manager.SaveLayout( writer );

        XmlDocument layout = new XmlDocument();
        layout.LoadXml( text.ToString() );
        Assert.Equal( "VS2003", layout.DocumentElement.GetAttribute( "Style" ) );
        XmlNodeList windows = layout.SelectNodes( "/DockLayout/Group/DockedWindow" );
        Assert.Equal( 2, windows.Count );
        Assert.NotNull( layout.SelectSingleNode( "/DockLayout/Group/ClientHost" ) );
        Assert.NotNull( layout.SelectSingleNode( "//DockedWindow[@State='Docked' and @Position='Left']/ToolWindow[@Key='solution']" ) );
        Assert.NotNull( layout.SelectSingleNode( "//DockedWindow[@State='Floating']/ToolWindow[@Key='properties']" ) );
      }
      finally
      {
        form.Close();
      }
    }

    /// <summary>
    /// With the MDI column on but no MDI child open, Ctrl+Tab steps through the tool windows:
    /// releasing Ctrl picks the second one.
    /// </summary>
    [Fact]
    public void CtrlTabWithNoMdiChildPicksAToolWindow()
    {
      Harness.Unlock();
      Form form = new Form();
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 10, 10 );
      form.ClientSize = new Size( 600, 400 );
      form.Show();
      Harness.Pump();

      try
      {
        DockLayoutManager manager = new DockLayoutManager( form );
        ToolWindow solution = new ToolWindow( "solution", "Solution" );
        ToolWindow properties = new ToolWindow( "properties", "Properties" );
        manager.ToolWindows.Add( solution );
        manager.ToolWindows.Add( properties );
        properties.ParentGroup.DockTo( solution, DockPosition.Group );
        Harness.Pump();
        ToolWindowGroup group = solution.ParentGroup;

        // a click on Solution's tab selects it
        Point point = Harness.TabCenter( ( ( DockedWindow )solution.Parent ).TabStrip.Tabs[ 0 ] );
        Harness.Xdo( "mousemove", point.X, point.Y, "click", 1 );
        Assert.Same( solution, group.SelectedToolWindow );

        CtrlTabForm.Instanse.ShowMdiList = true;
        Harness.Xdo( "keydown", "ctrl", "key", "Tab" );
        Assert.Equal( 0, CtrlTabForm.Instanse.MdiList.Items.Count );
        Assert.Equal( 2, CtrlTabForm.Instanse.DockingList.Items.Count );
        Harness.Xdo( "keyup", "ctrl" );
        Assert.Same( properties, group.SelectedToolWindow );
      }
      finally
      {
        CtrlTabForm.Instanse.ShowMdiList = false;
        form.Close();
      }
    }
  }
}
