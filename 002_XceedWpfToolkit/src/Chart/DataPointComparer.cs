/*
 * Compares data points by X alone, returning -1, 1 or 0. Equal X values, and any argument that is
 * not a DataPoint, count as equal.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  using System.Collections;

  public class DataPointComparer : IComparer
  {
    public int Compare( object x, object y )
    {
      int result = 0;

      DataPoint dataX = ( x as DataPoint );
      DataPoint dataY = ( y as DataPoint );

      if( ( dataX != null ) && ( dataY != null ) )
      {
        if( dataX.X < dataY.X )
        {
          result = -1;
        }
        else if( dataX.X > dataY.X )
        {
          result = 1;
        }
      }
      return result;
    }
  }
}
