/*
 * Code-behind for a WPF resource dictionary. The constructor's InitializeComponent call loads the
 * dictionary's XAML entries, so templates can be looked up by key once the object is built.
 */
namespace Xceed.Utils.Wpf.Design
{
  using System.Windows;
  using System.Windows.Automation;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Ink;
  using System.Windows.Markup;
  using System.Windows.Media.Animation;
  using System.Windows.Media.Effects;
  using Microsoft.Windows.Design.Features;
  using Microsoft.Windows.Design.PropertyEditing;


  public partial class EditorResources : ResourceDictionary
  {
    public EditorResources()
    {
      this.InitializeComponent();
    }
  }
}
