/*
 * Page whose two buttons open documentation. One goes through HelpLauncher, which tries local help
 * first and then falls back online; the other opens a fixed online address.
 */
using System.Windows.Controls;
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
      this.InitializeComponent();
    }

    void DocCenter_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      //Launch help at first page.
      HelpLauncher.LaunchHelp( HelpTopic.Home );
    }

    void OnlineButton_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      Process.Start( "http://doc.vendor.example/products/XceedThemes/" );
    }
  }
}
