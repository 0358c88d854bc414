/*
 * Extends Viewbox to report its scale of its child, or NaN without a FrameworkElement child.
 */
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.Zoombox
{
  public static class ViewBoxExtensions
  {
    public static double GetScaleFactor(this Viewbox viewbox)
    {
      if( ( viewbox.Child == null ) || ( !( viewbox.Child is System.Windows.FrameworkElement ) ) )
        return double.NaN;

      var firstChild = viewbox.Child as System.Windows.FrameworkElement;
      // Compares widths only: a 400-wide Viewbox over a 200-wide child gives 2.
      return viewbox.ActualWidth / firstChild.ActualWidth;
    }
  }
}
