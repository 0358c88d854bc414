/*
 * Draws a closed filled shape through a list of points, joining them with straight lines or with
 * smoothed cubic curves. Either registered property invalidates the visual when it changes, and
 * OnRender then rebuilds the path from DefiningGeometry. In smooth mode the curve control points
 * are held within the vertical range of the input points.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit.Chart
{
    public class GapPolygon : Shape
    {
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(PointCollection), typeof(GapPolygon), new PropertyMetadata(null, OnGeometryChanged));

        public PointCollection Points
        {
            get => (PointCollection)GetValue(PointsProperty);
            set => SetValue(PointsProperty, value);
        }

        public static readonly DependencyProperty IsSmoothProperty =
            DependencyProperty.Register("IsSmooth", typeof(bool), typeof(GapPolygon), new PropertyMetadata(false, OnGeometryChanged));

        public bool IsSmooth
        {
            get => (bool)GetValue(IsSmoothProperty);
            set => SetValue(IsSmoothProperty, value);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // At least three points are needed for a figure with area; fewer yields an empty
                // geometry, which OnRender skips.
                if (Points == null || Points.Count < 3)
                    return Geometry.Empty;

                var geometry = new PathGeometry();
                var figure = new PathFigure { StartPoint = Points[0], IsClosed = true };

                // Calculate min and max Y values for use in clamping
                double minY = Points.Min(p => p.Y);
                // Bezier curves stay inside the hull of their control points, so clamping these to
                // [minY, maxY] keeps the smoothed outline within the points' vertical span.
                double maxY = Points.Max(p => p.Y);

                if (IsSmooth)
                {
                    // First segment is a straight line from the first point
                    figure.Segments.Add(new LineSegment(Points[1], isStroked: true));

                    // Use Catmull-Rom to Bezier conversion for smooth curves
                    for (int i = 1; i < Points.Count - 2; i++)
                    {
                        var p0 = Points[i - 1];
                        var p1 = Points[i];
                        var p2 = Points[i + 1];
                        var p3 = Points[i + 2];

                        // Catmull-Rom tangent over 6; with p0.Y=0, p1.Y=10, p2.Y=10 and maxY=10, Y
                        // would be 11.67 and is clamped to 10.
                        Point controlPoint1 = new Point(
                            p1.X + (p2.X - p0.X) / 6,
                            Clamp(p1.Y + (p2.Y - p0.Y) / 6, minY, maxY));

                        Point controlPoint2 = new Point(
                            p2.X - (p3.X - p1.X) / 6,
                            Clamp(p2.Y - (p3.Y - p1.Y) / 6, minY, maxY));

                        var bezierSegment = new BezierSegment(controlPoint1, controlPoint2, p2, isStroked: true);
                        figure.Segments.Add(bezierSegment);
                    }

                    // Last segment is a straight line to the last point
                    int lastPointIndex = Points.Count - 1;
                    // IsClosed then joins this last point back to Points[0] with a straight edge.
                    figure.Segments.Add(new LineSegment(Points[lastPointIndex], isStroked: true));
                }
                else
                {
                    // Straight line segments between points
                    figure.Segments.Add(new PolyLineSegment(Points.Skip(1), isStroked: true));
                }

                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        private double Clamp(double value, double min, double max)
        {
            return (value < min) ? min : ((value > max) ? max : value);
        }



        protected override void OnRender(DrawingContext dc)
        {
            // A new pen is built on each render from the current Stroke and StrokeThickness.
            var pen = new Pen(Stroke, StrokeThickness);
            var geometry = DefiningGeometry;
            if (geometry != null && geometry != Geometry.Empty)
            {
                dc.DrawGeometry(Fill, pen, geometry);
            }
        }

        private static void OnGeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GapPolygon gapPolygon)
            {
                // Forces OnRender to run again so the new points or smoothing mode are drawn.
                gapPolygon.InvalidateVisual();
            }
        }
    }
}
