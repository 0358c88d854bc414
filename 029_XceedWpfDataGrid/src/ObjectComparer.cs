/*
 * Compares two values for sorting, with null and DBNull sorting before every other value.
 */
using System;
using System.Collections;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class ObjectComparer : IComparer
  {
    public int Compare( object xData, object yData )
    {
      if( xData == null || xData == DBNull.Value )
      {
        if( yData != null && yData != DBNull.Value )
          return -1;
      }
      else
      {
        if( yData == null || yData == DBNull.Value )
          return 1;

        IComparable comparableValue = xData as IComparable;

        // Two missing values compare as 0, and so does any pair whose left value is not
        // IComparable.
        if( comparableValue != null )
          return comparableValue.CompareTo( yData );
      }

      return 0;
    }
  }
}
