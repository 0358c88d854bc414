/*
 * Extends the WPF Slider with focus feedback chosen by Mode: WithBubble shows a value bubble in
 * the adorner layer over the thumb while focused, ThumbResize scales the thumb up while focused,
 * and any other mode does neither. Clicking a track repeat button animates Value toward the
 * clicked point and then animates it again onto the nearest tick, while releasing the thumb runs
 * only that snap step. NearestTick is recomputed on each value change from Minimum, Maximum and
 * the template TickBar's TickFrequency, and the bubble displays it through a binding. The bubble
 * adorner hangs on the template's thumb, so it must be removed before the template parts are
 * swapped and can only be built once the control is loaded. MaterialAccent sets
 * MaterialAccentBrush, which in turn sets MaterialForeground.
 */
using Xceed.Wpf.Toolkit.Converters;
using Xceed.Wpf.Toolkit.Core.UIAutomation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
    [TemplatePart(Name = PART_DecreaseButton, Type = typeof(RepeatButton))]
    [TemplatePart(Name = PART_IncreaseButton, Type = typeof(RepeatButton))]
    [TemplatePart(Name = PART_TickBar, Type = typeof(TickBar))]
    [TemplatePart(Name = PART_Track, Type = typeof(Track))]
    public class MaterialSlider : Slider, IMaterialBrushes
    {
        #region Members

        /// <summary>
        /// Template parts found in OnApplyTemplate; each may be null when the template lacks the
        /// part, and every method that uses them checks for that first.
        /// </summary>
        private RepeatButton _decreaseButton;
        private RepeatButton _increaseButton;
        private TickBar _tickBar;
        /// <summary>
        /// Reached through the Track part's Thumb rather than as a named part of its own; it is the
        /// element the bubble adorner is attached to and the target of the scale animation.
        /// </summary>
        private Thumb _thumb;

        private const string PART_DecreaseButton = "PART_DecreaseButton";
        private const string PART_IncreaseButton = "PART_IncreaseButton";
        private const string PART_TickBar = "PART_TickBar";
        private const string PART_Track = "PART_Track";

        /// <summary>
        /// Used for both the click-to-move animation and the thumb scaling; the snap-to-tick
        /// animation uses its own fixed 100 ms.
        /// </summary>
        private const double MoveThumbDurationInMS = 200.0;

        public static readonly DependencyProperty BubbleLocationProperty =
            DependencyProperty.Register("BubbleLocation", typeof(MaterialSliderBubbleLocationEnum), typeof(MaterialSlider),
            new FrameworkPropertyMetadata(MaterialSliderBubbleLocationEnum.Over, OnBubbleLocationChanged));

        public static readonly DependencyProperty BubbleTemplateProperty =
            DependencyProperty.Register("BubbleTemplate", typeof(DataTemplate), typeof(MaterialSlider),
            new FrameworkPropertyMetadata(null, OnBubbleTemplateChanged));

        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(MaterialSliderModeEnum), typeof(MaterialSlider),
            new FrameworkPropertyMetadata(MaterialSliderModeEnum.WithBubble, OnModeChanged));

        /// <summary>
        /// Holds the tick closest to Value, or Value itself when there is no usable TickBar; it is
        /// read-only from outside and is the bubble's content.
        /// </summary>
        public static readonly DependencyProperty NearestTickProperty =
            DependencyProperty.Register("NearestTick", typeof(double), typeof(MaterialSlider),
            new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty ShowTicksProperty =
            DependencyProperty.Register("ShowTicks", typeof(bool), typeof(MaterialSlider),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Default 1.75 means a focused thumb in ThumbResize mode grows to 175% of its size, then
        /// returns to 1.0 when focus is lost.
        /// </summary>
        public static readonly DependencyProperty ThumbResizeScaleFactorProperty =
            DependencyProperty.Register("ThumbResizeScaleFactor", typeof(double), typeof(MaterialSlider),
            new FrameworkPropertyMetadata(1.75));

        public static readonly DependencyProperty ThumbStyleProperty =
            DependencyProperty.Register("ThumbStyle", typeof(Style), typeof(MaterialSlider),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// AddOwner shares the property identity with MaterialButton, while this metadata gives the
        /// slider its own default and change callback.
        /// </summary>
        public static readonly DependencyProperty MaterialAccentProperty =
           MaterialButton.MaterialAccentProperty.AddOwner(typeof(MaterialSlider),
           new UIPropertyMetadata(DefaultMaterialBrushes.DefaultMaterialAccent,
           OnMaterialAccentChanged));

        public static readonly DependencyProperty MaterialAccentBrushProperty =
           MaterialButton.MaterialAccentBrushProperty.AddOwner(typeof(MaterialSlider),
           new UIPropertyMetadata(DefaultMaterialBrushes.GetMaterialAccentBrush(DefaultMaterialBrushes.DefaultMaterialAccent),
           OnMaterialAccentBrushChanged));

        public static readonly DependencyProperty MaterialForegroundProperty =
            MaterialButton.MaterialForegroundProperty.AddOwner(typeof(MaterialSlider),
            new UIPropertyMetadata(DefaultMaterialBrushes.GetMaterialForeground(DefaultMaterialBrushes.DefaultMaterialAccent)));

        #endregion Members

        #region Construtors

        static MaterialSlider()
        {
            // Makes WPF look up the theme style keyed by MaterialSlider instead of the base Slider
            // style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MaterialSlider), new FrameworkPropertyMetadata(typeof(MaterialSlider)));
        }

        public MaterialSlider()
        {
            Licenser.VerifyLicense();
            // The bubble can only be created once loaded, because CreateBubble needs IsLoaded and
            // an adorner layer in the visual tree.
            Loaded += MaterialSlider_Loaded;
        }

        #endregion Constructors

        #region Properties

        public MaterialSliderBubbleLocationEnum BubbleLocation
        {
            get { return (MaterialSliderBubbleLocationEnum)GetValue(BubbleLocationProperty); }
            set { SetValue(BubbleLocationProperty, value); }
        }

        private static void OnBubbleLocationChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( MaterialSlider )d ).OnBubbleLocationChanged( ( MaterialSliderBubbleLocationEnum )e.OldValue, ( MaterialSliderBubbleLocationEnum )e.NewValue );
        }

        /// <summary>
        /// Removes the existing adorner and rebuilds it so the new location is used; nothing is
        /// rebuilt unless Mode is WithBubble.
        /// </summary>
        protected virtual void OnBubbleLocationChanged( MaterialSliderBubbleLocationEnum oldValue, MaterialSliderBubbleLocationEnum newValue )
        {
            RemoveBubble();
            if( Mode == MaterialSliderModeEnum.WithBubble)
            {
                CreateBubble();
            }
        }

        public DataTemplate BubbleTemplate
        {
            get { return (DataTemplate)GetValue(BubbleTemplateProperty); }
            set { SetValue(BubbleTemplateProperty, value); }
        }

        private static void OnBubbleTemplateChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( MaterialSlider )d ).OnBubbleTemplateChanged( ( DataTemplate )e.OldValue, ( DataTemplate )e.NewValue );
        }

        /// <summary>
        /// The template is bound into the bubble, but the bubble is still rebuilt here, following
        /// the same remove-then-create pattern as the location change.
        /// </summary>
        protected virtual void OnBubbleTemplateChanged( DataTemplate oldValue, DataTemplate newValue )
        {
            RemoveBubble();
            if( Mode == MaterialSliderModeEnum.WithBubble )
            {
                CreateBubble();
            }
        }

        public MaterialSliderModeEnum Mode
        {
            get { return (MaterialSliderModeEnum)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        private static void OnModeChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( MaterialSlider )d ).OnModeChanged( ( MaterialSliderModeEnum )e.OldValue, ( MaterialSliderModeEnum )e.NewValue );
        }

        /// <summary>
        /// Switching to WithBubble creates the adorner, and any other mode removes it; thumb
        /// scaling needs no setup because it only runs on focus changes.
        /// </summary>
        protected virtual void OnModeChanged( MaterialSliderModeEnum oldValue, MaterialSliderModeEnum newValue )
        {
            if( newValue == MaterialSliderModeEnum.WithBubble )
            {
                CreateBubble();
            }
            else
            {
                RemoveBubble();
            }
        }

        public double NearestTick
        {
            get { return (double)GetValue(NearestTickProperty); }
            private set { SetValue(NearestTickProperty, value); }
        }

        public bool ShowTicks
        {
            get { return (bool)GetValue(ShowTicksProperty); }
            set { SetValue(ShowTicksProperty, value); }
        }

        public double ThumbResizeScaleFactor
        {
            get { return (double)GetValue(ThumbResizeScaleFactorProperty); }
            set { SetValue(ThumbResizeScaleFactorProperty, value); }
        }

        public Style ThumbStyle
        {
            get { return (Style)GetValue(ThumbStyleProperty); }
            set { SetValue(ThumbStyleProperty, value); }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Must run before _thumb is reassigned below: RemoveBubble looks up the adorner on the
            // current thumb, so once the field points at the new thumb the old adorner could no
            // longer be found.
            RemoveBubble();

            // Handlers are detached from the previous template's parts before the new parts are
            // fetched, so a re-templated slider doesn't keep duplicate subscriptions or keep old
            // parts alive through them.
            if (_thumb != null)
            {
                _thumb.PreviewMouseLeftButtonUp -= Thumb_PreviewMouseLeftButtonUp;
            }

            _thumb = ( GetTemplateChild(PART_Track) as Track )?.Thumb;
            if (_thumb != null)
            {
                _thumb.PreviewMouseLeftButtonUp += Thumb_PreviewMouseLeftButtonUp;
            }

            if (_decreaseButton != null)
            {
                _decreaseButton.PreviewMouseLeftButtonDown -= RepeatButton_PreviewMouseLeftButtonDown;
            }

            _decreaseButton = GetTemplateChild(PART_DecreaseButton) as RepeatButton;
            if (_decreaseButton != null)
            {
                _decreaseButton.PreviewMouseLeftButtonDown += RepeatButton_PreviewMouseLeftButtonDown;
            }

            if (_increaseButton != null)
            {
                _increaseButton.PreviewMouseLeftButtonDown -= RepeatButton_PreviewMouseLeftButtonDown;
            }

            _increaseButton = GetTemplateChild(PART_IncreaseButton) as RepeatButton;
            if (_increaseButton != null)
            {
                _increaseButton.PreviewMouseLeftButtonDown += RepeatButton_PreviewMouseLeftButtonDown;
            }

            _tickBar = GetTemplateChild(PART_TickBar) as TickBar;

            // Before the first load this call does nothing because IsLoaded is false;
            // MaterialSlider_Loaded then creates the bubble.
            if( Mode == MaterialSliderModeEnum.WithBubble )
            {
                CreateBubble();
            }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            // Keeps NearestTick, and with it the bubble's content, in step with each value change,
            // including every intermediate value produced by the animations.
            NearestTick = GetClosestTick(newValue);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            if (Mode == MaterialSliderModeEnum.WithBubble)
            {
                // Only toggles IsOpen on the existing adorner's bubble; if no bubble was created
                // nothing happens.
                OpenBubble(true);
            }
            else if (Mode == MaterialSliderModeEnum.ThumbResize)
            {
                AnimateThumbScale(ThumbResizeScaleFactor);
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            if (Mode == MaterialSliderModeEnum.WithBubble)
            {
                OpenBubble(false);
            }
            else if (Mode == MaterialSliderModeEnum.ThumbResize)
            {
                AnimateThumbScale(1.0);
            }
        }

        #endregion Overrides

        #region Protected Methods

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer( )
        {
            return new SliderAutomationPeer( this );
        }

        #endregion

        #region Private Methods

        private void AnimateThumbToClosestTick()
        {
            var storyboard = new Storyboard();

            // Animates Value from where it is now to NearestTick over 100 ms; since Value changes
            // during the animation, NearestTick is recomputed along the way.
            var doubleAnimation = new DoubleAnimation(Value, NearestTick, TimeSpan.FromMilliseconds(100.0));
            Storyboard.SetTarget(doubleAnimation, this);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(RangeBase.ValueProperty));
            storyboard.Children.Add(doubleAnimation);

            // NearestTick is read when Completed fires, not when the storyboard starts, so the
            // final Value is the tick nearest the animated end point.
            storyboard.Completed += ( s, args ) => AnimateThumbToClosestTick_Completed(storyboard, NearestTick);

            // Begun as controllable so the completed handler can call Remove(this) and release the
            // animated Value back to its base value.
            storyboard.Begin(this, true);
        }

        /// <summary>
        /// Animates both ScaleX and ScaleY of the thumb's RenderTransform to targetScale; the
        /// property path only resolves when that RenderTransform is a ScaleTransform, which this
        /// code does not set.
        /// </summary>
        private void AnimateThumbScale(double targetScale)
        {
            if (_thumb == null)
            {
                return;
            }

            var storyboard = new Storyboard();

            // No From value, so each animation starts from the current scale, letting a quick
            // focus change reverse a resize smoothly.
            var doubleAnimationX = new DoubleAnimation(targetScale, TimeSpan.FromMilliseconds(MoveThumbDurationInMS));
            Storyboard.SetTarget(doubleAnimationX, _thumb);
            Storyboard.SetTargetProperty(doubleAnimationX, new PropertyPath("(0).(1)", UIElement.RenderTransformProperty, ScaleTransform.ScaleXProperty));
            storyboard.Children.Add(doubleAnimationX);

            var doubleAnimationY = new DoubleAnimation(targetScale, TimeSpan.FromMilliseconds(MoveThumbDurationInMS));
            Storyboard.SetTarget(doubleAnimationY, _thumb);
            Storyboard.SetTargetProperty(doubleAnimationY, new PropertyPath("(0).(1)", UIElement.RenderTransformProperty, ScaleTransform.ScaleYProperty));
            storyboard.Children.Add(doubleAnimationY);

            storyboard.Begin(this);
        }

        private double GetClosestTick(double currentValue)
        {
            // Without a loaded control, a TickBar, or a positive frequency there are no ticks to
            // snap to, so the raw value is returned; the positive check also keeps the loop below
            // from running forever.
            if (!IsLoaded || _tickBar == null || _tickBar.TickFrequency <= 0)
            {
                return currentValue;
            }

            double[] sliderTickValues;
            double returnValue;

            var values = new DoubleCollection();

            // Builds every tick from Minimum upward in TickFrequency steps; for example Minimum 0,
            // Maximum 10 and frequency 2.5 give 0, 2.5, 5, 7.5 and 10.
            for (var sliderTickValue = Minimum; sliderTickValue <= Maximum; sliderTickValue += _tickBar.TickFrequency)
            {
                values.Add(sliderTickValue);
            }

            sliderTickValues = values.ToArray();

            returnValue = currentValue;
            if (sliderTickValues.Length > 0)
            {
                // Distances are measured from the current Value; with the ticks above and Value
                // 6.4 the distances are 6.4, 3.9, 1.4, 1.1 and 3.6, so 7.5 is chosen.
                var minDistance = sliderTickValues.Min(x => Math.Abs(Value - x));
                // On a tie First picks the lower tick because the array is ascending: Value 3.75
                // is 1.25 from both 2.5 and 5 and returns 2.5.
                returnValue = sliderTickValues.First(x => Math.Abs(Value - x) == minDistance);
            }

            return returnValue;
        }

        private void CreateBubble()
        {
            // An adorner needs a thumb to attach to and an adorner layer in the visual tree, so
            // nothing is built before the template is applied and the control is loaded.
            if( !IsLoaded || (_thumb == null))
            {
                return;
            }

            // The bubble receives this slider, and the bindings below mirror the slider's colors,
            // font and bubble template onto it so later changes to the slider show up in the
            // bubble.
            var bubble = new Bubble(this);

            var foregroundBinding = new Binding("Foreground");
            foregroundBinding.Source = this;
            BindingOperations.SetBinding(bubble, Bubble.ForegroundProperty, foregroundBinding);

            var backgroundBinding = new Binding("Background");
            backgroundBinding.Source = this;
            BindingOperations.SetBinding(bubble, Bubble.BackgroundProperty, backgroundBinding);

            var fontSizeBinding = new Binding("FontSize");
            fontSizeBinding.Source = this;
            BindingOperations.SetBinding(bubble, Bubble.FontSizeProperty, fontSizeBinding);

            var fontWeightBinding = new Binding("FontWeight");
            fontWeightBinding.Source = this;
            BindingOperations.SetBinding(bubble, Bubble.FontWeightProperty, fontWeightBinding);

            var fontFamilyBinding = new Binding("FontFamily");
            fontFamilyBinding.Source = this;
            BindingOperations.SetBinding(bubble, Bubble.FontFamilyProperty, fontFamilyBinding);

            // The bubble shows NearestTick rather than Value, so while dragging it reads the tick
            // the thumb will snap to.
            var tickBinding = new Binding("NearestTick");
            tickBinding.Source = this;
            tickBinding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(bubble, Bubble.ContentProperty, tickBinding);

            var bubbleTemplateBinding = new Binding("BubbleTemplate");
            bubbleTemplateBinding.Source = this;
            BindingOperations.SetBinding(bubble, Bubble.ContentTemplateProperty, bubbleTemplateBinding);

            // The bubble's RenderTransform is recomputed whenever the thumb's or the bubble's own
            // actual size changes; the converter also receives this slider as its parameter.
            var bubblePositionBinding = new MultiBinding();
            bubblePositionBinding.Converter = new BubblePositionConverter();
            bubblePositionBinding.ConverterParameter = this;
            bubblePositionBinding.Bindings.Add(new Binding("ActualWidth") { Source = _thumb });
            bubblePositionBinding.Bindings.Add(new Binding("ActualHeight") { Source = _thumb });
            bubblePositionBinding.Bindings.Add(new Binding("ActualWidth") { Source = bubble });
            bubblePositionBinding.Bindings.Add(new Binding("ActualHeight") { Source = bubble });
            BindingOperations.SetBinding(bubble, UIElement.RenderTransformProperty, bubblePositionBinding);

            // Without an adorner layer the bubble is built but never added, so it is not shown.
            var layer = AdornerLayer.GetAdornerLayer(this);
            if( layer != null )
            {
                var adorner = new BubbleAdorner(_thumb);
                adorner.Bubble = bubble;
                layer.Add(adorner);
            }
        }

        /// <summary>
        /// Removes only the first BubbleAdorner found on the current thumb; it is a no-op when
        /// there is no layer, no thumb or no such adorner.
        /// </summary>
        private void RemoveBubble()
        {
            var layer = AdornerLayer.GetAdornerLayer(this);
            if( layer != null && _thumb != null)
            {
                var adorners = layer.GetAdorners(_thumb);
                if (adorners != null && adorners.Count() > 0)
                {
                    var adorner = adorners.FirstOrDefault(x => x is BubbleAdorner) as BubbleAdorner;
                    if (adorner != null)
                    {
                        layer.Remove(adorner);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the bubble the same way RemoveBubble does and sets its IsOpen; called on focus
        /// changes to show or hide the value.
        /// </summary>
        private void OpenBubble(bool isOpen)
        {
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null && _thumb != null)
            {
                var adorners = layer.GetAdorners(_thumb);
                if (adorners != null && adorners.Count() > 0)
                {
                    var adorner = adorners.FirstOrDefault(x => x is BubbleAdorner) as BubbleAdorner;
                    if (adorner != null && adorner.Bubble != null)
                    {
                        adorner.Bubble.IsOpen = isOpen;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a click on the track into a target value instead of the repeat buttons'
        /// step-by-step change, then animates the thumb there.
        /// </summary>
        private void RepeatButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_thumb == null)
            {
                return;
            }

            Point point = e.GetPosition(this);
            double finalValue = 0;

            if (Orientation == Orientation.Horizontal)
            {
                // Maps the click X onto the range across the width the thumb center can travel;
                // for example with ActualWidth 220, a 20-wide thumb, no padding, range 0 to 100
                // and a click at X 110, the result is (110 - 10) / 200 * 100 = 50.
                finalValue = Minimum + ((point.X - ( _thumb.DesiredSize.Width / 2 ) - Padding.Left) / ( ActualWidth - ( _thumb.DesiredSize.Width ) - Padding.Left - Padding.Right )) * ( Maximum - Minimum );
            }
            else
            {
                // Y grows downward while a vertical slider has Maximum at the top, so the fraction
                // is subtracted from Maximum instead of added to Minimum.
                finalValue = Maximum - ((point.Y - ( _thumb.DesiredSize.Height / 2 ) - Padding.Top) / ( ActualHeight - ( _thumb.DesiredSize.Height ) - Padding.Top - Padding.Bottom )) * ( Maximum - Minimum );
            }

            var storyboard = new Storyboard();

            var doubleAnimation = new DoubleAnimation(Value, finalValue, TimeSpan.FromMilliseconds(MoveThumbDurationInMS));
            Storyboard.SetTarget(doubleAnimation, this);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(RangeBase.ValueProperty));
            storyboard.Children.Add(doubleAnimation);

            // The completion handler commits finalValue and then starts the snap to the nearest
            // tick, so every click ends on a tick when ticks exist.
            storyboard.Completed += ( s, args ) => MoveThumbAnimation_Completed(storyboard, finalValue);

            storyboard.Begin(this);
        }

        private void MoveThumbAnimation_Completed(Storyboard storyboard, double finalValue)
        {
            // SetCurrentValue stores the reached value without replacing a binding on Value, so
            // the snap animation that follows starts from the clicked position.
            SetCurrentValue(RangeBase.ValueProperty, finalValue);
            AnimateThumbToClosestTick();
        }

        private void Thumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Dragging moves Value freely; only when the mouse button is released does the thumb
            // settle on the nearest tick.
            AnimateThumbToClosestTick();
        }

        private void AnimateThumbToClosestTick_Completed(Storyboard storyboard, double finalValue)
        {
            // Removing the storyboard drops the animated value, and assigning Value right after
            // keeps the thumb on the tick instead of jumping back to the pre-animation base value.
            storyboard.Remove(this);
            Value = finalValue;
        }

        private void MaterialSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example after the control is moved in the tree,
            // so any existing bubble is removed before a new one is made to avoid stacking two
            // adorners.
            RemoveBubble();
            if (Mode == MaterialSliderModeEnum.WithBubble)
            {
                CreateBubble();
            }
        }

        #endregion

        #region IMaterialBrushes Members

        public MaterialAccentEnum MaterialAccent
        {
            get { return (MaterialAccentEnum)GetValue(MaterialAccentProperty); }
            set { SetValue(MaterialAccentProperty, value); }
        }

        private static void OnMaterialAccentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MaterialSlider).OnMaterialAccentChanged((MaterialAccentEnum)e.OldValue, (MaterialAccentEnum)e.NewValue);
        }

        protected virtual void OnMaterialAccentChanged(MaterialAccentEnum oldValue, MaterialAccentEnum newValue)
        {
            // Picks the default brush for the new accent; SetCurrentValue leaves any binding on
            // MaterialAccentBrush in place.
            SetCurrentValue(MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush(newValue));
        }

        public Brush MaterialAccentBrush
        {
            get { return (Brush)GetValue(MaterialAccentBrushProperty); }
            set { SetValue(MaterialAccentBrushProperty, value); }
        }

        private static void OnMaterialAccentBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MaterialSlider).OnMaterialAccentBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        protected virtual void OnMaterialAccentBrushChanged(Brush oldValue, Brush newValue)
        {
            // Derives the foreground from the new accent brush, which completes the chain started
            // by a MaterialAccent change.
            SetCurrentValue(MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground(newValue));
        }

        public Brush MaterialForeground
        {
            get { return (Brush)GetValue(MaterialForegroundProperty); }
            set { SetValue(MaterialForegroundProperty, value); }
        }

        #endregion
    }
}
