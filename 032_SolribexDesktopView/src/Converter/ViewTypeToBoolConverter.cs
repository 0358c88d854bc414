/*
 * Maps the view type to a bool for toggle-style bindings: Convert is true when the bound view type
 * equals the view type given as parameter. ConvertBack returns the parameter for true and, for
 * false, the other of the two view types, so unchecking Basic selects Advanced and unchecking
 * Advanced selects Basic.
 */
using System;
using System.Windows.Data;
using System.Globalization;

using Solribex.Desktop.View.Helpers;

namespace Solribex.Desktop.View.Converter
{
    public class ViewTypeToBoolConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is EnumViewType && parameter is EnumViewType)
            {
                return value.Equals(parameter);
            }
            return false;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is bool && parameter is EnumViewType)
            {
                EnumViewType viewEnumType = (EnumViewType)parameter;

                if ((bool)value == false)
                {
                    switch (viewEnumType)
                    {
                        case EnumViewType.Basic:
                            return EnumViewType.Advanced;
                        case EnumViewType.Advanced:
                            return EnumViewType.Basic;
                        default:
                            return EnumViewType.Basic;
                    }
                }
                else
                {
                    return (EnumViewType)parameter;
                }
            }
            // Inputs that are not a bool and a view type give the integer 0.
            return 0;
        }
    }
}
