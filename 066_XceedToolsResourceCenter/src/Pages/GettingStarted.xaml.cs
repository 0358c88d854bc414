/*
 * Getting-started page whose buttons open DataGrid help topics through HelpLauncher. HelpLauncher
 * uses local Help Viewer content when it is available and the online page otherwise. The first
 * button instead opens an external platform article in the browser.
 */
using System.Windows.Controls;
using System.Windows;
using System.Diagnostics;

namespace Xceed.Tools.ResourceCenter.Pages
{
  /// <summary>
  /// Interaction logic for GettingStarted.xaml
  /// </summary>
  public partial class GettingStarted : Page
  {
    public GettingStarted()
    {
      InitializeComponent();
    }

    private void GettingStarted_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( @"http://msdn2.microsoft.com/en-us/library/ms742119.aspx" );
    }

    private void ProvidingData_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.ProvidingData );
    }

    private void ObjectModel_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.ObjectModelOverview );
    }

    private void FirstProject_Click( object sender, RoutedEventArgs e )
    {
      // The first-project button uses the InstallationInstructions topic. The session maps that
      // topic to the page on creating a first DataGrid project.
      HelpLauncher.LaunchHelp( HelpTopic.InstallationInstructions );
    }

    private void Using3d_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.Views3D );
    }
  }
}
