/*
 * Converts between a double and text with one decimal place, in both directions. Invariant culture
 * is used both ways, so the decimal separator is always a period.
 */
using System;
using System.Windows.Data;

namespace Xceed.Tools.ResourceCenter
{
  class DoubleToStringConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if( value == null )
      {
        return string.Empty;
      }
      else if( value is double )
      {
        double doubleValue = (double)value;

        // Example: 7 formats as "7.0" and 6.74 formats as "6.7".
        return doubleValue.ToString( "0.0", System.Globalization.CultureInfo.InvariantCulture );
      }

      return string.Empty;
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if( value == null )
      {
        return 0;
      }
      else if( value is string )
      {
        string stringValue = (string)value;
        // Double.Parse throws FormatException for text that is not a number. Null or non-string
        // values return the integer 0, boxed as an int.
        return Double.Parse( stringValue, System.Globalization.CultureInfo.InvariantCulture );
      }

      return 0;
    }
  }
}
