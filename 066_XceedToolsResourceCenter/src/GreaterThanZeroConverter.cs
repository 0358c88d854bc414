/*
 * One-way WPF converter that yields true when the bound value, converted to a double, is positive.
 */
using System;
using System.Windows.Data;

namespace Xceed.Tools.ResourceCenter
{
  [ValueConversion( typeof( object ), typeof( bool ) )]
  public class GreaterThanZeroConverter : IValueConverter
  {
    #region IValueConverter Members
    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      // Only binding targets of type bool or object pass this check; any other target type throws.
      if( !targetType.IsAssignableFrom( typeof( bool ) ) )
        throw new ArgumentException( "The value can only be converted to a boolean value.", "targetType" );

      if( value == null )
        return false;

      double val = 0;

      // NOTE: Will throw InvalidCastException if it cannot be converted to a double or decimal
      try
      {
        // Strings are parsed with invariant culture, so "1.5" gives true. Values that fail to
        // convert, such as "abc", land in the catch and give false. Zero and negative values also
        // give false.
        val = System.Convert.ToDouble( value, System.Globalization.CultureInfo.InvariantCulture );
      }
      catch
      {
        return false;
      }

      return ( val > 0 );
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotSupportedException();
    }
    #endregion
  }
}
