/*
 * Defines a content control that only stores frame and shadow settings as dependency properties
 * and applies none of them itself. The static constructor keys the default style to this type, so
 * any visual use of these values comes from that style's template, which can bind to them. The
 * constructor calls Licenser.VerifyLicense before any property is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
  public class MaterialFrame : ContentControl
  {
    /// <summary>
    /// Registered with null metadata, so the default is the CornerRadius struct default, which is
    /// zero on every corner.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(MaterialFrame), null);
    /// <summary>
    /// Defaults here and below: blur radius 13, colour black, depth 8, direction 315, opacity 1.
    /// </summary>
    public static readonly DependencyProperty ShadowBlurRadiusProperty = DependencyProperty.Register("ShadowBlurRadius", typeof(double), typeof(MaterialFrame), new FrameworkPropertyMetadata(13d));
    public static readonly DependencyProperty ShadowColorProperty = DependencyProperty.Register("ShadowColor", typeof(Color), typeof(MaterialFrame), new FrameworkPropertyMetadata(Colors.Black));
    public static readonly DependencyProperty ShadowDepthProperty = DependencyProperty.Register("ShadowDepth", typeof(double), typeof(MaterialFrame), new FrameworkPropertyMetadata(8d));
    public static readonly DependencyProperty ShadowDirectionProperty = DependencyProperty.Register("ShadowDirection", typeof(double), typeof(MaterialFrame), new FrameworkPropertyMetadata(315d));
    public static readonly DependencyProperty ShadowOpacityProperty = DependencyProperty.Register("ShadowOpacity", typeof(double), typeof(MaterialFrame), new FrameworkPropertyMetadata(1d));
    /// <summary>
    /// Defaults to -1.
    /// </summary>
    public static readonly DependencyProperty ZProperty = DependencyProperty.Register("Z", typeof(int), typeof(MaterialFrame), new FrameworkPropertyMetadata(-1));

    static MaterialFrame()
    {
      // Without this override, the control would use the ContentControl style and its template
      // would not be applied.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(MaterialFrame), new FrameworkPropertyMetadata(typeof(MaterialFrame)));
    }

    public MaterialFrame()
  :base()
    {
      Licenser.VerifyLicense();
    }

    public CornerRadius CornerRadius
    {
      get { return (CornerRadius)GetValue(CornerRadiusProperty); }
      set { SetValue(CornerRadiusProperty, value); }
    }

    public double ShadowBlurRadius
    {
      get { return (double)GetValue(ShadowBlurRadiusProperty); }
      set { SetValue(ShadowBlurRadiusProperty, value); }
    }

    public Color ShadowColor
    {
      get { return (Color)GetValue(ShadowColorProperty); }
      set { SetValue(ShadowColorProperty, value); }
    }

    public double ShadowDepth
    {
      get { return (double)GetValue(ShadowDepthProperty); }
      set { SetValue(ShadowDepthProperty, value); }
    }

    public double ShadowDirection
    {
      get { return (double)GetValue(ShadowDirectionProperty); }
      set { SetValue(ShadowDirectionProperty, value); }
    }

    public double ShadowOpacity
    {
      get { return (double)GetValue(ShadowOpacityProperty); }
      set { SetValue(ShadowOpacityProperty, value); }
    }

    public int Z
    {
      get { return (int)GetValue(ZProperty); }
      set { SetValue(ZProperty, value); }
    }
  }
}
