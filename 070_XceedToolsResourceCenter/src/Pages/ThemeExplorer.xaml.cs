/*
 * Page whose buttons either start the theme-explorer sample from the install directory's bin
 * folder or open the online demo page.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Windows;

namespace Xceed.Tools.ResourceCenter.Pages
{
  /// <summary>
  /// Interaction logic for ThemeExplorer.xaml
  /// </summary>
  public partial class ThemeExplorer : Page
  {
    public ThemeExplorer()
    {
      this.InitializeComponent();
    }

    void LiveExplorer_Click( object sender, RoutedEventArgs e )
    {
      try
      {
        string installDir = MainWindow.LicenseInformationStatic.InstallDir;

        if( !string.IsNullOrEmpty( installDir ) )
        {
          string themeExplorer = Path.Combine( installDir, @"bin\Xceed.Wpf.Themes.Samples.ThemeExplorer.exe" );
          Process.Start( themeExplorer );
          return;
        }
      }
      catch
      {
      }

      // Reached when the install directory is empty or starting the program throws; the page then
      // shows its resource-not-found text.
      this.txtResourceNotFound.Visibility = Visibility.Visible;
    }

    void OnlineXbap_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( "http://www.vendor.example/ProThemes_WPF_Demo.html" );
    }
  }
}
