/*
 * Code-behind for a page whose content is defined entirely in XAML; the constructor only loads
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class SnippetExplorer : Page
  {
    public SnippetExplorer()
    {
      InitializeComponent();
    }
  }
}
