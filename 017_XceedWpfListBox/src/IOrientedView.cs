/*
 * Public read-only pair that exposes the layout Orientation and the scroll Orientation as separate
 * values.
 */
using System.Windows;
using System.Windows.Controls;


namespace Xceed.Wpf.ListBox
{
  public interface IOrientedView
  {
    Orientation Orientation { get; }

    Orientation ScrollOrientation { get; }
  }
}
