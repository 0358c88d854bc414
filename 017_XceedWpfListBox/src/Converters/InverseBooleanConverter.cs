/*
 * Negates a boolean in both binding directions, so each direction undoes the other. A non-boolean
 * value, null included, is returned unchanged.
 */
using System;
using System.Windows.Data;

namespace Xceed.Wpf.ListBox.Converters
{
  public class InverseBooleanConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if( value is bool )
        return !( bool )value;

      return value;
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if( value is bool )
        return !( bool )value;

      return value;
    }
  }
}
