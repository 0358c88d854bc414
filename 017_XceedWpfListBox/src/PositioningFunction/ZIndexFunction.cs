using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xceed.Wpf.ListBox.PositioningFunction
{
  /// <summary>
  /// Maps a 0 to 100 position onto a z-index from 0 to MaxZIndex by interpolating between stops
  /// sorted by offset.
  /// </summary>
  internal class ZIndexFunction : IZIndexFunction
  {
    internal const int MaxZIndex = 99999;
    internal const int NoZIndex = -1;

    #region Constructor

    internal ZIndexFunction()
    {
      ZIndexStops = new ObservableCollection<ZIndexStop>();
    }

    #endregion

    #region Properties

    internal ObservableCollection<ZIndexStop> ZIndexStops
    {
      get;
      set;
    }

    #endregion

    /// <summary>
    /// Applies a linear interpolation equation to find the slope of the line between two points (x1, y1) and (x2, y2).
    /// Where x is a value between x1 and x2 and the function returns the corresponding value 'y'
    /// </summary>
    private double ApplyLinearInterpolation( double x, double x1, double x2, double y1, double y2 )
    {
      var deltaXs = x2 - x1;
      var slope = ( y2 - y1 ) / deltaXs;

      // Solving for b in y = mx + b, where 'y' is our zIndexFactor and
      // 'x' is the our percentage. y-intercept is where the function crosses
      // the vertical axis y.
      var yIntercept = y1 - ( slope * x1 );

      // Solving for y (zIndexFactor / alphaFactor), with a new x (percentage)
      return ( slope * x ) + yIntercept;
    }

    int IZIndexFunction.GetZIndex( int percentage, bool forcedInViewport, bool isGroupDataItem )
    {
      // With fewer than two stops there is no segment to interpolate, so the container goes to the
      // top.
      if( ZIndexStops.Count <= 1 )
        return MaxZIndex;

      var normalizedPercentage = ( double )percentage / 100;

      var orderedAndSelectedStops = ZIndexStops.OrderBy( stop => stop.Offset ).ToList();

      // Only going to implement a linear interpolation, as that is the only implementation needed currently.
      // But the idea is that there are many different methods (linear, logarithmic, exponential, etc.) to interpolate
      // between points, and you would use the correct function for whatever dataset you are working with.

      var firstStop = orderedAndSelectedStops[ 0 ];
      var nextStop = orderedAndSelectedStops[ 1 ];
      // This finds the segment holding the position. Positions past the last stop use the last
      // segment, and positions before the first stop use the first.
      for( int i = 2, count = orderedAndSelectedStops.Count; i < count; i++ )
      {
        if( normalizedPercentage <= nextStop.Offset )
          break;

        firstStop = nextStop;
        nextStop = orderedAndSelectedStops[ i ];
      }

      // The x argument reduces to normalizedPercentage.
      var zIndexFactor = ApplyLinearInterpolation( firstStop.Offset + ( normalizedPercentage - firstStop.Offset ),
          firstStop.Offset, nextStop.Offset, firstStop.ZIndexFactor, nextStop.ZIndexFactor );

      // refine to make sure 0 <= zIndexFactor <= 1
      zIndexFactor = Math.Min( 1, zIndexFactor );
      zIndexFactor = Math.Max( 0, zIndexFactor );

      // After clamping to 0 to 1: stops (0, 0) and (1, 1) at 40 percent give 39999.6, which rounds
      // to 40000.
      return Convert.ToInt32( MaxZIndex * zIndexFactor );
    }
  }
}
