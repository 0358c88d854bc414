/*
 * Loads referenced assemblies from resources embedded in this executable when normal assembly
 * probing fails, and at startup sets the data grid's license key before creating and showing the
 * main window. The resolver is hooked in the static constructor, so it is in place before the
 * first instance of App runs.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows;

namespace Xceed.Wpf.Themes.Samples.ThemeExplorer
{
  public partial class App : Application
  {
    static App()
    {
      System.AppDomain.CurrentDomain.AssemblyResolve += Resolver;
    }

    private static Assembly Resolver( object sender, ResolveEventArgs args )
    {
      Assembly currentAssembly = null;
      try
      {
        // Requests for satellite resource assemblies get null at once, without searching the
        // embedded resources.
        if( args.Name.Contains( ".resources" ) )
          return null;

        Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
        Stream s = executingAssembly.GetManifestResourceStream( "Xceed.Wpf.Themes.Samples.ThemeExplorer.DataGridDlls." + args.Name.Substring( 0, args.Name.IndexOf( ',' ) ) + ".dll" );
        if( null == s )
          return null;
        byte[] block = new byte[ s.Length ];
        s.Read( block, 0, block.Length );
        currentAssembly = Assembly.Load( block );
        return currentAssembly;
      }
      catch
      {
      }
      return currentAssembly;
    }

    protected override void OnStartup( StartupEventArgs e )
    {
      Xceed.Wpf.DataGrid.Licenser.LicenseKey = "<DATAGRID-LICENSE-KEY>";

      MainWindow mainWindow = new MainWindow();
      this.MainWindow = mainWindow;
      mainWindow.Show();

      base.OnStartup( e );
    }
  }
}
