/*
 * Lays out a series as a doughnut chart, where each data point becomes a ring slice whose angle is
 * proportional to the absolute value of its Y. CreateElements builds one colored primitive per
 * data point, and CreateHints can add a leader line and a label for each primitive.
 * ArrangePrimitives then computes the slice geometries and places the hints, so the primitives
 * (and the hints, when shown) must exist before it runs. The last arranged series is kept so that
 * changing InnerRadius re-runs the arrangement at once. Angles are in radians from the positive x
 * axis, and because WPF's y axis points down, increasing angles sweep clockwise on screen.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Chart
{
    public class DoughnutLayout : LayoutEngine, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Chosen once when the type is initialized: white under high contrast, black otherwise.
        /// Being static readonly, it does not follow later changes to the high contrast setting.
        /// </summary>
        private static readonly Brush c_lineHintInterior = ( SystemParameters.HighContrast ) ? ( Brush )Brushes.White : Brushes.Black;
        /// <summary>
        /// The outer radius is this fraction of half the smaller side of the layout bounds, e.g.
        /// 0.7 * 300 / 2 = 105 for 400x300 bounds.
        /// </summary>
        const double RadiusCoef = 0.7;
        /// <summary>
        /// Turns the series Spacing percentage into radians of gap between slices; see
        /// GetScaledSliceSpace.
        /// </summary>
        const double SliceSpacingCoef = 0.2;
        /// <summary>
        /// The first slice begins at 0 radians, the positive x axis.
        /// </summary>
        const double StartAngle = 0d;
        private const string DefaultTemplateName = "NativeDoughnutTemplate";
        /// <summary>
        /// Cached on the first read of DefaultTemplate and shared by every instance.
        /// </summary>
        private static DataTemplate m_defaultTemplate = null;
        /// <summary>
        /// Set by ArrangePrimitives so the InnerRadius setter can redo the layout without being
        /// handed the series.
        /// </summary>
        private Series m_currentSeries = null;
        /// <summary>
        /// A percentage of the outer radius, not pixels: 70 makes the hole 70% of the ring's outer
        /// radius.
        /// </summary>
        private double m_innerRadius = 70d;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged( string propertyName = null )
        {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }

        #endregion

        #region Constructors

        public DoughnutLayout()
        {
            LayoutMode = LayoutMode.Default;
        }

        #endregion

        #region Properties

        public override PredefinedLayoutTypes LayoutType
        {
            get
            {
                return PredefinedLayoutTypes.Doughnut;
            }
        }

        public static DataTemplate DefaultTemplate
        {
            get
            {
                if( m_defaultTemplate == null )
                {
                    m_defaultTemplate = ( DataTemplate )LayoutEngine.DefaultResources[ DefaultTemplateName ];
                }
                return m_defaultTemplate;
            }
        }

        public double InnerRadius 
        {
            get
            {
                return m_innerRadius;
            }
            set
            {
                // Values outside 0 to 90 inclusive throw before anything changes, and an equal
                // value is ignored, so no event or re-arrange happens.
                if ((value < 0 ) || ( value > 90 ) )
                    throw new ArgumentOutOfRangeException("value", "InnerRadius must be between 0 and 90.");
                if( value != m_innerRadius )
                {
                    m_innerRadius = value;
                    // Called without a name, so listeners receive a null property name, which WPF
                    // data binding treats as all properties changed.
                    OnPropertyChanged();
                    // Re-arranges only once a series has been arranged and still holds primitives;
                    // before the first ArrangePrimitives call the new value is just stored.
                    if ((m_currentSeries != null) && (m_currentSeries.LayoutPrimitives.Count > 0))
                        ArrangePrimitives(m_currentSeries);
                }
            }
        }

        #endregion

        public override void ApplyDefaultTemplate(Series series)
        {
            if( series == null )
                throw new System.ArgumentNullException( "series" );

            // ArrangePrimitives later copies series.Template onto every slice primitive, so this
            // template is what each slice renders with.
            series.Template = DefaultTemplate;
        }

        public override void CreateElements( Series series, ChartPrimitivesList<ChartPrimitive> lstVisuals )
        {
            if( series == null )
                throw new System.ArgumentNullException( "series" );
            if( lstVisuals == null )
                throw new System.ArgumentNullException( "lstVisuals" );

            // An empty point list adds nothing to lstVisuals.
            DataPointsList<DataPoint> dataList = series.DataPoints;
            if( dataList.Count > 0 )
            {
                for( int dataPointIndex = 0, dataPointCount = dataList.Count; dataPointIndex < dataPointCount; dataPointIndex++ )
                {
                    ChartPrimitive layoutItem = new ChartPrimitive( new DoughnutPrimitiveInfo() );
                    // Cloned so each slice gets its own color without changing the series' shared
                    // DefaultInterior brush.
                    SolidColorBrush newBrush = series.DefaultInterior.Clone();
                    // The base series color is shifted according to the point's index and the
                    // total point count.
                    newBrush.Color = ColorConverter.GetNextColor( newBrush.Color, dataPointIndex, dataList.Count );
                    DoughnutPrimitiveInfo infoItem = layoutItem.Info as DoughnutPrimitiveInfo;
                    // Only a primitive whose Info is a DoughnutPrimitiveInfo is added, paired with
                    // the data point at the same index.
                    if( infoItem != null )
                    {
                        infoItem.Interior = newBrush;
                        layoutItem.DataPoint = dataList[ dataPointIndex ];
                        lstVisuals.Add( layoutItem );
                    }
                }
            }
        }

        public override void PerformLayout( Series series )
        {
        }

        public override void ArrangePrimitives( Series series )
        {
            if( series == null )
                throw new System.ArgumentNullException( "series" );

            m_currentSeries = series;

            ChartPrimitivesList<ChartPrimitive> list = series.LayoutPrimitives;
            int count = list.Count ;

            if ( count > 0 )
            {
                ChartPrimitive primitive = null;
                DataPoint dataPoint = null;

                // The first pass totals the formatted values so each slice's share of the full 2π
                // circle can be computed; null primitives or points add nothing. For example, Y
                // values 1 and 3 give a sum of 4.
                double sum = 0.0;
                // Get a sum first
                for( int i = 0; i < count; i++ )
                {
                    primitive = list[ i ];
                    if ( ( primitive != null ) && ( primitive.DataPoint != null ) )
                    {
                        sum += GetFormattedValue( primitive.DataPoint.Y );
                    }
                }

                Rect bounds = series.Area.GetSeriesLayoutBounds();
                // The smaller side limits the ring so it fits in both directions.
                double size = Math.Min(bounds.Width, bounds.Height);
                // The center is relative to the bounds and is not offset by bounds.X/Y;
                // ArrangeHint adds that offset only for the label position.
                Point centerPoint = new Point( bounds.Width / 2d, bounds.Height / 2d );

                double outerRadius = RadiusCoef * size / 2d;
                // Example: 400x300 bounds give size 300 and an outer radius of 0.7 * 300 / 2 =
                // 105; with InnerRadius 70 the inner radius is 73.5.
                double innerRadius = outerRadius * m_innerRadius / 100d;
                double startAngle = StartAngle;

                double endAngle = startAngle;
                // Radians per unit of value. GetFormattedValue never returns 0, so sum is positive
                // whenever any point was counted. With sum 4 this is π/2, so values 1 and 3 span 0
                // to π/2 and π/2 to 2π.
                double normalizedAngle = ( 2 * Math.PI ) / sum;

                for( int i = 0; i < count; i++ )
                {
                    primitive = list[ i ];
                    dataPoint = primitive.DataPoint;

                    endAngle = startAngle + ( normalizedAngle * GetFormattedValue( dataPoint.Y ) );

                    primitive.Arrange( bounds );

                    Geometry geometry;

                    if( count == 1 )
                    {
                        // If there is only one datapoint, the CreateDoughnutSliceGeometry
                        // doesn't work well because the circle is closing on its self.
                        geometry = CreateSingleDoughnutSliceGeometry(centerPoint, outerRadius);

                    }
                    else
                    {
                        // Half the scaled spacing is trimmed from each end of the slice, so
                        // neighbours are separated by the full gap; e.g. Spacing 50 gives 0.1 rad,
                        // with 0.05 off each side. The StartAngle and EndAngle stored below stay
                        // untrimmed.
                        geometry = CreateDoughnutSliceGeometry( centerPoint, outerRadius, innerRadius, startAngle + ( GetScaledSliceSpace( series.Spacing ) / 2d ), endAngle - ( GetScaledSliceSpace( series.Spacing ) / 2d ) );
                    }

                    DoughnutPrimitiveInfo infoElement = primitive.Info as DoughnutPrimitiveInfo;

                    primitive.IsHitTestVisible = true;

                    if( infoElement != null )
                    {
                        infoElement.Geometry = geometry;
                        infoElement.Content = dataPoint.Content;
                        infoElement.Radius = RadiusCoef * bounds.Width / 2d;
                        infoElement.CenterX = centerPoint.X;
                        infoElement.CenterY = centerPoint.Y;
                        infoElement.StartAngle = startAngle;
                        infoElement.EndAngle = endAngle;
                        infoElement.W = bounds.Width;
                        infoElement.H = bounds.Height;
                        infoElement.DataPoint = dataPoint;

                        // The hole is also exposed to the template as a separate circle geometry.
                        var radius = innerRadius;
                        infoElement.CenterCircleGeometry = new EllipseGeometry( centerPoint, radius, radius );

                        infoElement.UseAnimations = series.UseAnimations;

                        // Each slice renders through the series template, with its info object as
                        // the content.
                        primitive.ContentTemplate = series.Template;
                        primitive.Content = primitive.Info;
                    }

                    // Hints are read in pairs from LayoutHints: index 2i is the leader line and
                    // 2i+1 is its label, matching the order in which CreateHints adds them.
                    if( series.ShowHintLabels == true )
                    {
                        ArrangeHint( series, series.LayoutHints[ i * 2 ], ( BaseTitleLabel )series.LayoutHints[ ( i * 2 ) + 1 ], outerRadius, startAngle, endAngle, size, centerPoint, bounds );
                    }

                    // The next slice starts at this one's untrimmed end, so the slices tile the
                    // full circle.
                    startAngle = endAngle;
                }
            }
        }

        /// <summary>
        /// Builds a closed ring sector. It draws a line out along startAngle from the inner to the
        /// outer radius, a clockwise outer arc to endAngle, a line back in, and a counterclockwise
        /// inner arc back to the start.
        /// </summary>
        protected virtual Geometry CreateDoughnutSliceGeometry( Point centerPoint, double outerRadius, double innerRadius, double startAngle, double endAngle )
        {
            PathFigure figure = new PathFigure();
            Vector innerRadiusStartVector = new Vector( innerRadius * Math.Cos( startAngle ), innerRadius * Math.Sin( startAngle ) );
            Point startPoint = Point.Add(centerPoint, innerRadiusStartVector );
            figure.StartPoint = startPoint;

            Vector outerRadiusStartVector = new Vector( outerRadius * Math.Cos( startAngle ), outerRadius * Math.Sin( startAngle ) );
            Point startRadiusPoint = Point.Add(centerPoint, outerRadiusStartVector );
            figure.Segments.Add( new LineSegment( startRadiusPoint, true ) );

            Vector endVector = new Vector( outerRadius * Math.Cos( endAngle ), outerRadius * Math.Sin( endAngle ) );
            Point endPoint = Point.Add(centerPoint, endVector );
            // ArcSegment needs the large-arc flag when the sweep exceeds π, or it draws the
            // shorter arc between the same endpoints; a slice from π/2 to 2π (1.5π) sets it. The
            // inner arc uses the same flag.
            bool isLargeRadius = ( Math.Abs( endAngle - startAngle ) > Math.PI );

            figure.Segments.Add( new ArcSegment( endPoint, new Size( outerRadius, outerRadius ), 0, isLargeRadius, SweepDirection.Clockwise, true ) );

            Vector innerRadiusEndVector = new Vector( innerRadius * Math.Cos( endAngle ), innerRadius * Math.Sin( endAngle ) );
            Point endRadiusPoint = Point.Add(centerPoint, innerRadiusEndVector );

            figure.Segments.Add( new LineSegment( endRadiusPoint, true ) );
            figure.Segments.Add( new ArcSegment( startPoint, new Size( innerRadius, innerRadius ), 0, isLargeRadius, SweepDirection.Counterclockwise, true ) );

            figure.IsClosed = true;

            return new PathGeometry( new PathFigure[] { figure } );
        }

        /// <summary>
        /// Draws a leader line from the middle of the slice's outer edge, outward by HintLineLength
        /// and then horizontally by HintLineLength toward the side the slice faces, and centers the
        /// label beyond it.
        /// </summary>
        protected virtual void ArrangeHint(Series series, ChartPrimitive lineHintPrimitive, BaseTitleLabel labelHintElement, double radius, double startAngle, double endAngle, double size, Point centerPoint, Rect layoutedBounds)
        {
            LineElementInfo info = lineHintPrimitive.Info as LineElementInfo;

            // Get angle in middle of endAngle and startAngle
            // endAngle > startAngle
            double delta = endAngle - startAngle;

            Vector pointVector = new Vector( radius * Math.Cos( startAngle + delta / 2d ), radius * Math.Sin( startAngle + delta / 2d ) );
            Point startPoint = Point.Add(centerPoint, pointVector );

            // Extend the radius to meet the lineHintLength.
            radius += series.HintLineLength;

            Vector finalPointVector = new Vector( radius * Math.Cos( startAngle + delta / 2d ), radius * Math.Sin( startAngle + delta / 2d ) );
            Point finalPoint = Point.Add(centerPoint, finalPointVector );

            double middlePointX = finalPoint.X;
            double labelX;
            // Example: with center (200,150), radius 105, HintLineLength 10 and a mid angle of 0,
            // the points are start (305,150), final (315,150) and middle (325,150), and the label
            // center X is 325 plus half the label width. When final X is not greater than start X,
            // as straight up or down, the line turns left.
            if( finalPoint.X > startPoint.X )
            {
                middlePointX += series.HintLineLength;
                labelX = middlePointX + labelHintElement.ActualWidth / 2d;
            }
            else
            {
                middlePointX -= series.HintLineLength;
                labelX = middlePointX - labelHintElement.ActualWidth / 2d;
            }

            Point middlePoint = new Point( middlePointX, finalPoint.Y );

            PointCollection hintPoints = new PointCollection();
            hintPoints.Add( startPoint );
            hintPoints.Add( finalPoint );
            hintPoints.Add( middlePoint );
            // The line gets all three points, while XStart/YStart and XEnd/YEnd hold only the
            // first and last of them.
            info.Points = hintPoints;

            lineHintPrimitive.Arrange( layoutedBounds );

            info.W = layoutedBounds.Width;
            info.H = layoutedBounds.Height;
            info.XStart = startPoint.X;
            info.YStart = startPoint.Y;
            info.XEnd = middlePoint.X;
            info.YEnd = middlePoint.Y;

            // The line points are relative to the bounds, but the label's CenterLocation adds the
            // bounds offset.
            labelHintElement.CenterLocation = new Point(labelX + layoutedBounds.X, middlePoint.Y + layoutedBounds.Y);
            labelHintElement.PerformLayout();
        }

        /// <summary>
        /// Draws a full ring for a single data point. One arc cannot start and end at the same
        /// point, so each circle is drawn as two half arcs: a line from the center to the outer
        /// edge at angle 0, two clockwise outer halves, a line in to the inner edge, two
        /// counterclockwise inner halves, and back to the center.
        /// </summary>
        protected virtual Geometry CreateSingleDoughnutSliceGeometry( Point centerPoint, double outerRadius )
        {
            double innerRadius = outerRadius * m_innerRadius / 100d;
            PathFigure figure = new PathFigure();
            figure.StartPoint = centerPoint;

            Vector pointVector1 = new Vector( outerRadius * Math.Cos( 0 ), outerRadius * Math.Sin( 0 ) );
            Point point1 = Point.Add(centerPoint, pointVector1 );

            figure.Segments.Add( new LineSegment( point1, true ) ); //line

            Vector pointVector2 = new Vector( outerRadius * Math.Cos( Math.PI ), outerRadius * Math.Sin( Math.PI ) ); //half circle outer
            Point point2 = Point.Add(centerPoint, pointVector2 );
            figure.Segments.Add( new ArcSegment( point2, new Size( outerRadius, outerRadius ), 0, true, SweepDirection.Clockwise, true ) );

            Vector pointVector3 = new Vector( outerRadius * Math.Cos( Math.PI * 2 ), outerRadius * Math.Sin( Math.PI * 2 ) );
            Point point3 = Point.Add(centerPoint, pointVector3 );
            figure.Segments.Add( new ArcSegment( point3, new Size( outerRadius, outerRadius ), 0, true, SweepDirection.Clockwise, true ) ); //other half of circle

            Vector pointVector4 = new Vector( innerRadius * Math.Cos( 0 ), innerRadius * Math.Sin( 0 ) );
            Point point4 = Point.Add(centerPoint, pointVector4 );
            figure.Segments.Add( new LineSegment( point4, true ) ); //line

            Vector pointVector5 = new Vector( innerRadius * Math.Cos( Math.PI ), innerRadius * Math.Sin( Math.PI ) ); //half circle inner
            Point point5 = Point.Add(centerPoint, pointVector5 );
            figure.Segments.Add( new ArcSegment( point5, new Size( innerRadius, innerRadius ), 0, true, SweepDirection.Counterclockwise, true ) );

            Vector pointVector6 = new Vector( innerRadius * Math.Cos( 0 ), innerRadius * Math.Sin( 0 ) );
            Point point6 = Point.Add(centerPoint, pointVector6 );
            figure.Segments.Add( new ArcSegment( point6, new Size( innerRadius, innerRadius ), 0, true, SweepDirection.Counterclockwise, true ) );

            figure.Segments.Add( new LineSegment( centerPoint, true ) ); //close figure

            figure.IsClosed = true;

            PathGeometry doughnutGeometry = new PathGeometry( new PathFigure[] { figure } );

            // The hole is added as a separate ellipse in a GeometryGroup, whose default EvenOdd
            // fill rule decides how it combines with the ring path.
            EllipseGeometry centerCircleGeometry = new EllipseGeometry( centerPoint, innerRadius, innerRadius );

            GeometryGroup circleGeometry = new GeometryGroup();
            circleGeometry.Children.Add( doughnutGeometry );
            circleGeometry.Children.Add( centerCircleGeometry );

            return circleGeometry;
        }

        /// <summary>
        /// For each slice primitive, in order, adds a line primitive and then a label, the pairing
        /// ArrangePrimitives expects at LayoutHints 2i and 2i+1. Nothing is added unless
        /// ShowHintLabels is true.
        /// </summary>
        public override void CreateHints( Series series, ChartPrimitivesList<ChartPrimitive> lstVisuals )
        {
            if( series == null )
                throw new System.ArgumentNullException( "series" );
            if( lstVisuals == null )
                throw new System.ArgumentNullException( "lstVisuals" );

            if( series.ShowHintLabels == true )
            {
                foreach( ChartPrimitive dataItem in series.LayoutPrimitives )
                {
                    ChartPrimitive layoutItem = new ChartPrimitive( new LineElementInfo() );
                    BaseTitleLabel layoutSimpleLabel = new BaseTitleLabel();

                    layoutItem.DataPoint = dataItem.DataPoint;
                    layoutItem.Info.Interior = c_lineHintInterior;
                    layoutItem.Info.Content = dataItem.DataPoint.Content;
                    layoutItem.Info.DataPoint = dataItem.DataPoint;
                    layoutItem.Info.UseAnimations = series.UseAnimations;

                    layoutSimpleLabel.DataPoint = dataItem.DataPoint;
                    layoutSimpleLabel.Info.UseAnimations = series.UseAnimations;
                    layoutSimpleLabel.Info.DataPoint = dataItem.DataPoint;
                    layoutSimpleLabel.Info.Content = dataItem.DataPoint.Content;

                    lstVisuals.Add( layoutItem );
                    lstVisuals.Add( layoutSimpleLabel );
                }
            }
        }

        /// <summary>
        /// Counts negatives by magnitude, so -5 gives 5. Zero becomes 0.01, so zero-valued points
        /// still get a sliver and an all-zero series still has a nonzero sum.
        /// </summary>
        private static double GetFormattedValue( double value )
        {
            ////This is to draw the appropriate size for the chart
            ////even if the size of all item is 0
            ////specific to doughnut and pie charts
            if(value == 0)
            {
                return 0.01d;
            }

            return System.Math.Abs(value);
        }

        /// <summary>
        /// The Spacing percentage times 0.2 gives radians, e.g. 100 gives 0.2 rad and 50 gives 0.1
        /// rad.
        /// </summary>
        private double GetScaledSliceSpace(double spacing)
        {
            return ( spacing / 100d) * SliceSpacingCoef;
        }
    }
}
