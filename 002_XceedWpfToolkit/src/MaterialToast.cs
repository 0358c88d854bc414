/*
 * Shows a content control as a toast that slides and fades over an owner element, with all
 * instances sharing one static adorner manager. Setting IsOpen, directly or through
 * ShowToast/HideToast, runs Show or Hide. Each builds a storyboard with an optional opacity fade
 * and hands it to the manager before starting it. Show first places the toast outside one edge of
 * the owner. When the show finishes, a one-shot DispatcherTimer can close the toast after
 * DisplayTime, and when the hide finishes the adorner is removed. Four bubbling routed events
 * report each stage, and the accent, accent brush and foreground properties update each other in a
 * chain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Xceed.Wpf.Toolkit.Core.UIAutomation;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Common variables and methods for Material Toasts.
  /// </summary>
  public class MaterialToast : ContentControl, IMaterialBrushes
  {
    /// <summary>
    /// One manager shared by every toast, because the field is static. The first constructor call
    /// creates it and later instances reuse it, and each Show and Hide goes through it.
    /// </summary>
    private static MaterialToastAdornerManager _toastAdornerManager;
    /// <summary>
    /// Current show storyboard, or null when none is running. ShowToastCompleted acts only while
    /// this is non-null.
    /// </summary>
    private Storyboard _showStoryboard;
    /// <summary>
    /// Current hide storyboard, or null. HideToastCompleted acts only while this is non-null.
    /// </summary>
    private Storyboard _hideStoryboard;

    /// <summary>
    /// Constants
    /// </summary>
    internal const double AnimationDurationInMS = 500;
    /// <summary>
    /// Duration of the fade in Show and of the fade out in Hide.
    /// </summary>
    private const double OpacityAnimationDurationInMS = 500;

    #region Dependency Properties

    /// <summary>
    /// CloseButtonStyleProperty
    /// </summary>
    public static readonly DependencyProperty CloseButtonStyleProperty =
      DependencyProperty.Register( "CloseButtonStyle", typeof( Style ), typeof( MaterialToast ), new UIPropertyMetadata( null ) );

    /// <summary>
    /// CornerRadiusProperty
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty =
      DependencyProperty.Register( "CornerRadius", typeof( CornerRadius ), typeof( MaterialToast ), new UIPropertyMetadata( default( CornerRadius ) ) );

    /// <summary>
    /// DisplayTimeProperty
    /// </summary>
    public static readonly DependencyProperty DisplayTimeProperty =
      DependencyProperty.Register( "DisplayTime", typeof( TimeSpan ), typeof( MaterialToast ), new UIPropertyMetadata( default( TimeSpan ) ) );

    /// <summary>
    /// IsCloseButtonVisibleProperty
    /// </summary>
    public static readonly DependencyProperty IsCloseButtonVisibleProperty =
      DependencyProperty.Register( "IsCloseButtonVisible", typeof( bool ), typeof( MaterialToast ), new UIPropertyMetadata( true ) );

    /// <summary>
    /// IsOpenProperty
    /// </summary>
    public static readonly DependencyProperty IsOpenProperty =
      DependencyProperty.Register( "IsOpen", typeof( bool ), typeof( MaterialToast ), new UIPropertyMetadata( false, OnIsOpenChanged ) );

    /// <summary>
    /// LocationProperty
    /// </summary>
    public static readonly DependencyProperty LocationProperty =
      DependencyProperty.Register( "Location", typeof( MaterialToastLocationEnum ), typeof( MaterialToast ), new UIPropertyMetadata( MaterialToastLocationEnum.BottomLeft, OnLocationChanged ) );

    /// <summary>
    /// HideOnClickProperty
    /// </summary>
    public static readonly DependencyProperty HideOnClickProperty =
      DependencyProperty.Register( "HideOnClick", typeof( bool ), typeof( MaterialToast ), new UIPropertyMetadata( true ) );

    /// <summary>
    /// OwnerProperty
    /// </summary>
    public static readonly DependencyProperty OwnerProperty =
        DependencyProperty.Register( "Owner", typeof( FrameworkElement ), typeof( MaterialToast ), new UIPropertyMetadata( null ) );

    /// <summary>
    /// SlidingDirectionProperty
    /// </summary>
    public static readonly DependencyProperty SlidingDirectionProperty =
        DependencyProperty.Register( "SlidingDirection", typeof( Orientation ), typeof( MaterialToast ), new UIPropertyMetadata( Orientation.Vertical ) );

    #endregion //Dependency Properties


    #region Routed Events

    /// <summary>
    /// Raised by Hide right after the hide storyboard begins, before the toast has faded.
    /// </summary>
    public static readonly RoutedEvent HidingEvent = EventManager.RegisterRoutedEvent( "Hiding", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( MaterialToast ) );

    /// <summary>
    /// Raised once the hide storyboard has completed and the adorner has been removed.
    /// </summary>
    public static readonly RoutedEvent HideCompletedEvent = EventManager.RegisterRoutedEvent( "HideCompleted", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( MaterialToast ) );

    /// <summary>
    /// Raised by Show right after the show storyboard begins.
    /// </summary>
    public static readonly RoutedEvent ShowingEvent = EventManager.RegisterRoutedEvent( "Showing", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( MaterialToast ) );

    /// <summary>
    /// Raised when the show storyboard completes, after any display timer has been started.
    /// </summary>
    public static readonly RoutedEvent ShowCompletedEvent = EventManager.RegisterRoutedEvent( "ShowCompleted", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( MaterialToast ) );

    #endregion


    #region Constructors

    /// <summary>
    /// Points the default style key at this type so the theme style for MaterialToast is used
    /// instead of the ContentControl style.
    /// </summary>
    static MaterialToast()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialToast ),
          new FrameworkPropertyMetadata( typeof( MaterialToast ) ) );
    }

    public MaterialToast()
      : base()
    {
      Licenser.VerifyLicense();

      // Only the first toast constructed creates the shared manager.
      if( _toastAdornerManager == null )
      {
        _toastAdornerManager = new MaterialToastAdornerManager();
      }

      // Close Toast command
      CommandBindings.Add( new CommandBinding( MaterialToastCommands.Close, ExecuteCloseToast, CanExecuteCloseToast ) );
    }

    public MaterialToast( FrameworkElement owner )
      : this()
    {
      Owner = owner;
    }

    /// <summary>
    /// Location is set after this() has run, so OnLocationChanged picks the sliding axis. For
    /// BottomLeft, the default, no change fires, and SlidingDirection keeps its Vertical default,
    /// which is the same axis.
    /// </summary>
    public MaterialToast( FrameworkElement owner, MaterialToastLocationEnum location )
      : this()
    {
      Owner = owner;
      Location = location;
    }

    #endregion //Constructors

    #region Public Properties

    /// <summary>
    /// The style of the close button.
    /// </summary>
    public Style CloseButtonStyle
    {
      get
      {
        return ( Style )GetValue( CloseButtonStyleProperty );
      }
      set
      {
        SetValue( CloseButtonStyleProperty, value );
      }
    }

    /// <summary>
    /// The corner radius of the toast.
    /// </summary>
    public CornerRadius CornerRadius
    {
      get
      {
        return ( CornerRadius )GetValue( CornerRadiusProperty );
      }
      set
      {
        SetValue( CornerRadiusProperty, value );
      }
    }

    /// <summary>
    /// The duration of the Toast before automatically closing.
    /// </summary>
    public TimeSpan DisplayTime
    {
      get
      {
        return ( TimeSpan )GetValue( DisplayTimeProperty );
      }
      set
      {
        SetValue( DisplayTimeProperty, value );
      }
    }

    /// <summary>
    /// Indicates whether or not to display the close button.
    /// </summary>
    public bool IsCloseButtonVisible
    {
      get
      {
        return ( bool )GetValue( IsCloseButtonVisibleProperty );
      }
      set
      {
        SetValue( IsCloseButtonVisibleProperty, value );
      }
    }

    /// <summary>
    /// Indicates whether or not the Toast is open.
    /// </summary>
    public bool IsOpen
    {
      get
      {
        return ( bool )GetValue( IsOpenProperty );
      }
      set
      {
        SetValue( IsOpenProperty, value );
      }
    }

    /// <summary>
    /// Static property callback that forwards the old and new values to the overridable instance
    /// method.
    /// </summary>
    private static void OnIsOpenChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( MaterialToast )d ).OnIsOpenChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    /// <summary>
    /// Runs only on a real change of IsOpen. Setting true while it is already true does not restart
    /// the show.
    /// </summary>
    protected virtual void OnIsOpenChanged( bool oldValue, bool newValue )
    {
      if( newValue )
      {
        Show();
      }
      else
      {
        Hide();
      }
    }

    /// <summary>
    /// The location in which to display the toast.
    /// </summary>
    public MaterialToastLocationEnum Location
    {
      get
      {
        return ( MaterialToastLocationEnum )GetValue( LocationProperty );
      }
      set
      {
        SetValue( LocationProperty, value );
      }
    }

    private static void OnLocationChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( MaterialToast )d ).OnLocationChanged( ( MaterialToastLocationEnum )e.OldValue, ( MaterialToastLocationEnum )e.NewValue );
    }

    /// <summary>
    /// Left and Right slide horizontally and every other location slides vertically. For example,
    /// Location = Right gives Horizontal. SetCurrentValue keeps any binding on SlidingDirection in
    /// place.
    /// </summary>
    protected virtual void OnLocationChanged( MaterialToastLocationEnum oldValue, MaterialToastLocationEnum newValue )
    {
      Orientation direction = Orientation.Vertical;
      if( newValue == MaterialToastLocationEnum.Left || newValue == MaterialToastLocationEnum.Right )
      {
        direction = Orientation.Horizontal;
      }
      else
      {
        direction = Orientation.Vertical;
      }

      this.SetCurrentValue( SlidingDirectionProperty, direction );
    }

    /// <summary>
    /// Indicates whether or not to hide the toast on click.
    /// </summary>
    public bool HideOnClick
    {
      get
      {
        return ( bool )GetValue( HideOnClickProperty );
      }
      set
      {
        SetValue( HideOnClickProperty, value );
      }
    }

    /// <summary>
    /// The owner where the toast will be displayed.
    /// </summary>
    public FrameworkElement Owner
    {
      get
      {
        return ( FrameworkElement )GetValue( OwnerProperty );
      }
      set
      {
        SetValue( OwnerProperty, value );
      }
    }

    /// <summary>
    /// Axis used by MoveToast. Top and Bottom accept only Vertical, Left and Right only Horizontal,
    /// and the corners accept both. Any other pairing throws in UpdateTargetPositionX/Y.
    /// </summary>
    public Orientation SlidingDirection
    {
      get
      {
        return ( Orientation )GetValue( SlidingDirectionProperty );
      }
      set
      {
        SetValue( SlidingDirectionProperty, value );
      }
    }

    /// <summary>
    /// Gets/sets whether the opacity will affect the animation.
    /// </summary>
    internal bool IsAnimatingOpacity { get; set; } = true;

    /// <summary>
    /// Horizontal translation the toast is moving toward. SetInitialPosition sets it, MoveToast
    /// shifts it and SetFinalPosition applies it.
    /// </summary>
    private double TargetPositionX { get; set; }
    /// <summary>
    /// Vertical counterpart of TargetPositionX, with the same life cycle.
    /// </summary>
    private double TargetPositionY { get; set; }

    #endregion //Public Properties

    #region Methods

    /// <summary>
    /// The base handler runs first. Marking the event handled stops ancestors from reacting to a
    /// click that closed the toast.
    /// </summary>
    protected override void OnMouseLeftButtonUp( MouseButtonEventArgs e )
    {
      base.OnMouseLeftButtonUp( e );

      if( HideOnClick )
      {
        HideToast();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Exposes the toast to UI Automation through the toolkit's generic peer.
    /// </summary>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new GenericAutomationPeer( this );
    }

    /// <summary>
    /// SetCurrentValue changes IsOpen without replacing a binding on it. The property callback then
    /// calls Show.
    /// </summary>
    public void ShowToast()
    {
      this.SetCurrentValue( IsOpenProperty, true );
    }

    /// <summary>
    /// Same as ShowToast but sets false, which leads to Hide. If IsOpen is already false, nothing
    /// happens.
    /// </summary>
    public void HideToast()
    {
      this.SetCurrentValue( IsOpenProperty, false );
    }

    /// <summary>
    /// Resolves the element the toast is placed against, falling back to the application's main
    /// window. Throws when there is neither an Owner nor a main window.
    /// </summary>
    internal FrameworkElement GetOwner()
    {
      if( Owner == null )
      {
        if( Application.Current == null || Application.Current.MainWindow == null )
        {
          throw new InvalidOperationException( "No owner defined for this Toast." );
        }
      }

      if( Owner == null )
      {
        return Application.Current.MainWindow;
      }

      return Owner;
    }

    /// <summary>
    /// Shifts the target on the SlidingDirection axis by distance, in or out depending on Location,
    /// and adds a slide animation toward the new target to the caller's storyboard without starting
    /// it. Example: BottomLeft, vertical, TargetPositionY 600, distance 80, moving in gives Y =
    /// 520.
    /// </summary>
    internal void MoveToast( double distance, bool isMovingIn, Storyboard storyboard )
    {
      if( SlidingDirection == Orientation.Vertical )
      {
        // Toast slides vertically
        UpdateTargetPositionY( distance, isMovingIn );
      }
      else
      {
        // Toast slides horizontally
        UpdateTargetPositionX( distance, isMovingIn );
      }

      // Create instance of DoubleAnimation that animates the RenderTransform translation
      DoubleAnimation Slide = new DoubleAnimation( ( SlidingDirection == Orientation.Vertical ) ? TargetPositionY : TargetPositionX, TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
      // Quadratic ease-out, so the slide starts fast and slows as it arrives.
      Slide.EasingFunction = new PowerEase { Power = 2, EasingMode = EasingMode.EaseOut };

      Storyboard.SetTarget( Slide, this );
      // The path assumes RenderTransform is a TranslateTransform, which SetInitialPosition
      // installs.
      Storyboard.SetTargetProperty( Slide, new PropertyPath( ( SlidingDirection == Orientation.Vertical ) ? "(UIElement.RenderTransform).(TranslateTransform.Y)" : "(UIElement.RenderTransform).(TranslateTransform.X)" ) );

      storyboard.Children.Add( Slide );
    }

    /// <summary>
    /// Replaces the transform with one at both target values at once, so the toast sits at its
    /// computed place without animation.
    /// </summary>
    internal void SetFinalPosition()
    {
      this.SetCurrentValue( RenderTransformProperty, new TranslateTransform( TargetPositionX, TargetPositionY ) );
    }

    /// <summary>
    /// Computes the starting translation relative to the owner's top-left corner, outside the owner
    /// edge the toast will slide in from, and seeds both targets with it. ownerXY starts at (0,0),
    /// so each case works with sizes only.
    /// </summary>
    private void SetInitialPosition()
    {
      // Get owner size
      Point ownerXY = new Point();
      // Without a Window owner the full ActualWidth/ActualHeight is used as the area.
      Point ownerSize = new Point( GetOwner().ActualWidth, GetOwner().ActualHeight );

      Thickness ownerMargin = new Thickness();
      // For a Window owner, ActualWidth/ActualHeight include the frame and caption, so an estimate
      // of the client area replaces them.
      if( GetOwner() is Window window )
      {
        // Specific case for Window owner
        // Estimate the client area with the SystemParameters.
        double leftBorder = SystemParameters.WindowCaptionHeight + SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.ResizeFrameVerticalBorderWidth;
        // Frame thickness, made of the two resize-border metrics. The top side reuses this value.
        double rightBorder = SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.ResizeFrameVerticalBorderWidth;
        double topBorder = rightBorder;
        // Height loss is the caption plus the frame twice. If the caption were 23 and each metric
        // 4, then rightBorder = 8, leftBorder = 31 and bottomBorder = 39.
        double bottomBorder = leftBorder + rightBorder;
        double totalHorizontalBorder = topBorder * 2;
        // With those sample values, an 800×600 window gives an area of 784 (800 − 16) by 561 (600
        // − 39).
        ownerSize = new Point( GetOwner().ActualWidth - totalHorizontalBorder, GetOwner().ActualHeight - bottomBorder );

        // When the Window's Content property is a Grid it might have a Margin applied that cover the entire Window.
        if( window.Content is FrameworkElement windowContent )
        {
          // Kept so the result can be shifted back by the content's left and top margin at the
          // end.
          ownerMargin = windowContent.Margin;
        }
      }

      // Depending on the Location, position the Toast
      switch( Location )
      {
        // Vertical: starts just below the owner at its left edge. Horizontal: starts just left of
        // the owner, with the toast's bottom, margins included, on the owner's bottom edge.
        case MaterialToastLocationEnum.BottomLeft:
          ownerXY = SlidingDirection == Orientation.Vertical ? new Point( ownerXY.X, ownerXY.Y + ownerSize.Y )
                                                             : new Point( -ActualWidth - Margin.Left - Margin.Right, ownerXY.Y + ownerSize.Y - ActualHeight - Margin.Top - Margin.Bottom );
          break;
        case MaterialToastLocationEnum.BottomRight:
          // Vertical: below the owner, right-aligned. Horizontal: just past the right edge,
          // bottom-aligned.
          ownerXY = SlidingDirection == Orientation.Vertical ? new Point( ownerXY.X + ownerSize.X - ActualWidth - Margin.Left - Margin.Right, ownerXY.Y + ownerSize.Y )
                                                             : new Point( ownerXY.X + ownerSize.X, ownerXY.Y + ownerSize.Y - ActualHeight - Margin.Top - Margin.Bottom );
          break;
        case MaterialToastLocationEnum.Bottom:
          // Centred below the owner. With an area of 800×600, a toast 300 wide and no margins, the
          // start is (250, 600).
          ownerXY = new Point( ownerXY.X + ownerSize.X / 2 - ActualWidth / 2 - Margin.Left / 2 - Margin.Right / 2, ownerXY.Y + ownerSize.Y );
          break;
        case MaterialToastLocationEnum.TopLeft:
          // Vertical: just above the owner, left-aligned. Horizontal: just left of the owner at
          // its top.
          ownerXY = SlidingDirection == Orientation.Vertical ? new Point( ownerXY.X, ownerXY.Y - ActualHeight - Margin.Top - Margin.Bottom )
                                                             : new Point( ownerXY.X - ActualWidth - Margin.Left - Margin.Right, ownerXY.Y );
          break;
        case MaterialToastLocationEnum.TopRight:
          // Vertical: above the owner, right-aligned. Horizontal: past the right edge at the top.
          ownerXY = SlidingDirection == Orientation.Vertical ? new Point( ownerXY.X + ownerSize.X - ActualWidth - Margin.Left - Margin.Right, ownerXY.Y - ActualHeight - Margin.Top - Margin.Bottom )
                                                             : new Point( ownerXY.X + ownerSize.X, ownerXY.Y );
          break;
        case MaterialToastLocationEnum.Top:
          // Centred horizontally and placed its full height plus margins above the owner.
          ownerXY = new Point( ownerXY.X + ownerSize.X / 2 - ActualWidth / 2 - Margin.Left / 2 - Margin.Right / 2, ownerXY.Y - ActualHeight - Margin.Top - Margin.Bottom );
          break;
        case MaterialToastLocationEnum.Left:
          // Just left of the owner and centred vertically on it.
          ownerXY = new Point( ownerXY.X - ActualWidth - Margin.Left - Margin.Right, ownerXY.Y + ownerSize.Y / 2 - ActualHeight / 2 - Margin.Top / 2 - Margin.Bottom / 2 );
          break;
        case MaterialToastLocationEnum.Right:
          // Just past the right edge and centred vertically.
          ownerXY = new Point( ownerXY.X + ownerSize.X, ownerXY.Y + ownerSize.Y / 2 - ActualHeight / 2 - Margin.Top / 2 - Margin.Bottom / 2 );
          break;
        default:
          // Reached only for a value outside the eight handled locations.
          throw new InvalidOperationException( "Wrong Toast Location." );
      }

      // Remove the Margin part of the equation so the Toast is positioned accoding the Owner without the Margin.
      ownerXY.X -= ownerMargin.Left;
      // Example: a window content margin of (10, 20, …) moves the start 10 left and 20 up.
      ownerXY.Y -= ownerMargin.Top;

      // Set initial position
      RenderTransform = new TranslateTransform( ownerXY.X, ownerXY.Y );
      // Targets start at the initial point, so later MoveToast calls shift from where the toast
      // actually begins.
      TargetPositionX = ownerXY.X;
      TargetPositionY = ownerXY.Y;
    }

    /// <summary>
    /// Resets the show storyboard, rebuilds the adorner, positions the toast, then starts a new
    /// storyboard. The hide storyboard is left in place here.
    /// </summary>
    private void Show()
    {
      // Stops any earlier show animation and detaches its completion handler, so it cannot fire
      // for this new show.
      TryRemoveShowStoryboard();
      _toastAdornerManager.RemoveAdorner( this );
      _toastAdornerManager.CreateAdorner( this );

      // Runs after the adorner is created, because it reads ActualWidth/ActualHeight and the owner
      // size.
      SetInitialPosition();

      // Storyboard.
      _showStoryboard = new Storyboard();

      // Set the opacity.
      if( IsAnimatingOpacity )
      {
        // No From value is set, so the fade runs from the current opacity up to 1.
        var opacity = new DoubleAnimation( 1, TimeSpan.FromMilliseconds( OpacityAnimationDurationInMS ) );
        opacity.EasingFunction = new PowerEase { Power = 4, EasingMode = EasingMode.EaseOut };
        Storyboard.SetTarget( opacity, this );
        Storyboard.SetTargetProperty( opacity, new PropertyPath( UIElement.OpacityProperty ) );
        _showStoryboard.Children.Add( opacity );
      }

      // The manager gets the storyboard before Begin, so anything it adds runs in the same
      // timeline.
      _toastAdornerManager.ShowToast( this, _showStoryboard );
      _showStoryboard.Completed += ShowToastCompleted;
      // The handler is attached before Begin so completion is not missed. Passing true makes the
      // storyboard controllable, which Stop(this) and Remove(this) need later.
      _showStoryboard.Begin( this, true );

      RaiseEvent( new RoutedEventArgs( ShowingEvent ) );
    }

    /// <summary>
    /// Builds and starts the hide storyboard. The adorner stays in place until HideToastCompleted
    /// runs.
    /// </summary>
    private void Hide()
    {
      TryRemoveHideStoryboard();

      // Storyboard
      _hideStoryboard = new Storyboard();

      // Set the opacity.
      if( IsAnimatingOpacity )
      {
        // Fades from the current opacity down to 0 over the same duration as the show fade.
        var opacity = new DoubleAnimation( 0, TimeSpan.FromMilliseconds( OpacityAnimationDurationInMS ) );
        opacity.EasingFunction = new PowerEase { Power = 4, EasingMode = EasingMode.EaseOut };
        Storyboard.SetTarget( opacity, this );
        Storyboard.SetTargetProperty( opacity, new PropertyPath( UIElement.OpacityProperty ) );
        _hideStoryboard.Children.Add( opacity );
      }

      // As in Show, the manager receives the storyboard before it begins.
      _toastAdornerManager.HideToast( this, _hideStoryboard );
      _hideStoryboard.Completed += HideToastCompleted;
      _hideStoryboard.Begin( this, true );

      RaiseEvent( new RoutedEventArgs( HidingEvent ) );
    }

    /// <summary>
    /// Stops the storyboard, removes its clocks from this element so its animated values stop
    /// applying, detaches Completed and clears the field. Does nothing when the field is already
    /// null.
    /// </summary>
    private void TryRemoveShowStoryboard()
    {
      if( _showStoryboard != null )
      {
        _showStoryboard.Stop( this );
        _showStoryboard.Remove( this );
        _showStoryboard.Completed -= ShowToastCompleted;
        _showStoryboard = null;
      }
    }

    /// <summary>
    /// Same teardown for the hide storyboard.
    /// </summary>
    private void TryRemoveHideStoryboard()
    {
      if( _hideStoryboard != null )
      {
        _hideStoryboard.Stop( this );
        _hideStoryboard.Remove( this );
        _hideStoryboard.Completed -= HideToastCompleted;
        _hideStoryboard = null;
      }
    }

    /// <summary>
    /// For bottom locations, moving in lowers Y (upward into the owner) and moving out raises it.
    /// Top locations do the opposite. Left and Right throw.
    /// </summary>
    private void UpdateTargetPositionY( double movingDistance, bool isMovingIn )
    {
      switch( Location )
      {
        case MaterialToastLocationEnum.BottomLeft:
        case MaterialToastLocationEnum.BottomRight:
        case MaterialToastLocationEnum.Bottom:
          TargetPositionY = isMovingIn ? TargetPositionY - movingDistance : TargetPositionY + movingDistance;
          break;
        case MaterialToastLocationEnum.TopLeft:
        case MaterialToastLocationEnum.Top:
        case MaterialToastLocationEnum.TopRight:
          TargetPositionY = isMovingIn ? TargetPositionY + movingDistance : TargetPositionY - movingDistance;
          break;
        default:
          throw new InvalidOperationException( "This Location can't slide vertically." );
      }
    }

    /// <summary>
    /// Left-side locations move right (X rises) when coming in, right-side locations move left. Top
    /// and Bottom throw.
    /// </summary>
    private void UpdateTargetPositionX( double movingDistance, bool isMovingIn )
    {
      switch( Location )
      {
        case MaterialToastLocationEnum.TopLeft:
        case MaterialToastLocationEnum.Left:
        case MaterialToastLocationEnum.BottomLeft:
          TargetPositionX = isMovingIn ? TargetPositionX + movingDistance : TargetPositionX - movingDistance;
          break;
        case MaterialToastLocationEnum.TopRight:
        case MaterialToastLocationEnum.Right:
        case MaterialToastLocationEnum.BottomRight:
          TargetPositionX = isMovingIn ? TargetPositionX - movingDistance : TargetPositionX + movingDistance;
          break;
        default:
          throw new InvalidOperationException( "This Location can't slide horizontally." );
      }
    }

    /// <summary>
    /// Called when the window's size changes.
    /// </summary>
    /// <param name="sender">The <see cref="Window"/>.</param>
    /// <param name="e">The event arguments.</param>
    internal void WindowOwner_SizeChanged( object sender, SizeChangedEventArgs e )
    {
      // Keeps the toast on its anchor edge when the window resizes. Right and bottom anchors move
      // by the full size change and centred ones by half. Example: Bottom, width 800→900 gives X
      // += 50. Acts only when the transform is a TranslateTransform.
      if( RenderTransform != null )
      {
        TranslateTransform transf = RenderTransform as TranslateTransform;
        if( transf != null )
        {
          Point renderPoint = new Point( transf.X, transf.Y );
          // Size change of the window. It is negative when the window shrinks, which pulls the
          // toast back the same way.
          Point move = new Point( e.NewSize.Width - e.PreviousSize.Width, e.NewSize.Height - e.PreviousSize.Height );

          switch( Location )
          {
            case MaterialToastLocationEnum.BottomLeft:
              renderPoint.Y += move.Y;
              break;
            case MaterialToastLocationEnum.BottomRight:
              renderPoint.X += move.X;
              renderPoint.Y += move.Y;
              break;
            case MaterialToastLocationEnum.Bottom:
              renderPoint.X += move.X / 2;
              renderPoint.Y += move.Y;
              break;
            case MaterialToastLocationEnum.TopLeft:
              // Anchored to the top-left corner, which does not move when the window resizes.
              break;
            case MaterialToastLocationEnum.TopRight:
              renderPoint.X += move.X;
              break;
            case MaterialToastLocationEnum.Top:
              renderPoint.X += move.X / 2;
              break;
            case MaterialToastLocationEnum.Left:
              renderPoint.Y += move.Y / 2;
              break;
            case MaterialToastLocationEnum.Right:
              renderPoint.X += move.X;
              renderPoint.Y += move.Y / 2;
              break;
            default:
              throw new InvalidOperationException( "Wrong Toast Location." );
          }

          // Installs a new transform rather than changing the current one.
          RenderTransform = new TranslateTransform( renderPoint.X, renderPoint.Y );
        }
      }
    }

    /// <summary>
    /// Runs only if this storyboard is still current. DisplayTime of zero (the default) or less
    /// starts no timer, so the toast stays open until closed. Otherwise, for example with 3
    /// seconds, a timer calls HideToast after 3 s.
    /// </summary>
    private void ShowToastCompleted( object sender, EventArgs e )
    {
      if( _showStoryboard != null )
      {
        TimeSpan? displayTime = DisplayTime;

        if( displayTime.Value.TotalMilliseconds > 0 )
        {
          // The timer is not stored. If the toast is closed earlier, the tick still calls
          // HideToast, which changes nothing once IsOpen is false.
          DispatcherTimer displayTimer = new DispatcherTimer() { Interval = displayTime.Value };
          displayTimer.Tick += DisplayTimer_Tick;
          displayTimer.Start();
        }

        RaiseEvent( new RoutedEventArgs( ShowCompletedEvent ) );
      }
    }

    /// <summary>
    /// Runs only if this storyboard is still current. The manager is told to settle toast positions
    /// first. Then both storyboards are torn down, the adorner is removed and HideCompleted is
    /// raised.
    /// </summary>
    private void HideToastCompleted( object sender, EventArgs e )
    {
      if( _hideStoryboard != null )
      {
        _toastAdornerManager.SetToastsFinalPosition( this );

        TryRemoveShowStoryboard();
        TryRemoveHideStoryboard();
        _toastAdornerManager.RemoveAdorner( this );

        RaiseEvent( new RoutedEventArgs( HideCompletedEvent ) );
      }
    }

    /// <summary>
    /// One-shot: on the first tick the handler detaches and the timer stops, then the toast closes.
    /// </summary>
    private void DisplayTimer_Tick( object sender, EventArgs e )
    {
      DispatcherTimer displayTimer = sender as DispatcherTimer;
      if( displayTimer != null )
      {
        displayTimer.Tick -= DisplayTimer_Tick;
        displayTimer.Stop();

        HideToast();
      }
    }
    #endregion //Methods

    #region Events

    /// <summary>
    /// CLR wrappers over the routed events, so handlers can be attached with += as well as through
    /// AddHandler.
    /// </summary>
    public event RoutedEventHandler Hiding
    {
      add
      {
        AddHandler( MaterialToast.HidingEvent, value );
      }
      remove
      {
        RemoveHandler( MaterialToast.HidingEvent, value );
      }
    }

    public event RoutedEventHandler HideCompleted
    {
      add
      {
        AddHandler( MaterialToast.HideCompletedEvent, value );
      }
      remove
      {
        RemoveHandler( MaterialToast.HideCompletedEvent, value );
      }
    }

    public event RoutedEventHandler Showing
    {
      add
      {
        AddHandler( MaterialToast.ShowingEvent, value );
      }
      remove
      {
        RemoveHandler( MaterialToast.ShowingEvent, value );
      }
    }

    public event RoutedEventHandler ShowCompleted
    {
      add
      {
        AddHandler( MaterialToast.ShowCompletedEvent, value );
      }
      remove
      {
        RemoveHandler( MaterialToast.ShowCompletedEvent, value );
      }
    }

    #endregion //Events

    #region Commands

    /// <summary>
    /// Handles the close command bound in the constructor by closing the toast.
    /// </summary>
    private void ExecuteCloseToast( object sender, ExecutedRoutedEventArgs e )
    {
      HideToast();
    }

    private void CanExecuteCloseToast( object sender, CanExecuteRoutedEventArgs e )
    {
      // Closing is always allowed, even when the toast is already closed.
      e.CanExecute = true;
    }

    #endregion //Commands

    #region IMaterialBrushes

    /// <summary>
    /// AddOwner shares MaterialButton's property identity, with this type's own default and a
    /// callback that recomputes the accent brush.
    /// </summary>
    public static readonly DependencyProperty MaterialAccentProperty =
                           MaterialButton.MaterialAccentProperty.AddOwner( typeof( MaterialToast ),
                           new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );

    public MaterialAccentEnum MaterialAccent
    {
      get
      {
        return ( MaterialAccentEnum )GetValue( MaterialAccentProperty );
      }
      set
      {
        SetValue( MaterialAccentProperty, value );
      }
    }

    private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( MaterialToast )d ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
    }

    /// <summary>
    /// First link of the chain accent → brush → foreground. SetCurrentValue keeps bindings on the
    /// brush property.
    /// </summary>
    protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
    {
      this.SetCurrentValue( MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
    }

    public static readonly DependencyProperty MaterialAccentBrushProperty =
                           MaterialButton.MaterialAccentBrushProperty.AddOwner( typeof( MaterialToast ),
                           new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ), OnMaterialAccentBrushChanged ) );

    public Brush MaterialAccentBrush
    {
      get
      {
        return ( Brush )GetValue( MaterialAccentBrushProperty );
      }
      set
      {
        SetValue( MaterialAccentBrushProperty, value );
      }
    }

    private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( MaterialToast )d ).OnMaterialAccentBrushChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
    }

    /// <summary>
    /// The brush change passes on to the foreground, so setting only MaterialAccent updates all
    /// three properties.
    /// </summary>
    protected virtual void OnMaterialAccentBrushChanged( Brush oldValue, Brush newValue )
    {
      this.SetCurrentValue( MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );
    }

    /// <summary>
    /// End of the chain. It has no change callback, so setting it directly affects nothing else.
    /// </summary>
    public static readonly DependencyProperty MaterialForegroundProperty =
                           MaterialButton.MaterialForegroundProperty.AddOwner( typeof( MaterialToast ),
                           new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

    public Brush MaterialForeground
    {
      get
      {
        return ( Brush )GetValue( MaterialForegroundProperty );
      }
      set
      {
        SetValue( MaterialForegroundProperty, value );
      }
    }

    #endregion //IMaterialBrushes
  }
}
