using System;
using System.Globalization;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public sealed class TPropertyLimitAlarmEditorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool isEnabled;
            object value;

            // Checks run LoLo, Lo, Hi, then HiHi. The first flag that parses settles the result,
            // and later pairs are not read. For (True, 5, …) the text is "Enabled: 5". For (False,
            // 5, True, 10, …) it is "Disabled", because the LoLo flag parses as false.
            if (bool.TryParse(values[0].ToString(), out isEnabled))
            {
                value = values[1];
            }
            else
                if (bool.TryParse(values[2].ToString(), out isEnabled))
                {
                    value = values[3];
                }
                else

                    if (bool.TryParse(values[4].ToString(), out isEnabled))
                    {

                        value = values[5];
                    }
                    else


                        if (bool.TryParse(values[6].ToString(), out isEnabled))
                        {
                            value = values[7];
                        }
                        else
                        {
                            // Reached only when none of the four flags parses as a boolean.
                            return "Disabled";
                        }

            if (!isEnabled)
                return "Disabled";

            return "Enabled: " + value.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
