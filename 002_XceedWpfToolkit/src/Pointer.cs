/*
 * A templated content control for a gauge pointer, with an Angle that only code in this assembly
 * can set and a public Offset, both defaulting to 0. The static constructor registers both
 * properties and points the default style key at Pointer so that its theme style applies. Each
 * instance verifies the licence when it is created.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
  public class Pointer : ContentControl
  {
    public static readonly DependencyProperty AngleProperty;
    public static readonly DependencyProperty OffsetProperty;

    public double Angle
    {
      get { return (double)GetValue(AngleProperty); }
      // Internal setter: code outside the assembly can read or bind to the angle but cannot set
      // it.
      internal set { SetValue(AngleProperty, value); }
    }

    public double Offset
    {
      get { return (double)GetValue(OffsetProperty); }
      set { SetValue(OffsetProperty, value); }
    }

    static Pointer()
    {
      AngleProperty = DependencyProperty.Register(
        "Angle", typeof(double), typeof(Pointer), new FrameworkPropertyMetadata(0.0D));

      OffsetProperty = DependencyProperty.Register(
        "Offset", typeof(double), typeof(Pointer), new FrameworkPropertyMetadata(0.0D));

      DefaultStyleKeyProperty.OverrideMetadata(typeof(Pointer), new FrameworkPropertyMetadata(typeof(Pointer)));
    }

    public Pointer()
      :base()
    {
        Licenser.VerifyLicense();
    }
  }
}
