/*
 * Page whose click handler opens the product forum's web address through Process.Start, letting
 * the system's default handler show it.
 */
namespace Xceed.Tools.ResourceCenter.Icons
{
  /// <summary>
  /// Interaction logic for Forums.xaml
  /// </summary>
  public partial class Forums : System.Windows.Controls.Page
  {
    public Forums()
    {
      this.InitializeComponent();
    }

    private void Forums_Click( object sender, System.Windows.RoutedEventArgs e )
    {
      System.Diagnostics.Process.Start( @"http://www.vendor.example/CS/forums/57/ShowForum.aspx" );
    }
  }
}
