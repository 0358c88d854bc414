/*
 * Draws either an elliptical pie wedge or an open arc between a start and an end angle, as a WPF
 * shape. ArrangeOverride stores the arranged area, inset by half the stroke, in a private
 * rectangle. The geometry getter reads that rectangle and the angle and direction properties, and
 * returns an empty geometry, a whole ellipse or a one-figure path. OnRender draws that geometry
 * with the fill and the pen. Until arrange has run, the rectangle is empty, so nothing is drawn.
 */
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
  public class GaugePie : ShapeBase
  {
    public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
      "EndAngle", typeof(double), typeof(GaugePie), new FrameworkPropertyMetadata(360.0d, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty IsClosedProperty = DependencyProperty.Register(
      "IsClosed", typeof(bool), typeof(GaugePie), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// StartAngle and EndAngle both default to 360, so with the default clockwise direction the
    /// sweep is (360 - 360) + 360 = 360, and the default shape is a full ellipse.
    /// </summary>
    public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
      "StartAngle", typeof(double), typeof(GaugePie), new FrameworkPropertyMetadata(360.0d, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty SweepDirectionProperty = DependencyProperty.Register(
      "SweepDirection", typeof(SweepDirection), typeof(GaugePie), new FrameworkPropertyMetadata(SweepDirection.Clockwise, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Stays empty until the first arrange; the geometry, the bounds and the rendering all read it.
    /// </summary>
    private Rect _rect = Rect.Empty;

    public GaugePie() 
      :base()
    {
        Licenser.VerifyLicense();
    }

    protected override Geometry DefiningGeometry
    {
      get
      {
        if (_rect.IsEmpty)
          return Geometry.Empty;

        double sweepAngle = 0;
        // Clockwise sweep: for start 300 and end 60 it is (360 - 300) + 60 = 120. Equal angles
        // give a full turn. Counterclockwise sweep: for start 60 and end 300 it is (360 - 300) +
        // 60 = 120, and equal angles again give 360.
        if (SweepDirection == SweepDirection.Clockwise)
        { sweepAngle = EndAngle <= StartAngle ? (360 - StartAngle) + EndAngle : EndAngle - StartAngle; }
        else
        { sweepAngle = EndAngle < StartAngle ? StartAngle - EndAngle : (360 - EndAngle) + StartAngle; }

        // A full turn returns a whole ellipse, because an arc whose start and end points coincide
        // would draw nothing.
        if (sweepAngle >= 360)
          return new EllipseGeometry(_rect);

        double direction = (SweepDirection == SweepDirection.Clockwise ? 1 : -1);

        // Both rim points get the same -90 offset, so p1 lies sweepAngle degrees from p0 in the
        // chosen direction.
        Point p0 = EllipseHelper.PointOfRadialIntersection(_rect, StartAngle - 90);
        Point p1 = EllipseHelper.PointOfRadialIntersection(_rect, StartAngle + direction * sweepAngle - 90);

        PathSegmentCollection segments = new PathSegmentCollection();
        // An ArcSegment between two points can take the short way or the long way round, and this
        // flag picks the long one once the sweep passes 180 degrees.
        bool isLargeArc = sweepAngle > 180;


        // For a closed slice the figure starts at the centre and this line reaches the rim
        // first, giving a wedge.
        if (this.IsClosed)
          segments.Add(new LineSegment(p0, true));

        segments.Add(new ArcSegment()
        {
          Point = p1,
          Size = new Size(_rect.Width / 2, _rect.Height / 2),
          IsLargeArc = isLargeArc,
          SweepDirection = this.SweepDirection
        });

        // A closed figure starts at the centre, so closing it returns through the centre; an open
        // arc starts at p0.
        return new PathGeometry(new PathFigureCollection() { new PathFigure(this.IsClosed ? RectHelper.Center(_rect) : p0, segments, this.IsClosed) });
      }
    }

    public double EndAngle
    {
      get { return (double)GetValue(EndAngleProperty); }
      set { SetValue(EndAngleProperty, value); }
    }

    public bool IsClosed
    {
      get { return (bool)GetValue(IsClosedProperty); }
      set { SetValue(IsClosedProperty, value); }
    }

    /// <summary>
    /// Builds the geometry again on every read instead of caching it, so it always reflects the
    /// current angles and rectangle.
    /// </summary>
    public override Geometry RenderedGeometry
    {
      get { return this.DefiningGeometry; }
    }

    public double StartAngle
    {
      get { return (double)GetValue(StartAngleProperty); }
      set { SetValue(StartAngleProperty, value); }
    }

    public SweepDirection SweepDirection
    {
      get { return (SweepDirection)GetValue(SweepDirectionProperty); }
      set { SetValue(SweepDirectionProperty, value); }
    }

    protected override Size MeasureOverride(Size constraint)
    {
      // Asks only for a square the size of the stroke, so the pie takes its real size from
      // whatever arrange gives it.
      return this.GetNaturalSize();
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      // Insets the rectangle by half the stroke so the stroke, which is centred on the outline,
      // stays inside the final size. For example, 100x50 with a stroke of 4 gives the rectangle
      // (2, 2, 96, 46), and Max keeps the width and height at 0 when the stroke is wider than the
      // space.
      var sw = System.Math.Abs(StrokeThickness);
      var offset = sw / 2;

      _rect = new Rect(offset, offset,
        System.Math.Max(0, finalSize.Width - sw), System.Math.Max(0, finalSize.Height - sw));

      return finalSize;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
      // Skips drawing before the first arrange, when no rectangle is known.
      if (!_rect.IsEmpty)
      {
        var pen = GetPen();
        drawingContext.DrawGeometry(this.Fill, pen, RenderedGeometry);
      }
    }

    internal override Rect GetDefiningGeometryBounds()
    {
      // Reports the inset rectangle from the last arrange, or Rect.Empty if arrange has not run.
      return _rect;
    }

    internal override Size GetNaturalSize()
    {
      var sw = GetStrokeThickness();
      return new Size(sw, sw);
    }
  }

}
