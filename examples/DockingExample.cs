using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows;
using Xceed.DockingWindows.TabbedMdi;

namespace Examples
{
  /// <summary>
  /// Opens an MDI form with three children under a TabbedMdiManager (a tab per child), moves the
  /// third child into a new vertical tab group and prints each group's tabs.
  ///   Examples.exe docking [--key LICENSEKEY] [--seconds N] [--save file.png]
  /// The manager checks the licence (Licenser.LicenseKey) when it is created: under this licence
  /// base the check refuses and the refusal is printed. --seconds closes the form after N seconds;
  /// --save also writes the form drawn to a bitmap.
  /// </summary>
  public static class DockingExample
  {
    public static int Run( string[] args )
    {
      string key = null;
      string save = null;
      int seconds = 0;

      for( int i = 0; i < args.Length; i++ )
      {
        if( args[ i ] == "--key" && i + 1 < args.Length )
          key = args[ ++i ];
        else if( args[ i ] == "--seconds" && i + 1 < args.Length )
          seconds = int.Parse( args[ ++i ] );
        else if( args[ i ] == "--save" && i + 1 < args.Length )
          save = args[ ++i ];
        else
        {
          Console.Error.WriteLine( "usage: Examples.exe docking [--key LICENSEKEY] [--seconds N] [--save file.png]" );
          return 2;
        }
      }

      Form form = new Form();
      form.Text = "Xceed.DockingWindows";
      form.IsMdiContainer = true;
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 0, 0 );
      form.ClientSize = new Size( 640, 420 );

      Form[] children = new Form[ 3 ];

      for( int i = 0; i < children.Length; i++ )
      {
        children[ i ] = new Form();
        children[ i ].Text = "Document " + ( i + 1 );
        children[ i ].MdiParent = form;
        children[ i ].BackColor = Color.White;
        children[ i ].Controls.Add( new Label { Text = children[ i ].Text, Location = new Point( 10, 10 ), AutoSize = true } );
        children[ i ].Show();
      }

      form.Show();
      Application.DoEvents();

      TabbedMdiManager manager;

      try
      {
        if( key != null )
          Licenser.LicenseKey = key;

        manager = new TabbedMdiManager( form );
      }
      catch( LicenseException ex )
      {
        Console.WriteLine( "License refused: " + ex.Message );
        form.Close();
        return 3;
      }

      TabbedMdiTabGroup group = new TabbedMdiTabGroup();
      manager.TabGroupOrientation = Orientation.Vertical;
      manager.TabGroups.Add( group );
      group.MdiForms.Add( children[ 2 ] );
      Application.DoEvents();

      for( int i = 0; i < manager.TabGroups.Count; i++ )
      {
        Console.Write( "Group {0} at {1}:", i + 1, manager.TabGroups[ i ].Bounds );

        foreach( Form child in manager.TabGroups[ i ].MdiForms )
          Console.Write( " [{0}]", child.Text );

        Console.WriteLine();
      }

      Console.WriteLine( "Active child: " + ( ( form.ActiveMdiChild == null ) ? "none" : form.ActiveMdiChild.Text ) );

      if( seconds > 0 )
      {
        Snapshot.CloseAfter( form, seconds, save );
        Application.Run( form );
      }
      else
        form.Close();

      return 0;
    }
  }
}
