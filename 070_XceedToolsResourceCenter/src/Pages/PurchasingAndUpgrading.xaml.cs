/*
 * Page of purchasing buttons. Each handler opens one fixed web address through Process.Start, so
 * the system's default handler shows it. Nothing is stored, and the handlers can run in any order.
 */
using System.Diagnostics;
using System.Windows.Controls;

namespace Xceed.Tools.ResourceCenter.Pages
{
  /// <summary>
  /// Interaction logic for PurchasingAndUpgrading.xaml
  /// </summary>
  public partial class PurchasingAndUpgrading : Page
  {
    public PurchasingAndUpgrading()
    {
      InitializeComponent();
    }

    private void Purchasing_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      Process.Start( @"http://www.vendor.example/ProThemes_WPF_Pricing.html" );
    }

    private void PurchasingUltimateSuite_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      Process.Start( @"http://www.vendor.example/US_Suite_Intro.html" );
    }
  }
}
