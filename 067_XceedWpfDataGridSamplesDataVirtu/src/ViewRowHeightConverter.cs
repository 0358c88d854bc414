/*
 * Supplies a fixed row height to the grid by view type: 120 for a CardView and 21 for any other
 * value, null included. Converting back is not supported and throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Xceed.Wpf.DataGrid.Samples.DataVirtualization
{
  public class ViewRowHeightConverter : IValueConverter
  {
    private const Int32 CardViewDefaultHeight = 120;
    private const Int32 TableViewDefaultHeight = 21;

    public Object Convert( Object value, Type targetType, Object parameter, CultureInfo culture )
    {
      if( value is Views.CardView )
        return CardViewDefaultHeight;
      else
        return TableViewDefaultHeight;
    }

    public Object ConvertBack( Object value, Type targetType, Object parameter, CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }
}
