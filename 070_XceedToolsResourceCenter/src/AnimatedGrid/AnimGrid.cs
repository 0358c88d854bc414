/*
 * Animates a grid's children from where they were drawn to where the base Grid layout now places
 * them. ArrangeOverride first records each child's visual offset and render size, then lets Grid
 * arrange them. Each child that is not collapsed then gets a scale and translate transform that
 * draws it back at its old rectangle. Both transforms are animated to identity using the duration
 * and easing ratios held in the three dependency properties. Because this runs on every arrange
 * pass, each layout change restarts the movement from the child's last arranged position.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AnimatedGrid
{
  public class AnimGrid : Grid
  {
    public AnimGrid()
    {
    }

    // Using a DependencyProperty as the backing store for TimeSpan.  This enables animation, styling, binding, etc...
    static public DependencyProperty AnimationDurationProperty =
        DependencyProperty.Register( "AnimationDuration", typeof( Duration ), typeof( AnimGrid ), new FrameworkPropertyMetadata( new Duration( TimeSpan.FromMilliseconds( 100 ) ) ) );


    public Duration AnimationDuration
    {
      get { return (Duration)GetValue( AnimationDurationProperty ); }
      set { SetValue( AnimationDurationProperty, value ); }
    }

    // Using a DependencyProperty as the backing store for AccelerationRatio.  This enables animation, styling, binding, etc...
    static public DependencyProperty AccelerationRatioProperty =
        DependencyProperty.Register( "AccelerationRatio", typeof( Double ), typeof( AnimGrid ), new FrameworkPropertyMetadata( 0.0 ) );

    public double AccelerationRatio
    {
      get { return (double)GetValue( AccelerationRatioProperty ); }
      set { SetValue( AccelerationRatioProperty, value ); }
    }

    // Using a DependencyProperty as the backing store for DecelerationRatio.  This enables animation, styling, binding, etc...
    static public DependencyProperty DecelerationRatioProperty =
        DependencyProperty.Register( "DecelerationRatio", typeof( Double ), typeof( AnimGrid ), new FrameworkPropertyMetadata( 0.0 ) );

    public double DecelerationRatio
    {
      get { return (double)GetValue( DecelerationRatioProperty ); }
      set { SetValue( DecelerationRatioProperty, value ); }
    }


    protected override System.Windows.Size ArrangeOverride( Size arrangeSize )
    {
      UIElementCollection children = this.InternalChildren;
      int count = children.Count;

      // Both arrays are indexed by child position, so after the base arrange each child can be
      // compared with its own earlier offset and size.
      Vector[] oldOffsets = new Vector[ count ];
      Size[] oldSizes = new Size[ count ];

      for( int i = 0; i < count; ++i )
      {
        UIElement element = children[ i ];

        oldOffsets[ i ] = VisualTreeHelper.GetOffset( element );
        oldSizes[ i ] = element.RenderSize;
      }

      // Grid positions the children here; only after this call do GetOffset and RenderSize report
      // the new layout.
      Size returnValue = base.ArrangeOverride( arrangeSize );

      for( int i = 0; i < count; ++i )
      {
        UIElement element = children[ i ];

        // Collapsed children get no new transform and keep any transform they already had.
        if( element.Visibility == Visibility.Collapsed )
          continue;

        Vector newOffset = VisualTreeHelper.GetOffset( element );
        Size newSize = element.RenderSize;

        // Animate change
        TranslateTransform translateTransform = new TranslateTransform( oldOffsets[ i ].X - newOffset.X, oldOffsets[ i ].Y - newOffset.Y );

        // The ratio shrinks or grows the new size back to the old one; for example, a width going
        // from 100 to 200 gives 0.5, which then animates to 1.
        double scaleX = oldSizes[ i ].Width / newSize.Width;
        double scaleY = oldSizes[ i ].Height / newSize.Height;
        // The centre is given in pixels, not relative units, so scaling happens about the
        // element's top-left area, matching the origin set below.
        ScaleTransform scaleTransform = new ScaleTransform( scaleX, scaleY, 0.5, 0.5 );

        TransformGroup transformGroup = new TransformGroup();
        transformGroup.Children.Add( scaleTransform );
        transformGroup.Children.Add( translateTransform );

        element.RenderTransformOrigin = new Point( 0, 0 );

        element.RenderTransform = transformGroup;

        DoubleAnimation animation = new DoubleAnimation();
        animation.Duration = this.AnimationDuration;
        animation.AccelerationRatio = this.AccelerationRatio;
        animation.DecelerationRatio = this.DecelerationRatio;

        // The translation starts at old minus new offset and runs to 0; for example, an X offset
        // moving from 10 to 50 starts at -40.
        animation.To = 0;
        translateTransform.BeginAnimation( TranslateTransform.XProperty, animation );
        translateTransform.BeginAnimation( TranslateTransform.YProperty, animation );

        animation.To = 1;
        scaleTransform.BeginAnimation( ScaleTransform.ScaleXProperty, animation );
        scaleTransform.BeginAnimation( ScaleTransform.ScaleYProperty, animation );
      }

      return returnValue;
    }
  }
}
