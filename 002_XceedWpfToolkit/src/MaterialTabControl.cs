/*
 * A TabControl that wraps its items in MaterialTabItem containers and draws an "ink bar" Border
 * marking the selected tab. OnApplyTemplate finds the ink bar, content host and scroll viewer. The
 * bar is then placed without animation after the template is applied and again on load. After
 * that, each selection change while loaded either places the bar directly or animates it from the
 * previously selected tab, and can slide the content host in from the side. Every position and
 * size comes from adding up the ActualWidth (tabs on top or bottom) or ActualHeight (tabs left or
 * right) of the tab containers. The accent settings cascade: MaterialAccent sets
 * MaterialAccentBrush, which sets MaterialForeground.
 */
namespace Xceed.Wpf.Toolkit
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    using Xceed.Wpf.Toolkit.Core.UIAutomation;
    using Xceed.Wpf.Toolkit.MaterialControls;

    [TemplatePart(Name = PART_InkBar, Type = typeof(Border))]
    [TemplatePart(Name = PART_ContentHost, Type = typeof(Grid))]
    [TemplatePart(Name = PART_ScrollViewer, Type = typeof(ScrollViewer))]
    public class MaterialTabControl: TabControl, IMaterialBrushes
    {
        #region private/internal members
        /// <summary>
        /// Each template part is null when the template lacks an element of that name and type; the
        /// ink-bar and content code then skip their work.
        /// </summary>
        private Border _inkBar;
        private Grid _contentHost;
        private ScrollViewer _scrollViewer;

        /// <summary>
        /// Length of the second, eased phase of the ink-bar animation; the first phase uses a fixed
        /// 100 ms.
        /// </summary>
        private const double AnimationDurationInMS = 200;
        private const string PART_InkBar = "PART_InkBar";
        private const string PART_ContentHost = "PART_ContentHost";
        private const string PART_ScrollViewer = "PART_ScrollViewer";
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Nothing in this class reads the value; it has no change callback.
        /// </summary>
        public static readonly DependencyProperty InkBarBrushProperty
            = DependencyProperty.Register( "InkBarBrush", typeof( Brush ), typeof( MaterialTabControl ), new UIPropertyMetadata( null ) );

        /// <summary>
        /// AddOwner reuses MaterialButton's identifier, so setters and bindings written against
        /// that property apply here too; the metadata only sets this type's default.
        /// </summary>
        public static readonly DependencyProperty InkEffectBrushProperty
            = MaterialButton.InkEffectBrushProperty.AddOwner(
                typeof( MaterialTabControl ), new UIPropertyMetadata( null ) );

        public static readonly DependencyProperty InkEffectOpacityProperty
            = MaterialButton.InkEffectOpacityProperty.AddOwner( typeof( MaterialTabControl ), new UIPropertyMetadata( 1d ) );

        /// <summary>
        /// Nothing in this class reads it, unlike IsSlidingAnimationActive, which gates the content
        /// slide in OnSelectionChanged.
        /// </summary>
        public static readonly DependencyProperty IsInkBarActiveProperty
            = DependencyProperty.Register( "IsInkBarActive", typeof( bool ), typeof( MaterialTabControl ), new UIPropertyMetadata( true ) );

        public static readonly DependencyProperty IsInkEffectActiveProperty
            = MaterialButton.IsInkEffectActiveProperty.AddOwner(
                typeof( MaterialTabControl ), new UIPropertyMetadata( true ) );

        public static readonly DependencyProperty IsSlidingAnimationActiveProperty
            = DependencyProperty.Register( "IsSlidingAnimationActive", typeof( bool ), typeof( MaterialTabControl ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// NextItem and PreviousItem are written only by AnimateSelectedContent, which puts the tab
        /// just left in one of them and clears the other.
        /// </summary>
        public static readonly DependencyProperty NextItemProperty =
            DependencyProperty.Register( "NextItem", typeof( MaterialTabItem ), typeof( MaterialTabControl ), new FrameworkPropertyMetadata( null ) );

        public static readonly DependencyProperty PreviousItemProperty =
            DependencyProperty.Register( "PreviousItem", typeof( MaterialTabItem ), typeof( MaterialTabControl ), new FrameworkPropertyMetadata( null ) );

        public static readonly DependencyProperty SelectedForegroundProperty
            = DependencyProperty.Register( "SelectedForeground", typeof( Brush ), typeof( MaterialTabControl ),
                new UIPropertyMetadata( null, OnSelectedForegroundChanged ) );

        public static readonly DependencyProperty MaterialAccentProperty
            = MaterialButton.MaterialAccentProperty.AddOwner(
                typeof( MaterialTabControl ), new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );

        /// <summary>
        /// The default is computed from the default accent, so brush and accent agree before any
        /// change callback has run.
        /// </summary>
        public static readonly DependencyProperty MaterialAccentBrushProperty
            = MaterialButton.MaterialAccentBrushProperty.AddOwner(
                typeof( MaterialTabControl ), new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ), OnMaterialAccentBrushChanged ) );

        public static readonly DependencyProperty MaterialForegroundProperty =
            MaterialButton.MaterialForegroundProperty.AddOwner(
                typeof( MaterialTabControl ), new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

        #endregion //Dependency Properties

        static MaterialTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialTabControl ), new FrameworkPropertyMetadata( typeof( MaterialTabControl ) ) );
        }

        public MaterialTabControl()
        {
            Licenser.VerifyLicense();

            Loaded += MaterialTabControl_Loaded;

            // Both commands scroll the tab strip one line; CanExecute stays false until the
            // template supplies a ScrollViewer.
            this.CommandBindings.Add( new CommandBinding( MaterialTabControlCommands.ClickPrevious,
                ExecuteClickPrevious, CanExecuteClickPrevious ) );
            this.CommandBindings.Add( new CommandBinding( MaterialTabControlCommands.ClickNext,
                ExecuteClickNext, CanExecuteClickNext ) );
        }

        #region Public Properties

        public Brush InkBarBrush
        {
            get
            {
                return (Brush)GetValue( InkBarBrushProperty );
            }
            set
            {
                SetValue( InkBarBrushProperty, value );
            }
        }

        public Brush InkEffectBrush
        {
            get
            {
                return (Brush)GetValue( InkEffectBrushProperty );
            }
            set
            {
                SetValue( InkEffectBrushProperty, value );
            }
        }

        public double InkEffectOpacity
        {
            get
            {
                return (double)GetValue( InkEffectOpacityProperty );
            }
            set
            {
                SetValue( InkEffectOpacityProperty, value );
            }
        }

        public bool IsInkBarActive
        {
            get
            {
                return (bool)GetValue( IsInkBarActiveProperty );
            }
            set
            {
                SetValue( IsInkBarActiveProperty, value );
            }
        }

        public bool IsInkEffectActive
        {
            get
            {
                return (bool)GetValue( IsInkEffectActiveProperty );
            }
            set
            {
                SetValue( IsInkEffectActiveProperty, value );
            }
        }

        public bool IsSlidingAnimationActive
        {
            get
            {
                return (bool)GetValue( IsSlidingAnimationActiveProperty );
            }
            set
            {
                SetValue( IsSlidingAnimationActiveProperty, value );
            }
        }

        public MaterialTabItem NextItem
        {
            get
            {
                return (MaterialTabItem)GetValue( NextItemProperty );
            }
            private set
            {
                SetValue( NextItemProperty, value );
            }
        }

        public MaterialTabItem PreviousItem
        {
            get
            {
                return (MaterialTabItem)GetValue( PreviousItemProperty );
            }
            private set
            {
                SetValue( PreviousItemProperty, value );
            }
        }

        public Brush SelectedForeground
        {
            get
            {
                return (Brush)GetValue( SelectedForegroundProperty );
            }
            set
            {
                SetValue( SelectedForegroundProperty, value );
            }
        }

        private static void OnSelectedForegroundChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialTabControl ).OnSelectedForegroundChanged( (Brush)e.OldValue, (Brush)e.NewValue );
        }

        /// <summary>
        /// A selected tab with its own SelectedForeground keeps it; only tabs whose own value is
        /// null follow the control's brush.
        /// </summary>
        protected virtual void OnSelectedForegroundChanged( Brush oldValue, Brush newValue )
        {
            if( SelectedItem != null )
            {
                var tabItem = SelectedItem as MaterialTabItem;
                if( tabItem != null && tabItem.SelectedForeground == null )
                {
                    tabItem.SetForeground( newValue, !tabItem.IsLoaded );
                }
            }
        }

        #endregion //Public Properties

        #region Overrides

        /// <summary>
        /// Runs on every template application, so the parts are looked up again and the bar is
        /// repositioned against the new template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _inkBar = Template.FindName( PART_InkBar, this ) as Border;
            _contentHost = Template.FindName( PART_ContentHost, this ) as Grid;
            _scrollViewer = Template.FindName( PART_ScrollViewer, this ) as ScrollViewer;

            // Input priority is below Render and Loaded, so this runs after queued layout work,
            // when the tab containers have measured sizes.
            Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Input, new Action( () =>
                {
                    InitializeInkBar();
                } ) );
        }

        /// <summary>
        /// Picks between placing and animating the bar, using the first removed item as the tab
        /// that was left.
        /// </summary>
        protected override void OnSelectionChanged( SelectionChangedEventArgs e )
        {
            base.OnSelectionChanged( e );

            // Before loading, sizes are not measured yet; the Loaded handler places the bar
            // instead.
            if( !IsLoaded )
                return;

            // Stays -1 on the first selection, or when the removed item is no longer in Items; the
            // bar is then placed without animation.
            int lastSelectedIndex = -1;

            if( e.RemovedItems != null && e.RemovedItems.Count > 0 )
            {
                lastSelectedIndex = Items.IndexOf( e.RemovedItems[ 0 ] );
            }

            if( lastSelectedIndex == -1 )
            {
                InitializeInkBar();
            }
            else
            {
                AnimateInkBar( lastSelectedIndex );
            }

            if( IsSlidingAnimationActive )
            {
                // Runs for a removed item too, and returns early itself when the index is -1.
                AnimateSelectedContent( lastSelectedIndex );
            }
        }

        /// <summary>
        /// Items that are not MaterialTabItem get one of these as container, so ContainerFromItem
        /// yields MaterialTabItem for any realized item.
        /// </summary>
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new MaterialTabItem();
        }

        protected override bool IsItemItsOwnContainerOverride( object item )
        {
            return item is MaterialTabItem;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Xceed.Wpf.Toolkit.Core.UIAutomation.TabControlAutomationPeer( this );
        }
        #endregion //Overrides

        #region Private Methods

        /// <summary>
        /// Two phases. During the first 100 ms the bar stretches over the tabs between the old and
        /// new selection. Example with every tab 100 wide, moving right from 1 to 3: the size is
        /// tabs 1+2 = 200, covering 100..300. Moving left from 3 to 1: the size is tabs 3+2 = 200
        /// at position 200, covering 200..400. From 100 ms, over AnimationDurationInMS, it eases to
        /// the new tab's offset and size (100, 100).
        /// </summary>
        private void AnimateInkBar( int lastSelectedIndex )
        {
            if( ( lastSelectedIndex == -1 ) || ( _inkBar == null ) )
                return;

            var isHorizontal = TabStripPlacement == Dock.Top || TabStripPlacement == Dock.Bottom;
            var storyBoard = new Storyboard();

            // Equal indexes count as right, so no position animation is added.
            bool isSlidingRight = SelectedIndex >= lastSelectedIndex;

            // A cleared selection or a selected container that is not realized yet leaves the bar
            // where it is.
            var selectedTabItem = ItemContainerGenerator.ContainerFromItem( SelectedItem ) as MaterialTabItem;
            if( selectedTabItem == null )
                return;
            double inkBarSize = GetMaterialTabLength( lastSelectedIndex, SelectedIndex, isHorizontal );

            // Adjacent tabs add half of the new tab. Example: moving right from 1 to 2 with
            // 100-wide tabs gives 100 + 50 = 150, so the bar reaches the middle of tab 2.
            if( Math.Abs( SelectedIndex - lastSelectedIndex ) == 1 )
            {
                inkBarSize += isHorizontal ? selectedTabItem.ActualWidth / 2 : selectedTabItem.ActualHeight / 2;
            }

            var sizeAnimation = new DoubleAnimation( inkBarSize, TimeSpan.FromMilliseconds( 100 ) );
            Storyboard.SetTarget( sizeAnimation, _inkBar );
            Storyboard.SetTargetProperty( sizeAnimation, new PropertyPath( isHorizontal ? WidthProperty : HeightProperty ) );
            storyBoard.Children.Add( sizeAnimation );

            // When moving right, the left or top edge of the bar stays put during the first phase
            // and only the size grows. When moving left, the edge must first jump back to cover
            // the tabs in between.
            if( !isSlidingRight )
            {
                // Offset of the end of the old tab's run. Example: from 3 to 1 this is tabs 0+1 =
                // 200, and for adjacent 2 to 1 it is 200 − 50 = 150, covering 150..300.
                double inkBarPosition = GetMaterialTabLength( 0, SelectedIndex + 1, isHorizontal );

                if( Math.Abs( SelectedIndex - lastSelectedIndex ) == 1 )
                {
                    inkBarPosition -= isHorizontal ? selectedTabItem.ActualWidth / 2 : selectedTabItem.ActualHeight / 2;
                }

                var positionAnimation = new DoubleAnimation( inkBarPosition, TimeSpan.FromMilliseconds( 100 ) );
                Storyboard.SetTarget( positionAnimation, _inkBar );
                Storyboard.SetTargetProperty( positionAnimation, new PropertyPath( isHorizontal ? Canvas.LeftProperty : Canvas.TopProperty ) );
                storyBoard.Children.Add( positionAnimation );
            }

            // Final offset is the sum of all tabs before the new selection; its 100 ms start makes
            // it follow the first phase.
            var slidingAnimation = new DoubleAnimation( GetMaterialTabLength( 0, SelectedIndex, isHorizontal ),
                                                              TimeSpan.FromMilliseconds( AnimationDurationInMS ) );

            slidingAnimation.BeginTime = TimeSpan.FromMilliseconds( 100 );
            slidingAnimation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseOut };
            Storyboard.SetTarget( slidingAnimation, _inkBar );
            Storyboard.SetTargetProperty( slidingAnimation, new PropertyPath( isHorizontal ? Canvas.LeftProperty : Canvas.TopProperty ) );
            storyBoard.Children.Add( slidingAnimation );

            var animation = new DoubleAnimation( isHorizontal ? selectedTabItem.ActualWidth : selectedTabItem.ActualHeight,
                                                        TimeSpan.FromMilliseconds( AnimationDurationInMS ) );

            animation.BeginTime = TimeSpan.FromMilliseconds( 100 );
            animation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseOut };
            Storyboard.SetTarget( animation, _inkBar );
            Storyboard.SetTargetProperty( animation, new PropertyPath( isHorizontal ? WidthProperty : HeightProperty ) );
            storyBoard.Children.Add( animation );
            // Without a FillBehavior set, the animations hold their end values after finishing.
            storyBoard.Begin( this );
        }

        /// <summary>
        /// Slides the content host in from the side of the tab just left. A move to a higher index
        /// starts it one control width (or height) to the right or below, a lower index starts it
        /// to the left or above, and it eases to 0 over 600 ms. Example: ActualWidth 400 moving
        /// right gives X from 400 to 0.
        /// </summary>
        private void AnimateSelectedContent( int lastSelectedIndex )
        {
            if( lastSelectedIndex == -1 )
                return;

            var storyBoard = new Storyboard();
            double startPoint = 0;
            // Items[lastSelectedIndex] expects the index to still be valid for the current Items.
            var lastSelectedTabItem = ItemContainerGenerator.ContainerFromItem( Items[ lastSelectedIndex ] ) as MaterialTabItem;

            if( lastSelectedTabItem == null )
                return;

            bool isHorizontal = TabStripPlacement == Dock.Top || TabStripPlacement == Dock.Bottom;

            if( SelectedIndex > lastSelectedIndex )
            {
                NextItem = null;
                PreviousItem = lastSelectedTabItem;
                startPoint = isHorizontal ? ActualWidth : ActualHeight;
            }
            else
            {
                PreviousItem = null;
                NextItem = lastSelectedTabItem;
                startPoint = isHorizontal ? -ActualWidth : -ActualHeight;
            }

            if( _contentHost != null )
            {
                var animation = new DoubleAnimation( startPoint, 0, TimeSpan.FromMilliseconds( 600 ) );
                animation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseOut };
                Storyboard.SetTarget( animation, _contentHost );
                // Resolves only when the content host's RenderTransform is a TranslateTransform; X
                // is used for tabs on top or bottom, Y for tabs on the left or right.
                Storyboard.SetTargetProperty( animation, new PropertyPath( "(0).(1)", RenderTransformProperty, isHorizontal ? TranslateTransform.XProperty : TranslateTransform.YProperty ) );
                storyBoard.Children.Add( animation );
            }

            storyBoard.Begin( this );
        }

        /// <summary>
        /// Sums container sizes over [startingIndex, endingIndex) when ascending, or over
        /// (endingIndex, startingIndex] when descending. Example: (0, 2) adds items 0 and 1, (3, 1)
        /// adds items 3 and 2, and equal indexes give 0. Every container in the range is expected
        /// to be generated.
        /// </summary>
        private double GetMaterialTabLength( int startingIndex, int endingIndex, bool isTabsTopOrBottom )
        {
            double length = 0D;
            if( endingIndex >= startingIndex )
            {
                for( int i = startingIndex; i < endingIndex; i++ )
                {
                    var currentTabItem = ItemContainerGenerator.ContainerFromItem( Items[ i ] ) as MaterialTabItem;
                    length += isTabsTopOrBottom ? currentTabItem.ActualWidth : currentTabItem.ActualHeight;
                }
            }
            else
            {
                for( int i = startingIndex; i > endingIndex; i-- )
                {
                    var currentTabItem = ItemContainerGenerator.ContainerFromItem( Items[ i ] ) as MaterialTabItem;
                    length += isTabsTopOrBottom ? currentTabItem.ActualWidth : currentTabItem.ActualHeight;
                }
            }

            return length;
        }

        /// <summary>
        /// Sets the bar's offset and size directly, with no animation. Example: tab widths 80, 120
        /// and 100 with index 2 selected give Left 200 and Width 100. Returns without a selection
        /// or bar; if the selected container is missing, the offset is still set but the size is
        /// left as is.
        /// </summary>
        private void InitializeInkBar()
        {
            if( ( SelectedItem == null ) || ( _inkBar == null ) )
                return;

            var selectedTabItem = ItemContainerGenerator.ContainerFromItem( SelectedItem ) as MaterialTabItem;
            if( TabStripPlacement == Dock.Top || TabStripPlacement == Dock.Bottom )
            {
                Canvas.SetLeft( _inkBar, GetMaterialTabLength( 0, SelectedIndex, true ) );

                if( selectedTabItem != null )
                {
                    _inkBar.Width = selectedTabItem.ActualWidth;
                }
            }
            else
            {
                Canvas.SetTop( _inkBar, GetMaterialTabLength( 0, SelectedIndex, false ) );

                if( selectedTabItem != null )
                {
                    _inkBar.Height = selectedTabItem.ActualHeight;
                }
            }
        }

        #region - Click Previous/Next -

        /// <summary>
        /// Tab strips on top or bottom scroll horizontally, and those on the left or right scroll
        /// vertically; CanExecute has already required a ScrollViewer.
        /// </summary>
        private void ExecuteClickPrevious( object sender, ExecutedRoutedEventArgs e )
        {
            if( TabStripPlacement == Dock.Top || TabStripPlacement == Dock.Bottom )
            {
                _scrollViewer.LineLeft();
                return;
            }
            _scrollViewer.LineUp();
        }

        private void CanExecuteClickPrevious( object sender, CanExecuteRoutedEventArgs e )
        {
            e.CanExecute = _scrollViewer != null;
        }

        private void ExecuteClickNext( object sender, ExecutedRoutedEventArgs e )
        {
            if( TabStripPlacement == Dock.Top || TabStripPlacement == Dock.Bottom )
            {
                _scrollViewer.LineRight();
                return;
            }
            _scrollViewer.LineDown();
        }

        private void CanExecuteClickNext( object sender, CanExecuteRoutedEventArgs e )
        {
            e.CanExecute = _scrollViewer != null;
        }

        #endregion //Click Previous/Next

        private void MaterialTabControl_Loaded( object sender, System.Windows.RoutedEventArgs e )
        {
            InitializeInkBar();
        }

        #endregion //Private Methods

        public MaterialAccentEnum MaterialAccent
        {
            get => (MaterialAccentEnum)GetValue( MaterialAccentProperty );
            set => SetValue( MaterialAccentProperty, value );
        }

        /// <summary>
        /// Forwards to the virtual overload so derived types can react.
        /// </summary>
        private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialTabControl ).OnMaterialAccentChanged( (MaterialAccentEnum)e.OldValue, (MaterialAccentEnum)e.NewValue );
        }

        protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
        {
            // SetCurrentValue changes the effective brush without replacing a binding or local
            // source, so setting the accent recolors the brush, and through it MaterialForeground.
            SetCurrentValue( MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
        }

        public Brush MaterialAccentBrush
        {
            get => (Brush)GetValue( MaterialAccentBrushProperty );
            set => SetValue( MaterialAccentBrushProperty, value );
        }

        private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialTabControl ).OnMaterialAccentBrushChanged( (Brush)e.OldValue, (Brush)e.NewValue );
        }

        protected virtual void OnMaterialAccentBrushChanged( Brush oldValue, Brush newValue )
        {
            // A brush set directly, without the accent, still updates the foreground; the
            // foreground is derived from the brush, not from the accent.
            SetCurrentValue( MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );
        }

        public Brush MaterialForeground
        {
            get => (Brush)GetValue( MaterialForegroundProperty );
            set => SetValue( MaterialForegroundProperty, value );
        }
    }
}
