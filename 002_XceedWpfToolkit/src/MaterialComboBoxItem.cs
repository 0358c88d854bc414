/*
 * Paints a ripple ("ink") effect on a WPF combo box item when it is clicked, dragged over with the
 * left button held, or activated with Space, and animates its foreground to a highlight brush.
 * Input handlers start a storyboard that grows an ellipse from the pointer position and fades it
 * in. While that storyboard runs, the item sets a flag and tells the parent MaterialComboBox about
 * it. It also holds back the mouse-up or Space key-down until the ripple completes, then replays
 * it. Brush, opacity and on/off settings are read from the item first and then from the parent
 * combo box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.MaterialControls;
using System.Windows.Annotations;

namespace Xceed.Wpf.Toolkit
{
    [TemplatePart(Name = "PART_Ellipse", Type = typeof(Ellipse))]
    public class MaterialComboBoxItem : ComboBoxItem, IMaterialBrushes
    {
        #region Variables

        /// <summary>
        /// Template part found in OnApplyTemplate; it stays null when the template has no
        /// PART_Ellipse, and every ellipse update checks for that.
        /// </summary>
        private Ellipse _ellipse;
        /// <summary>
        /// Foreground captured on the first SetForeground call, and the brush restored when the
        /// ripple is removed or the item is not selected.
        /// </summary>
        private Brush _defaultForeground;
        /// <summary>
        /// True only while a ripple with a non-zero duration is running; it is cleared in
        /// EllipseAnimation_Completed.
        /// </summary>
        private bool _isAnimating;
        /// <summary>
        /// Mouse-up held back while a ripple runs, replayed once it completes; while set,
        /// CanStartEllipseAnimation returns false.
        /// </summary>
        private MouseButtonEventArgs _mouseUpEventArgs;
        /// <summary>
        /// Space key-down held back until the ripple completes, then raised again; while set, no
        /// new ripple can start.
        /// </summary>
        private KeyEventArgs _keyEventArgs;

        private const string PART_Ellipse = "PART_Ellipse";
        /// <summary>
        /// Full ripple length: size and position animate over 500 ms, and the opacity fade-in takes
        /// half of that.
        /// </summary>
        private const double EllipseDurationInMS = 500;

        #endregion

        #region Properties

        /// <summary>
        /// Shares the ink brush property with MaterialButton; a null value means GetInkEffectBrush
        /// falls back to the parent combo box.
        /// </summary>
        public static readonly DependencyProperty InkEffectBrushProperty = MaterialButton.
            InkEffectBrushProperty.
            AddOwner(
            typeof(MaterialComboBoxItem),
            new UIPropertyMetadata(
                null,
                OnInkEffectBrushChanged));

        public Brush InkEffectBrush
        {
            get { return ( Brush )GetValue( InkEffectBrushProperty ); }
            set { SetValue( InkEffectBrushProperty, value ); }
        }

        private static void OnInkEffectBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBoxItem ).OnInkEffectBrushChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
        }

        /// <summary>
        /// Only a selected item shows the ink, so an unselected item picks up the new brush when
        /// its next ripple starts.
        /// </summary>
        protected virtual void OnInkEffectBrushChanged( Brush oldValue, Brush newValue )
        {
            if( IsSelected )
            {
                UpdateEllipseBrush();
            }
        }

        /// <summary>
        /// Nullable so that "unset" can defer to the parent combo box's opacity, or to 0.5 without
        /// a parent.
        /// </summary>
        public static readonly DependencyProperty InkEffectOpacityProperty = MaterialListBoxItem.
            InkEffectOpacityProperty.
            AddOwner(
            typeof(MaterialComboBoxItem),
            new UIPropertyMetadata(
                null,
                OnInkEffectOpacityChanged));

        public double? InkEffectOpacity
        {
            get { return ( double? )GetValue( InkEffectOpacityProperty ); }
            set { SetValue( InkEffectOpacityProperty, value ); }
        }

        private static void OnInkEffectOpacityChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBoxItem ).OnInkEffectOpacityChanged( ( double? )e.OldValue, ( double? )e.NewValue );
        }

        protected virtual void OnInkEffectOpacityChanged( double? oldValue, double? newValue )
        {
            if( IsSelected )
            {
                UpdateEllipseOpacity();
            }
        }

        /// <summary>
        /// Nullable on/off switch: null defers to the parent combo box, and true or false overrides
        /// it for this item.
        /// </summary>
        public static readonly DependencyProperty IsInkEffectActiveProperty = MaterialListBoxItem.
            IsInkEffectActiveProperty.
            AddOwner(
            typeof(MaterialComboBoxItem),
            new UIPropertyMetadata(
                null,
                OnIsInkEffectActiveChanged));

        public bool? IsInkEffectActive
        {
            get { return ( bool? )GetValue( IsInkEffectActiveProperty ); }
            set { SetValue( IsInkEffectActiveProperty, value ); }
        }

        private static void OnIsInkEffectActiveChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBoxItem ).OnIsInkEffectActiveChanged( ( bool? )e.OldValue, ( bool? )e.NewValue );
        }

        /// <summary>
        /// On a selected item this redraws the ink at once (zero duration) or fades it out,
        /// depending on the new effective setting.
        /// </summary>
        protected virtual void OnIsInkEffectActiveChanged( bool? oldValue, bool? newValue )
        {
            if( IsSelected )
            {
                UpdateIsInkEffectActive();
            }
        }

        #endregion

        #region Constructor

        static MaterialComboBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialComboBoxItem ), new FrameworkPropertyMetadata( typeof( MaterialComboBoxItem ) ) );
        }

        /// <summary>
        /// Loaded and Unloaded handlers restore the ripple for a selected item and clear it when
        /// the item leaves the tree.
        /// </summary>
        public MaterialComboBoxItem()
        {
            Licenser.VerifyLicense();
            Loaded += new RoutedEventHandler( MaterialComboBoxItem_Loaded );
            Unloaded += new RoutedEventHandler( MaterialComboBoxItem_Unloaded );
        }

        #endregion

        #region Methods

        /// <summary>
        /// The ellipse lookup must follow base.OnApplyTemplate so the new template is in place; the
        /// foreground is then set at once to match IsSelected.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _ellipse = Template.FindName( PART_Ellipse, this ) as Ellipse;
            UpdateForeground();
        }

        /// <summary>
        /// Clicks are ignored while the parent reports any item animating, so only one ripple runs
        /// across the list at a time.
        /// </summary>
        protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e )
        {
            var parentComboBox = GetParentMaterialComboBox();
            if( parentComboBox != null && parentComboBox.IsAnyComboBoxItemAnimating() )
            {
                return;
            }

            base.OnMouseLeftButtonDown( e );
            if( CanStartEllipseAnimation() )
            {
                StartEllipseAnimation( EllipseDurationInMS );
            }
        }

        /// <summary>
        /// Dragging onto an item with the left button still held starts its ripple, much as a click
        /// would.
        /// </summary>
        protected override void OnMouseEnter( MouseEventArgs e )
        {
            base.OnMouseEnter( e );
            if( e.LeftButton == MouseButtonState.Pressed && CanStartEllipseAnimation() )
            {
                StartEllipseAnimation( EllipseDurationInMS );
            }
        }

        /// <summary>
        /// Deferring the base mouse-up while animating delays the base item's own mouse-up handling
        /// until EllipseAnimation_Completed replays it.
        /// </summary>
        protected override void OnMouseLeftButtonUp( MouseButtonEventArgs e )
        {
            if( _isAnimating )
            {
                _mouseUpEventArgs = e;
            }
            else
            {
                base.OnMouseLeftButtonUp( e );
            }
        }

        /// <summary>
        /// Space with ink active is swallowed here and replayed after the ripple; other keys, or
        /// Space with no ripple possible, go to the base handler at once.
        /// </summary>
        protected override void OnKeyDown( KeyEventArgs e )
        {
            var parentComboBox = GetParentMaterialComboBox();
            if( parentComboBox != null && parentComboBox.IsAnyComboBoxItemAnimating() )
            {
                return;
            }

            if( CanStartEllipseAnimation() && e.Key == Key.Space )
            {
                StartEllipseAnimationFromKeyboard( e );
            }
            else
            {
                base.OnKeyDown( e );
            }
        }

        internal void RemoveEllipse()
        {
            RemoveEllipseAnimation();
        }

        /// <summary>
        /// Redraws the ripple at its final size and opacity with no animation, or fades it out;
        /// this does not set _isAnimating or defer any input.
        /// </summary>
        internal void UpdateIsInkEffectActive()
        {
            if( CanStartEllipseAnimation() )
            {
                StartEllipseAnimation( 0 );
            }
            else
            {
                RemoveEllipseAnimation();
            }
        }

        internal void UpdateEllipseBrush()
        {
            if( _ellipse != null )
            {
                _ellipse.Fill = GetInkEffectBrush();
            }
        }

        /// <summary>
        /// A zero-length animation is used instead of setting Opacity directly, because the held
        /// end value of an earlier storyboard would override a local value.
        /// </summary>
        internal void UpdateEllipseOpacity()
        {
            if( _ellipse != null )
            {
                var storyboard = new Storyboard();

                DoubleAnimation opacityAnimation = new DoubleAnimation( GetInkEffectOpacity(), TimeSpan.FromMilliseconds( 0 ) );
                Storyboard.SetTarget( opacityAnimation, _ellipse );
                Storyboard.SetTargetProperty( opacityAnimation, new PropertyPath( Ellipse.OpacityProperty ) );
                storyboard.Children.Add( opacityAnimation );

                storyboard.Begin( this );
            }
        }

        internal bool IsAnimating()
        {
            return _isAnimating;
        }

        /// <summary>
        /// False while a mouse-up or key-down is pending, so a ripple cannot restart before the
        /// deferred input has been replayed.
        /// </summary>
        internal bool CanStartEllipseAnimation()
        {
            return GetIsInkEffectActive() && _keyEventArgs == null && _mouseUpEventArgs == null;
        }

        /// <summary>
        /// _keyEventArgs is set after the ripple starts, so StartEllipseAnimation's own checks run
        /// before the key is recorded as pending.
        /// </summary>
        internal void StartEllipseAnimationFromKeyboard( KeyEventArgs e )
        {
            if( GetIsInkEffectActive() )
            {
                StartEllipseAnimation( EllipseDurationInMS );
            }
            _keyEventArgs = e;
        }

        /// <summary>
        /// Builds one storyboard on the ellipse, animating opacity, width, height and
        /// Canvas.Left/Top, then moves the foreground toward the material brush over the same
        /// duration.
        /// </summary>
        private void StartEllipseAnimation( double animationDuration )
        {
            if( _ellipse != null )
            {
                // Read even for keyboard starts, so a Space-triggered ripple grows from wherever
                // the pointer currently is over the item.
                var pos = Mouse.GetPosition( this );
                _ellipse.Fill = GetInkEffectBrush();

                // Example: for a 200×40 item, size is 200, the ripple grows from 40 to 280 units,
                // ending larger than the item in both directions.
                double size = Math.Max( this.ActualWidth, this.ActualHeight );
                double smallSize = size * 0.2;
                double finalSize = size * 1.4;

                Storyboard storyboard = new Storyboard();

                // The fade-in lasts half the duration, reaching full ink opacity while the ellipse
                // is still growing.
                DoubleAnimation opacityAnimation = new DoubleAnimation( 0, GetInkEffectOpacity(), TimeSpan.FromMilliseconds( animationDuration / 2 ) );
                opacityAnimation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseOut };
                Storyboard.SetTarget( opacityAnimation, _ellipse );
                Storyboard.SetTargetProperty( opacityAnimation, new PropertyPath( Ellipse.OpacityProperty ) );
                storyboard.Children.Add( opacityAnimation );

                DoubleAnimation widthAnimation = new DoubleAnimation( smallSize, finalSize, TimeSpan.FromMilliseconds( animationDuration ) );
                widthAnimation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseOut };
                Storyboard.SetTarget( widthAnimation, _ellipse );
                Storyboard.SetTargetProperty( widthAnimation, new PropertyPath( Ellipse.WidthProperty ) );
                storyboard.Children.Add( widthAnimation );

                DoubleAnimation heightAnimation = new DoubleAnimation( smallSize, finalSize, TimeSpan.FromMilliseconds( animationDuration ) );
                heightAnimation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseOut };
                Storyboard.SetTarget( heightAnimation, _ellipse );
                Storyboard.SetTargetProperty( heightAnimation, new PropertyPath( Ellipse.HeightProperty ) );
                storyboard.Children.Add( heightAnimation );

                // Starts centred on the pointer and ends centred on the item; with width 200 and
                // finalSize 280, Left goes from pos.X − 20 to 100 − 140 = −40.
                DoubleAnimation leftAnimation = new DoubleAnimation( pos.X - smallSize / 2, this.ActualWidth / 2 - finalSize / 2, TimeSpan.FromMilliseconds( animationDuration ) );
                leftAnimation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseOut };
                Storyboard.SetTarget( leftAnimation, _ellipse );
                Storyboard.SetTargetProperty( leftAnimation, new PropertyPath( Canvas.LeftProperty ) );
                storyboard.Children.Add( leftAnimation );

                // Same centring vertically; for height 40, Top ends at 20 − 140 = −120.
                DoubleAnimation topAnimation = new DoubleAnimation( pos.Y - smallSize / 2, this.ActualHeight / 2 - finalSize / 2, TimeSpan.FromMilliseconds( animationDuration ) );
                topAnimation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseOut };
                Storyboard.SetTarget( topAnimation, _ellipse );
                Storyboard.SetTargetProperty( topAnimation, new PropertyPath( Canvas.TopProperty ) );
                storyboard.Children.Add( topAnimation );

                // Zero-duration calls (load, setting changes) skip the parent notifications, the
                // animating flag and the completion handler.
                if( animationDuration > 0 )
                {
                    var parentComboBox = GetParentMaterialComboBox();
                    if( parentComboBox != null )
                    {
                        // Before flagging itself, the item calls the parent to turn off
                        // focusability on the other items and remove their ellipses; completion
                        // turns focusability back on.
                        parentComboBox.SetOtherItemsFocusable( false, this );
                        parentComboBox.RemoveEllipseOnOtherItems( this );
                    }

                    _isAnimating = true;
                    storyboard.Completed += new EventHandler( EllipseAnimation_Completed );
                }

                storyboard.Begin( this );
            }

            // Runs even when there is no ellipse part, so the foreground still changes to the
            // material brush.
            SetForeground( GetMaterialForeground(), animationDuration );
        }

        /// <summary>
        /// The fade only runs when the ellipse is visible; the foreground goes back to the captured
        /// default over the same 250 ms.
        /// </summary>
        private void RemoveEllipseAnimation()
        {
            if( _ellipse != null && _ellipse.Opacity > 0 )
            {
                var storyboard = new Storyboard();

                DoubleAnimation opacityAnimation = new DoubleAnimation( 0, TimeSpan.FromMilliseconds( 250 ) );
                Storyboard.SetTarget( opacityAnimation, _ellipse );
                Storyboard.SetTargetProperty( opacityAnimation, new PropertyPath( Ellipse.OpacityProperty ) );
                storyboard.Children.Add( opacityAnimation );

                storyboard.Begin( this );
            }

            SetForeground( _defaultForeground, 250 );
        }

        /// <summary>
        /// Resolution order: the item's own non-null value, then the parent MaterialComboBox's
        /// setting, else false when the item has no such parent.
        /// </summary>
        private bool GetIsInkEffectActive()
        {
            if( IsInkEffectActive.HasValue && ( IsInkEffectActive != null ) && IsInkEffectActive.HasValue )
            {
                return IsInkEffectActive.Value;
            }

            var materialComboBox = GetParentMaterialComboBox();
            return ( materialComboBox != null && materialComboBox.IsInkEffectActive );
        }

        private Brush GetInkEffectBrush()
        {
            if( InkEffectBrush != null )
            {
                return InkEffectBrush;
            }

            MaterialComboBox materialComboBox = GetParentMaterialComboBox();
            if( materialComboBox != null )
            {
                return materialComboBox.InkEffectBrush;
            }

            return null;
        }

        /// <summary>
        /// Resolution order: item value, parent combo box value, then a fixed 0.5 when no
        /// MaterialComboBox owns the item.
        /// </summary>
        private double GetInkEffectOpacity()
        {
            if( InkEffectOpacity != null && InkEffectOpacity.HasValue && ( InkEffectOpacity != null ) && InkEffectOpacity.HasValue )
            {
                return InkEffectOpacity.Value;
            }

            MaterialComboBox materialComboBox = GetParentMaterialComboBox();
            if( materialComboBox != null )
            {
                return materialComboBox.InkEffectOpacity;
            }

            return 0.5;
        }

        /// <summary>
        /// A null result sends SetForeground to its SetCurrentValue branch, which sets Foreground
        /// to null.
        /// </summary>
        private Brush GetMaterialForeground()
        {
            if( MaterialForeground != null )
            {
                return MaterialForeground;
            }

            MaterialComboBox materialComboBox = GetParentMaterialComboBox();
            if( materialComboBox != null )
            {
                return materialComboBox.MaterialForeground;
            }

            return null;
        }

        private void UpdateForeground()
        {
            SetForeground( IsSelected ? GetMaterialForeground() : _defaultForeground, 0 );
        }

        /// <summary>
        /// Colour is animated only when both the current and target brushes are SolidColorBrush;
        /// any other pairing is swapped in directly without animation.
        /// </summary>
        private void SetForeground( Brush newForeground, double animationDuration )
        {
            // Captured lazily, so the first foreground seen by this method becomes the default
            // that RemoveEllipseAnimation returns to.
            if( _defaultForeground == null )
            {
                _defaultForeground = this.Foreground;
            }

            if( newForeground is SolidColorBrush && this.Foreground is SolidColorBrush ) //if there is an animation
            {
                // A new brush is local to this item and not frozen, so its Color can be animated
                // without touching the brush it came from.
                this.Foreground = new SolidColorBrush( ( ( SolidColorBrush )this.Foreground ).Color );

                SolidColorBrush targetBrush = newForeground as SolidColorBrush;

                Storyboard storyboard = new Storyboard();
                ColorAnimation colorAnimation = new ColorAnimation(
                    ( ( SolidColorBrush )this.Foreground ).Color,
                    targetBrush.Color,
                    TimeSpan.FromMilliseconds( animationDuration ) );
                Storyboard.SetTarget( colorAnimation, this );
                // The path resolves to Foreground.Color, animating the colour of the brush
                // assigned just above.
                Storyboard.SetTargetProperty( colorAnimation, new PropertyPath( "(0).(1)", Control.ForegroundProperty, SolidColorBrush.ColorProperty ) );
                storyboard.Children.Add( colorAnimation );

                storyboard.Begin( this );
            }
            else
            {
                // SetCurrentValue changes the value without replacing a binding or style setter on
                // Foreground.
                this.SetCurrentValue( Control.ForegroundProperty, newForeground );
            }
        }

        private MaterialComboBox GetParentMaterialComboBox()
        {
            // Returns null when the item is not a container of a MaterialComboBox, and every
            // caller handles that by using its own fallbacks.
            return ItemsControl.ItemsControlFromItemContainer( this ) as MaterialComboBox;
        }

        /// <summary>
        /// A selected item that is loaded again shows its ink at once, without an animation;
        /// otherwise only the foreground is brought up to date.
        /// </summary>
        private void MaterialComboBoxItem_Loaded( object sender, RoutedEventArgs e )
        {
            if( IsSelected && CanStartEllipseAnimation() )
            {
                StartEllipseAnimation( 0 );
            }
            else
            {
                UpdateForeground();
            }
        }

        private void MaterialComboBoxItem_Unloaded( object sender, RoutedEventArgs e )
        {
            RemoveEllipse();
        }

        /// <summary>
        /// Clears the flag before replaying input, so CanStartEllipseAnimation and the parent see
        /// the item as idle once the pending fields are cleared.
        /// </summary>
        private void EllipseAnimation_Completed( object sender, EventArgs e )
        {
            _isAnimating = false;

            var parentComboBox = GetParentMaterialComboBox();
            if( parentComboBox != null )
            {
                parentComboBox.SetOtherItemsFocusable( true, this );
            }

            // Calls the base handler directly rather than this class's override, so the replayed
            // mouse-up is not deferred again.
            if( _mouseUpEventArgs != null )
            {
                base.OnMouseLeftButtonUp( _mouseUpEventArgs );
                _mouseUpEventArgs = null;
            }

            // Raises the stored KeyDown again; each pending field is cleared right after its
            // replay so the next ripple can start.
            if( _keyEventArgs != null )
            {
                this.RaiseEvent( _keyEventArgs );
                _keyEventArgs = null;
            }
        }

        #endregion

        #region IMaterialBrushes

        public MaterialAccentEnum MaterialAccent
        {
            get { return ( MaterialAccentEnum )GetValue( MaterialAccentProperty ); }
            set { SetValue( MaterialAccentProperty, value ); }
        }

        public static readonly DependencyProperty MaterialAccentProperty = MaterialButton.
            MaterialAccentProperty.
            AddOwner(
                typeof( MaterialComboBoxItem ),
                new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );

        private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBoxItem ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
        }

        /// <summary>
        /// Any change to MaterialAccent on an item throws; the default value set at registration
        /// does not raise this callback.
        /// </summary>
        protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
        {
            throw new InvalidOperationException( "MaterialAccent property is not used in MaterialComboBoxItem. Use InkEffectBrush property instead." );
        }

        public Brush MaterialAccentBrush
        {
            get { return ( Brush )GetValue( MaterialAccentBrushProperty ); }
            set { SetValue( MaterialAccentBrushProperty, value ); }
        }

        public static readonly DependencyProperty MaterialAccentBrushProperty = MaterialButton.
            MaterialAccentBrushProperty.
            AddOwner(
                typeof( MaterialComboBoxItem ),
                new UIPropertyMetadata( null, OnMaterialAccentBrushChanged ) );

        private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBoxItem ).OnMaterialAccentBrushChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
        }

        /// <summary>
        /// Setting MaterialAccentBrush on an item likewise throws; the ink colour comes from
        /// InkEffectBrush.
        /// </summary>
        protected virtual void OnMaterialAccentBrushChanged( Brush oldValue, Brush newValue )
        {
            throw new InvalidOperationException( "MaterialAccentBrush property is not used in MaterialComboBoxItem. Use InkEffectBrush property instead." );
        }

        public Brush MaterialForeground
        {
            get { return ( Brush )GetValue( MaterialForegroundProperty ); }
            set { SetValue( MaterialForegroundProperty, value ); }
        }

        public static readonly DependencyProperty MaterialForegroundProperty = MaterialButton.
            MaterialForegroundProperty.
            AddOwner(
                typeof( MaterialComboBoxItem ),
                new UIPropertyMetadata( null, OnMaterialForegroundChanged ) );

        private static void OnMaterialForegroundChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBoxItem ).OnMaterialForegroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
        }

        /// <summary>
        /// Changes are not applied here; the new brush is read the next time a ripple starts or the
        /// foreground is updated.
        /// </summary>
        protected virtual void OnMaterialForegroundChanged( Brush oldValue, Brush newValue )
        {
        }

        #endregion
    }
}
