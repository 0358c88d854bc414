/*
 * Page with no logic beyond loading its markup.
 */
namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class DemosAndTutorials : System.Windows.Controls.Page
  {
    public DemosAndTutorials()
    {
      this.InitializeComponent();
    }
  }
}
