using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Chart
{
  /// <summary>
  /// This is an abstract parent class for all the layout engines.  It specifies the required properties
  /// such as PredefinedLayoutTypes and the calculations that each layout engine must implement.
  /// </summary>
  public abstract class LayoutEngine
  {
    private const string DefaultHintLineTemplate = "NativeHintLineTemplate";
    private const string DefaultHintLabelTemplate = "NativeHintLabelTemplate";
    private static ResourceDictionary m_defaultResources;
    private static readonly string c_UriString = "Chart/Themes/Generic.xaml";

    protected LayoutEngine()
    {
    }

    public abstract PredefinedLayoutTypes LayoutType { get; }

    public abstract void ApplyDefaultTemplate( Series series );

    public abstract void CreateElements( Series series, ChartPrimitivesList<ChartPrimitive> lstVisuals );

    /// <summary>
    /// Loaded on first use from the assembly's Generic.xaml and then shared by every engine.
    /// </summary>
    public static ResourceDictionary DefaultResources
    {
      get
      {
        if(m_defaultResources == null)
          m_defaultResources = new Core.VersionResourceDictionary(typeof(LayoutEngine).Assembly.GetName().Name, LayoutEngine.c_UriString);
        return m_defaultResources;
      }
    }

    public LayoutMode LayoutMode { get; set; }

    public abstract void CreateHints( Series series, ChartPrimitivesList<ChartPrimitive> lstVisuals );

    /// <summary>
    /// This function calculates properties for a UI
    /// element. Elements already contain a reference to the
    /// data point that they represent, and now we need to extract the 
    /// DataPoint information and assign it to the correct properties
    /// within the UI element.
    /// </summary>
    /// <param name="series">The series to operate on.</param>
    public abstract void PerformLayout( Series series );

    /// <summary>
    /// This function arranges the component pieces of the
    /// thing being graphed. Since we assume that the visual
    /// elements have already been instantiated, we simply
    /// position them so that they look correct.
    /// </summary>
    public abstract void ArrangePrimitives( Series series );

    /// <summary>
    /// This function updates the series range and tells the series
    /// that any ranges it has changed
    /// </summary>
    protected void UniteWithSeriesRange(Series series, DataRange xRange, DataRange yRange )
    {
      if(series == null)
        throw new ArgumentException("series");
      if(xRange != null)
        series.XRange += xRange;
      if(!(yRange != null))
        return;
      series.YRange += yRange;
    }

    internal virtual DataRange CalculateRangeFromRange( Series series, DataRange basedDataRange, bool isHorizontal )
    {
      if(series == null)
        throw new ArgumentException("series");
      // The base version ignores basedDataRange and returns the whole series range for the
      // requested axis.
      return !isHorizontal ? series.YRange : series.XRange;
    }

    /// <summary>
    /// Gets a selection of the data points based on the given range.
    /// This may return more points than in the range to facilitate
    /// proper line series calculations.
    /// </summary>
    /// <param name="series">The series to get data points for.</param>
    /// <param name="basedDataRange">The range to calculate over.</param>
    /// <param name="isHorizontal">Whether this series is horizontal.</param>
    /// <returns>A set of data points.</returns>
    internal List<DataPoint> GetDataPointsInRange(
      Series series,
      DataRange basedDataRange,
      bool isHorizontal )
    {
      if(series == null)
        throw new ArgumentException("series");
      if(basedDataRange == null)
        throw new ArgumentException("basedDataRange");
      if(series.DataPoints == null || series.DataPoints.Count == 0)
        return null;
      // Horizontal series are filtered on Y, all others on X.
      List<DataPoint> pointsInRange = series.DataPoints.Where( dp=>
      {
        return isHorizontal ? dp.Y >= basedDataRange.Start && dp.Y <= basedDataRange.End : dp.X >= basedDataRange.Start && dp.X <= basedDataRange.End;
      }).ToList();
      if(pointsInRange.Count == 0)
        return null;
      // When only one point falls in the range, its neighbours in sorted order are added, so a
      // line can still run into and out of the section. For example, with points at X 1, 2 and 3
      // and a range of 1.5 to 2.5, the result holds 2, 1 and 3.
      if(pointsInRange.Count == 1)
      {
        List<DataPoint> sortedPoints = isHorizontal ? series.DataPoints.OrderBy(dp => dp.Y).ToList() : series.DataPoints.OrderBy(dp => dp.X).ToList();
        int index = sortedPoints.IndexOf(pointsInRange.First());
        if(index > 0)
          pointsInRange.Add(sortedPoints[index - 1]);
        if(index < series.DataPoints.Count - 1)
          pointsInRange.Add(sortedPoints[index + 1]);
      }
      return pointsInRange;
    }

    protected static LinearGradientBrush CreateVerticalGradientBrush( Color baseColor, double darkenFactor = 0.7 )
    {
      // The alpha channel is kept and each channel is scaled. With the default factor, R 200
      // becomes 140.
      Color color = Color.FromArgb(baseColor.A, (byte)(baseColor.R * darkenFactor), (byte)(baseColor.G * darkenFactor), (byte)(baseColor.B * darkenFactor));
      // The brush runs top to bottom: the base color fills the upper half, then fades to the
      // darker color at the bottom.
      return new LinearGradientBrush()
      {
        StartPoint = new Point(0.0, 0.0),
        EndPoint = new Point(0.0, 1.0),
        GradientStops =
        {
          new GradientStop(baseColor, 0.0),
          new GradientStop(baseColor, 0.5),
          new GradientStop(color, 1.0)
        }
      };
    }
  }
}
