using System;
using System.Globalization;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public sealed class TPropertyBooleanAlarmEditorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool isEnabled;

            // A value counts only if its text parses as a boolean. For (False, True) the first
            // check fails and the second returns "Enabled", while ("x", False) passes neither
            // check.
            if (bool.TryParse(values[0].ToString(), out isEnabled))
            {
                if (isEnabled)
                    return "Enabled";
            }
            if (bool.TryParse(values[1].ToString(), out isEnabled))
            {
                if (isEnabled)
                    return "Enabled";
            }

            return "Disabled";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
