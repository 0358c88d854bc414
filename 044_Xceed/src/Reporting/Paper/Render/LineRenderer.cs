/*
 * Lays out, draws and exports a straight line whose orientation and pen can be overridden by
 * expressions. Vertical and Pen read an override from PropertyTable first and fall back to the
 * wrapped Line, while Horizontal only writes the inverse of Vertical. GetMinMax fixes the
 * thickness to the pen width and leaves the length free. Render and Export both take their
 * endpoints from the layout bounds through ComputeLineCoordinates.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Xceed.Reporting.Paper.Render
{
   internal class LineRenderer
      : ElementRenderer
   {
      #region Constructors

      public LineRenderer( Line line )
         : base( line )
      {
      }

      #endregion

      #region ElementRenderer

      /// <summary>
      /// The pen width pins the size across the line: FixedWidth for a vertical line, FixedHeight
      /// for a horizontal one. The length along the line ranges from zero to unbounded, on top of
      /// the base values.
      /// </summary>
      public override void GetMinMax(
         MinMax minmax,
         MinMax constraints,
         LayoutableCollection parentList,
         object context )
      {
         Environment environment = ( Environment )context;

         Graphics graphics = environment.Graphics;

         base.GetMinMax( minmax, constraints, parentList, context );

         if( this.Vertical == true )
         {
            minmax.FixedWidth = this.Pen.Width;

            // Adding zero keeps the base minimum and default heights unchanged, because a line
            // asks for no length of its own.
            minmax.MinSize.Height += 0d;
            minmax.DefaultSize.Height += 0d;
            minmax.MaxSize.Height += double.PositiveInfinity;
         }
         else
         {
            minmax.FixedHeight = this.Pen.Width;

            // Horizontal line
            minmax.MinSize.Width += 0d;
            minmax.DefaultSize.Width += 0d;
            minmax.MaxSize.Width += double.PositiveInfinity;
         }
      }

      public override bool Render( Environment environment )
      {
         base.Render( environment );

         // The result is read as two endpoints, Left/Top as the start and Right/Bottom as the end,
         // not as a box to fill.
         RectangleF lineCoordinates = ( RectangleF )this.ComputeLineCoordinates();

         environment.Graphics.DrawLine( this.Pen,
            lineCoordinates.Left, lineCoordinates.Top,
            lineCoordinates.Right, lineCoordinates.Bottom );

         return false;
      }

      public override bool Export( Exporter exporter, Environment environment )
      {
         base.Export( exporter, environment );

         exporter.Pen = this.Pen;
         // The exporter receives the pen's brush as well as the pen itself.
         exporter.Brush = this.Pen.Brush;

         RectangleD lineCoordinates = this.ComputeLineCoordinates();

         exporter.ExportLine( lineCoordinates.Left, lineCoordinates.Top,
            lineCoordinates.Right, lineCoordinates.Bottom );

         return false;
      }

      public override void EvaluateExpressions( ExpressionSchedule currentTime,
         Environment environment )
      {
         ExpressionSchedule schedule;
         Line line = this.Line;

         base.EvaluateExpressions( currentTime, environment );

         // Horizontal is evaluated before Vertical, and both write the same override. When both
         // expressions fire in one pass, the Vertical result wins.
         BooleanExpression horizontalExpression = line.HorizontalExpression;
         if( horizontalExpression != null )
         {
            schedule = horizontalExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = line.HorizontalExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               bool horizontal = horizontalExpression.EvaluateBoolean( this, environment );
               this.Horizontal = horizontal;
            }
         }

         BooleanExpression verticalExpression = line.VerticalExpression;
         if( verticalExpression != null )
         {
            schedule = verticalExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = line.VerticalExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               bool vertical = verticalExpression.EvaluateBoolean( this, environment );
               this.Vertical = vertical;
            }
         }

         PenExpression penExpression = line.PenExpression;
         if( penExpression != null )
         {
            schedule = penExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = line.PenExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               Pen pen = penExpression.EvaluatePen( this, environment );
               this.Pen = pen;
            }
         }
      }

      #endregion

      #region Private methods

      /// <summary>
      /// Places the line along the left edge of the bounds when vertical, and along the top edge
      /// otherwise. For example, bounds from (10,20) to (110,60) give (10,20)-(10,60) for a
      /// vertical line and (10,20)-(110,20) for a horizontal one.
      /// </summary>
      protected RectangleD ComputeLineCoordinates()
      {
         RectangleD bounds = this.ResultsInternal.Bounds;

         PointD start;
         PointD end;
         if( this.Vertical )
         {
            start = new PointD( bounds.Left, bounds.Top );
            end = new PointD( bounds.Left, bounds.Bottom );
         }
         else
         {
            start = new PointD( bounds.Left,bounds.Top );
            end = new PointD( bounds.Right, bounds.Top );
         }

         return new RectangleD( start, end );
      }

      #endregion

      #region Public properties

      /// <summary>
      /// This property is write-only. It stores the negation in the Vertical override, so
      /// Horizontal true means Vertical false.
      /// </summary>
      [BindToElementExpression( "HorizontalExpression", "HorizontalExpressionSchedule" )]
      public bool Horizontal
      {
         set
         {
            this.Vertical = !value;
         }
      }


      /// <summary>
      /// Returns the stored override first, then the Line's own Vertical value. Both GetMinMax and
      /// ComputeLineCoordinates branch on this value.
      /// </summary>
      [BindToElementExpression( "VerticalExpression", "VerticalExpressionSchedule" )]
      public bool Vertical
      {
         get
         {
            if( this.PropertyTable.Contains( LineRenderer.VerticalPropertyKey ) )
               return ( bool )this.PropertyTable[ LineRenderer.VerticalPropertyKey ];

            return this.Line.Vertical;
         }
         set
         {
            this.PropertyTable[ LineRenderer.VerticalPropertyKey ] = value;
         }
      }


      /// <summary>
      /// Pen supplies both the thickness that GetMinMax fixes and the stroke that Render draws
      /// with.
      /// </summary>
      [BindToElementExpression( "PenExpression", "PenExpressionSchedule" )]
      public Pen Pen
      {
         get
         {
            if( this.PropertyTable.Contains( LineRenderer.PenPropertyKey ) )
               return ( Pen )this.PropertyTable[ LineRenderer.PenPropertyKey ];

            return this.Line.Pen;
         }
         set
         {
            this.PropertyTable[ LineRenderer.PenPropertyKey ] = value;
         }
      }

      #endregion

      #region Private properties

      /// <summary>
      /// Casts ElementInternal to Line, which supplies every fallback value and expression.
      /// </summary>
      public Line Line
      {
         get
         {
            return ( Line )this.ElementInternal;
         }
      }

      #endregion

      #region Private fields

      /// <summary>
      /// Identity-only keys that give Vertical and Pen their own override slots in PropertyTable.
      /// </summary>
      private static readonly object VerticalPropertyKey = new object();

      private static readonly object PenPropertyKey = new object();

      #endregion
   }
}
