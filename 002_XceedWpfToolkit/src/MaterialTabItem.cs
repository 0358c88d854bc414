/*
 * Turns a tab item into one that draws a growing, fading ellipse "ink" ripple in its header when
 * pressed, and that swaps its Foreground while pressed and while selected. Pressing the header
 * grid captures the mouse and, when the effect is active, adds an ellipse at the pointer to the
 * ink canvas and scales it up. Releasing fades every ellipse on the canvas to zero opacity and
 * removes each one when its fade completes. Ink brush, ink opacity, activation, selected
 * foreground and material foreground each come from the item's own property first and otherwise
 * from the parent MaterialTabControl. Accent changes cascade: MaterialAccent sets
 * MaterialAccentBrush, which in turn sets MaterialForeground.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
    [TemplatePart(Name = PART_InkCanvas, Type = typeof(Canvas))]
    [TemplatePart(Name = PART_HeaderGrid, Type = typeof(Grid))]
    public class MaterialTabItem : TabItem, IMaterialBrushes
    {
        #region Members

        /// <summary>
        /// Canvas taken from the template; when it is missing, no ellipse is ever added or removed.
        /// </summary>
        private Canvas _inkCanvas;
        /// <summary>
        /// Header grid whose left-button events drive the ripple; its handlers are moved to the new
        /// grid each time the template is applied.
        /// </summary>
        private Grid _headerGrid;
        /// <summary>
        /// Foreground captured before the control first overrides it, and written back by
        /// OnUnselected; stays null until SetForeground is asked to save it.
        /// </summary>
        private Brush _defaultForeground;

        /// <summary>
        /// Shared by the grow and the fade storyboards, so a full press-and-release ripple lasts
        /// about 700 ms.
        /// </summary>
        private const double AnimationDurationInMS = 350;
        private const string PART_InkCanvas = "PART_InkCanvas";
        private const string PART_HeaderGrid = "PART_HeaderGrid";

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(MaterialTabItem), new UIPropertyMetadata(default(CornerRadius)));

        public static readonly DependencyProperty InkEffectBrushProperty =
            MaterialButton.InkEffectBrushProperty.AddOwner(typeof(MaterialTabItem), new UIPropertyMetadata(null));

        /// <summary>
        /// Defaults to null here so that GetInkEffectOpacity falls back to the parent control.
        /// </summary>
        public static readonly DependencyProperty InkEffectOpacityProperty =
            MaterialListBoxItem.InkEffectOpacityProperty.AddOwner(typeof(MaterialTabItem), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsInkEffectActiveProperty =
            MaterialListBoxItem.IsInkEffectActiveProperty.AddOwner(typeof(MaterialTabItem), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedForegroundProperty =
            DependencyProperty.Register("SelectedForeground", typeof(Brush), typeof(MaterialTabItem), new UIPropertyMetadata(null, OnSelectedForegroundChanged));

        /// <summary>
        /// Default accent comes from DefaultMaterialBrushes; any change recomputes
        /// MaterialAccentBrush.
        /// </summary>
        public static readonly DependencyProperty MaterialAccentProperty = MaterialButton.MaterialAccentProperty.AddOwner(typeof(MaterialTabItem), new UIPropertyMetadata(DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged));
        public static readonly DependencyProperty MaterialAccentBrushProperty = MaterialButton.MaterialAccentBrushProperty.AddOwner(typeof(MaterialTabItem), new UIPropertyMetadata(null, OnMaterialAccentBrushChanged));
        public static readonly DependencyProperty MaterialForegroundProperty = MaterialButton.MaterialForegroundProperty.AddOwner(typeof(MaterialTabItem), new UIPropertyMetadata(null, OnMaterialForegroundChanged));

        #endregion

        #region Constructors

        static MaterialTabItem()
        {
            // Makes the control look up a default style keyed on MaterialTabItem rather than on
            // TabItem.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MaterialTabItem), new FrameworkPropertyMetadata(typeof(MaterialTabItem)));
        }

        public MaterialTabItem()
        {
            Licenser.VerifyLicense();
        }

        #endregion

        #region Properties

        public CornerRadius CornerRadius
        {
            get { return ( CornerRadius )GetValue( CornerRadiusProperty ); }
            set { SetValue( CornerRadiusProperty, value ); }
        }

        public Brush InkEffectBrush
        {
            get { return ( Brush )GetValue( InkEffectBrushProperty ); }
            set { SetValue( InkEffectBrushProperty, value ); }
        }

        public double? InkEffectOpacity
        {
            get { return ( double? )GetValue( InkEffectOpacityProperty ); }
            set { SetValue( InkEffectOpacityProperty, value ); }
        }

        public bool? IsInkEffectActive
        {
            get { return ( bool? )GetValue( IsInkEffectActiveProperty ); }
            set { SetValue( IsInkEffectActiveProperty, value ); }
        }

        public Brush SelectedForeground
        {
            get { return ( Brush )GetValue( SelectedForegroundProperty ); }
            set { SetValue( SelectedForegroundProperty, value ); }
        }

        #endregion

        #region Event handlers

        private static void OnSelectedForegroundChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialTabItem ).OnSelectedForegroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
        }

        /// <summary>
        /// Only a selected item shows the selected foreground; before the item is loaded, the
        /// current Foreground is saved as the default so that OnUnselected can later restore it.
        /// </summary>
        protected virtual void OnSelectedForegroundChanged( Brush oldValue, Brush newValue )
        {
            if ( IsSelected )
                SetForeground( GetSelectedForeground(), !IsLoaded );
        }

        #endregion

        #region Control overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _inkCanvas = Template.FindName( PART_InkCanvas, this ) as Canvas;

            // Detaches from the previous grid first, so a reapplied template leaves no handlers on
            // a discarded grid and no double subscriptions.
            if ( _headerGrid != null )
            {
                _headerGrid.MouseLeftButtonDown -= new MouseButtonEventHandler( Header_MouseLeftButtonDown );
                _headerGrid.MouseLeftButtonUp -= new MouseButtonEventHandler( Header_MouseLeftButtonUp );
            }

            _headerGrid = Template.FindName( PART_HeaderGrid, this ) as Grid;

            if ( _headerGrid != null )
            {
                _headerGrid.MouseLeftButtonDown += new MouseButtonEventHandler( Header_MouseLeftButtonDown );
                _headerGrid.MouseLeftButtonUp += new MouseButtonEventHandler( Header_MouseLeftButtonUp );
            }

            // Saves the default only while none has been saved yet; for example, an unselected
            // item's first template pass keeps its Foreground and records it as the default.
            SetForeground( IsSelected ? GetSelectedForeground() : Foreground, _defaultForeground == null );
        }

        /// <summary>
        /// Presses whose source is the tab item itself are ignored here, and presses from inner
        /// elements reach the base handler only when the item is already selected, so an unselected
        /// tab becomes selected on button up instead.
        /// </summary>
        protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e )
        {
            // Cancel the process when the click comes from the MaterialTabItem
            if ( e.Source == this )
                return;

            if ( IsSelected )
                base.OnMouseLeftButtonDown( e );
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Selects the item on release when the release comes from the item itself or when the
            // item is not yet selected; the base handler runs in every case.
            if ( e.Source == this || IsSelected == false )
                IsSelected = true;

            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnUnselected( RoutedEventArgs e )
        {
            base.OnUnselected( e );

            // Before the item is loaded, the foreground is left as it is.
            if ( IsLoaded )
                SetForeground( _defaultForeground, false );
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new Core.UIAutomation.TabItemAutomationPeer( this );
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// SetCurrentValue changes the effective Foreground without replacing its value source, so
        /// styles and bindings on Foreground stay in place.
        /// </summary>
        internal void SetForeground( Brush newValue, bool saveDefaultForeground )
        {
            if ( saveDefaultForeground )
                _defaultForeground = Foreground;

            SetCurrentValue( ForegroundProperty, newValue );
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The item's own value wins whenever it has one; otherwise the parent's value is used, and
        /// the result is false when there is no MaterialTabControl parent.
        /// </summary>
        private bool GetIsInkEffectActive()
        {
            if ( IsInkEffectActive.HasValue )
            {
                if ( IsInkEffectActive.HasValue )
                    return IsInkEffectActive.Value;
            }
            var parent = GetParentMaterialTabControl();

            return parent != null && parent.IsInkEffectActive;
        }

        /// <summary>
        /// Returns null when neither the item nor a parent supplies a brush.
        /// </summary>
        private Brush GetInkEffectBrush()
        {
            if ( InkEffectBrush != null )
                return InkEffectBrush;

            var parent = GetParentMaterialTabControl();
            if ( parent != null )
                return parent.InkEffectBrush;

            return null;
        }

        /// <summary>
        /// Falls back to 1, fully opaque, when neither the item nor a parent supplies a value.
        /// </summary>
        private double GetInkEffectOpacity()
        {
            if ( InkEffectOpacity.HasValue )
            {
                if ( InkEffectOpacity.HasValue )
                    return InkEffectOpacity.Value;
            }

            var parent = GetParentMaterialTabControl();
            if ( parent != null )
                return parent.InkEffectOpacity;

            return 1;
        }

        /// <summary>
        /// Can return null, in which case SetForeground sets Foreground to null.
        /// </summary>
        private Brush GetSelectedForeground()
        {
            if ( SelectedForeground != null )
                return SelectedForeground;

            var parent = GetParentMaterialTabControl();
            if ( parent != null )
                return parent.SelectedForeground;

            return null;
        }

        private Brush GetMaterialForeground()
        {
            if ( MaterialForeground != null )
                return MaterialForeground;

            var parent = GetParentMaterialTabControl();
            if ( parent != null )
                return parent.MaterialForeground;

            return null;
        }

        /// <summary>
        /// While pressed, Foreground becomes the material foreground; the default is saved only for
        /// an unselected item, so a selected item keeps its earlier saved default. The ellipse then
        /// grows from 40% to full size over 350 ms around its center.
        /// </summary>
        private void StartInkAnimation( Point mousePos )
        {
            if ( _inkCanvas == null )
                return;

            SetForeground( GetMaterialForeground(), !IsSelected );

            var ellipse = CreateEllipse( GetInkEffectBrush(), GetInkEffectOpacity(), mousePos );
            _inkCanvas.Children.Add( ellipse );

            var storyboard = new Storyboard();

            var scaleXAnimation = new DoubleAnimation( 0.4, 1, TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
            Storyboard.SetTarget( scaleXAnimation, ellipse );
            // "(0).(1)" walks RenderTransform and then ScaleX on the ScaleTransform that
            // CreateEllipse installs, so that transform must be present before Begin.
            Storyboard.SetTargetProperty( scaleXAnimation, new PropertyPath( "(0).(1)", UIElement.RenderTransformProperty, ScaleTransform.ScaleXProperty ) );
            storyboard.Children.Add( scaleXAnimation );

            var scaleYAnimation = new DoubleAnimation( 0.4, 1, TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
            Storyboard.SetTarget( scaleYAnimation, ellipse );
            Storyboard.SetTargetProperty( scaleYAnimation, new PropertyPath( "(0).(1)", UIElement.RenderTransformProperty, ScaleTransform.ScaleYProperty ) );
            storyboard.Children.Add( scaleYAnimation );

            storyboard.Begin( this );
        }


        /// <summary>
        /// Switches to the selected foreground without saving a default, then fades the ellipse's
        /// opacity to 0 with a quadratic ease-out.
        /// </summary>
        private void EndInkAnimation( Ellipse ellipse )
        {
            SetForeground( GetSelectedForeground(), false );

            var storyboard = new Storyboard();


            var fadeOutAnimation = new DoubleAnimation( 0, TimeSpan.FromMilliseconds( AnimationDurationInMS ) ) { EasingFunction = new PowerEase { Power = 2, EasingMode = EasingMode.EaseOut } };
            Storyboard.SetTarget( fadeOutAnimation, ellipse );
            Storyboard.SetTargetProperty( fadeOutAnimation, new PropertyPath( UIElement.OpacityProperty ) );
            storyboard.Children.Add( fadeOutAnimation );

            // The lambda captures this particular ellipse, so each storyboard removes only its own
            // ellipse.
            storyboard.Completed += ( o, e ) => EndInkAnimation_Completed( ellipse );

            storyboard.Begin( this );
        }


        /// <summary>
        /// Sizes the ellipse from the press position relative to the item's size. Example: with
        /// width 100 and a press at x = 50, the ratio is 0.5, the multiplier is 2, the width is 200
        /// and the left edge is -50. A press at x = 0 gives a ratio of 0, a multiplier of 3, a
        /// width of 300 and a left edge of -150.
        /// </summary>
        private Ellipse CreateEllipse( Brush background, double opacity, Point center )
        {
            var ratioX = center.X / ActualWidth;
            var ratioY = center.Y / ActualHeight;

            var ellipse = new Ellipse
            {
                Fill = background,
                Opacity = opacity,
                Width = GetEllipseMultiplier( ratioX ) * ActualWidth,
                Height = GetEllipseMultiplier( ratioY ) * ActualHeight
            };

            Canvas.SetLeft( ellipse, center.X - ellipse.Width / 2 );
            Canvas.SetTop( ellipse, center.Y - ellipse.Height / 2 );

            // Scaling about the ellipse's center keeps the ripple centered on the press point
            // while it grows.
            ellipse.RenderTransformOrigin = new Point( 0.5, 0.5 );
            ellipse.RenderTransform = new ScaleTransform();

            // Tag starts false; EndInkAnimations sets it to true once the fade has started.
            ellipse.Tag = false;

            return ellipse;
        }

        /// <summary>
        /// A parabola equal to 3 at ratios 0 and 1, with its minimum of 2 at 0.5; for ratio 0.25 it
        /// gives 0.25 - 1 + 3 = 2.25. The radius is therefore always at least the item's full size,
        /// so the ellipse reaches every edge wherever the press lands.
        /// </summary>
        private double GetEllipseMultiplier( double ratio )
        {
            return 4 * ratio * ratio - 4 * ratio + 3;
        }

        /// <summary>
        /// Does nothing when the effect is inactive or no canvas exists. It loops over a copied
        /// array of the canvas children, so removals made by completed fades do not affect the
        /// loop. Every ellipse on the canvas, including one already fading, gets a new fade.
        /// </summary>
        private void EndInkAnimations()
        {
            if ( GetIsInkEffectActive() && _inkCanvas != null )
            {
                var children = new UIElement[ _inkCanvas.Children.Count ];
                _inkCanvas.Children.CopyTo( children, 0 );

                for ( var i = 0; i < children.Length; i++ )
                {
                    if ( children[ i ] is Ellipse )
                    {
                        var ellipse = ( Ellipse )children[ i ];
                        ellipse.Tag = true;
                        EndInkAnimation( ellipse );
                    }
                }
            }
        }

        private MaterialTabControl GetParentMaterialTabControl()
        {
            // Resolves the ItemsControl that generated this container; the result is null when the
            // item is not hosted in a MaterialTabControl.
            return ItemsControl.ItemsControlFromItemContainer( this ) as MaterialTabControl;
        }

        #endregion

        #region Event handlers

        private void Header_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            // Capturing the mouse keeps the button-up event on the header even if the pointer
            // leaves it, so the ripple still gets faded.
            if ( _headerGrid != null )
                _headerGrid.CaptureMouse();

            if ( GetIsInkEffectActive() )
            {
                var mousePos = Mouse.GetPosition( this );
                StartInkAnimation( mousePos );
            }
        }

        private void Header_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            if ( _headerGrid != null )
                _headerGrid.ReleaseMouseCapture();

            EndInkAnimations();
        }

        private void EndInkAnimation_Completed( Ellipse ellipse )
        {
            if ( _inkCanvas != null )
                _inkCanvas.Children.Remove( ellipse );
        }

        #endregion

        #region IMaterialControl Properties

        public MaterialAccentEnum MaterialAccent
        {
            get { return ( MaterialAccentEnum )GetValue( MaterialAccentProperty ); }
            set { SetValue( MaterialAccentProperty, value ); }
        }

        private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialTabItem ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
        }

        protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
        {
            // Setting the accent brush triggers OnMaterialAccentBrushChanged, which then derives
            // MaterialForeground.
            SetCurrentValue( MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
        }

        public Brush MaterialAccentBrush
        {
            get { return ( Brush )GetValue( MaterialAccentBrushProperty ); }
            set { SetValue( MaterialAccentBrushProperty, value ); }
        }

        private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialTabItem ).OnMaterialAccentBrushChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
        }

        protected virtual void OnMaterialAccentBrushChanged( Brush oldValue, Brush newValue )
        {
            // Recomputes MaterialForeground from the new accent brush; GetMaterialForeground uses
            // it during a press.
            SetCurrentValue( MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );
        }

        public Brush MaterialForeground
        {
            get { return ( Brush )GetValue( MaterialForegroundProperty ); }
            set { SetValue( MaterialForegroundProperty, value ); }
        }

        private static void OnMaterialForegroundChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialTabItem ).OnMaterialForegroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
        }

        /// <summary>
        /// Does nothing by default; an override can react to a new material foreground.
        /// </summary>
        protected virtual void OnMaterialForegroundChanged( Brush oldValue, Brush newValue )
        {
        }

        #endregion
    }
}
