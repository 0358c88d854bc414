/*
 * Orders chart primitives by their data points' X values through DataPointComparer. Any argument
 * that is not a ChartPrimitive compares equal.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  using System.Collections;

  public class ChartPrimitiveComparer : IComparer
  {
    public int Compare( object x, object y )
    {
      int result = 0;

      ChartPrimitive primX = ( x as ChartPrimitive );
      ChartPrimitive primY = ( y as ChartPrimitive );
      if( ( primX != null ) && ( primY != null ) )
      {
        result = m_pointComparer.Compare( primX.DataPoint, primY.DataPoint );
      }
      return result;
    }

    private DataPointComparer m_pointComparer = new DataPointComparer();
  }
}
