/*
 * Two click handlers pass fixed targets to Process.Start: a community forum web address and a
 * mailto address for support.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class Support : Page
  {
    public Support()
    {
      InitializeComponent();
    }

    void CommunityForums_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( "https://vendor.example/forums/forum/wpf/datagrid-for-wpf/" );
    }

    void ContactSupport_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( "mailto:support@vendor.example" );
    }
  }
}
