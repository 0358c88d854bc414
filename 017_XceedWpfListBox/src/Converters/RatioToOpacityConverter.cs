/*
 * Computes an opacity from how far a ratio lies past a rotation, which the parameter gives in
 * degrees. Opacity falls from 1 to 0 over the first two thirds of a turn, stays at 0, then climbs
 * back to 1 over the last fifteenth.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Xceed.Wpf.ListBox.Converters
{
  public class RatioToOpacityConverter : IValueConverter
  {
    private const double m_decreaseCap = 2.0 / 3.0;
    private const double m_increaseCap = 0.9333333333333333;

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      var ratio = ( double )value;
      var previousRotationVal = System.Convert.ToDouble( parameter ) / 360;
      // The distance wraps into (0, 1], so equal values give 1 and full opacity. Example: ratio
      // 0.5 with parameter 90 gives 0.25, and opacity 0.625.
      var originDistance = ratio > previousRotationVal ? ratio - previousRotationVal : ratio - previousRotationVal + 1;

      if( originDistance < m_decreaseCap )
      {
        return 1 - ( originDistance / m_decreaseCap );
      }

      if( originDistance > m_increaseCap )
      {
        return ( originDistance - m_increaseCap ) * 15;
      }

      return 0;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      throw new NotSupportedException();
    }
  }
}
