/*
 * Shows or hides a content control by animating its MaxWidth and MaxHeight over 200 ms whenever
 * IsOpen changes. When the control loads, it records its laid-out size in FinalSize and then
 * clamps MaxWidth and MaxHeight to 0, so it starts collapsed. Opening animates up to that recorded
 * size, and closing animates back down. The owner picks the collapsed shape: for a horizontal
 * MaterialSlider the width stays at 5 and the height goes to 0; for any other owner the width goes
 * to 0 and the height stays at 5. Loaded must run before IsOpen turns true, or FinalSize is still
 * 0 by 0 and opening only reaches a width of 20.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// This is a class that provides to its decendant the capability to display a bubble
    /// </summary>
    public class Bubble : ContentControl
    {
        private const double BubbleAnimationInMS = 200.0;
        /// <summary>
        /// Extra width added to the open target, so the width animation ends 20 units past the
        /// measured width while the height ends exactly at the measured height.
        /// </summary>
        private const double BufferSpace = 20.0d;

        #region IsOpen Property

        /// <summary>
        /// Defaults to false. Every change, whether set directly or through a binding, goes through
        /// OnIsOpenChanged, which starts the open or close animation.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(Bubble),
            new FrameworkPropertyMetadata(false, OnIsOpenChanged) );

        #endregion //IsOpen Property

        #region Owner Property

        public static readonly DependencyProperty OwnerProperty = DependencyProperty.Register(
              "Owner", typeof(Object), typeof(Bubble),
              new FrameworkPropertyMetadata( ( PropertyChangedCallback )null ) );

        #endregion //Owner Property

        static Bubble()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( Bubble ), new FrameworkPropertyMetadata( typeof( Bubble ) ) );
        }

        /// <summary>
        /// Owner is stored before Loaded is hooked, so both animations can read it to choose the
        /// collapsed shape.
        /// </summary>
        internal Bubble(object owner)
        {
            Licenser.VerifyLicense();
            this.Owner = owner;

            this.Loaded += new RoutedEventHandler( Bubble_Loaded );
        }

        #region Properties

        #region IsOpen Property

        public bool IsOpen
        {
            get { return ( bool )GetValue( IsOpenProperty ); }
            set { SetValue( IsOpenProperty, value ); }
        }

        private static void OnIsOpenChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( Bubble )d ).OnIsOpenChanged( ( bool )e.OldValue, ( bool )e.NewValue );
        }

        /// <summary>
        /// True animates in and false animates out; an override that skips the base call runs no
        /// animation.
        /// </summary>
        protected virtual void OnIsOpenChanged( bool oldValue, bool newValue )
        {
            if( newValue )
                AnimateIn();
            else
                AnimateOut();
        }

        #endregion //IsOpen Property

        #region Owner Property

        public Object Owner
        {
            get
            {
                return GetValue( OwnerProperty );
            }
            private set
            {
                SetValue( OwnerProperty, value );
            }
        }

        #endregion // Owner Property

        #region FinalSize Property

        private Size FinalSize
        {
            get;
            set;
        }

        #endregion //FinalSize Property

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Example: with a FinalSize of 100 by 30 and a horizontal slider owner, MaxWidth goes from
        /// 5 to 120 and MaxHeight from 0 to 30. Calling Begin on this control replaces any
        /// animation already running on these two properties, by WPF's default handoff.
        /// </summary>
        private void AnimateIn()
        {
            var storyboard = new Storyboard();

            var isSliderHorizontal = this.Owner is MaterialSlider && ((MaterialSlider)this.Owner).Orientation == System.Windows.Controls.Orientation.Horizontal;

            // animate max-width
            var animationWidth = new DoubleAnimation(isSliderHorizontal ? 5.0d : 0.0d, this.FinalSize.Width + BufferSpace, TimeSpan.FromMilliseconds(BubbleAnimationInMS));

            Storyboard.SetTarget(animationWidth, this);
            Storyboard.SetTargetProperty(animationWidth, new PropertyPath(Bubble.MaxWidthProperty));
            storyboard.Children.Add(animationWidth);

            // animate max-height
            var animationHeight = new DoubleAnimation(isSliderHorizontal ? 0.0d : 5.0d, this.FinalSize.Height, TimeSpan.FromMilliseconds(BubbleAnimationInMS));

            Storyboard.SetTarget(animationHeight, this);
            Storyboard.SetTargetProperty(animationHeight, new PropertyPath(Bubble.MaxHeightProperty));
            storyboard.Children.Add(animationHeight);

            storyboard.Begin(this);
        }

        /// <summary>
        /// Only target values are given, so each animation starts from the current animated size; a
        /// close started mid-open shrinks from wherever the open had reached.
        /// </summary>
        private void AnimateOut()
        {
            var storyboard = new Storyboard();

            var isSliderHorizontal = this.Owner is MaterialSlider && ((MaterialSlider)this.Owner).Orientation == System.Windows.Controls.Orientation.Horizontal;

            // animate max-width
            var animationWidth = new DoubleAnimation(isSliderHorizontal ? 5.0d : 0.0d, TimeSpan.FromMilliseconds(BubbleAnimationInMS));

            Storyboard.SetTarget(animationWidth, this);
            Storyboard.SetTargetProperty(animationWidth, new PropertyPath(Bubble.MaxWidthProperty));
            storyboard.Children.Add(animationWidth);

            // animate max-height
            var animationHeight = new DoubleAnimation(isSliderHorizontal ? 0.0d : 5.0d, TimeSpan.FromMilliseconds(BubbleAnimationInMS));

            Storyboard.SetTarget(animationHeight, this);
            Storyboard.SetTargetProperty(animationHeight, new PropertyPath(Bubble.MaxHeightProperty));
            storyboard.Children.Add(animationHeight);

            storyboard.Begin(this);
        }

        /// <summary>
        /// ActualWidth and ActualHeight are read before the limits are clamped, so FinalSize holds
        /// the laid-out size. Clamping afterwards hides the bubble until AnimateIn raises the
        /// limits.
        /// </summary>
        private void Bubble_Loaded(object sender, RoutedEventArgs e)
        {
            // get final size of bubble
            this.FinalSize = new Size(this.ActualWidth, this.ActualHeight);

            // reset max widht and height
            this.MaxWidth = 0.0d;
            this.MaxHeight = 0.0d;
        }

        #endregion //Methods
    }
}
