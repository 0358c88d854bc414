using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabbedMdi;
using Xunit;

namespace Xceed.DockingWindows.Tests
{
  public class RulesTests
  {
    [Fact]
    public void LicenseKeyIsRefused()
    {
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "DWN21-ABCDE-FGHIJ-KLMN" );
      // A refused key leaves LicenseKey empty.
      Assert.Equal( string.Empty, Licenser.LicenseKey );
      Assert.Throws<ArgumentNullException>( () => Licenser.LicenseKey = null );
    }

    /// <summary>
    /// Collects the tab menu's texts without showing it: the handler cancels the menu, skips
    /// separators and strips mnemonic ampersands. It is removed afterwards, so repeated calls add
    /// no handlers. An empty menu gives an empty list.
    /// </summary>
    private static List<string> MenuOf( TabbedMdiManager manager, TabbedMdiTabGroup group )
    {
      List<string> texts = new List<string>();
      ShowingMenuEventHandler handler = delegate( object sender, ShowingMenuEventArgs e )
      {
        foreach( ToolStripItem item in e.TabMenu.Items )
        {
          if( !( item is ToolStripSeparator ) )
            texts.Add( item.Text.Replace( "&", "" ) );
        }

        e.Cancel = true;
      };

      manager.ShowingTabMenu += handler;
      group.TabStrip.ShowMenu( group.MdiForms[ 0 ], false, Point.Empty );
      manager.ShowingTabMenu -= handler;
      return texts;
    }

    /// <summary>
    /// One manager per form; AllowClose and AllowModifications take the close button and the group
    /// items off; a cancelled RemovingGroup keeps the group; forms are not replaced in place.
    /// </summary>
    [Fact]
    public void ManagerSwitchesAndRefusals()
    {
      Form form = Harness.ShowMdiForm( 2 );

      try
      {
        TabbedMdiManager manager = new TabbedMdiManager( form );
        Harness.Pump();
        // A second manager on the same form is refused.
        Assert.Throws<ArgumentException>( () => new TabbedMdiManager( form ) );

        TabbedMdiTabGroup group = manager.TabGroups[ 0 ];
        Assert.Equal( new[] { "Close", "New Horizontal Tab Group", "New Vertical Tab Group" }, MenuOf( manager, group ) );

        manager.AllowClose = false;
        manager.AllowModifications = false;
        Harness.Pump();
        // The strip's first control is checked as the close button.
        Assert.False( group.TabStrip.Controls[ 0 ].Visible );
        Assert.Empty( MenuOf( manager, group ) );

        manager.AllowModifications = true;
        // AllowModifications alone brings back the group items. Close stays off, since AllowClose
        // is still false.
        Assert.Equal( new[] { "New Horizontal Tab Group", "New Vertical Tab Group" }, MenuOf( manager, group ) );
        // Replacing a form through the IList indexer is refused; forms move only by Add.
        Assert.Throws<NotSupportedException>( () => ( ( IList<Form> )group.MdiForms )[ 0 ] = form.MdiChildren[ 1 ] );

        TabbedMdiTabGroup second = group.CreateGroup( group.MdiForms[ 1 ], Orientation.Horizontal );
        Assert.Equal( 2, manager.TabGroups.Count );

        // a group kept by its RemovingGroup handler stays, empty
        manager.RemovingGroup += delegate( object sender, RemovingGroupEventArgs e ) { e.Cancel = true; };
        // Moving second's only form would empty it, but the cancelled RemovingGroup keeps the
        // group in TabGroups.
        group.MdiForms.Add( second.MdiForms[ 0 ] );
        Assert.Equal( 2, manager.TabGroups.Count );
        Assert.Empty( second.MdiForms );
      }
      finally
      {
        form.Close();
      }
    }

    /// <summary>
    /// A manager attached to an MDI form with no child yet: the first child opened gets one tab.
    /// </summary>
    [Fact]
    public void FirstChildOfAnEmptyFormGetsOneTab()
    {
      Form form = Harness.ShowMdiForm( 0 );

      try
      {
        TabbedMdiManager manager = new TabbedMdiManager( form );
        Harness.Pump();
        // With no child there is no group to select.
        Assert.Null( manager.SelectedTabGroup );

        Harness.ShowChild( form, "Document 1" );
        Assert.Single( manager.TabGroups );
        Assert.Equal( new[] { "Document 1" }, Harness.TabTexts( manager.TabGroups[ 0 ] ) );
        Assert.Single( manager.TabGroups[ 0 ].MdiForms );
      }
      finally
      {
        form.Close();
      }
    }

    /// <summary>
    /// The groups keep their shares of the client when it is resized, the last one reaching its
    /// end, and are laid out again when the orientation flips.
    /// </summary>
    [Fact]
    public void GroupsFollowTheClientSizeAndTheOrientation()
    {
      Form form = Harness.ShowMdiForm( 2 );

      try
      {
        TabbedMdiManager manager = new TabbedMdiManager( form );
        Harness.Pump();
        TabbedMdiTabGroup first = manager.TabGroups[ 0 ];
        TabbedMdiTabGroup second = first.CreateGroup( first.MdiForms[ 1 ], Orientation.Horizontal );
        Harness.Pump();
        // Horizontal groups stack top to bottom with no gap.
        Assert.Equal( first.Bounds.Bottom, second.Bounds.Top );
        int firstHeight = first.Bounds.Height;
        int clientHeight = manager.MdiClient.Height;

        form.ClientSize = new Size( form.ClientSize.Width, form.ClientSize.Height + 100 );
        Harness.Pump();
        int newClientHeight = manager.MdiClient.Height;
        Assert.True( newClientHeight > clientHeight );
        // The height scales with the client. For example, 200 of 400 becomes 250 when the client
        // grows to 500.
        Assert.Equal( ( int )Math.Round( firstHeight * ( float )newClientHeight / clientHeight ), first.Bounds.Height );
        Assert.Equal( first.Bounds.Bottom, second.Bounds.Top );
        // The last group ends at the client's bottom, which takes up any rounding.
        Assert.Equal( manager.MdiClient.Height, second.Bounds.Bottom );
        Assert.Equal( second.Bounds.Width, manager.MdiClient.Width );

        manager.TabGroupOrientation = Orientation.Vertical;
        Harness.Pump();
        Assert.Equal( first.Bounds.Right, second.Bounds.Left );
        Assert.Equal( manager.MdiClient.ClientSize.Height, second.Bounds.Height );
        // In vertical layout, a group's forms start after the splitter at its left edge.
        Assert.Equal( second.Bounds.Left + TabbedMdiTabGroup.SplitterSize, second.MdiForms[ 0 ].Left );
      }
      finally
      {
        form.Close();
      }
    }
  }
}
