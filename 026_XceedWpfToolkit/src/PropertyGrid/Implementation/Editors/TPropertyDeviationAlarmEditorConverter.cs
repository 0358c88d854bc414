using System;
using System.Globalization;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public sealed class TPropertyDeviationAlarmEditorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool isEnabled;


            // Flag text that does not parse as a boolean is treated like false. For (True, 2.5)
            // the result is "Enabled: 2.5".
            if (bool.TryParse(values[0].ToString(), out isEnabled))
            {
                if (isEnabled)
                {
                    object value;

                    value = values[1];


                    return "Enabled: " + value.ToString();
                }
                else
                {
                    return "Disabled";
                }
            }
            else
            {
                return "Disabled";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
