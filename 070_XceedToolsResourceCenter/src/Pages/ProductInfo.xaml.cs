/*
 * Page of product-information buttons whose handlers each open one fixed web address through
 * Process.Start, letting the system pick the browser. The page holds no state and needs no call
 * order. Changing a destination means editing only the string in the matching handler, which the
 * markup wires to its button.
 */
using System.Diagnostics;
using System.Windows.Controls;

namespace Xceed.Tools.ResourceCenter.Pages
{
  /// <summary>
  /// Interaction logic for ProductInfo.xaml
  /// </summary>
  public partial class ProductInfo : Page
  {
    public ProductInfo()
    {
      InitializeComponent();
    }

    private void FeatureList_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      Process.Start( @"http://www.vendor.example/ProThemes_WPF_Intro.html" );
    }

    private void AvailableThemes_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      Process.Start( @"http://www.vendor.example/pages/TopMenu/Products/ProductSearch.aspx?Lang=EN-CA&Category=0617b4dd-af9a-4e34-a1a1-d1129237d614" );
    }

    private void DataGrid_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      Process.Start( @"http://www.vendor.example//Grid_WPF_Intro.html" );
    }

    private void Views3D_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      Process.Start( @"http://www.vendor.example/3DViews_WPF_Intro.html" );
    }
  }
}
