/*
 * Binds a combo box to an enum property through a TypeConverter's display strings: values are
 * shown as the converter's text, and chosen text is mapped back to the matching enum member.
 */
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    public class EnumNameComboBoxConverter : System.Windows.Data.IValueConverter
    {
        public EnumNameComboBoxConverter(TypeConverter conveter, System.Type enumType)
        {
            this.Conveter = conveter;
            this.EnumType = enumType;
        }

        public TypeConverter Conveter { get; }
        public System.Type EnumType { get; }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Conveter.ConvertToString(value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Scans every enum value and returns the first whose converted text equals the given
            // text, so when two members share a display text the earlier one wins; no match yields
            // null.
            foreach (var v in System.Enum.GetValues(EnumType))
            {
                if (Conveter.ConvertToString(v) == value.ToString())
                    return v;
            }
            return null;
        }
    }
}
