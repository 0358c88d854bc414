/*
 * Converts between System.Drawing colors and WPF media colors channel by channel, so a WPF color
 * picker can edit a System.Drawing.Color property; ColorEditorDrawing plugs it in as its binding
 * converter. Both directions copy A, R, G and B unchanged.
 */
using System;
using System.Windows.Data;
using Drawing = System.Drawing;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Converters
{
    public class DrawingColorToMediaColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Drawing.Color)
            {
                var dClr = (Drawing.Color)value;
                return System.Windows.Media.Color.FromArgb(a: dClr.A, r: dClr.R, g: dClr.G, b: dClr.B);
            }
            // Any other input, including null, yields transparent black with all four channels at
            // 0.
            return System.Windows.Media.Color.FromArgb(0, 0, 0, 0);//return default transparent color
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is System.Windows.Media.Color)
            {
                var mClr = (System.Windows.Media.Color)value;
                return Drawing.Color.FromArgb(alpha: mClr.A, red: mClr.R, green: mClr.G, blue: mClr.B);
            }

            // Input that is not a media color maps back to Drawing.Color.Empty.
            return Drawing.Color.Empty;
        }
    }
}
