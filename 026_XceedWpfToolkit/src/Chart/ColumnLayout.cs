/*
 * Lays out a series as vertical columns, one per data point, sized in data space and then placed
 * on screen. CreateElements builds one primitive per sorted point; PerformLayout gives each a
 * data-space X range from the side-by-side slot info and a Y range from zero to the point's value,
 * widening the series ranges; ArrangePrimitives repeats the same corner math, maps it through the
 * area and fills each primitive's info for rendering. When hint labels are on, CreateHints appends
 * a line and a label per point, and ArrangePrimitives reads them back in pairs by point index, so
 * all three lists must follow the same sorted point order.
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
  public class ColumnLayout : LayoutEngine, INotifyPropertyChanged
  {
    private const string DefaultTemplateName = "NativeColumnTemplate";
    /// <summary>
    /// Cached on first access to DefaultTemplate and shared by every ColumnLayout instance.
    /// </summary>
    private static DataTemplate m_defaultTemplate;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged( string propertyName = null )
    {
      // Copying the handler first means a subscriber removed between the null check and the call
      // cannot cause a null invocation.
      var propertyChanged = PropertyChanged;
      if(propertyChanged == null)
        return;
      propertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    public static DataTemplate DefaultTemplate
    {
      get
      {
        // The resource lookup runs only while the cache is null, so later calls reuse the same
        // template object.
        if(m_defaultTemplate == null)
          m_defaultTemplate = (DataTemplate)DefaultResources["NativeColumnTemplate"];
        return m_defaultTemplate;
      }
    }

    public ColumnLayout() => LayoutMode = LayoutMode.SideBySide;

    public override PredefinedLayoutTypes LayoutType => PredefinedLayoutTypes.Column;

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
      new ArrayList();
      // Primitives are added in sorted point order, which PerformLayout and ArrangePrimitives rely
      // on when they index LayoutPrimitives.
      foreach(DataPoint sortedPoint in series.GetSortedPoints())
      {
        ChartPrimitive chartPrimitive = new ChartPrimitive(new ColumnPrimitiveInfo());
        chartPrimitive.DataPoint = sortedPoint;
        lstVisuals.Add(chartPrimitive);
      }
    }

    /// <summary>
    /// Calculates ranges that are columns. 
    /// Calculates all properties' Ranges
    /// </summary>
    public override void PerformLayout( Series series )
    {
      if(series == null)
        throw new ArgumentNullException(nameof(series));
      // The side-by-side info is used as a pair: X is the offset subtracted from a point's X to
      // reach the slot's left edge, and Y is the slot width.
      DataPoint sideBySideSeriesInfo = series.Area.GetSideBySideSeriesInfo(series);
      int count = series.LayoutPrimitives.Count;
      if(count <= 0)
        return;
      for(int index = 0; index < count; ++index)
      {
        ChartPrimitive layoutPrimitive = series.LayoutPrimitives[index];
        if(layoutPrimitive != null)
        {
          DataPoint dataPoint = layoutPrimitive.DataPoint;
          // For a point at X = 3 with offset 0.4 and width 0.2, the column spans 2.6 to 2.8.
          double left = dataPoint.X - sideBySideSeriesInfo.X;
          double right = left + sideBySideSeriesInfo.Y;
          // Columns always grow from zero, so the series Y range always takes in zero as well as
          // each value.
          double yStart = 0.0;
          double yEnd = dataPoint.Y;
          DataRange xRange = new DataRange(left, right);
          DataRange yRange = new DataRange(yStart, yEnd);
          layoutPrimitive.Info.XRange = xRange;
          layoutPrimitive.Info.YRange = yRange;
          // Each column's ranges are merged into the series totals, which later set the axis
          // extents.
          UniteWithSeriesRange(series, xRange, yRange);
        }
      }
    }

    public override void ArrangePrimitives( Series series )
    {
      if(series == null)
        throw new ArgumentNullException(nameof(series));
      // This checks DataPoints rather than LayoutPrimitives, so primitives are not touched when
      // the series has no points.
      if(series.DataPoints.Count <= 0)
        return;
      Area area = series.Area;
      DataPoint sideBySideSeriesInfo = area.GetSideBySideSeriesInfo(series);
      ChartPrimitivesList<ChartPrimitive> layoutPrimitives = series.LayoutPrimitives;
      for(int index = 0; index < layoutPrimitives.Count; ++index)
      {
        ChartPrimitive primitive = layoutPrimitives[index];
        ColumnPrimitiveInfo info = primitive.Info as ColumnPrimitiveInfo;
        if(primitive != null && info != null)
        {
          DataPoint dataPoint = primitive.DataPoint;
          double left = dataPoint.X - sideBySideSeriesInfo.X;
          double right = left + sideBySideSeriesInfo.Y;
          double y0 = 0.0;
          double y1 = dataPoint.Y;
          // These are the same corners PerformLayout computed, now converted to screen
          // coordinates.
          Point location = new Point(left, y0);
          Point point = new Point(right, y1);
          Point actualPoint1 = area.GetActualPoint(location);
          Point actualPoint2 = area.GetActualPoint(point);
          // A Rect built from two corners covers both whatever their order, so negative values or
          // a reversed axis still give a positive size.
          Rect finalRect = new Rect(actualPoint1, actualPoint2);
          primitive.Arrange(finalRect);
          // The gradient keeps the base color down to the middle and darkens it to 70% at the
          // bottom; otherwise each column gets its own clone of the default brush.
          if(series.UseGradientBackground)
            info.Interior = CreateVerticalGradientBrush(series.DefaultInterior.Color);
          else
            info.Interior = series.DefaultInterior.Clone();
          info.Content = dataPoint.Content;
          info.DataPoint = dataPoint;
          info.W = finalRect.Width;
          info.H = finalRect.Height;
          primitive.ContentTemplate = series.Template;
          // The info object is the content, so the template binds to its Interior, size and data
          // point.
          primitive.Content = primitive.Info;
          info.UseAnimations = series.UseAnimations;
          if(series.ShowHintLabels)
          {
            // CreateHints adds a line then a label per point, so point i's line sits at 2i and its
            // label at 2i + 1.
            BaseTitleLabel layoutHint = series.LayoutHints[index * 2 + 1] as BaseTitleLabel;
            ChartPrimitive linePrimitive = series.LayoutHints[index * 2];
            ArrangeHint(series, layoutHint, linePrimitive, finalRect);
          }
        }
      }
    }

    /// <summary>
    /// Places a vertical hint line at the column's horizontal center on its value end, and centers
    /// the label just beyond the line's tip.
    /// </summary>
    protected virtual void ArrangeHint( Series series, BaseTitleLabel labelPrimitive, ChartPrimitive linePrimitive, Rect layoutedBounds )
    {
      if(linePrimitive != null)
      {
        LineElementInfo info = linePrimitive.Info as LineElementInfo;
        if(info != null)
        {
          Point point1;
          Point point2;
          // With a reversed Y axis the value end is the rectangle's bottom edge, so the line runs
          // downward; otherwise it starts at the top edge and runs upward.
          if(series.Area.YAxis.Reversed)
          {
            point1 = new Point(layoutedBounds.X + layoutedBounds.Width / 2.0, layoutedBounds.Y + layoutedBounds.Height);
            point2 = new Point(point1.X, point1.Y + series.HintLineLength);
          }
          else
          {
            point1 = new Point(layoutedBounds.X + layoutedBounds.Width / 2.0, layoutedBounds.Y);
            point2 = new Point(point1.X, point1.Y - series.HintLineLength);
          }
          PointCollection pointCollection = new PointCollection();
          pointCollection.Add(point1);
          pointCollection.Add(point2);
          info.Points = pointCollection;
          // The line is arranged over the whole axes grid, so its points are in the same screen
          // space as the column rectangle.
          linePrimitive.Arrange(series.Area.AxesGrid.LayoutBounds);
          info.H = series.Area.LayoutBounds.Height;
          info.W = series.Area.LayoutBounds.Width;
          linePrimitive.ContentTemplate = series.HintLineTemplate;
          linePrimitive.Content = info;
        }
      }
      if(labelPrimitive == null)
        return;
      Point point;
      point = new Point(layoutedBounds.X + layoutedBounds.Width / 2.0, layoutedBounds.Y);
      // Example, normal axis: top at 100, HintLineLength 20 and label height 16 give a line from
      // 100 to 80 and a label centered at 72.
      if(series.Area.YAxis.Reversed)
        point.Y += layoutedBounds.Height + series.HintLineLength + labelPrimitive.ActualHeight / 2.0;
      else
        point.Y -= series.HintLineLength + labelPrimitive.ActualHeight / 2.0;
      labelPrimitive.ContentTemplate = series.HintLabelTemplate;
      labelPrimitive.Content = labelPrimitive.Info;
      labelPrimitive.CenterLocation = point;
      labelPrimitive.PerformLayout();
    }

    /// <summary>
    /// Creates the hint visuals only when ShowHintLabels is set, in the line-then-label order that
    /// ArrangePrimitives indexes by.
    /// </summary>
    public override void CreateHints( Series series, ChartPrimitivesList<ChartPrimitive> lstVisuals )
    {
      if(series == null)
        throw new ArgumentNullException("series");
      if(lstVisuals == null)
        throw new ArgumentNullException(nameof(lstVisuals));
      if(!series.ShowHintLabels)
        return;
      new ArrayList();
      foreach(DataPoint sortedPoint in series.GetSortedPoints())
      {
        ChartPrimitive chartPrimitive = new ChartPrimitive(new LineElementInfo());
        BaseTitleLabel baseTitleLabel = new BaseTitleLabel();
        chartPrimitive.DataPoint = sortedPoint;
        // The line is black, or white when high contrast is on, so it stays visible on the system
        // background.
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
    /// Finds the data extent of the points inside a range on the other axis; GetDataPointsInRange
    /// may add the neighbors of a lone matching point.
    /// </summary>
    internal override DataRange CalculateRangeFromRange( Series series, DataRange basedDataRange, bool isHorizontal )
    {
      var data = GetDataPointsInRange(series, basedDataRange, isHorizontal);
      // A null result means no point fell in the range, which is reported as an empty zero range.
      if(data == null)
        return new DataRange(0.0, 0.0);
      // Horizontally the range spans the matched X values; vertically it runs from zero to the
      // largest Y, matching the columns' zero base.
      return isHorizontal
          ? new DataRange(data.Min(dp => dp.X), data.Max(dp => dp.X))
          : new DataRange(0.0, data.Max(dp => dp.Y));
    }
  }
}
