/*
 * Page of getting-started links. Three handlers open fixed web addresses with Process.Start, and
 * one goes through HelpLauncher so the topic opens in local help when that is available, otherwise
 * online.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows;

namespace Xceed.Tools.ResourceCenter.Pages
{
  /// <summary>
  /// Interaction logic for GettingStarted.xaml
  /// </summary>
  public partial class GettingStarted : Page
  {
    public GettingStarted()
    {
      this.InitializeComponent();
    }

    void GettingStarted_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      Process.Start( "http://msdn2.microsoft.com/en-us/library/ms742119.aspx" );
    }

    void WpfWiki_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( "http://wpfwiki.com/" );
    }

    void Blog_Click( object sender, RoutedEventArgs e )
    {
      Process.Start( "http://www.vendor.example/CS/blogs/productblog/archive/2009/07/23/quick-usage-preview.aspx" );
    }

    /// <summary>
    /// If AddingThemes has no entry in the session's topic map, this click does nothing.
    /// </summary>
    void AddingThemes_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.AddingThemes );
    }
  }
}
