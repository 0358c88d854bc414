/*
 * Lays out a series as a polyline through its points, with optional per-point markers and hint
 * labels. CreateElements puts one polyline primitive first when there are at least two points,
 * followed by one primitive per sorted point. So index 0 of LayoutPrimitives is the polyline
 * whenever there are more than one, and PerformLayout and GetPrimitives skip it. PerformLayout
 * gives each point a single-value range at the center of its side-by-side slot. ArrangePrimitives
 * maps those centers to screen points, arranges markers and hints, and hands the collected points
 * to the polyline, which covers the whole axes grid. CreateHints and ArrangePrimitives share the
 * convention that point i's hint line and label sit at LayoutHints 2i and 2i + 1.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Chart
{
  public class LineLayout : LayoutEngine, INotifyPropertyChanged
  {
    private const string DefaultTemplateName = "NativeLineTemplate";
    /// <summary>
    /// Cached on first access to DefaultTemplate and shared by every LineLayout instance; it styles
    /// the polyline, while markers use the series MarkerTemplate.
    /// </summary>
    private static DataTemplate m_defaultTemplate;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged( string propertyName = null )
    {
      // The handler is copied first so a concurrent unsubscribe cannot turn it null between the
      // check and the call.
      var propertyChanged = PropertyChanged;
      if(propertyChanged == null)
        return;
      propertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    public static DataTemplate DefaultTemplate
    {
      get
      {
        if(m_defaultTemplate == null)
          m_defaultTemplate = (DataTemplate)DefaultResources["NativeLineTemplate"];
        return m_defaultTemplate;
      }
    }

    public LineLayout() => LayoutMode = LayoutMode.SideBySide;

    /// <summary>
    /// Places one marker centered on its point's slot center; points with a NaN coordinate are left
    /// unarranged.
    /// </summary>
    protected void ArrangeMarker(
      ChartPrimitive marker,
      Series series,
      DataPoint location )
    {
      if(marker.Info is LineElementInfo)
      {
        Area area = series.Area;
        DataPoint dataPoint = marker.DataPoint;
        if(double.IsNaN(dataPoint.X) || double.IsNaN(dataPoint.Y))
          return;
        // location.X is the slot offset and location.Y the slot width, so X = 3, offset 0.4 and
        // width 0.2 put the marker at 2.7, the midpoint of 2.6 to 2.8.
        double x1 = dataPoint.X - location.X + location.Y / 2.0;
        double x2 = x1;
        double y1 = dataPoint.Y;
        double y2 = y1;
        Point location1 = new Point(x1, y1);
        Point location2 = new Point(x2, y2);
        Point actualPoint1 = area.GetActualPoint(location1);
        Point actualPoint2 = area.GetActualPoint(location2);
        // The single screen point is pushed outward by half of the area's layout width on each
        // side to form the marker's arrange rectangle.
        actualPoint1.X -= area.LayoutBounds.Width / 2.0;
        actualPoint1.Y -= area.LayoutBounds.Width / 2.0;
        actualPoint2.X += area.LayoutBounds.Width / 2.0;
        actualPoint2.Y += area.LayoutBounds.Width / 2.0;
        Rect finalRect = new Rect(actualPoint1, actualPoint2);
        marker.Info.Interior = series.DefaultInterior.Clone();
        marker.Info.UseAnimations = series.UseAnimations;
        marker.Info.Content = dataPoint.Content;
        marker.Info.DataPoint = dataPoint;
        marker.Arrange(finalRect);
        marker.ContentTemplate = series.MarkerTemplate;
        marker.Content = marker.Info;
      }
    }

    /// <summary>
    /// When a polyline exists, index 0 is left out, so only the markers are returned.
    /// </summary>
    private ArrayList GetPrimitives( Series series )
    {
      ArrayList arrayList = new ArrayList();
      int primitivesCount = series.LayoutPrimitives.Count;
      // With exactly one primitive there is no polyline, so index 0 is that point's marker and is
      // kept.
      for(int i = primitivesCount > 1 ? 1 : 0; i < primitivesCount; ++i)
        arrayList.Add(series.LayoutPrimitives[i]);
      return arrayList;
    }

    public override PredefinedLayoutTypes LayoutType => PredefinedLayoutTypes.Line;

    public override void ApplyDefaultTemplate( Series series )
    {
      if(series == null)
        throw new ArgumentNullException(nameof(series));
      series.Template = DefaultTemplate;
    }

    public override void CreateElements( Series series, ChartPrimitivesList<ChartPrimitive> lstVisuals )
    {
      if(series == null)
        throw new ArgumentNullException(nameof(series));
      if(lstVisuals == null)
        throw new ArgumentNullException(nameof(lstVisuals));
      DataPoint[] sortedPoints = series.GetSortedPoints();
      if(sortedPoints.Length == 0)
        return;
      int length = sortedPoints.Length;
      // One point cannot form a line, so the polyline primitive is created only for two or more
      // points.
      if(length > 1)
      {
        ChartPrimitive chartPrimitive = new ChartPrimitive(new LineElementInfo());
        lstVisuals.Add(chartPrimitive);
      }
      for(int index = 0; index < length; ++index)
      {
        ChartPrimitive chartPrimitive = new ChartPrimitive(new LineElementInfo());
        chartPrimitive.DataPoint = sortedPoints[index];
        lstVisuals.Add(chartPrimitive);
      }
    }

    public override void PerformLayout( Series series )
    {
      if(series == null)
        throw new ArgumentNullException(nameof(series));
      Area area = series.Area;
      int count = series.LayoutPrimitives.Count;
      DataPoint sideBySideSeriesInfo = area.GetSideBySideSeriesInfo(series);
      if(count <= 0)
        return;
      // Starting at 1 skips the polyline when there is one. Each point's range collapses to a
      // single value at the slot center.
      for(int index = count > 1 ? 1 : 0; index < count; ++index)
      {
        ChartPrimitive layoutPrimitive = series.LayoutPrimitives[index];
        if(layoutPrimitive != null)
        {
          LineElementInfo info = layoutPrimitive.Info as LineElementInfo;
          if(info != null)
          {
            DataPoint dataPoint = layoutPrimitive.DataPoint;
            // This is the same slot-center formula as ArrangeMarker and ArrangePrimitives, so
            // ranges and drawn positions agree.
            double x = dataPoint.X - sideBySideSeriesInfo.X + sideBySideSeriesInfo.Y / 2.0;
            double xEnd = x;
            double y = dataPoint.Y;
            double yEnd = y;
            DataRange xRange = new DataRange(x, xEnd);
            DataRange yRange = new DataRange(y, yEnd);
            info.XRange = xRange;
            info.YRange = yRange;
            // Because start and end are equal, the series ranges grow to the exact extremes of the
            // plotted centers.
            UniteWithSeriesRange(series, xRange, yRange);
          }
        }
      }
    }

    /// <summary>
    /// Arranges the elements that are connected to form a line
    /// </summary>
    public override void ArrangePrimitives( Series series )
    {
      if(series == null)
        throw new ArgumentNullException(nameof(series));
      if(series.DataPoints.Count <= 0)
        return;
      Area area = series.Area;
      AxesGrid axesGrid = area.AxesGrid;
      ArrayList primitives = GetPrimitives(series);
      // Markers are arranged only when a marker template exists and has content.
      int arrangeMarkers = series.MarkerTemplate == null || !series.MarkerTemplate.HasContent ? 0 : 1;
      PointCollection pointCollection = new PointCollection();
      DataPoint sideBySideSeriesInfo = area.GetSideBySideSeriesInfo(series);
      double slotCenterShift = -sideBySideSeriesInfo.X + sideBySideSeriesInfo.Y / 2.0;
      int primitivesCount = primitives.Count;
      // The index counts markers only, and it follows the sorted point order that CreateHints
      // used, so the hint pairs line up.
      for(int index = 0; index < primitivesCount; ++index)
      {
        ChartPrimitive primitive = primitives[index] as ChartPrimitive;
        if(primitive != null)
        {
          if(arrangeMarkers != 0)
            ArrangeMarker(primitive, series, sideBySideSeriesInfo);
          double x = primitive.DataPoint.X + slotCenterShift;
          double y = primitive.DataPoint.Y;
          // Points are mapped through the axes grid, the same bounds the polyline is arranged in,
          // so the collected points line up with it.
          Point point = axesGrid.GetActualPoint(new DataPoint(x, y));
          pointCollection.Add(point);
        }
        if(series.ShowHintLabels)
        {
          BaseTitleLabel layoutHint = series.LayoutHints[index * 2 + 1] as BaseTitleLabel;
          ChartPrimitive linePrimitive = series.LayoutHints[index * 2];
          ArrangeHint(series, layoutHint, linePrimitive, primitive, sideBySideSeriesInfo);
        }
      }
      // With zero or one marker there is no polyline primitive to fill, so arranging ends here.
      if(primitives.Count <= 1)
        return;
      ChartPrimitive layoutPrimitive = series.LayoutPrimitives[0];
      LineElementInfo info = layoutPrimitive.Info as LineElementInfo;
      layoutPrimitive.IsHitTestVisible = false;
      if(layoutPrimitive == null || info == null)
        return;
      Rect layoutBounds = axesGrid.LayoutBounds;
      // The polyline spans the full axes grid, and its point list holds absolute positions inside
      // that space.
      layoutPrimitive.Arrange(layoutBounds);
      info.Interior = series.DefaultInterior.Clone();
      info.Points = pointCollection;
      info.W = layoutBounds.Width;
      info.H = layoutBounds.Height;
      layoutPrimitive.ContentTemplate = series.Template;
      layoutPrimitive.Content = layoutPrimitive.Info;
      // The smoothing flag and animation setting are taken from the series on every arrange.
      info.IsSmooth = series.IsSmooth;
      info.UseAnimations = series.UseAnimations;
    }

    /// <summary>
    /// Draws a short vertical hint line from the point's screen position and centers its label
    /// beyond the line's end.
    /// </summary>
    protected virtual void ArrangeHint(
      Series series,
      BaseTitleLabel labelPrimitive,
      ChartPrimitive linePrimitive,
      ChartPrimitive marker,
      DataPoint location )
    {
      LineElementInfo info = linePrimitive.Info as LineElementInfo;
      if(info == null)
        return;
      double x1 = marker.DataPoint.X - location.X + location.Y / 2.0;
      double y = marker.DataPoint.Y;
      Point actualPoint = series.Area.AxesGrid.GetActualPoint(new DataPoint(x1, y));
      Point point1;
      Point point2;
      // With a reversed Y axis the line runs downward from the point; otherwise upward.
      if(series.Area.YAxis.Reversed)
      {
        point1 = new Point(actualPoint.X, actualPoint.Y + series.HintLineLength);
        point2 = new Point(actualPoint.X, point1.Y + labelPrimitive.ActualHeight / 2.0);
      }
      else
      {
        // Example: point at screen Y 200, HintLineLength 20 and label height 16 give a line from
        // 200 to 180 and a label centered at 172.
        point1 = new Point(actualPoint.X, actualPoint.Y - series.HintLineLength);
        point2 = new Point(actualPoint.X, point1.Y - labelPrimitive.ActualHeight / 2.0);
      }
      PointCollection pointCollection = new PointCollection();
      pointCollection.Add(actualPoint);
      pointCollection.Add(point1);
      info.Points = pointCollection;
      // Like the polyline, the hint line is arranged over the whole axes grid, so its absolute
      // points need no offset.
      linePrimitive.Arrange(series.Area.AxesGrid.LayoutBounds);
      info.H = series.Area.AxesGrid.LayoutBounds.Height;
      info.W = series.Area.AxesGrid.LayoutBounds.Width;
      linePrimitive.Content = info;
      linePrimitive.ContentTemplate = series.HintLineTemplate;
      labelPrimitive.CenterLocation = point2;
      labelPrimitive.ContentTemplate = series.HintLabelTemplate;
      labelPrimitive.Content = labelPrimitive.Info;
      labelPrimitive.PerformLayout();
    }

    /// <summary>
    /// Adds a hint line and a label per sorted point, in that order, only when hint labels are
    /// shown.
    /// </summary>
    public override void CreateHints( Series series, ChartPrimitivesList<ChartPrimitive> lstVisuals )
    {
      if(series == null)
        throw new ArgumentNullException("series");
      if(lstVisuals == null)
        throw new ArgumentNullException("lstVisuals");
      if(!series.ShowHintLabels)
        return;
      new ArrayList();
      foreach(DataPoint sortedPoint in series.GetSortedPoints())
      {
        ChartPrimitive chartPrimitive = new ChartPrimitive(new LineElementInfo());
        BaseTitleLabel baseTitleLabel = new BaseTitleLabel();
        chartPrimitive.DataPoint = sortedPoint;
        // Black on a normal display and white in high contrast keeps the hint line visible.
        chartPrimitive.Info.Interior = !SystemParameters.HighContrast ? (Brush)Brushes.Black : (Brush)Brushes.White;
        chartPrimitive.Info.Content = sortedPoint.Content;
        chartPrimitive.Info.DataPoint = sortedPoint;
        chartPrimitive.Info.UseAnimations = series.UseAnimations;
        baseTitleLabel.DataPoint = sortedPoint;
        baseTitleLabel.Info.UseAnimations = series.UseAnimations;
        baseTitleLabel.Info.DataPoint = sortedPoint;
        baseTitleLabel.Info.Content = sortedPoint.Content;
        lstVisuals.Add(chartPrimitive);
        lstVisuals.Add(baseTitleLabel);
      }
    }

    /// <summary>
    /// Unlike columns, the vertical range runs from the smallest to the largest Y, since lines have
    /// no zero base.
    /// </summary>
    internal override DataRange CalculateRangeFromRange(
      Series series,
      DataRange basedDataRange,
      bool isHorizontal )
    {
      // If only one point falls in the range, its sorted neighbors are added too: X values 1, 2, 3
      // and range 1.5 to 2.5 match only 2, so points 1 and 3 join it.
      var data = GetDataPointsInRange(series, basedDataRange, isHorizontal);
      if(data == null)
        return new DataRange(0.0, 0.0);
      return isHorizontal
          ? new DataRange(data.Min(dp => dp.X), data.Max(dp => dp.X))
          : new DataRange(data.Min(dp => dp.Y), data.Max(dp => dp.Y));
    }
  }
}
