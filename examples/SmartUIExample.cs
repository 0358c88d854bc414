using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls.MenuBar;
using Xceed.SmartUI.Controls.OutlookShortcutBar;
using Xceed.SmartUI.Controls.StatusBar;
using Xceed.SmartUI.Controls.ToolBar;
using Xceed.SmartUI.Controls.TreeView;
using SmartMenuItem = Xceed.SmartUI.Controls.MenuBar.MenuItem;
using Panel = Xceed.SmartUI.Controls.StatusBar.Panel;
using Shortcut = Xceed.SmartUI.Controls.OutlookShortcutBar.Shortcut;

namespace Examples
{
  /// <summary>
  /// Opens a form with SmartUI controls: a menu bar (File, Edit with shortcuts, a separator and a sub-menu), a tool
  /// bar (tools, grouped check tools, a menu tool, a combo box and a text box), a tree, an Outlook shortcut bar and a
  /// status bar (text, spring, progress, key states, clock). File > New is clicked from code; each item click is
  /// printed.
  ///   Examples.exe smartui [--seconds N] [--save file.png]
  /// --seconds closes the form after N seconds; --save also writes the form drawn to a bitmap.
  /// The controls run over the plain stand-in of the SmartUI item framework (stubs/Xceed.SmartUI).
  /// </summary>
  public static class SmartUIExample
  {
    /// <summary>Prints each item clicked (at any depth) and shows it in the status bar.</summary>
    private static void WatchClicks( SmartItemCollection items, Panel status )
    {
      foreach( SmartItem item in items )
      {
        // Copied per iteration so each handler keeps its own item, whatever the C# version's rule
        // for capturing a foreach variable.
        SmartItem watched = item;
        item.Click += delegate
        {
          // Drops the mnemonic marker, so "&File" prints as "File" and "E&xit" as "Exit".
          Console.WriteLine( "clicked: " + watched.Text.Replace( "&", "" ) );
          status.Text = watched.Text.Replace( "&", "" );
        };
        // Recursion reaches nested items too, such as the Recent sub-menu and the View menu tool's
        // entries.
        WatchClicks( item.Items, status );
      }
    }

    public static int Run( string[] args )
    {
      int seconds = 0;
      string save = null;
      for( int i = 0; i < args.Length; i++ )
      {
        // A flag with no value after it falls through to the usage line; int.Parse throws on a
        // non-numeric N.
        if( args[ i ] == "--seconds" && i + 1 < args.Length )
          seconds = int.Parse( args[ ++i ] );
        else if( args[ i ] == "--save" && i + 1 < args.Length )
          save = args[ ++i ];
        else
        {
          Console.Error.WriteLine( "usage: Examples.exe smartui [--seconds N] [--save file.png]" );
          return 2;
        }
      }

      Form form = new Form();
      form.Text = "SmartUI controls";
      // Manual makes the Location below take effect instead of a system-chosen spot.
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 0, 0 );
      form.ClientSize = new Size( 560, 360 );

      ImageList images = new ImageList();
      foreach( Color color in new Color[] { Color.SteelBlue, Color.SeaGreen, Color.Goldenrod, Color.IndianRed } )
      {
        Bitmap bitmap = new Bitmap( 16, 16 );
        using( Graphics graphics = Graphics.FromImage( bitmap ) )
        {
          // Cleared to transparent so only the filled circle shows as the icon.
          graphics.Clear( Color.Transparent );
          using( SolidBrush brush = new SolidBrush( color ) )
            graphics.FillEllipse( brush, 2, 2, 12, 12 );
        }
        images.Images.Add( bitmap );
      }

      SmartStatusBar statusBar = new SmartStatusBar();
      statusBar.Dock = DockStyle.Bottom;
      Panel status = new Panel( "Ready" );
      ProgressPanel progress = new ProgressPanel();
      progress.Value = 60;
      statusBar.Items.AddRange( new SmartItem[] { status, new SpringPanel(), progress, new CapsStatePanel(), new NumStatePanel(), new InsStatePanel(), new DateTimePanel() } );

      SmartTreeView tree = new SmartTreeView();
      tree.Dock = DockStyle.Fill;
      tree.ImageList = images;
      Node documents = new Node( "Documents", 0 );
      documents.Items.AddRange( new SmartItem[] { new Node( "Letters", 1 ), new Node( "Reports", 1 ) } );
      ( (Node)documents.Items[ 1 ] ).Items.Add( new Node( "2026", 2 ) );
      Node pictures = new Node( "Pictures", 0 );
      pictures.Items.Add( new Node( "Holidays", 3 ) );
      tree.Items.AddRange( new SmartItem[] { documents, pictures, new Node( "Music", 0 ) } );
      documents.Expanded = true;

      SmartOutlookShortcutBar outlook = new SmartOutlookShortcutBar();
      outlook.Dock = DockStyle.Left;
      outlook.Width = 130;
      outlook.ImageList = images;
      Group mail = new Group( "Mail" );
      mail.Items.AddRange( new SmartItem[] { new Shortcut( "Inbox", 0 ), new Shortcut( "Sent", 1 ) } );
      Group other = new Group( "Other" );
      other.Items.Add( new Shortcut( "Notes", 2 ) );
      outlook.Items.AddRange( new SmartItem[] { mail, other } );
      mail.Expanded = true;

      SmartToolBar toolBar = new SmartToolBar();
      toolBar.Dock = DockStyle.Top;
      toolBar.ImageList = images;
      CheckTool bold = new CheckTool( "Bold", 1 );
      CheckTool italic = new CheckTool( "Italic", 2 );
      bold.Grouped = italic.Grouped = true;
      bold.Checked = true;
      MenuTool view = new MenuTool( "View" );
      view.Items.AddRange( new SmartItem[] { new SmartMenuItem( "Large" ), new SmartMenuItem( "Small" ) } );
      ComboBoxTool zoom = new ComboBoxTool( "Zoom" );
      zoom.Items.AddRange( new SmartItem[] { new ComboBoxItem( "50%" ), new ComboBoxItem( "100%" ), new ComboBoxItem( "200%" ) } );
      // Items[1] is the "100%" entry.
      zoom.SelectedItem = zoom.Items[ 1 ];
      toolBar.Items.AddRange( new SmartItem[] { new Tool( "New", 0 ), new Tool( "Save", 3 ), new SeparatorTool(), bold, italic,
        view, new SeparatorTool(), new LabelTool( "Find:" ), new TextBoxTool(), zoom } );

      SmartMenuBar menuBar = new SmartMenuBar();
      menuBar.ImageList = images;
      MainMenuItem file = new MainMenuItem( "&File" );
      SmartMenuItem newItem = new SmartMenuItem( "&New", 0 );
      newItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
      PopupMenuItem recent = new PopupMenuItem( "&Recent" );
      recent.Items.AddRange( new SmartItem[] { new SmartMenuItem( "a.txt" ), new SmartMenuItem( "b.txt" ) } );
      SmartMenuItem exit = new SmartMenuItem( "E&xit" );
      file.Items.AddRange( new SmartItem[] { newItem, new SmartMenuItem( "&Open..." ), recent, new SeparatorMenuItem(), exit } );
      MainMenuItem edit = new MainMenuItem( "&Edit" );
      SmartMenuItem undo = new SmartMenuItem( "&Undo" );
      undo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
      edit.Items.AddRange( new SmartItem[] { undo, new SmartMenuItem( "Cu&t" ), new SmartMenuItem( "&Copy" ) } );
      menuBar.Items.AddRange( new SmartItem[] { file, edit, new MainMenuItem( "&Help" ) } );

      // The Fill-docked tree is added first so it gets only the space left by the edge-docked
      // controls added after it.
      form.Controls.Add( tree );
      form.Controls.Add( outlook );
      form.Controls.Add( toolBar );
      form.Controls.Add( menuBar );
      form.Controls.Add( statusBar );

      // Only the menu bar, tool bar and shortcut bar are watched; tree and status bar clicks are
      // not printed.
      foreach( Xceed.SmartUI.Controls.SmartControl control in new Xceed.SmartUI.Controls.SmartControl[] { menuBar, toolBar, outlook } )
        WatchClicks( control.Items, status );
      // Exit already has the WatchClicks handler, so it has two: one prints, this one closes.
      exit.Click += delegate { form.Close(); };

      form.Shown += delegate
      {
        // Raised in Shown, so the form is on screen when the watched handler updates the status
        // panel.
        newItem.DoClick( ClickSource.Keyboard );
      };

      // With no --seconds (0), the form stays open until closed by hand, and --save is then not
      // used.
      if( seconds > 0 )
        Snapshot.CloseAfter( form, seconds, save );

      // Blocks until the form closes.
      Application.Run( form );
      return 0;
    }
  }
}
