/*
 * Documentation page whose buttons open help topics through HelpLauncher, which tries local help
 * before the online page. One button instead goes straight to the online documentation.
 */
using System.Windows.Controls;
using System.Windows;
using System.Diagnostics;

namespace Xceed.Tools.ResourceCenter.Pages
{
  /// <summary>
  /// Interaction logic for Documentation.xaml
  /// </summary>
  public partial class Documentation : Page
  {
    public Documentation()
    {
      InitializeComponent();
    }

    private void DocCenter_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.Home );
    }

    private void OnlineButton_Click( object sender, RoutedEventArgs e )
    {
      // Opens a fixed online address directly, bypassing both the session's documentation URL and
      // the local help check.
      Process.Start( "http://doc.vendor.example/products/WpfDataGrid/" );
    }

    private void _3DViewsDoc_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.Views3D );
    }

    private void EditorsDoc_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.Editors );
    }
  }
}
