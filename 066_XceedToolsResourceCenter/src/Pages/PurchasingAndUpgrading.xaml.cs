/*
 * Code-behind whose two click handlers each pass a fixed web address to Process.Start, one for the
 * single product and one for the suite.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class PurchasingAndUpgrading : System.Windows.Controls.Page
  {
    public PurchasingAndUpgrading()
    {
      InitializeComponent();
    }

    void Purchasing_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      System.Diagnostics.Process.Start( "https://vendor.example/product/datagrid-for-wpf/" );
    }

    void PurchasingUltimateSuite_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      System.Diagnostics.Process.Start( "https://vendor.example/product/ultimate-suite/" );
    }
  }
}
