using System;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Represents an arc in a two dimensional plane that is defined by the points
  /// [(x,y)StartAngle,(x,y)EndAngle] and [(x,y)StartAngle + Thickness,(x,y)EndAngle + Thickness] in the clockwise direction where
  /// StartAngle = 0 is at the 12 o'clock position.
  /// </summary>
  public class AngleArc : ShapeBase
  {
    private Rect _rect = Rect.Empty;

    /// <summary>
    /// AngleArc Constructor
    /// </summary>
    public AngleArc()
    {
      Licenser.VerifyLicense();
    }

    #region StartAngle Property

    /// <summary>
    /// Gets or sets the StartAngle property of an AngleArc.
    /// </summary>
    /// <value>Default is 0.0.</value>
    public double StartAngle
    {
      get
      {
        return ( double )GetValue( StartAngleProperty );
      }

      set
      {
        SetValue( StartAngleProperty, value );
      }
    }

    /// <summary>
    /// Represents the StartAngle
    /// dependency property.
    /// </summary>
    public static readonly DependencyProperty StartAngleProperty =
       DependencyProperty.Register( "StartAngle",
       typeof( double ),
       typeof( AngleArc ),
       new FrameworkPropertyMetadata(
         0d,
         FrameworkPropertyMetadataOptions.AffectsMeasure ) );
    #endregion

    #region EndAngle Property
    /// <summary>
    /// Gets or sets the EndAngle property of an AngleArc.
    /// </summary>
    /// <value>Default is 10.0.</value>
    public double EndAngle
    {
      get
      {
        return ( double )GetValue( EndAngleProperty );
      }

      set
      {
        SetValue( EndAngleProperty, value );
      }
    }

    /// <summary>
    /// Represents the EndAngle
    /// dependency property.
    /// </summary>
    public static readonly DependencyProperty EndAngleProperty =
       DependencyProperty.Register( "EndAngle",
       typeof( double ),
       typeof( AngleArc ),
       new FrameworkPropertyMetadata(
         10d,
         FrameworkPropertyMetadataOptions.AffectsMeasure ) );
    #endregion

    #region Thickness Property
    /// <summary>
    /// Gets or sets the Thickness
    /// of this AngleArc.
    /// </summary>
    /// <value>Default is 5.0.</value>
    public double Thickness
    {
      get
      {
        return ( double )GetValue( ThicknessProperty );
      }

      set
      {
        SetValue( ThicknessProperty, value );
      }
    }

    /// <summary>
    /// Represents the Thickness
    /// property of an AngleArc.
    /// </summary>
    public static readonly DependencyProperty ThicknessProperty =
       DependencyProperty.Register( "Thickness",
       typeof( double ),
       typeof( AngleArc ),
       new FrameworkPropertyMetadata(
         5d,
         FrameworkPropertyMetadataOptions.AffectsMeasure ) );
    #endregion

    /// <summary>
    /// Represents the geometry of this AngleArc.
    /// </summary>
    protected override Geometry DefiningGeometry
    {
      get
      {
        // If the bounding rectangle was not yet determined, return an empty geometry.
        if( _rect.IsEmpty )
          return Geometry.Empty;

        // If the angle is zero, return an empty geometry.
        if( StartAngle == EndAngle )
          return Geometry.Empty;

        // Sweep measured clockwise from StartAngle; when EndAngle is smaller the sweep wraps
        // through 0, e.g. Start 300, End 30 gives 360 - 300 + 30 = 90.
        double angle = 0;
        if( EndAngle < StartAngle ) // CCW
        {
          angle = 360.0 - StartAngle + EndAngle;
        }
        else // CW
        {
          angle = EndAngle - StartAngle;
        }

        // A full 360 sweep would put the arc end on its start point, and an arc between equal
        // points draws nothing, so it is clipped just short of a full ring.
        if( angle >= 360 ) // Avoid drawing issues of angle = 360
          angle = 359.9;

        // Calculate the intersection point.
        Point ptStart = EllipseHelper.PointOfRadialIntersection( _rect, StartAngle - 90 );
        // The -90 shift puts angle 0 at 12 o'clock, since the helper measures from 3 o'clock; e.g.
        // StartAngle 0 asks for -90.
        Point ptEnd = EllipseHelper.PointOfRadialIntersection( _rect, StartAngle + angle - 90 );

        PathSegmentCollection mySegmentCollection = new PathSegmentCollection();

        // Draw the outer edge of the arc.
        bool isLargeArc = ( angle > 180 );
        // Outer arc runs clockwise from ptStart to ptEnd; IsLargeArc is needed because start and
        // end points alone cannot tell a 90 sweep from a 270 one.
        ArcSegment arc1 = new ArcSegment();
        arc1.Point = ptEnd;
        arc1.Size = new Size( _rect.Width / 2, _rect.Height / 2 );
        arc1.IsLargeArc = isLargeArc;
        arc1.SweepDirection = SweepDirection.Clockwise;
        mySegmentCollection.Add( arc1 );

        // Calculate the inner rectangle to determine
        // intersection point of the inner arc by subtracting 
        // the Thickness from the rectangle. Then, draw the inner arc.
        Rect innerRect = new Rect(
            _rect.Left + Thickness,
            _rect.Top + Thickness,
            Math.Max( 0, _rect.Width - ( Thickness * 2 ) ),
            Math.Max( 0, _rect.Height - ( Thickness * 2 ) ) );
        // The line joins the outer end to the inner end along the same radial angle, forming the
        // square cap on that side.
        Point innerEndPt = EllipseHelper.PointOfRadialIntersection( innerRect, StartAngle + angle - 90 );
        mySegmentCollection.Add( new LineSegment( innerEndPt, true ) );

        Point innerStartPt = EllipseHelper.PointOfRadialIntersection( innerRect, StartAngle - 90 );
        // Inner arc runs back counterclockwise to the inner start so the figure closes as one ring
        // segment; its IsLargeArc must match the outer arc or the two edges would cross.
        ArcSegment arc2 = new ArcSegment();
        arc2.Point = innerStartPt;
        arc2.Size = new Size( innerRect.Width / 2, innerRect.Height / 2 );
        arc2.IsLargeArc = isLargeArc;
        arc2.SweepDirection = SweepDirection.Counterclockwise;
        mySegmentCollection.Add( arc2 );

        // The figure is closed (true), so the last edge from the inner start back to ptStart is
        // implied.
        PathFigure myPathFigure = new PathFigure(
           ptStart,
           mySegmentCollection,
           true
            );

        PathFigureCollection myPathFigureCollection = new PathFigureCollection();
        myPathFigureCollection.Add( myPathFigure );

        return new PathGeometry( myPathFigureCollection );
      }
    }

    /// <summary>
    /// Represents the rendered
    /// geometry of this AngleArc.
    /// </summary>
    public override Geometry RenderedGeometry
    {
      get
      {
        // Built fresh on every read from the current angles and _rect, so animating StartAngle or
        // EndAngle is reflected on the next render.
        return this.DefiningGeometry;
      }
    }

    /// <summary>
    /// Provides the behavior for the Measure pass of layout. 
    /// Classes can override this method to define their own Measure pass
    /// behavior.
    /// </summary>
    /// <param name="constraint">
    /// The available size that has been given
    /// by the layout system.
    /// </param>
    /// <returns>
    /// The desired size of this AngleArc.
    /// </returns>
    protected override Size MeasureOverride( Size constraint )
    {
      // The desired size is only the stroke thickness in both directions, so the arc takes its
      // real size from whatever the parent arranges.
      return this.GetNaturalSize();
    }

    /// <summary>
    /// Provides the behavior for the Arrange pass of
    /// layout. 
    /// Classes can override this method to define their
    /// own Arrange pass behavior.
    /// </summary>
    /// <param name="finalSize">
    /// The final area within the parent that this
    /// object should use to arrange itself and its children.
    /// </param>
    /// <returns>
    /// The actual size that is used after the element is arranged
    /// in layout.
    /// </returns>
    protected override Size ArrangeOverride( Size finalSize )
    {
      // Calculate the rectangle to bound the AngleArc.
      double strokeThickness = Math.Abs( StrokeThickness );
      double halfStrokeThickness = strokeThickness / 2;

      // Inset by half the stroke on each side so the stroke stays inside finalSize; width and
      // height are kept at 0 or more when the stroke is wider than the element.
      _rect = new Rect( halfStrokeThickness, halfStrokeThickness,
          Math.Max( 0, finalSize.Width - ( strokeThickness ) ),
          Math.Max( 0, finalSize.Height - ( strokeThickness ) ) );

      return finalSize;
    }

    /// <summary>
    /// Recreates the AngleArc shape when called.
    /// </summary>
    /// <param name="drawingContext">A drawing context for an AngleArc shape.</param>
    protected override void OnRender( DrawingContext drawingContext )
    {
      // If the bounding rectangle was not yet determined, draw nothing.
      if( _rect.IsEmpty )
        return;

      Pen pen = this.GetPen();

      // A Fill is required for the ring body to show; with a null Fill only the outline is
      // stroked.
      drawingContext.DrawGeometry( this.Fill, pen, this.RenderedGeometry );
    }

    internal override Rect GetDefiningGeometryBounds()
    {
      return _rect;
    }

    internal override Size GetNaturalSize()
    {
      double size = this.GetStrokeThickness();

      return new Size( size, size );
    }
  }
}
