/*
 * Formats an angle for display: just the value when the tag is null or empty, otherwise "value +
 * tag". For example, 45 with tag T1 gives "45 + T1".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
	public sealed class AngleEditorConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values[1] == null || string.IsNullOrEmpty(values[1].ToString()))
			{
				return values[0].ToString();
			}
			return string.Format("{0} + {1}", values);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
