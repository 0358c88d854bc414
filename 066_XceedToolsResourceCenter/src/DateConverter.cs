/*
 * Formats a bound date string for display in a one-way WPF binding.
 */
using System;
using System.Windows.Data;

namespace Xceed.Tools.ResourceCenter
{
  public class DateConverter : IValueConverter
  {
    #region IValueConverter Members
    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if( value == null )
      {
        return string.Empty;
      }
      else if( value is string )
      {
        string textDate = ( value as string );

        DateTime date;
        // An unparseable string shows the current date instead of failing. Parsing uses the
        // thread's current culture, not the culture argument of the binding.
        if( !DateTime.TryParse( textDate, out date ) )
          date = DateTime.Now;

        // If the converter parameter is a string, it is used as a DateTime format such as
        // "yyyy-MM-dd". Otherwise the short date pattern is used.
        string format = parameter as string;
        if( format == null )
        {
          return date.ToShortDateString();
        }
        else
        {
          return date.ToString( format );
        }
      }

      // Values that are not strings, including DateTime objects, produce an empty string.
      return string.Empty;
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotSupportedException( "DateConverter.ConvertBack" );
    }
    #endregion
  }
}
