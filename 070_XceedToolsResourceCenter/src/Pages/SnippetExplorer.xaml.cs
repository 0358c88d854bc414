/*
 * Page whose content comes entirely from its XAML.
 */
namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class SnippetExplorer
  {
    public SnippetExplorer()
    {
      InitializeComponent();
    }
  }
}
