/*
 * Turns a bound value into a boolean by testing it for null. A null value yields a chosen boolean
 * and any other value yields its negation. The chosen boolean comes from the converter parameter
 * when one is given, and from DefaultNullReturnValue otherwise; converting back does nothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Xceed.Tools.ResourceCenter
{
  [System.Windows.Data.ValueConversion( typeof( object ), typeof( bool ) )]
  public class NullToBooleanConverter : IValueConverter
  {

    public bool DefaultNullReturnValue
    {
      get
      {
        return m_defaultNullReturnValue;
      }
      set
      {
        m_defaultNullReturnValue = value;
      }
    }

    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      bool returnvalue = DefaultNullReturnValue;

      if( parameter != null ) 
      {
          bool s;
          // If the parameter's text does not parse as a boolean, s stays false, so for example
          // "yes" makes null map to false.
          bool.TryParse(parameter.ToString(), out s);
          returnvalue = s;
      }

      // Targets that cannot hold a bool receive UnsetValue instead of a boolean.
      if( ! targetType.IsAssignableFrom( typeof( bool ) ) )
      {
        return DependencyProperty.UnsetValue;
      }
      
      if( value == null )
      {
          return returnvalue;
      }
      else 
      {
          return ! returnvalue;
      }
    }

    public object ConvertBack( object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture )
    {
      // Leaves the bound source unchanged.
      return Binding.DoNothing;
    }

    private bool m_defaultNullReturnValue = true;
  }

}
