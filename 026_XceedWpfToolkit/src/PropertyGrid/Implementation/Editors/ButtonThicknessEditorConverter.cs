/*
 * Fills the converter parameter, which must be a format string, with the bound values in order. A
 * placeholder index past the last value makes string.Format throw.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
	public sealed class ButtonThicknessEditorConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			return string.Format((string)parameter, values);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
