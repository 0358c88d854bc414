/*
 * Runs a looping indeterminate animation on the Rectangle that the template names
 * "PART_Indicator". OnApplyTemplate finds the indicator. A loop starts when the control loads
 * while indeterminate, or when IsIndeterminate turns true on a loaded control. Each run is a
 * single storyboard that scales the indicator's width from the minimum to the maximum length and
 * back, while its transform origin travels from the left edge to the right edge. The storyboard's
 * Completed handler starts the next run for as long as the bar stays indeterminate and loaded, and
 * _isAnimating keeps the two start paths from stacking a second loop.
 */
namespace Xceed.Wpf.Toolkit
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;

    [TemplatePart(Name = "PART_Indicator", Type = typeof(Rectangle))]
    public class MaterialProgressBar: MaterialProgressBarBase
    {
        /// <summary>
        /// Stays null when the template has no Rectangle named PART_Indicator, and in that case
        /// AnimateIndeterminateProgressBar returns before building anything.
        /// </summary>
        private Rectangle _indicator;
        /// <summary>
        /// Set right after Begin and cleared in the Completed handler, so it is true only while a
        /// run is in flight.
        /// </summary>
        private bool _isAnimating;
        private const string PART_Indicator = "PART_Indicator";

        static MaterialProgressBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialProgressBar ), new FrameworkPropertyMetadata( typeof( MaterialProgressBar ) ) );
            // With these defaults each run grows the indicator from nothing to 30 % of its
            // laid-out width and shrinks it back to nothing.
            IndeterminateIndicatorMaxLengthProperty.OverrideMetadata( typeof( MaterialProgressBar ), new FrameworkPropertyMetadata( 0.30d ) );
            IndeterminateIndicatorMinLengthProperty.OverrideMetadata( typeof( MaterialProgressBar ), new FrameworkPropertyMetadata( 0.00d ) );
            IndeterminateIndicatorSpeedRatioProperty.OverrideMetadata( typeof( MaterialProgressBar ), new FrameworkPropertyMetadata( 1d ) );

        }

        public MaterialProgressBar()
        {
            Licenser.VerifyLicense();

            Loaded += MaterialProgressBar_Loaded;
        }

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _indicator = Template.FindName( PART_Indicator, this ) as Rectangle;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds and starts one run of the loop; callers must have checked _isAnimating, since
        /// this method starts a storyboard unconditionally.
        /// </summary>
        private void AnimateIndeterminateProgressBar()
        {
            if( _indicator == null )
                return;

            var storyBoard = new Storyboard();
            var animation = new DoubleAnimationUsingKeyFrames();
            // With only percent key times and no Duration, the key-frame animation and the
            // PointAnimation both run one second, so a ratio of 2 makes each run half a second.
            animation.SpeedRatio = IndeterminateIndicatorSpeedRatio;

            var frame0 = new EasingDoubleKeyFrame( IndeterminateIndicatorMinLength, KeyTime.FromPercent( 0 ) );
            animation.KeyFrames.Add( frame0 );

            var frame1 = new EasingDoubleKeyFrame( IndeterminateIndicatorMaxLength, KeyTime.FromPercent( 0.5 ) );
            animation.KeyFrames.Add( frame1 );

            var frame2 = new EasingDoubleKeyFrame( IndeterminateIndicatorMinLength, KeyTime.FromPercent( 1 ) );
            animation.KeyFrames.Add( frame2 );


            Storyboard.SetTargetName( animation, PART_Indicator );
            // "(0).(1)" means RenderTransform.ScaleX, so the path resolves only when the
            // indicator's RenderTransform is a ScaleTransform.
            Storyboard.SetTargetProperty( animation, new PropertyPath( "(0).(1)", RenderTransformProperty, ScaleTransform.ScaleXProperty ) );
            animation.Freeze();

            storyBoard.Children.Add( animation );

            // Moving the origin while scaling makes the bar drift: halfway through, origin x is
            // 0.5 and scale is 0.3, so a bar of width W covers 0.35W to 0.65W.
            var secondAnimation = new PointAnimation()
            {
                From = new Point( 0d, 0d ),
                To = new Point( 1d, 0d ),
                SpeedRatio = IndeterminateIndicatorSpeedRatio
            };
            Storyboard.SetTargetName( secondAnimation, PART_Indicator );
            Storyboard.SetTargetProperty( secondAnimation, new PropertyPath( RenderTransformOriginProperty ) );
            secondAnimation.Freeze();

            storyBoard.Children.Add( secondAnimation );
            storyBoard.Completed += IndeterminateProgressBar_Completed;
            // Stop, not HoldEnd: once the loop ends, the indicator returns to its own scale and origin.
            storyBoard.FillBehavior = FillBehavior.Stop;
            // Passing Template as the name scope lets the target name "PART_Indicator" be found
            // among the template's elements.
            storyBoard.Begin( this, Template );
            _isAnimating = true;
        }

        /// <summary>
        /// Switching back to indeterminate while loaded starts the loop again, since it ends once
        /// the bar is determinate.
        /// </summary>
        protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
        {
            base.OnPropertyChanged( e );
            // The IsLoaded test leaves the start to the Loaded handler when the property changes
            // before loading.
            if( ( e.Property == IsIndeterminateProperty ) && IsIndeterminate && IsLoaded && !_isAnimating )
                AnimateIndeterminateProgressBar();
        }

        private void MaterialProgressBar_Loaded( object sender, RoutedEventArgs e )
        {
            // The loop is started on load, or when the loaded bar becomes indeterminate.
            if( IsIndeterminate && !_isAnimating )
            {
                AnimateIndeterminateProgressBar();
            }
        }

        private void IndeterminateProgressBar_Completed( object sender, EventArgs e )
        {
            // Cleared first so the loop can be restarted later; if the bar is now determinate or
            // unloaded, the loop simply ends here.
            _isAnimating = false;
            if( IsIndeterminate && IsLoaded )
                AnimateIndeterminateProgressBar();
        }

        #endregion
    }
}
