/*
 * Starts the live explorer sample executable from the install directory. When that directory is
 * empty, or Process.Start throws, it shows a not-found message instead; a second handler opens the
 * online deployed version.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class LiveExplorer : Page
  {
    public LiveExplorer()
    {
      InitializeComponent();
    }

    void LiveExplorer_Click( object sender, RoutedEventArgs e )
    {
      try
      {
        string installDir = MainWindow.LicenseInformationStatic.InstallDir;

        if( !String.IsNullOrEmpty( installDir ) )
        {
          string path = Path.Combine( installDir, @"bin\Xceed.Wpf.DataGrid.Samples.LiveExplorer.exe" );
          Process.Start( path );
          return;
        }
      }
      catch
      {
        //The Resource is not installed
        //An error message will be displayed a bit later
      }
	  // Reached only when the early return was skipped: the directory was null or empty, or
	  // starting the process threw.
	  txtResourceNotFound.Visibility = Visibility.Visible;
    }

    void OnlineXbap_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( @"https://vendor.example/Xceed.Wpf.DataGrid.Samples.LiveExplorer.application" );
    }
  }
}
