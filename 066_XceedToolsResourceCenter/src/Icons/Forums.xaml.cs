/*
 * Page whose forum button opens the product forum web page through the shell, which normally uses
 * the default browser.
 */
using System.Windows.Controls;
using System.Windows;
using System.Diagnostics;

namespace Xceed.Tools.ResourceCenter.Icons
{
  /// <summary>
  /// Interaction logic for Forums.xaml
  /// </summary>
  public partial class Forums : Page
  {
    public Forums()
    {
      InitializeComponent();
    }

    private void Forums_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( @"https://vendor.example/forums/forum/wpf/datagrid-for-wpf/" );
    }
  }
}
