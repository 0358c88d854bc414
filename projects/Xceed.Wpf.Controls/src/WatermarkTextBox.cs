using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Controls
{
  // Text box showing Watermark while empty (its template, Themes/Generic.xaml); 029's SearchControl sets it.
  public class WatermarkTextBox : Primitives.AutoSelectTextBox
  {
    static WatermarkTextBox()
    {
      // Without this key the control would take the TextBox style and never use the template that
      // shows Watermark.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( WatermarkTextBox ), new FrameworkPropertyMetadata( typeof( WatermarkTextBox ) ) );
    }

    public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register( "Watermark", typeof( object ),
      typeof( WatermarkTextBox ), new UIPropertyMetadata( null ) );

    public object Watermark
    {
      get { return GetValue( WatermarkProperty ); }
      set { SetValue( WatermarkProperty, value ); }
    }
  }
}
