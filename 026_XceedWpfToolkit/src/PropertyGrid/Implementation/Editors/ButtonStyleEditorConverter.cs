/*
 * Turns the first bound value into display text. It gives an empty string when the value array is
 * missing or empty, or when its first entry is null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
	public sealed class ButtonStyleEditorConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values != null && values.Length != 0)
			{
				return values[0] != null ? values[0].ToString() : "";
			}
			return "";
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
