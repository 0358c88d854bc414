/*
 * Shows a bound boolean as localized true or false text from StringTable. Anything that does not
 * parse as a boolean counts as false, and a missing or empty value array gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ConfigSuite;
using ConfigSuite.Internationalization;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
	public sealed class ButtonToggleButtonEditorConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			bool val;
			if (values != null && values.Length != 0)
			{
				bool.TryParse(values[0].ToString(), out val);
				if (val)
				{
					return StringTable.BooleanType_True;
				}
				return StringTable.BooleanType_False;
			}
			return "";
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
