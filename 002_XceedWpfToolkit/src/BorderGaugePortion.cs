/*
 * Adds a plain stroke thickness value, not a dependency property, to a gauge portion.
 */
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
  public class BorderGaugePortion : GaugePortion
  {
    public double StrokeThickness { get; set; }
  }
}
