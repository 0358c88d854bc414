/*
 * Describes one portion of a gauge: its size, labelled for designers as a 0 to 100 percent value,
 * plus a margin and a colour. Only PortionSize is a dependency property that can be bound or
 * animated. Margin and PortionColor are plain properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class GaugePortion : DependencyObject
    {
      public static readonly DependencyProperty PortionSizeProperty =
            DependencyProperty.Register("PortionSize", typeof(double), typeof(GaugePortion));

        public double Margin { get; set; }

        public Color PortionColor { get; set; }

        [DisplayName("PortionSize (0 to 100 %)")]
        public double PortionSize
        {
            get { return (double)GetValue(PortionSizeProperty); }
            set { SetValue(PortionSizeProperty, value); }
        }

        public GaugePortion()
        {
            Licenser.VerifyLicense();
        }
    }
}
