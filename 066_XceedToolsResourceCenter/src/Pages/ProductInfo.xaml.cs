/*
 * Code-behind whose two click handlers each pass a fixed web address to Process.Start, one for the
 * feature list and one for a video page.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class ProductInfo : System.Windows.Controls.Page
  {
    public ProductInfo()
    {
      InitializeComponent();
    }

    void FeatureList_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      System.Diagnostics.Process.Start( "https://vendor.example/datagrid-for-wpf/" );
    }

    void Channel9_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      System.Diagnostics.Process.Start( "http://channel9.msdn.com/shows/Continuum/SmoothDatagridsXceed/" );
    }
  }
}
