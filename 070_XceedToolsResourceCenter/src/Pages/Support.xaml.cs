/*
 * Support page handlers that hand a web address or mailto URI to Process.Start, so the shell opens
 * it in the default browser or mail client.
 */
using System.Diagnostics;
using System.Windows;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class Support
  {
    public Support()
    {
      InitializeComponent();
    }

    private void CommunityForums_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( "http://www.vendor.example/CS/forums/57/ShowForum.aspx" );
    }

    private void SupportSubscriptions_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( "http://www.vendor.example/pages/TopMenu/Support/Subscription.aspx?Lang=EN-CA" );
    }

    private void UpdateCenter_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( "http://www.vendor.example/pages/TopMenu/Downloads/Updates.aspx?Lang=EN-CA" );
    }

    private void ContactSupport_Click( object sender, RoutedEventArgs e )
    {
      // A mailto URI opens a new message in the registered mail handler rather than a browser.
      Process.Start( "mailto:support@vendor.example" );
    }
  }
}
