/*
 * Drives an items control that shows one SlideShowItem at a time and moves between items through
 * routed commands or a dispatcher timer. Every navigation path ends by setting CurrentIndex. Its
 * coercion clamps or wraps the value, and its change callback refreshes CurrentItem, PreviousItem
 * and NextItem, then starts a slide or fade storyboard on the template's presentation area.
 * Setting CurrentItem flows back into CurrentIndex through IndexOf, so the two stay in step. User
 * commands first raise a cancelable bubbling routed event, while timer ticks advance without
 * raising one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit.Core;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Represents an ItemsControl than can be used to display a bunch of item in a slideshow manner.
  /// </summary>
  public class SlideShow : System.Windows.Controls.ItemsControl
  {
    #region Private Members
    /// <summary>
    /// Name the template must give the ContentControl that hosts the current slide; it is also the
    /// storyboard target name, so both transitions and mouse-over pausing depend on it.
    /// </summary>
    private const string PART_PresentationArea = "PART_PresentationArea";

    /// <summary>
    /// Template part found in OnApplyTemplate. It stays null when the template has no such part;
    /// transitions then finish at once and mouse-over pausing has no effect.
    /// </summary>
    private ContentControl _presentationArea;
    /// <summary>
    /// Drives automatic advancing. It is enabled while IsPlaying is true, except while mouse-over
    /// pausing disables it without touching IsPlaying.
    /// </summary>
    private DispatcherTimer _timer;
    /// <summary>
    /// Set only around the CurrentIndex update in OnItemsChanged, so resyncing the index after a
    /// collection change runs no transition.
    /// </summary>
    private bool _preventMoveAnimation;
    #endregion //Private Members

    #region Constructors

    static SlideShow()
    {
      // Points the default style key at this type so the theme style for SlideShow supplies the
      // template.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( SlideShow ), new FrameworkPropertyMetadata( typeof( SlideShow ) ) );
      // The default background becomes a black brush unless a style or local value overrides it.
      BackgroundProperty.OverrideMetadata( typeof( SlideShow ), new FrameworkPropertyMetadata( new System.Windows.Media.SolidColorBrush( System.Windows.Media.Colors.Black ) ) );
    }

    public SlideShow()
    {
      Licenser.VerifyLicense();

      this._timer = new DispatcherTimer();
      // At construction TimeInterval still holds its 1000 ms default, so the first interval is one
      // second; OnIntervalChanged replaces it when the property is set later.
      this._timer.Interval = new TimeSpan( 0, 0, 0, 0, this.TimeInterval );
      // Each tick calls ExecuteNextItemCore directly, so automatic advancing never raises the
      // cancelable Next event.
      this._timer.Tick += new EventHandler( Timer_Tick );

      // Binds the five shared commands from SlideShowCommands to this instance; each pair of
      // handlers below decides availability and performs the move.
      this.CommandBindings.Add( new CommandBinding( SlideShowCommands.LastItem, ExecuteLastItem, CanExecuteLastItem ) );
      this.CommandBindings.Add( new CommandBinding( SlideShowCommands.FirstItem, ExecuteFirstItem, CanExecuteFirstItem ) );
      this.CommandBindings.Add( new CommandBinding( SlideShowCommands.NextItem, ExecuteNextItem, CanExecuteNextItem ) );
      this.CommandBindings.Add( new CommandBinding( SlideShowCommands.PreviousItem, ExecutePreviousItem, CanExcutePrevioustItem ) );
      this.CommandBindings.Add( new CommandBinding( SlideShowCommands.PlaySlideShow, ExecutePlaySlideShow, CanExecutePlaySlideShow ) );
    }
    #endregion

    #region Properties

    #region CurrentItem Property

    /// <summary>
    /// A change sets CurrentIndex to the item's position. An item not in Items, or null, gives -1,
    /// which coercion turns into 0, or into the last index when AllowLooping is on.
    /// </summary>
    public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
        "CurrentItem",
        typeof( SlideShowItem ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( default( SlideShowItem ), new PropertyChangedCallback( OnCurrentItemChanged ) ) );

    public SlideShowItem CurrentItem
    {
      get
      {
        return ( SlideShowItem )this.GetValue( CurrentItemProperty );
      }
      set
      {
        this.SetValue( CurrentItemProperty, value );
      }
    }

    #endregion

    #region PreviousItem Property

    /// <summary>
    /// SetItems fills this with the item before the current one, wrapping to the last. During a
    /// forward transition it temporarily holds the item being left.
    /// </summary>
    public static readonly DependencyProperty PreviousItemProperty = DependencyProperty.Register(
        "PreviousItem",
        typeof( SlideShowItem ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( default( SlideShowItem ) ) );

    public SlideShowItem PreviousItem
    {
      get
      {
        return ( SlideShowItem )this.GetValue( PreviousItemProperty );
      }
      set
      {
        this.SetValue( PreviousItemProperty, value );
      }
    }

    #endregion

    #region NextItem Property

    /// <summary>
    /// SetItems fills this with the item after the current one, wrapping to the first. During a
    /// backward transition it temporarily holds the item being left.
    /// </summary>
    public static readonly DependencyProperty NextItemProperty = DependencyProperty.Register(
        "NextItem",
        typeof( SlideShowItem ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( default( SlideShowItem ) ) );

    public SlideShowItem NextItem
    {
      get
      {
        return ( SlideShowItem )this.GetValue( NextItemProperty );
      }
      set
      {
        this.SetValue( NextItemProperty, value );
      }
    }

    #endregion

    #region CurrentIndex Property

    /// <summary>
    /// The central navigation value. Every set passes through CoerceCurrentIndex, and a real change
    /// runs OnCurrentIndexChanged, which refreshes the neighbor items and animates.
    /// </summary>
    public static readonly DependencyProperty CurrentIndexProperty = DependencyProperty.Register(
        "CurrentIndex",
        typeof( int ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( 0, new PropertyChangedCallback( OnCurrentIndexChanged ), new CoerceValueCallback( CoerceCurrentIndex ) ) );

    public int CurrentIndex
    {
      get
      {
        return ( int )this.GetValue( CurrentIndexProperty );
      }
      set
      {
        this.SetValue( CurrentIndexProperty, value );
      }
    }

    #endregion

    #region TimeInterval Property

    /// <summary>
    /// Milliseconds between automatic advances. OnIntervalChanged copies each new value to the
    /// timer, so a change also applies while playing.
    /// </summary>
    public static readonly DependencyProperty TimeIntervalProperty = DependencyProperty.Register(
        "TimeInterval",
        typeof( int ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( 1000, new PropertyChangedCallback( OnIntervalChanged ) ) );

    public int TimeInterval
    {
      get
      {
        return ( int )this.GetValue( TimeIntervalProperty );
      }
      set
      {
        this.SetValue( TimeIntervalProperty, value );
      }
    }

    #endregion

    #region DisplayCaption Property

    public static readonly DependencyProperty DisplayCaptionProperty = DependencyProperty.Register(
        "DisplayCaption",
        typeof( bool ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( true ) );

    public bool DisplayCaption
    {
      get
      {
        return ( bool )this.GetValue( DisplayCaptionProperty );
      }
      set
      {
        this.SetValue( DisplayCaptionProperty, value );
      }
    }

    #endregion

    #region DisplaySliderNavigationBar Property

    public static readonly DependencyProperty DisplaySliderNavigationBarProperty = DependencyProperty.Register(
        "DisplaySliderNavigationBar",
        typeof( bool ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( false ) );

    public bool DisplaySliderNavigationBar
    {
      get
      {
        return ( bool )this.GetValue( DisplaySliderNavigationBarProperty );
      }
      set
      {
        this.SetValue( DisplaySliderNavigationBarProperty, value );
      }
    }

    #endregion

    #region DisplayNavigationBar Property

    public static readonly DependencyProperty DisplayNavigationBarProperty = DependencyProperty.Register(
        "DisplayNavigationBar",
        typeof( bool ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( true ) );

    public bool DisplayNavigationBar
    {
      get
      {
        return ( bool )this.GetValue( DisplayNavigationBarProperty );
      }
      set
      {
        this.SetValue( DisplayNavigationBarProperty, value );
      }
    }

    #endregion

    #region DisplaySideNavigationButtons Property

    public static readonly DependencyProperty DisplaySideNavigationButtonsProperty = DependencyProperty.Register(
        "DisplaySideNavigationButtons",
        typeof( bool ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( true ) );

    public bool DisplaySideNavigationButtons
    {
      get
      {
        return ( bool )this.GetValue( DisplaySideNavigationButtonsProperty );
      }
      set
      {
        this.SetValue( DisplaySideNavigationButtonsProperty, value );
      }
    }

    #endregion //DisplaySideNavigationButtons Property

    #region DisplayCountLabel Property

    /// <summary>
    /// Registered under the name DisplayCountLabel, which bindings and styles use, although the
    /// field carries a different name.
    /// </summary>
    public static readonly DependencyProperty DisplayPositionInfoProperty = DependencyProperty.Register(
        "DisplayCountLabel",
        typeof( bool ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( true ) );

    public bool DisplayCountLabel
    {
      get
      {
        return ( bool )this.GetValue( DisplayPositionInfoProperty );
      }
      set
      {
        this.SetValue( DisplayPositionInfoProperty, value );
      }
    }

    #endregion

    #region AllowLooping Property

    /// <summary>
    /// Lets navigation wrap between the ends. It is read by the Previous and Next availability
    /// checks, by the core move methods and by CoerceCurrentIndex.
    /// </summary>
    public static readonly DependencyProperty AllowLoopingProperty = DependencyProperty.Register(
        "AllowLooping",
        typeof( bool ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( false ) );

    public bool AllowLooping
    {
      get
      {
        return ( bool )this.GetValue( AllowLoopingProperty );
      }
      set
      {
        this.SetValue( AllowLoopingProperty, value );
      }
    }

    #endregion

    #region PauseSlideShowOnMouseOver Property

    /// <summary>
    /// When true, the pointer entering the presentation area halts the timer and leaving restarts
    /// it, as long as IsPlaying is true.
    /// </summary>
    public static readonly DependencyProperty PauseSlideShowOnMouseOverProperty = DependencyProperty.Register(
        "PauseSlideShowOnMouseOver",
        typeof( bool ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( false ) );

    public bool PauseSlideShowOnMouseOver
    {
      get
      {
        return ( bool )this.GetValue( PauseSlideShowOnMouseOverProperty );
      }
      set
      {
        this.SetValue( PauseSlideShowOnMouseOverProperty, value );
      }
    }

    #endregion

    #region IsPlaying Property

    /// <summary>
    /// Toggled by the PlaySlideShow command; its change callback mirrors the value onto the timer.
    /// </summary>
    public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register(
        "IsPlaying",
        typeof( bool ),
        typeof( SlideShow ),
        new FrameworkPropertyMetadata( false, new PropertyChangedCallback( OnIsPlayingChanged ) ) );

    private static void OnIsPlayingChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      SlideShow slideShow = sender as SlideShow;
      // Each change overwrites the timer state from IsPlaying, regardless of any mouse-over pause
      // in effect.
      slideShow._timer.IsEnabled = slideShow.IsPlaying;
    }

    public bool IsPlaying
    {
      get
      {
        return ( bool )this.GetValue( IsPlayingProperty );
      }
      set
      {
        this.SetValue( IsPlayingProperty, value );
      }
    }

    #endregion

    #region TransitionMode Property

    /// <summary>
    /// Chooses what MoveAnimation builds: Sliding animates Margin and Fading animates Opacity. Any
    /// other value adds no animation to the storyboard.
    /// </summary>
    public static readonly DependencyProperty TransitionModeProperty = DependencyProperty.Register(
      "TransitionMode",
      typeof( TransitionMode ),
      typeof( SlideShow ),
      new FrameworkPropertyMetadata( TransitionMode.Sliding ) );

    public TransitionMode TransitionMode
    {
      get
      {
        return ( TransitionMode )this.GetValue( TransitionModeProperty );
      }
      set
      {
        this.SetValue( TransitionModeProperty, value );
      }
    } 
    #endregion //TransitionMode Property

    #endregion //Properties

    #region Commands

    private void CanExecutePlaySlideShow( object sender, CanExecuteRoutedEventArgs e )
    {
      // Playing needs at least one item.
      e.CanExecute = ( this.Items.Count > 0 );
    }

    private void ExecutePlaySlideShow( object sender, ExecutedRoutedEventArgs e )
    {
      // Raises Play when starting and Stop when stopping. A handler that sets Cancel leaves
      // IsPlaying and the timer unchanged.
      if( !this.IsPlaying )
      {
        CancelRoutedEventArgs args = new CancelRoutedEventArgs( PlayEvent );
        this.RaiseEvent( args );
        if( args.Cancel )
          return;
      }
      else
      {
        CancelRoutedEventArgs args = new CancelRoutedEventArgs( StopEvent );
        this.RaiseEvent( args );
        if( args.Cancel )
          return;
      }

      this.IsPlaying = !this.IsPlaying;
    }

    private void CanExcutePrevioustItem( object sender, CanExecuteRoutedEventArgs e )
    {
      // Backward is available away from the first item, or anywhere when looping with two or more
      // items. With one item, looping alone does not enable it.
      e.CanExecute = ( this.CurrentIndex > 0 ) || ( this.AllowLooping && this.Items.Count > 1 );
    }

    private void ExecutePreviousItem( object sender, ExecutedRoutedEventArgs e )
    {
      // Raises the cancelable Previous event before moving; ExecutePreviousItemCore is skipped if
      // a handler cancels.
      CancelRoutedEventArgs args = new CancelRoutedEventArgs( PreviousEvent );
      this.RaiseEvent( args );
      if( args.Cancel )
        return;

      this.ExecutePreviousItemCore();
    }

    private void CanExecuteNextItem( object sender, CanExecuteRoutedEventArgs e )
    {
      // Forward is available before the last item, or when looping with at least two items.
      // Example: with 3 items at index 2 and no looping, it is disabled.
      e.CanExecute = ( this.CurrentIndex < this.Items.Count - 1 ) || ( this.AllowLooping && this.Items.Count > 1 );
    }

    private void ExecuteNextItem( object sender, ExecutedRoutedEventArgs e )
    {
      CancelRoutedEventArgs args = new CancelRoutedEventArgs( NextEvent );
      this.RaiseEvent( args );
      if( args.Cancel )
        return;

      ExecuteNextItemCore();
    }

    private void CanExecuteFirstItem( object sender, CanExecuteRoutedEventArgs e )
    {
      // Jumping to the first item is offered whenever the index is not already 0.
      e.CanExecute = ( this.CurrentIndex != 0 );
    }

    private void ExecuteFirstItem( object sender, ExecutedRoutedEventArgs e )
    {
      CancelRoutedEventArgs args = new CancelRoutedEventArgs( FirstEvent );
      this.RaiseEvent( args );
      if( args.Cancel )
        return;

      this.ExecuteFirstItemCore();
    }

    private void CanExecuteLastItem( object sender, CanExecuteRoutedEventArgs e )
    {
      // Requires at least one item and an index other than the last.
      e.CanExecute = ( this.Items.Count > 0 ) && !( this.CurrentIndex == this.Items.Count - 1 );
    }

    private void ExecuteLastItem( object sender, ExecutedRoutedEventArgs e )
    {
      CancelRoutedEventArgs args = new CancelRoutedEventArgs( LastEvent );
      this.RaiseEvent( args );
      if( args.Cancel )
        return;

      this.ExecuteLastItemCore();
    }

    #endregion //Commands

    #region Base Class Overrides

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Syncs CurrentItem from CurrentIndex once the template exists. Setting it runs
      // OnCurrentItemChanged, which writes back the same index.
      if( this.Items.Count > 0 )
        this.CurrentItem = ( SlideShowItem )this.Items[ this.CurrentIndex ];

      // Unhooks handlers from a previous template's part, so reapplying a template does not leave
      // subscriptions on the old element.
      if( _presentationArea != null )
      {
        _presentationArea.MouseEnter -= new System.Windows.Input.MouseEventHandler( _presentationArea_MouseEnter );
        _presentationArea.MouseLeave -= new System.Windows.Input.MouseEventHandler( _presentationArea_MouseLeave );
      }

      // Null when the template lacks a ContentControl of that name; later code checks for that.
      _presentationArea = this.Template.FindName( PART_PresentationArea, this ) as ContentControl;

      if( _presentationArea != null )
      {
        _presentationArea.MouseEnter += new System.Windows.Input.MouseEventHandler( _presentationArea_MouseEnter );
        _presentationArea.MouseLeave += new System.Windows.Input.MouseEventHandler( _presentationArea_MouseLeave );
      }
    }

    protected override void OnItemsChanged( System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
    {
      // Looks up where the current item sits in Items. The result is -1 when that item is gone,
      // and coercion maps -1 to 0 or to the last index.
      int previousIndex = this.Items.IndexOf( this.CurrentItem );
      base.OnItemsChanged( e );

      // Suppresses the transition while the index follows the current item. Example: with A, B, C
      // showing B, inserting an item at the front puts B at index 2, and CurrentIndex becomes 2
      // without sliding.
      this._preventMoveAnimation = true;
      this.CurrentIndex = previousIndex;
      this._preventMoveAnimation = false;

      // Rebuilds the neighbors explicitly, because an unchanged index does not run the change
      // callback even though the surrounding items may differ.
      this.SetItems( this.CurrentIndex );
    }

    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new Xceed.Wpf.Toolkit.Core.UIAutomation.GenericAutomationPeer( this );
    }

    #endregion //Base Class Overrides

    #region Methods

    /// <summary>
    /// Builds and starts the storyboard for one step. Direction is 1 for forward and -1 for
    /// backward, as chosen in OnCurrentIndexChanged.
    /// </summary>
    private void MoveAnimation( int direction )
    {
      // Quadratic ease-out: the motion starts fast and settles slowly.
      var ease = new PowerEase();
      ease.Power = 2;
      ease.EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut;

      var story = new Storyboard();

      if( TransitionMode == TransitionMode.Sliding )
      {
        var animation = new ThicknessAnimation();
        // Starts the area shifted by a full control width and animates the left margin to 0.
        // Example: with ActualWidth 800 and direction 1, the margin starts at 800, so the slide
        // enters from the right; with -1 it starts at -800.
        animation.From = new Thickness( this.ActualWidth * direction, 0, 0, 0 );
        animation.To = new Thickness( 0, 0, 0, 0 );
        animation.Duration = new Duration( TimeSpan.FromSeconds( 0.6 ) );
        animation.EasingFunction = ease;

        story.Children.Add( animation );
        Storyboard.SetTargetName( animation, PART_PresentationArea );
        Storyboard.SetTargetProperty( animation, new PropertyPath( FrameworkElement.MarginProperty ) );
      }
      else if( TransitionMode == TransitionMode.Fading )
      {
        var animation = new System.Windows.Media.Animation.DoubleAnimation();
        // Fades the new content in from fully transparent to opaque over half a second.
        animation.From = 0d;
        animation.To = 1d;
        animation.Duration = new Duration( TimeSpan.FromSeconds( 0.5 ) );
        animation.EasingFunction = ease;

        Storyboard.SetTargetName( animation, PART_PresentationArea );
        Storyboard.SetTargetProperty( animation, new PropertyPath( FrameworkElement.OpacityProperty ) );

        story.Children.Add( animation );
      }

      // On completion, the neighbor items that OnCurrentIndexChanged overwrote for the transition
      // are restored from the current index.
      story.Completed += ( s, e ) =>
       {
         StoryboardCompleted();
       };

      // Without the template part there is nothing to animate, so the neighbor refresh happens
      // immediately.
      if( _presentationArea == null )
      {
        this.StoryboardCompleted();
        return;
      }
      // The presentation area serves as the containing object in which the target name is
      // resolved.
      story.Begin( _presentationArea );
    }

    private void StoryboardCompleted()
    {
      this.SetItems( this.CurrentIndex );
    }

    /// <summary>
    /// Automatic advancing follows the same looping and single-item rules as the Next command.
    /// </summary>
    private void Timer_Tick( object sender, EventArgs e )
    {
      this.ExecuteNextItemCore();
    }

    /// <summary>
    /// Derives CurrentItem, PreviousItem and NextItem from an index, wrapping at both ends. Empty
    /// Items clears all three.
    /// </summary>
    private void SetItems( int newCurrentIndex )
    {
      if( this.Items.Count == 0 )
      {
        this.CurrentItem = null;
        this.PreviousItem = null;
        this.NextItem = null;
        return;
      }

      // The wrap tests read CurrentIndex while the arithmetic uses the argument; each caller
      // passes the current value, so the two agree. Example: with 3 items, index 2 gives next 0
      // and previous 1, and index 0 gives next 1 and previous 2.
      int nextIndex = ( ( this.CurrentIndex == ( this.Items.Count - 1 ) ) ? 0 : newCurrentIndex + 1 );
      int previousIndex = ( ( this.CurrentIndex == 0 ) ? ( this.Items.Count - 1 ) : newCurrentIndex - 1 );

      this.CurrentItem = ( SlideShowItem )this.Items[ newCurrentIndex ];

      // With a single item both neighbor indices equal the current one, so PreviousItem and
      // NextItem keep their old values.
      if( previousIndex != newCurrentIndex )
        this.PreviousItem = ( SlideShowItem )this.Items[ previousIndex ];

      if( nextIndex != newCurrentIndex )
        this.NextItem = ( SlideShowItem )this.Items[ nextIndex ];
    }

    private void ExecuteNextItemCore()
    {
      // A single item never advances, even with looping.
      if( this.Items.Count == 1 )
        return;

      // At the last index, looping increments past the end and CoerceCurrentIndex wraps the result
      // to 0. Without looping, nothing changes.
      if( ( this.CurrentIndex != ( this.Items.Count - 1 ) ) || ( this.CurrentIndex == ( this.Items.Count - 1 ) && this.AllowLooping ) )
        this.CurrentIndex++;
    }

    private void ExecuteLastItemCore()
    {
      // A direct jump; the transition runs forward when the old index was lower.
      this.CurrentIndex = this.Items.Count - 1;
    }

    private void ExecutePreviousItemCore()
    {
      if( this.Items.Count == 1 )
        return;

      // At 0 with looping the index becomes -1, which coercion maps to the last index.
      if( this.CurrentIndex != 0 || ( this.CurrentIndex == 0 && this.AllowLooping ) )
        this.CurrentIndex--;
    }

    private void ExecuteFirstItemCore()
    {
      this.CurrentIndex = 0;
    }
    #endregion //Methods

    #region EventHandlers

    /// <summary>
    /// Clamps or wraps an index into Items. With looping, values at or past Count become 0 and
    /// negatives become Count - 1; otherwise values are clamped to 0..Count - 1. Example: with 4
    /// items and looping, 4 becomes 0 and -1 becomes 3.
    /// </summary>
    private static object CoerceCurrentIndex( DependencyObject sender, object value )
    {
      SlideShow slideShow = sender as SlideShow;
      int currentIndex = ( int )value;

      // This first test already resets a looping overflow to 0, so the chain below handles only
      // the remaining cases.
      if( ( currentIndex >= slideShow.Items.Count ) && slideShow.AllowLooping )
        currentIndex = 0;

      if( ( currentIndex >= slideShow.Items.Count ) && !slideShow.AllowLooping )
        currentIndex = slideShow.Items.Count - 1;
      else if( ( currentIndex < 0 ) && slideShow.AllowLooping )
        currentIndex = slideShow.Items.Count - 1;
      else if( ( currentIndex < 0 ) && !slideShow.AllowLooping )
        currentIndex = 0;

      return currentIndex;
    }

    #endregion

    #region Callbacks

    private static void OnCurrentIndexChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      SlideShow slideShow = ( SlideShow )sender;
      if( slideShow != null )
        slideShow.OnCurrentIndexChanged( ( int )e.OldValue, ( int )e.NewValue );
    }

    protected virtual void OnCurrentIndexChanged( int oldValue, int newValue )
    {
      // Sets all three items for the new index first. For a real move, one neighbor is then
      // overridden with the item being left.
      this.SetItems( newValue );

      //Do not animate when Items are changed : we only want sync
      if( !_preventMoveAnimation && ( ( oldValue >= 0 ) && ( newValue >= 0 ) ) )
      {
        // Direction comes only from comparing the raw indices, so a looping wrap from the last
        // index to 0 counts as backward and slides with -1. A -1 index occurs when Items is empty
        // and AllowLooping is off, and negatives skip this block.
        object item = this.Items[ oldValue ];
        if( newValue > oldValue )
        {
          // On a forward move, the item left behind becomes PreviousItem and NextItem is cleared
          // until the storyboard completes.
          this.PreviousItem = item as SlideShowItem;
          this.NextItem = null;
          this.MoveAnimation( 1 );
        }
        else
        {
          // A backward move mirrors this through NextItem.
          this.NextItem = item as SlideShowItem;
          this.PreviousItem = null;
          this.MoveAnimation( -1 );
        }
      }
    }

    private static void OnCurrentItemChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      SlideShow slideShow = ( SlideShow )sender;
      if( slideShow != null )
        slideShow.OnCurrentItemChanged( ( SlideShowItem )e.OldValue, ( SlideShowItem )e.NewValue );
    }

    protected virtual void OnCurrentItemChanged( SlideShowItem oldValue, SlideShowItem newValue )
    {
      // Keeps CurrentIndex in step with a directly set CurrentItem. SetItems then assigns the same
      // item back, which causes no further change, so the two callbacks settle after one round.
      this.CurrentIndex = this.Items.IndexOf( newValue );
    }

    /// <summary>
    /// Converts the new millisecond value to a TimeSpan for the timer.
    /// </summary>
    private static void OnIntervalChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ( sender as SlideShow )._timer.Interval = new TimeSpan( 0, 0, 0, 0, ( int )e.NewValue );
    }

    #endregion //Callbacks

    #region Private Methods
    private void _presentationArea_MouseEnter( object sender, System.Windows.Input.MouseEventArgs e )
    {
      // Halts the timer without clearing IsPlaying, so MouseLeave can resume it.
      if( this.PauseSlideShowOnMouseOver && this.IsPlaying )
        this._timer.IsEnabled = false;
    }

    private void _presentationArea_MouseLeave( object sender, System.Windows.Input.MouseEventArgs e )
    {
      if( this.PauseSlideShowOnMouseOver && this.IsPlaying )
        this._timer.IsEnabled = true;
    } 
    #endregion //Private Methods

    #region Events

    /// <summary>
    /// Raised, bubbling, before a user-driven forward move; setting Cancel on the arguments stops
    /// the move.
    /// </summary>
    public static readonly RoutedEvent NextEvent = EventManager.RegisterRoutedEvent(
        "Next",
        RoutingStrategy.Bubble,
        typeof( NextRoutedEventHandler ),
        typeof( SlideShow ) );

    public event NextRoutedEventHandler Next
    {
      add
      {
        this.AddHandler( NextEvent, value );
      }
      remove
      {
        this.RemoveHandler( NextEvent, value );
      }
    }

    /// <summary>
    /// Raised before a user-driven backward move; it can be canceled.
    /// </summary>
    public static readonly RoutedEvent PreviousEvent = EventManager.RegisterRoutedEvent(
        "Previous",
        RoutingStrategy.Bubble,
        typeof( PreviousRoutedEventHandler ),
        typeof( SlideShow ) );

    public event PreviousRoutedEventHandler Previous
    {
      add
      {
        this.AddHandler( PreviousEvent, value );
      }
      remove
      {
        this.RemoveHandler( PreviousEvent, value );
      }
    }

    /// <summary>
    /// Raised before jumping to the first item; it can be canceled.
    /// </summary>
    public static readonly RoutedEvent FirstEvent = EventManager.RegisterRoutedEvent(
        "First",
        RoutingStrategy.Bubble,
        typeof( FirstRoutedEventHandler ),
        typeof( SlideShow ) );

    public event FirstRoutedEventHandler First
    {
      add
      {
        this.AddHandler( FirstEvent, value );
      }
      remove
      {
        this.RemoveHandler( FirstEvent, value );
      }
    }

    /// <summary>
    /// Raised before jumping to the last item; it can be canceled.
    /// </summary>
    public static readonly RoutedEvent LastEvent = EventManager.RegisterRoutedEvent(
        "Last",
        RoutingStrategy.Bubble,
        typeof( LastRoutedEventHandler ),
        typeof( SlideShow ) );

    public event LastRoutedEventHandler Last
    {
      add
      {
        this.AddHandler( LastEvent, value );
      }
      remove
      {
        this.RemoveHandler( LastEvent, value );
      }
    }

    /// <summary>
    /// Raised before playing starts; canceling keeps the slideshow stopped.
    /// </summary>
    public static readonly RoutedEvent PlayEvent = EventManager.RegisterRoutedEvent(
        "Play",
        RoutingStrategy.Bubble,
        typeof( PlayRoutedEventHandler ),
        typeof( SlideShow ) );

    public event PlayRoutedEventHandler Play
    {
      add
      {
        this.AddHandler( PlayEvent, value );
      }
      remove
      {
        this.RemoveHandler( PlayEvent, value );
      }
    }

    /// <summary>
    /// Raised before playing stops; canceling keeps it playing.
    /// </summary>
    public static readonly RoutedEvent StopEvent = EventManager.RegisterRoutedEvent(
        "Stop",
        RoutingStrategy.Bubble,
        typeof( StopRoutedEventHandler ),
        typeof( SlideShow ) );

    public event StopRoutedEventHandler Stop
    {
      add
      {
        this.AddHandler( StopEvent, value );
      }
      remove
      {
        this.RemoveHandler( StopEvent, value );
      }
    }

    /// <summary>
    /// All six handler types take CancelRoutedEventArgs, so any listener can veto the action.
    /// </summary>
    public delegate void FirstRoutedEventHandler( object sender, CancelRoutedEventArgs e );
    public delegate void LastRoutedEventHandler( object sender, CancelRoutedEventArgs e );
    public delegate void NextRoutedEventHandler( object sender, CancelRoutedEventArgs e );
    public delegate void PlayRoutedEventHandler( object sender, CancelRoutedEventArgs e );
    public delegate void PreviousRoutedEventHandler( object sender, CancelRoutedEventArgs e );
    public delegate void StopRoutedEventHandler( object sender, CancelRoutedEventArgs e );

    #endregion
  }
}
