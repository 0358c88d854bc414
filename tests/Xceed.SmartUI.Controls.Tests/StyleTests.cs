using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Controls.MenuBar;
using Xceed.SmartUI.Controls.OfficeTaskPane;
using Xceed.SmartUI.Controls.OptionList;
using Xceed.SmartUI.Controls.OutlookShortcutBar;
using Xceed.SmartUI.Controls.StatusBar;
using Xceed.SmartUI.Controls.TabStrip;
using Xceed.SmartUI.Controls.ToolBar;
using Xceed.SmartUI.Controls.TreeView;
using Xunit;
using MenuItem = Xceed.SmartUI.Controls.MenuBar.MenuItem;
using Node = Xceed.SmartUI.Controls.TreeView.Node;
using Panel = Xceed.SmartUI.Controls.StatusBar.Panel;
using Shortcut = Xceed.SmartUI.Controls.OutlookShortcutBar.Shortcut;

namespace Xceed.SmartUI.Controls.Tests
{
  public class StyleTests
  {
    /// <summary>
    /// S11 reads this array by index (0 menu bar, 1 tool bar, 2 tree, 3 option list, 6 tab strip),
    /// so the order must be kept.
    /// </summary>
    private static SmartControl[] Controls()
    {
      SmartMenuBar menuBar = new SmartMenuBar();
      MainMenuItem file = new MainMenuItem( "&File" );
      file.Items.Add( new MenuItem( "&Open" ) );
      menuBar.Items.Add( file );

      SmartToolBar toolBar = new SmartToolBar();
      CheckTool check = new CheckTool( "Bold" );
      check.Checked = true;
      MenuTool menuTool = new MenuTool( "View" );
      menuTool.Items.Add( new MenuItem( "Large" ) );
      ComboBoxTool combo = new ComboBoxTool( "Zoom" );
      combo.Items.Add( new ComboBoxItem( "100%" ) );
      combo.SelectedItem = combo.Items[ 0 ];
      // The separator sits at index 1, which puts the check tool at child index 2 in S11.
      toolBar.Items.AddRange( new SmartItem[] { new Tool( "Save" ), new SeparatorTool(), check, menuTool, new MixedTool( "Undo" ), new LabelTool( "Find:" ), new TextBoxTool( "Text" ), combo } );

      SmartTreeView tree = new SmartTreeView();
      Node node = new Node( "Documents" );
      node.Items.Add( new Node( "Letters" ) );
      tree.Items.Add( node );
      // The node is expanded here; S11 expects its default action to collapse it.
      node.Expanded = true;

      SmartOptionList options = new SmartOptionList();
      CheckBoxNode box = new CheckBoxNode( "Wrap" );
      box.Checked = true;
      options.Items.AddRange( new SmartItem[] { box, new RadioButtonNode( "Small" ) } );

      SmartStatusBar statusBar = new SmartStatusBar();
      ProgressPanel progress = new ProgressPanel();
      progress.Value = 50;
      statusBar.Items.AddRange( new SmartItem[] { new Panel( "Ready" ), new SpringPanel(), progress } );

      SmartOutlookShortcutBar outlook = new SmartOutlookShortcutBar();
      Xceed.SmartUI.Controls.OutlookShortcutBar.Group group = new Xceed.SmartUI.Controls.OutlookShortcutBar.Group( "Mail" );
      group.Items.Add( new Shortcut( "Inbox" ) );
      outlook.Items.Add( group );
      group.Expanded = true;

      SmartTabStrip tabs = new SmartTabStrip();
      tabs.Items.AddRange( new SmartItem[] { new Tab( "One" ), new Tab( "Two" ) } );

      SmartOfficeTaskPane pane = new SmartOfficeTaskPane();
      Xceed.SmartUI.Controls.OfficeTaskPane.Group tasks = new Xceed.SmartUI.Controls.OfficeTaskPane.Group( "Open" );
      tasks.Items.Add( new Task( "recent.doc" ) );
      pane.Items.Add( tasks );

      return new SmartControl[] { menuBar, toolBar, tree, options, statusBar, outlook, tabs, pane };
    }

    [Fact]
    public void S10_EveryControlPaintsInEachStyleItTakes()
    {
      SmartControl[] controls = Controls();
      foreach( SmartControl control in controls )
        control.Size = new Size( 400, control is SmartMenuBar || control is SmartToolBar || control is SmartStatusBar || control is SmartTabStrip ? 40 : 150 );
      using( Form form = Harness.Show( controls ) )
      {
        foreach( SmartControl control in controls )
        {
          HashSet<string> pictures = new HashSet<string>();
          int styles = 0;
          foreach( Xceed.SmartUI.UIStyle.UIStyle style in Enum.GetValues( typeof( Xceed.SmartUI.UIStyle.UIStyle ) ) )
          {
            try
            {
              // A style a control does not take throws ArgumentException; it is skipped and not
              // counted.
              control.UIStyle = style;
            }
            catch( ArgumentException )
            {
              continue;
            }
            styles++;
            // The style change repaints through the message loop, so it is pumped before
            // capturing.
            Harness.Pump();
            using( Bitmap bitmap = Harness.Draw( control ) )
            {
              Rectangle all = new Rectangle( Point.Empty, bitmap.Size );
              // More than 50 inked pixels shows the control drew something in that style.
              Assert.True( Harness.Inked( bitmap, all ) > 50, control.GetType().Name + " " + style );
              pictures.Add( Signature( bitmap ) );
            }
          }
          Assert.True( styles > 0, control.GetType().Name );
          // Only the menu bar and tool bar must look different across styles; the others may share
          // a look.
          if( control is SmartMenuBar || control is SmartToolBar )
            Assert.True( pictures.Count > 1, control.GetType().Name + " looks the same in every style" );
        }
      }
    }

    /// <summary>
    /// Samples every third pixel both ways: a 400 × 40 bitmap gives 134 × 14 = 1876 samples. The
    /// long hash wraps on overflow unless overflow checking is on, which still gives a stable
    /// string for equality.
    /// </summary>
    private static string Signature( Bitmap bitmap )
    {
      long sum = 0;
      for( int x = 0; x < bitmap.Width; x += 3 )
        for( int y = 0; y < bitmap.Height; y += 3 )
          sum = sum * 31 + bitmap.GetPixel( x, y ).ToArgb();
      return sum.ToString();
    }

    [Fact]
    public void S11_ItemsHaveAccessibleObjectsThatActAsTheItems()
    {
      SmartControl[] controls = Controls();
      using( Form form = Harness.Show( controls ) )
      {
        SmartMenuBar menuBar = (SmartMenuBar)controls[ 0 ];
        Assert.Equal( AccessibleRole.MenuBar, menuBar.AccessibilityObject.Role );
        AccessibleObject file = menuBar.AccessibilityObject.GetChild( 0 );
        // The mnemonic ampersand of "&File" does not appear in the accessible name.
        Assert.Equal( "File", file.Name );
        Assert.Equal( AccessibleRole.MenuItem, file.Role );
        Assert.Equal( AccessibleRole.MenuItem, file.GetChild( 0 ).Role );
        Assert.Same( file, file.GetChild( 0 ).Parent );
        // Accessible bounds are in screen coordinates, hence RectangleToScreen on the item's
        // bounds.
        Assert.Equal( menuBar.RectangleToScreen( menuBar.Items[ 0 ].Bounds ), file.Bounds );

        SmartToolBar toolBar = (SmartToolBar)controls[ 1 ];
        AccessibleObject save = toolBar.AccessibilityObject.GetChild( 0 );
        Assert.Equal( AccessibleRole.PushButton, save.Role );
        Assert.Equal( "Press", save.DefaultAction );
        string clicked = null;
        Harness.WatchClicks( toolBar, text => clicked = text );
        save.DoDefaultAction();
        Assert.Equal( "Save", clicked );
        // A checked tool reports Pressed in its accessible state.
        Assert.True( ( toolBar.AccessibilityObject.GetChild( 2 ).State & AccessibleStates.Pressed ) != 0, "checked" );

        SmartTreeView tree = (SmartTreeView)controls[ 2 ];
        AccessibleObject node = tree.AccessibilityObject.GetChild( 0 );
        Assert.Equal( AccessibleRole.OutlineItem, node.Role );
        node.DoDefaultAction();
        // The node starts expanded, so its default action collapses it.
        Assert.False( ( (Node)tree.Items[ 0 ] ).Expanded, "toggled" );

        SmartOptionList options = (SmartOptionList)controls[ 3 ];
        AccessibleObject first = options.AccessibilityObject.GetChild( 0 );
        Assert.Equal( AccessibleRole.Outline, options.AccessibilityObject.Role );
        // Same, not Equal: navigation must return the very object GetChild hands out for that
        // item.
        Assert.Same( options.AccessibilityObject.GetChild( 1 ), first.Navigate( AccessibleNavigation.Next ) );

        SmartTabStrip tabs = (SmartTabStrip)controls[ 6 ];
        AccessibleObject two = tabs.AccessibilityObject.GetChild( 1 );
        Assert.Equal( AccessibleRole.PageTab, two.Role );
        two.Select( AccessibleSelection.TakeSelection );
        Assert.True( tabs.Items[ 1 ].Selected, "tab" );
      }
    }
  }
}
