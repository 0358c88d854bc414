using System.Windows.Controls;

namespace Xceed.Tools.ResourceCenter.Pages
{
  /// <summary>
  /// Interaction logic for DemosAndTutorials.xaml
  /// </summary>
  public partial class DemosAndTutorials : Page
  {
    /// <summary>
    /// Static page; the markup holds only a frame.
    /// </summary>
    public DemosAndTutorials()
    {
      InitializeComponent();
    }
  }
}
