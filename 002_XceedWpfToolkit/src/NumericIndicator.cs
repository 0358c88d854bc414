/*
 * A templated content control with a public, bindable Position point, which defaults to (0, 0)
 * because no metadata is given. The static constructor registers the property and points the
 * default style key at NumericIndicator so that its theme style is used.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
  public class NumericIndicator:ContentControl
  {
    public static readonly DependencyProperty PositionProperty;



    public Point Position
    {
      get { return (Point)GetValue(PositionProperty); }
      set { SetValue(PositionProperty, value); }
    }

    static NumericIndicator()
    {
      PositionProperty = DependencyProperty.Register(
        "Position", typeof(Point), typeof(NumericIndicator)
      );

      DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericIndicator), new FrameworkPropertyMetadata(typeof(NumericIndicator)));
    }

    public NumericIndicator()
      :base()
    {
        Licenser.VerifyLicense();
    }
  }
}
