/*
 * Lays out child elements in a ring around a square center area, treating each child as a square
 * whose side is the larger of its desired width and height. Measure finds the largest child side,
 * and the center side is the panel's smaller dimension minus twice the ring thickness. Arrange
 * places the children in order: each starts straight above the center and is rotated about it by a
 * running angle, so that neighbouring items sit DistanceBetweenItems apart. The panel also owns
 * two visuals that are not in its item collection: a ContentPresenter for the center content and a
 * Path "lasso". OnInitialized binds both to the panel's own properties. The lasso joins an ellipse
 * around the center with an ellipse around the child flagged IsCurrentItem, and its rotation is
 * animated to that child's angle. CalculateCenterSide reads m_largestChildSize, so it gives
 * meaningful results only after a measure pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;

namespace Xceed.Tools.ResourceCenter
{
	/// <summary>
	/// Items always keep their own desired size when arranged; only the center area and the panel's
	/// requested size react to ItemSize.
	/// </summary>
	internal class CircularPanel : Panel
	{
		public CircularPanel()
		{
		}

		#region Public Properties

		/// <summary>
		/// Displayed by the internal center ContentPresenter through a binding created in
		/// OnInitialized. A change triggers a new measure because the presenter is measured to the
		/// center square.
		/// </summary>
		public static readonly DependencyProperty CenterContentProperty = DependencyProperty.Register( "CenterContent", typeof( object ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public object CenterContent
		{
			get
			{
				return GetValue( CenterContentProperty );
			}
			set
			{
				SetValue( CenterContentProperty, value );
			}
		}

		public static readonly DependencyProperty CenterContentTemplateProperty = DependencyProperty.Register( "CenterContentTemplate", typeof( DataTemplate ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public DataTemplate CenterContentTemplate
		{
			get
			{
				return ( DataTemplate )GetValue( CenterContentTemplateProperty );
			}
			set
			{
				SetValue( CenterContentTemplateProperty, value );
			}
		}

		public static readonly DependencyProperty CenterHorizontalContentAlignmentProperty = DependencyProperty.Register( "CenterHorizontalContentAlignment",
			typeof( HorizontalAlignment ), typeof( CircularPanel ), new FrameworkPropertyMetadata( HorizontalAlignment.Stretch, FrameworkPropertyMetadataOptions.AffectsArrange ) );
		public HorizontalAlignment CenterHorizontalContentAlignment
		{
			get
			{
				return ( HorizontalAlignment )GetValue( CenterHorizontalContentAlignmentProperty );
			}
			set
			{
				SetValue( CenterHorizontalContentAlignmentProperty, value );
			}
		}

		public static readonly DependencyProperty CenterVerticalContentAlignmentProperty = DependencyProperty.Register( "CenterVerticalContentAlignment",
			typeof( VerticalAlignment ), typeof( CircularPanel ), new FrameworkPropertyMetadata( VerticalAlignment.Stretch, FrameworkPropertyMetadataOptions.AffectsArrange ) );
		public VerticalAlignment CenterVerticalContentAlignment
		{
			get
			{
				return ( VerticalAlignment )GetValue( CenterVerticalContentAlignmentProperty );
			}
			set
			{
				SetValue( CenterVerticalContentAlignmentProperty, value );
			}
		}

		/// <summary>
		/// When true, ArrangeOverride clips the center presenter to a circle that fills the center
		/// square. When false, any clip is removed.
		/// </summary>
		public static readonly DependencyProperty ClipCenterContentProperty = DependencyProperty.Register( "ClipCenterContent", typeof( bool ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( true, FrameworkPropertyMetadataOptions.AffectsArrange ) );
		public bool ClipCenterContent
		{
			get
			{
				return ( bool )GetValue( ClipCenterContentProperty );
			}
			set
			{
				SetValue( ClipCenterContentProperty, value );
			}
		}

		/// <summary>
		/// The default of -1 means "use the largest measured child side". Any other value replaces
		/// that side only in CalculateCenterSide and in the size requested under infinite space.
		/// </summary>
		public static readonly DependencyProperty ItemSizeProperty = DependencyProperty.Register( "ItemSize", typeof( double ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( -1.0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public double ItemSize
		{
			get
			{
				return ( double )GetValue( ItemSizeProperty );
			}
			set
			{
				SetValue( ItemSizeProperty, value );
			}
		}

		/// <summary>
		/// Gap between the lasso margin around the center circle and the inner edge of the ring of
		/// items. It is added to every item's distance from the center.
		/// </summary>
		public static readonly DependencyProperty DistanceFromCenterProperty = DependencyProperty.Register( "DistanceFromCenter", typeof( double ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( 0.0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public double DistanceFromCenter
		{
			get
			{
				return ( double )GetValue( DistanceFromCenterProperty );
			}
			set
			{
				SetValue( DistanceFromCenterProperty, value );
			}
		}

		/// <summary>
		/// Gap along the straight line between the edges of two consecutive items. It lengthens the
		/// chord used to compute each rotation step.
		/// </summary>
		public static readonly DependencyProperty DistanceBetweenItemsProperty = DependencyProperty.Register( "DistanceBetweenItems", typeof( double ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( 0.0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public double DistanceBetweenItems
		{
			get
			{
				return ( double )GetValue( DistanceBetweenItemsProperty );
			}
			set
			{
				SetValue( DistanceBetweenItemsProperty, value );
			}
		}

		/// <summary>
		/// Padding added to the radius of both lasso ellipses. Because it is also added to each
		/// item's distance from the center, it thickens the ring.
		/// </summary>
		public static readonly DependencyProperty LassoMarginProperty = DependencyProperty.Register( "LassoMargin", typeof( double ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( 5.0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public double LassoMargin
		{
			get
			{
				return ( double )GetValue( LassoMarginProperty );
			}
			set
			{
				SetValue( LassoMarginProperty, value );
			}
		}

		/// <summary>
		/// Rotation in degrees applied to the first item, measured from the position straight above
		/// the center. Only arrange is affected.
		/// </summary>
		public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register( "StartAngle", typeof( double ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( 0.0, FrameworkPropertyMetadataOptions.AffectsArrange ) );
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
		/// CounterClockwise adds each computed step to the running angle; the other value subtracts
		/// it.
		/// </summary>
		public static readonly DependencyProperty LayoutDirectionProperty = DependencyProperty.Register( "LayoutDirection", typeof( CircularLayoutDirection ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( CircularLayoutDirection.CounterClockwise, FrameworkPropertyMetadataOptions.AffectsArrange ) );
		public CircularLayoutDirection LayoutDirection
		{
			get
			{
				return ( CircularLayoutDirection )GetValue( LayoutDirectionProperty );
			}
			set
			{
				SetValue( LayoutDirectionProperty, value );
			}
		}

		/// <summary>
		/// Attached to children. Every flagged child overwrites the current-item ellipse and
		/// restarts its animation, so when several are flagged the last one in order gets the
		/// lasso.
		/// </summary>
		public static readonly DependencyProperty IsCurrentItemProperty = DependencyProperty.RegisterAttached( "IsCurrentItem", typeof( bool ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( false, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public static bool GetIsCurrentItem( DependencyObject obj )
		{
			return ( bool )obj.GetValue( IsCurrentItemProperty );
		}
		public static void SetIsCurrentItem( DependencyObject obj, bool value )
		{
			obj.SetValue( IsCurrentItemProperty, value );
		}

		/// <summary>
		/// Bound to the lasso path's fill. It carries no layout flag because it only changes
		/// rendering.
		/// </summary>
		public static readonly DependencyProperty FillProperty = DependencyProperty.Register( "Fill", typeof( Brush ), typeof( CircularPanel ), new FrameworkPropertyMetadata( null ) );
		public Brush Fill
		{
			get
			{
				return ( Brush )GetValue( FillProperty );
			}
			set
			{
				SetValue( FillProperty, value );
			}
		}

		public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register( "Stroke", typeof( Brush ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( Brushes.Black, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public Brush Stroke
		{
			get
			{
				return ( Brush )GetValue( StrokeProperty );
			}
			set
			{
				SetValue( StrokeProperty, value );
			}
		}

		public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register( "StrokeThickness", typeof( double ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( 1.0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public double StrokeThickness
		{
			get
			{
				return ( double )GetValue( StrokeThicknessProperty );
			}
			set
			{
				SetValue( StrokeThicknessProperty, value );
			}
		}

		public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register( "StrokeDashArray", typeof( DoubleCollection ), typeof( CircularPanel ),
			new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
		public DoubleCollection StrokeDashArray
		{
			get
			{
				return ( DoubleCollection )GetValue( StrokeDashArrayProperty );
			}
			set
			{
				SetValue( StrokeDashArrayProperty, value );
			}
		}

		/// <summary>
		/// Length of the animation that turns the lasso from its current angle to the current
		/// item's angle, restarted on every arrange pass.
		/// </summary>
		public static readonly DependencyProperty CurrentItemAnimationDurationProperty = DependencyProperty.Register( "CurrentItemAnimationDuration", typeof( Duration ), typeof( CircularPanel ),
			new UIPropertyMetadata( new Duration( TimeSpan.FromMilliseconds( 350 ) ) ) );
		public Duration CurrentItemAnimationDuration
		{
			get
			{
				return ( Duration )GetValue( CurrentItemAnimationDurationProperty );
			}
			set
			{
				SetValue( CurrentItemAnimationDurationProperty, value );
			}
		}

		public static readonly DependencyProperty CurrentItemAnimationAccelerationRatioProperty = DependencyProperty.Register( "CurrentItemAnimationAccelerationRatio", typeof( double ), typeof( CircularPanel ),
			new UIPropertyMetadata( 0.0 ) );
		public double CurrentItemAnimationAccelerationRatio
		{
			get
			{
				return ( double )GetValue( CurrentItemAnimationAccelerationRatioProperty );
			}
			set
			{
				SetValue( CurrentItemAnimationAccelerationRatioProperty, value );
			}
		}

		/// <summary>
		/// The default of 1 with an acceleration of 0 makes the lasso rotation slow down all the
		/// way to a stop.
		/// </summary>
		public static readonly DependencyProperty CurrentItemAnimationDecelerationRatioProperty = DependencyProperty.Register( "CurrentItemAnimationDecelerationRatio", typeof( double ), typeof( CircularPanel ),
			new UIPropertyMetadata( 1.0 ) );
		public double CurrentItemAnimationDecelerationRatio
		{
			get
			{
				return ( double )GetValue( CurrentItemAnimationDecelerationRatioProperty );
			}
			set
			{
				SetValue( CurrentItemAnimationDecelerationRatioProperty, value );
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Binds the two owned visuals to the panel's properties and builds the lasso geometry
		/// before the base initialization runs. Setting Source to the panel makes each binding
		/// independent of the DataContext.
		/// </summary>
		protected override void OnInitialized( EventArgs e )
		{
			SetupChildBinding( "CenterContent", m_centerContentPresenter, ContentPresenter.ContentProperty );
			SetupChildBinding( "CenterContentTemplate", m_centerContentPresenter, ContentPresenter.ContentTemplateProperty );
			SetupChildBinding( "CenterHorizontalContentAlignment", m_centerContentPresenter, FrameworkElement.HorizontalAlignmentProperty );
			SetupChildBinding( "CenterVerticalContentAlignment", m_centerContentPresenter, FrameworkElement.VerticalAlignmentProperty );

			SetupChildBinding( "Fill", m_lassoPath, Shape.FillProperty );
			SetupChildBinding( "Stroke", m_lassoPath, Shape.StrokeProperty );
			SetupChildBinding( "StrokeThickness", m_lassoPath, Shape.StrokeThicknessProperty );
			SetupChildBinding( "StrokeDashArray", m_lassoPath, Shape.StrokeDashArrayProperty );

			// Setup lasso animations.
			m_currentItemLassoEllipse.Transform = m_currentItemLassoRotation;

			// The union merges the two ellipses into one outline wherever they overlap. The
			// current-item ellipse already carries its rotation, so animating that rotation moves
			// its part of the outline.
			m_lassoPath.Data = new CombinedGeometry( GeometryCombineMode.Union, m_currentItemLassoEllipse, m_centerLassoEllipse );

			// Add child visuals.
			AddVisualChild( m_centerContentPresenter );
			// Registering these as visual children lets them render and take part in layout.
			// Because they are not in InternalChildren, the item loops never position them.
			AddVisualChild( m_lassoPath );

			base.OnInitialized( e );
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Must stay in step with GetVisualChild, which maps indices 0 and 1 to the owned visuals.
		/// </summary>
		protected override int VisualChildrenCount
		{
			get
			{
				// Add 2 to include our lasso and our center content presenter.
				return base.VisualChildrenCount + 2;
			}
		}

		/// <summary>
		/// Lower indices render first, so the lasso is drawn beneath the center content and both
		/// are drawn beneath the items. Item indices are shifted by 2 to reach the base collection.
		/// </summary>
		protected override Visual GetVisualChild( int index )
		{
			switch( index )
			{
				case 0:
					return m_lassoPath;
				case 1:
					return m_centerContentPresenter;
				default:
					return base.GetVisualChild( index - 2 );
			}
		}

		/// <summary>
		/// Resets the largest child side on every pass so that removed or shrunk children no longer
		/// count.
		/// </summary>
		protected override Size MeasureOverride( Size availableSize )
		{
			m_largestChildSize = 0;

			int count = this.InternalChildren.Count;
			// With no items, the center presenter and lasso are not measured and
			// m_largestChildSize stays 0.
			if( count == 0 )
				return base.MeasureOverride( availableSize );

			// Measure each of our items to get the largest child size.
			for( int i = 0; i < count; i++ )
			{
				UIElement child = this.InternalChildren[ i ];
				// Infinite space lets each child report its natural size, which arrange later uses
				// unchanged.
				child.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );
				var descendedSize = Math.Max( child.DesiredSize.Width, child.DesiredSize.Height );
				m_largestChildSize = Math.Max( m_largestChildSize, descendedSize );
			}

			// Measure center content.
			double min = Math.Min( availableSize.Width, availableSize.Height );
			// The panel always asks for a square of the smaller available side. An infinite
			// available size requests the smallest square that fits the ring around an empty center.
			if( double.IsInfinity( min ) )
				min = ( ( ItemSize == -1 ? m_largestChildSize : ItemSize ) + DistanceFromCenter + ( LassoMargin * 2 ) ) * 2;
			// Example with infinite space, largest child 40, DistanceFromCenter 10 and LassoMargin
			// 5: min = (40 + 10 + 10) * 2 = 120, and the center side becomes 120 - 120 = 0.
			Size sizeNeeded = new Size( min, min );
			double centerSide = CalculateCenterSide( sizeNeeded );

			// The presenter is measured to exactly the square that ArrangeOverride will give it
			// for the same size.
			m_centerContentPresenter.Measure( new Size( centerSide, centerSide ) );
			m_lassoPath.Measure( availableSize );
			return sizeNeeded;
		}

		/// <summary>
		/// Each item's center lies at radius R + r from the panel center, where R is the center
		/// radius plus DistanceFromCenter plus LassoMargin and r is the item radius. The step
		/// between two items is the angle at the panel center of a triangle whose third side is r1
		/// + r2 + DistanceBetweenItems. Example: R = 55, both radii 20, gap 0 gives sides 75, 75
		/// and 40, so the step is about 31 degrees.
		/// </summary>
		protected override Size ArrangeOverride( Size finalSize )
		{
			int count = this.InternalChildren.Count;
			if( count == 0 )
				return base.ArrangeOverride( finalSize );

			// Arrange each item. We can assume all items are square.
			// 1) Position each item
			// 2) Calculate the angle between each item by using the inverse cosine of triangle sides derived from circles.
			// 3) Rotate the next item by the ammount calculated.

			Point center = new Point( finalSize.Width / 2.0, finalSize.Height / 2.0 );
			double centerSide = CalculateCenterSide( finalSize );
			double centerRadius = centerSide / 2.0;
			double distanceFromCenter = DistanceFromCenter;
			double distanceBetweenItems = DistanceBetweenItems;
			double lassoMargin = LassoMargin;

			// One transform accumulates the angle across the loop, starting at StartAngle and
			// always rotating about the panel center.
			RotateTransform transform = new RotateTransform( StartAngle, center.X, center.Y );
			double lastItemRadius = 0;

			for( int i = 0; i < count; i++ )
			{
				UIElement child = this.InternalChildren[ i ];
				var descendedSize = Math.Max( child.DesiredSize.Width, child.DesiredSize.Height );
				double childRadius = descendedSize / 2.0;

				// The unrotated position straight above the center, at the item's ring radius. The
				// lasso ellipse is also placed here and relies on its own rotation.
				Point childPoint = new Point( center.X, center.Y - centerRadius - childRadius - distanceFromCenter - lassoMargin );

				if( i > 0 ) // Take previous item into account.
				{
					// Find triagle shape derived from previous and current item.
					double totalDistance = ( lastItemRadius + childRadius + distanceBetweenItems );
					// Distance from the panel center to the previous item's center, because
					// lastItemRadius still holds that item's radius.
					double distanceFromCenterToItem = lastItemRadius + centerRadius + distanceFromCenter + lassoMargin;
					double distanceFromCenterToNextItem = childRadius + centerRadius + distanceFromCenter + lassoMargin;
					double angle = GetAngleFromTriangleSides( totalDistance, distanceFromCenterToItem, distanceFromCenterToNextItem );

					if( LayoutDirection == CircularLayoutDirection.CounterClockwise )
					{
						transform.Angle += RadToDeg( angle );
					}
					else
					{
						transform.Angle -= RadToDeg( angle );
					}
				}

				// The ellipse sits at the unrotated top position, and its rotation is animated to
				// this item's running angle. The animation has no From value, so it starts from
				// the rotation's current value and the lasso sweeps from the previously flagged
				// item.
				if( CircularPanel.GetIsCurrentItem( child ) )
				{
					m_currentItemLassoEllipse.RadiusX = childRadius + lassoMargin;
					m_currentItemLassoEllipse.RadiusY = childRadius + lassoMargin;
					m_currentItemLassoEllipse.Center = childPoint;
					m_currentItemLassoRotation.CenterX = center.X;
					m_currentItemLassoRotation.CenterY = center.Y;

					DoubleAnimation animation = new DoubleAnimation( transform.Angle, CurrentItemAnimationDuration );
					animation.AccelerationRatio = CurrentItemAnimationAccelerationRatio;
					animation.DecelerationRatio = CurrentItemAnimationDecelerationRatio;
					m_currentItemLassoRotation.BeginAnimation( RotateTransform.AngleProperty, animation );
				}

				// Rotating the top point gives the item's real center; the item is then arranged
				// as a square centered on it.
				Point point = transform.Transform( childPoint );
				child.Arrange( new Rect( new Point( point.X - childRadius, point.Y - childRadius ), new Size( descendedSize, descendedSize ) ) );

				lastItemRadius = childRadius; // Save for next item arrangement.
			}

			// Arrange content presenter.
			Point contentPresenterPoint = new Point( Math.Max( 0, center.X - centerRadius ), Math.Max( 0, center.Y - centerRadius ) );
			m_centerContentPresenter.Arrange( new Rect( contentPresenterPoint, new Size( centerSide, centerSide ) ) );

			if( ClipCenterContent )
			{
				// The clip is in the presenter's own coordinates, so its center is half the center
				// side rather than the panel center.
				m_centerContentPresenter.Clip = new EllipseGeometry( new Point( centerSide / 2.0, centerSide / 2.0 ), centerRadius, centerRadius );
			}
			else
			{
				m_centerContentPresenter.Clip = null;
			}

			// Arrange lasso.
			m_lassoPath.Arrange( new Rect( new Point(), finalSize ) );

			// The lasso path is arranged over the whole panel, so both ellipses use panel
			// coordinates; the center ellipse is then resized around the center.
			m_centerLassoEllipse.Center = center;
			m_centerLassoEllipse.RadiusX = centerRadius + LassoMargin;
			m_centerLassoEllipse.RadiusY = centerRadius + LassoMargin;

			return finalSize;
		}

		#endregion

		/// <summary>
		/// Example: for 300 x 200 with largest child 40, DistanceFromCenter 10 and LassoMargin 5,
		/// the result is 200 - (40 + 10 + 10) * 2 = 80. A result below 0 is clamped to 0.
		/// </summary>
		private double CalculateCenterSide( Size finalSize )
		{
			// Calculate size of the center from the desired size - (some distance from center - distance between items).
			double itemSize = ItemSize;
			if( itemSize == -1 )
				itemSize = m_largestChildSize;

			double min = Math.Min( finalSize.Width, finalSize.Height );

			min -= ( itemSize + DistanceFromCenter + ( LassoMargin * 2 ) ) * 2;
			min = Math.Max( 0, min );

			return min;
		}

		private void SetupChildBinding( string sourcePropertyPath, FrameworkElement targetObject, DependencyProperty targetProperty )
		{
			Binding binding = new Binding( sourcePropertyPath );
			binding.Source = this;

			targetObject.SetBinding( targetProperty, binding );
		}

		/// <summary>
		/// Law of cosines: returns, in radians, the angle between side1 and side2 that faces the
		/// side passed as opposite.
		/// </summary>
		private static double GetAngleFromTriangleSides( double opposite, double side1, double side2 )
		{
			// Finds the angle from the side opposite the specified angle to the triangle.
			// Law of cosine does this for us.
			return Math.Acos( ( ( side1 * side1 ) + ( side2 * side2 ) - ( opposite * opposite ) ) / ( 2 * side1 * side2 ) );
		}

		private static double DegToRad( double degrees )
		{
			return ( ( degrees * Math.PI ) / 180.0 );
		}

		/// <summary>
		/// Converts the radian step to degrees because RotateTransform.Angle is expressed in
		/// degrees.
		/// </summary>
		private static double RadToDeg( double radians )
		{
			return ( ( radians * 180.0 ) / Math.PI );
		}

		/// <summary>
		/// Largest child side found by the latest measure pass, read by CalculateCenterSide during
		/// both measure and arrange.
		/// </summary>
		private double m_largestChildSize;
		private ContentPresenter m_centerContentPresenter = new ContentPresenter();

		private Path m_lassoPath = new Path();
		private EllipseGeometry m_centerLassoEllipse = new EllipseGeometry();
		/// <summary>
		/// Positioned at the current item's unrotated point; m_currentItemLassoRotation turns it
		/// into place.
		/// </summary>
		private EllipseGeometry m_currentItemLassoEllipse = new EllipseGeometry();
		private RotateTransform m_currentItemLassoRotation = new RotateTransform();
	}
}
