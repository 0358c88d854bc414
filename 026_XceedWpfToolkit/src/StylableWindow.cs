/*
 * Defines a Window whose frame is drawn by a WindowControl template part rather than by the
 * system. Coercion holds WindowStyle at None and AllowsTransparency at true, so the requested
 * style is kept in WindowStyleOverride instead. Most styling properties and all header, button and
 * resize routed events are borrowed from WindowControl through AddOwner. OnApplyTemplate finds the
 * part and forwards its events to virtual On* handlers. Each handler re-raises the event as this
 * window's own and, unless a handler marks it handled, runs a default action: drag, maximize
 * toggle, system menu, close, minimize or resize.
 */
using System;
using System.Linq.Expressions;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Interop;
using Xceed.Wpf.Toolkit.Primitives;
using Xceed.Wpf.Toolkit.Core;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Point = System.Windows.Point;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// The template is expected to contain a WindowControl named PART_WindowControl; OnApplyTemplate
  /// looks it up by this name, and without it none of the header, button or resize events are
  /// forwarded.
  /// </summary>
  [TemplatePart( Name = PART_WindowControl, Type = typeof( WindowControl ) )]
  public class StylableWindow : Window
  {
    #region CONSTRUCTORS

    /// <summary>
    /// Registers every property and routed event before any instance exists. Most are AddOwner
    /// calls, so StylableWindow and WindowControl share one identifier per property or event, and
    /// an event raised with one of these fields is the same RoutedEvent that WindowControl raises.
    /// </summary>
    static StylableWindow()
    {
      CloseButtonStyleProperty = WindowControl.CloseButtonStyleProperty.AddOwner( typeof( StylableWindow ) );
      CloseButtonVisibilityProperty = WindowControl.CloseButtonVisibilityProperty.AddOwner( typeof( StylableWindow ) );

      MaximizeButtonStyleProperty = WindowControl.MaximizeButtonStyleProperty.AddOwner( typeof( StylableWindow ) );

      MinimizeButtonStyleProperty = WindowControl.MinimizeButtonStyleProperty.AddOwner( typeof( StylableWindow ) );

      RestoreButtonStyleProperty = WindowControl.RestoreButtonStyleProperty.AddOwner( typeof( StylableWindow ) );

      TitleForegroundProperty = DependencyProperty.Register( "TitleForeground", typeof( Brush ),
        typeof( StylableWindow ), new UIPropertyMetadata( null ) );

      // The default title shadow is white with alpha 179 of 255, so about 70% opaque.
      TitleShadowBrushProperty = DependencyProperty.Register( "TitleShadowBrush", typeof( Brush ),
        typeof( StylableWindow ), new UIPropertyMetadata( new SolidColorBrush( Color.FromArgb( 179, 255, 255, 255 ) ) ) );

      WindowBackgroundProperty = WindowControl.WindowBackgroundProperty.AddOwner( typeof( StylableWindow ) );

      WindowBorderBrushProperty = WindowControl.WindowBorderBrushProperty.AddOwner( typeof( StylableWindow ) );

      WindowOpacityProperty = WindowControl.WindowOpacityProperty.AddOwner( typeof( StylableWindow ) );

      WindowBorderThicknessProperty = WindowControl.WindowBorderThicknessProperty.AddOwner( typeof( StylableWindow ) );

      WindowInactiveBackgroundProperty = WindowControl.WindowInactiveBackgroundProperty.AddOwner( typeof( StylableWindow ) );

      // Registered here rather than borrowed because the real WindowStyle is pinned to None; this
      // property records the requested style, defaulting to SingleBorderWindow.
      WindowStyleOverrideProperty = DependencyProperty.Register( "WindowStyleOverride", typeof( WindowStyle ),
        typeof( StylableWindow ), new PropertyMetadata( WindowStyle.SingleBorderWindow ) );

      WindowThicknessProperty = WindowControl.WindowThicknessProperty.AddOwner( typeof( StylableWindow ) );

      HeaderMouseLeftButtonClickedEvent = WindowControl.HeaderMouseLeftButtonClickedEvent.AddOwner( typeof( StylableWindow ) );

      HeaderMouseLeftButtonDoubleClickedEvent = WindowControl.HeaderMouseLeftButtonDoubleClickedEvent.AddOwner( typeof( StylableWindow ) );

      HeaderMouseRightButtonClickedEvent = WindowControl.HeaderMouseRightButtonClickedEvent.AddOwner( typeof( StylableWindow ) );

      HeaderIconClickedEvent = WindowControl.HeaderIconClickedEvent.AddOwner( typeof( StylableWindow ) );

      HeaderIconDoubleClickedEvent = WindowControl.HeaderIconDoubleClickedEvent.AddOwner( typeof( StylableWindow ) );

      CloseButtonClickedEvent = WindowControl.CloseButtonClickedEvent.AddOwner( typeof( StylableWindow ) );

      MaximizeButtonClickedEvent = WindowControl.MaximizeButtonClickedEvent.AddOwner( typeof( StylableWindow ) );

      MinimizeButtonClickedEvent = WindowControl.MinimizeButtonClickedEvent.AddOwner( typeof( StylableWindow ) );

      WindowResizeThumbDragEvent = WindowControl.WindowResizeThumbDragEvent.AddOwner( typeof( StylableWindow ) );

      // The default style is looked up under the StylableWindowKey type rather than under
      // StylableWindow itself.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( StylableWindow ), new FrameworkPropertyMetadata( typeof( StylableWindowKey ) ) );
      // WindowStyle defaults to None, and its coerce callback throws for any other value, so None
      // is the only value it can hold.
      WindowStyleProperty.OverrideMetadata( typeof( StylableWindow ), new FrameworkPropertyMetadata( (object)WindowStyle.None, null, new CoerceValueCallback( CoerceWindowStyleProperty ) ) );
      // AllowsTransparency defaults to true; coercing false throws, so true is the only value that
      // survives coercion.
      AllowsTransparencyProperty.OverrideMetadata( typeof( StylableWindow ), new FrameworkPropertyMetadata( true, null, new CoerceValueCallback( CoerceAllowTransparancyProperty ) ) );
    }

    public StylableWindow()
    {
      Licenser.VerifyLicense();
    }

    #endregion

    #region PUBLIC PROPERTIES

    public Style CloseButtonStyle
    {
      get
      {
        return ( Style )this.GetValue( CloseButtonStyleProperty );
      }
      set
      {
        this.SetValue( CloseButtonStyleProperty, value );
      }
    }

    public Visibility CloseButtonVisibility
    {
      get
      {
        return ( Visibility )this.GetValue( CloseButtonVisibilityProperty );
      }
      set
      {
        this.SetValue( CloseButtonVisibilityProperty, value );
      }
    }

    public Style MaximizeButtonStyle
    {
      get
      {
        return ( Style )this.GetValue( MaximizeButtonStyleProperty );
      }
      set
      {
        this.SetValue( MaximizeButtonStyleProperty, value );
      }
    }

    public Style MinimizeButtonStyle
    {
      get
      {
        return ( Style )this.GetValue( MinimizeButtonStyleProperty );
      }
      set
      {
        this.SetValue( MinimizeButtonStyleProperty, value );
      }
    }
    public Style RestoreButtonStyle
    {
      get
      {
        return ( Style )this.GetValue( RestoreButtonStyleProperty );
      }
      set
      {
        this.SetValue( RestoreButtonStyleProperty, value );
      }
    }

    public Brush TitleForeground
    {
      get
      {
        return ( Brush )this.GetValue( TitleForegroundProperty );
      }
      set
      {
        this.SetValue( TitleForegroundProperty, value );
      }
    }

    public Brush TitleShadowBrush
    {
      get
      {
        return ( Brush )this.GetValue( TitleShadowBrushProperty );
      }
      set
      {
        this.SetValue( TitleShadowBrushProperty, value );
      }
    }

    public Brush WindowBackground
    {
      get
      {
        return ( Brush )this.GetValue( WindowBackgroundProperty );
      }
      set
      {
        this.SetValue( WindowBackgroundProperty, value );
      }
    }

    public Brush WindowBorderBrush
    {
      get
      {
        return ( Brush )this.GetValue( WindowBorderBrushProperty );
      }
      set
      {
        this.SetValue( WindowBorderBrushProperty, value );
      }
    }

    public double WindowOpacity
    {
      get
      {
        return ( double )this.GetValue( WindowOpacityProperty );
      }
      set
      {
        this.SetValue( WindowOpacityProperty, value );
      }
    }

    public Thickness WindowBorderThickness
    {
      get
      {
        return ( Thickness )this.GetValue( WindowBorderThicknessProperty );
      }
      set
      {
        this.SetValue( WindowBorderThicknessProperty, value );
      }
    }

    public Brush WindowInactiveBackground
    {
      get
      {
        return ( Brush )this.GetValue( WindowInactiveBackgroundProperty );
      }
      set
      {
        this.SetValue( WindowInactiveBackgroundProperty, value );
      }
    }

    /// <summary>
    /// Because WindowStyle can only be None, this property carries the style the caller asked for;
    /// nothing in this class applies it to the real WindowStyle.
    /// </summary>
    public WindowStyle WindowStyleOverride
    {
      get
      {
        return ( WindowStyle )this.GetValue( WindowStyleOverrideProperty );
      }
      set
      {
        this.SetValue( WindowStyleOverrideProperty, value );
      }
    }

    public Thickness WindowThickness
    {
      get
      {
        return ( Thickness )this.GetValue( WindowThicknessProperty );
      }
      set
      {
        this.SetValue( WindowThicknessProperty, value );
      }
    }

    #endregion

    #region EVENTS

    /// <summary>
    /// Runs on each template application. The check repeats the coercion rule at template time and
    /// throws InvalidDataException when WindowStyle is not None.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      if( WindowStyle != WindowStyle.None )
      {
        throw new InvalidDataException( "Property WindowStyle should be None. Use WindowStyleOverride to change the style of the StylableWindow." );
      }

      if( _windowControl != null )
      {
        _windowControl.HeaderMouseLeftButtonClicked -= new MouseButtonEventHandler( ( o, e ) => OnHeaderMouseLeftButtonClicked( e ) );
        _windowControl.HeaderMouseLeftButtonDoubleClicked -= new MouseButtonEventHandler( ( o, e ) => OnHeaderMouseLeftButtonDoubleClicked( e ) );
        _windowControl.HeaderMouseRightButtonClicked -= new MouseButtonEventHandler( ( o, e ) => OnHeaderMouseRightButtonClicked( e ) );
        _windowControl.HeaderIconClicked -= new MouseButtonEventHandler( ( o, e ) => OnHeaderIconClicked( e ) );
        _windowControl.HeaderIconDoubleClicked -= new MouseButtonEventHandler( ( o, e ) => OnHeaderIconDoubleClicked( e ) );
        _windowControl.CloseButtonClicked -= new RoutedEventHandler( ( o, e ) => OnCloseButtonClicked( e ) );
        _windowControl.MaximizeButtonClicked -= new RoutedEventHandler( ( o, e ) => OnMaximizeButtonClicked( e ) );
        _windowControl.MinimizeButtonClicked -= new RoutedEventHandler( ( o, e ) => OnMinimizeButtonClicked( e ) );
        _windowControl.WindowResizeThumbDrag += new WindowResizeDragEventHandler( ( o, e ) => OnWindowResize( e ) );
      }

      // A template without the part, or with an element of another type under that name, leaves
      // _windowControl null, so none of the forwarding below is set up.
      _windowControl = Template.FindName( PART_WindowControl, this ) as WindowControl;

      if( _windowControl != null )
      {
        // Each lambda drops the sender and passes the args to the matching virtual handler, so
        // subclasses change behaviour by overriding those methods.
        _windowControl.HeaderMouseLeftButtonClicked += new MouseButtonEventHandler( ( o, e ) => OnHeaderMouseLeftButtonClicked( e ) );
        _windowControl.HeaderMouseLeftButtonDoubleClicked += new MouseButtonEventHandler( ( o, e ) => OnHeaderMouseLeftButtonDoubleClicked( e ) );
        _windowControl.HeaderMouseRightButtonClicked += new MouseButtonEventHandler( ( o, e ) => OnHeaderMouseRightButtonClicked( e ) );
        _windowControl.HeaderIconClicked += new MouseButtonEventHandler( ( o, e ) => OnHeaderIconClicked( e ) );
        _windowControl.HeaderIconDoubleClicked += new MouseButtonEventHandler( ( o, e ) => OnHeaderIconDoubleClicked( e ) );
        _windowControl.CloseButtonClicked += new RoutedEventHandler( ( o, e ) => OnCloseButtonClicked( e ) );
        _windowControl.MaximizeButtonClicked += new RoutedEventHandler( ( o, e ) => OnMaximizeButtonClicked( e ) );
        _windowControl.MinimizeButtonClicked += new RoutedEventHandler( ( o, e ) => OnMinimizeButtonClicked( e ) );
        _windowControl.WindowResizeThumbDrag += new WindowResizeDragEventHandler( ( o, e ) => OnWindowResize( e ) );
      }
    }

    /// <summary>
    /// These CLR events only add and remove handlers for the shared routed events on this window;
    /// the On* handlers raise those events with Source set to this window.
    /// </summary>
    public event MouseButtonEventHandler HeaderMouseLeftButtonClicked
    {
      add
      {
        this.AddHandler( HeaderMouseLeftButtonClickedEvent, value );
      }
      remove
      {
        this.RemoveHandler( HeaderMouseLeftButtonClickedEvent, value );
      }
    }

    public event MouseButtonEventHandler HeaderMouseLeftButtonDoubleClicked
    {
      add
      {
        this.AddHandler( HeaderMouseLeftButtonDoubleClickedEvent, value );
      }
      remove
      {
        this.RemoveHandler( HeaderMouseLeftButtonDoubleClickedEvent, value );
      }
    }

    public event MouseButtonEventHandler HeaderMouseRightButtonClicked
    {
      add
      {
        this.AddHandler( HeaderMouseRightButtonClickedEvent, value );
      }
      remove
      {
        this.RemoveHandler( HeaderMouseRightButtonClickedEvent, value );
      }
    }

    public event MouseButtonEventHandler HeaderIconClicked
    {
      add
      {
        this.AddHandler( HeaderIconClickedEvent, value );
      }
      remove
      {
        this.RemoveHandler( HeaderIconClickedEvent, value );
      }
    }

    public event MouseButtonEventHandler HeaderIconDoubleClicked
    {
      add
      {
        this.AddHandler( HeaderIconDoubleClickedEvent, value );
      }
      remove
      {
        this.RemoveHandler( HeaderIconDoubleClickedEvent, value );
      }
    }

    public event RoutedEventHandler CloseButtonClicked
    {
      add
      {
        this.AddHandler( CloseButtonClickedEvent, value );
      }
      remove
      {
        this.RemoveHandler( CloseButtonClickedEvent, value );
      }
    }

    public event RoutedEventHandler MaximizeButtonClicked
    {
      add
      {
        this.AddHandler( MaximizeButtonClickedEvent, value );
      }
      remove
      {
        this.RemoveHandler( MaximizeButtonClickedEvent, value );
      }
    }

    public event RoutedEventHandler MinimizeButtonClicked
    {
      add
      {
        this.AddHandler( MinimizeButtonClickedEvent, value );
      }
      remove
      {
        this.RemoveHandler( MinimizeButtonClickedEvent, value );
      }
    }

    public event WindowResizeDragEventHandler WindowResizeThumbDrag
    {
      add
      {
        this.AddHandler( WindowResizeThumbDragEvent, value );
      }
      remove
      {
        this.RemoveHandler( WindowResizeThumbDragEvent, value );
      }
    }

    #endregion

    #region Event Invokers

    /// <summary>
    /// Accepts only None. Any other value throws instead of being coerced back, so assigning, for
    /// example, ToolWindow fails at the assignment itself.
    /// </summary>
    private static object CoerceWindowStyleProperty( DependencyObject sender, object value )
    {
      if( ( WindowStyle )value == WindowStyle.None )
        return WindowStyle.None;

      // The property name in the message is taken from this lambda rather than written as a string
      // literal.
      string properityName = ReflectionHelper.GetPropertyOrFieldName<WindowStyle>( () => ( ( StylableWindow )null ).WindowStyleOverride );

      throw new InvalidOperationException( string.Format( "You cannot set the WindowStyle of a StylableWindow to something else than None. Use {0} property instead", properityName ) );
    }

    /// <summary>
    /// Same rule for AllowsTransparency: true passes and false throws.
    /// </summary>
    private static object CoerceAllowTransparancyProperty( DependencyObject sender, object value )
    {
      if( ( bool )value == false )
      {
        throw new InvalidOperationException( "AllowTransparency property cannot be set to false on a StylableWindow" );
      }

      return true;
    }

    /// <summary>
    /// Default handling of a left click on the header. IsCurrentWindow drops events whose
    /// OriginalSource is not this window's own WindowControl part, such as events from other
    /// WindowControl instances that reach here.
    /// </summary>
    protected virtual void OnHeaderMouseLeftButtonClicked( MouseButtonEventArgs e )
    {
      if( !IsCurrentWindow( e.OriginalSource ) )
        return;
      // Because these events are added owners of WindowControl's, the incoming args carry the same
      // RoutedEvent. Marking them handled keeps ordinary handlers later on their route from also
      // receiving them, so subscribers see only the copy raised below.
      e.Handled = true;

      // A new args object with Source set to this window is raised, so any handler can cancel the
      // default action by setting Handled.
      MouseButtonEventArgs eventArgs = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left );
      eventArgs.RoutedEvent = StylableWindow.HeaderMouseLeftButtonClickedEvent;
      eventArgs.Source = this;

      RaiseEvent( eventArgs );

      if( !eventArgs.Handled )
      {
        // While the window is maximized, no drag starts here. OnMaximizedHeaderDrag is attached to
        // HeaderDragDelta instead, and it restores and moves the window only after the drag passes
        // the system threshold.
        if( this.WindowState == WindowState.Maximized )
        {
          _windowControl.HeaderDragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler( OnMaximizedHeaderDrag );
        }
        else
        {
          // DragMove hands the move to the system for as long as the left button is held.
          this.DragMove();
        }
      }
    }

    /// <summary>
    /// Double click on the header follows the same filter-and-re-raise pattern. If the event is not
    /// handled, MaximizeNormal toggles between Maximized and Normal, and does nothing when
    /// ResizeMode disallows resizing.
    /// </summary>
    protected virtual void OnHeaderMouseLeftButtonDoubleClicked( MouseButtonEventArgs e )
    {
      if( !IsCurrentWindow( e.OriginalSource ) )
        return;
      e.Handled = true;

      MouseButtonEventArgs eventArgs = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left );
      eventArgs.RoutedEvent = StylableWindow.HeaderMouseLeftButtonDoubleClickedEvent;
      eventArgs.Source = this;

      RaiseEvent( eventArgs );

      if( !eventArgs.Handled )
      {
        this.MaximizeNormal();
      }
    }

    /// <summary>
    /// Right click on the header opens the system menu at the cursor (clickedIcon false).
    /// </summary>
    protected virtual void OnHeaderMouseRightButtonClicked( MouseButtonEventArgs e )
    {
      if( !IsCurrentWindow( e.OriginalSource ) )
        return;
      e.Handled = true;

      MouseButtonEventArgs eventArgs = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Right );
      eventArgs.RoutedEvent = StylableWindow.HeaderMouseRightButtonClickedEvent;
      eventArgs.Source = this;

      RaiseEvent( eventArgs );

      if( !eventArgs.Handled )
      {
        this.ShowSystemMenu( e, false );
      }
    }

    /// <summary>
    /// A click on the header icon opens the system menu anchored below the icon area instead of at
    /// the cursor.
    /// </summary>
    protected virtual void OnHeaderIconClicked( MouseButtonEventArgs e )
    {
      if( !IsCurrentWindow( e.OriginalSource ) )
        return;
      e.Handled = true;

      MouseButtonEventArgs eventArgs = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left );
      eventArgs.RoutedEvent = StylableWindow.HeaderIconClickedEvent;
      eventArgs.Source = this;

      RaiseEvent( eventArgs );

      if( !eventArgs.Handled )
      {
        this.ShowSystemMenu( e, true );
      }
    }

    /// <summary>
    /// Double click on the icon closes the window unless a handler marks the re-raised event
    /// handled.
    /// </summary>
    protected virtual void OnHeaderIconDoubleClicked( MouseButtonEventArgs e )
    {
      if( !IsCurrentWindow( e.OriginalSource ) )
        return;
      e.Handled = true;

      MouseButtonEventArgs eventArgs = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left );
      eventArgs.RoutedEvent = StylableWindow.HeaderIconDoubleClickedEvent;
      eventArgs.Source = this;

      RaiseEvent( eventArgs );

      if( !eventArgs.Handled )
      {
        this.Close();
      }
    }

    /// <summary>
    /// The close, maximize and minimize buttons carry plain RoutedEventArgs, so the re-raised copy
    /// is built with the event and this window as source in one constructor call.
    /// </summary>
    protected virtual void OnCloseButtonClicked( RoutedEventArgs e )
    {
      if( !IsCurrentWindow( e.OriginalSource ) )
        return;
      e.Handled = true;

      RoutedEventArgs closeButtonClickedventArgs = new RoutedEventArgs( StylableWindow.CloseButtonClickedEvent, this );
      this.RaiseEvent( closeButtonClickedventArgs );

      if( !closeButtonClickedventArgs.Handled )
      {
        this.Close();
      }
    }

    protected virtual void OnMaximizeButtonClicked( RoutedEventArgs e )
    {
      if( !IsCurrentWindow( e.OriginalSource ) )
        return;
      e.Handled = true;

      RoutedEventArgs maximizeeButtonClickedventArgs = new RoutedEventArgs( StylableWindow.MaximizeButtonClickedEvent, this );
      this.RaiseEvent( maximizeeButtonClickedventArgs );

      if( !maximizeeButtonClickedventArgs.Handled )
      {
        this.MaximizeNormal();
      }
    }

    protected virtual void OnMinimizeButtonClicked( RoutedEventArgs e )
    {
      if( !IsCurrentWindow( e.OriginalSource ) )
        return;
      e.Handled = true;

      RoutedEventArgs minimizeButtonClickedventArgs = new RoutedEventArgs( StylableWindow.MinimizeButtonClickedEvent, this );
      this.RaiseEvent( minimizeButtonClickedventArgs );

      if( !minimizeButtonClickedventArgs.Handled )
      {
        this.MinimizeNormal();
      }
    }

    /// <summary>
    /// Resize thumb drags are copied, with their thumb ID and horizontal and vertical changes, into
    /// fresh args. Handlers can then inspect the deltas and suppress the default resize by marking
    /// the args handled.
    /// </summary>
    protected virtual void OnWindowResize( WindowResizeDragEventArgs e )
    {
      if( !IsCurrentWindow( e.OriginalSource ) )
        return;
      e.Handled = true;

      WindowResizeDragEventArgs eventArgs = new WindowResizeDragEventArgs( e.ThumbID, e.HorizontalChange, e.VerticalChange );
      eventArgs.RoutedEvent = StylableWindow.WindowResizeThumbDragEvent;
      eventArgs.Source = this;

      this.RaiseEvent( eventArgs );

      if( !eventArgs.Handled )
      {
        ResizeWindow( eventArgs ); // Change this method to change default Resize behavior
      }
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Win32 imports used only by ShowSystemMenu to display the window's system menu and run the
    /// chosen command.
    /// </summary>
    [DllImport("user32.dll")]
    static extern IntPtr GetSystemMenu( IntPtr hWnd, bool bRevert );


    [DllImport("user32.dll")]
    static extern int TrackPopupMenu( IntPtr hMenu, int wFlags, int x, int y, int nReserved, IntPtr hwnd, ref RECT lprc );

    [DllImport("user32.dll")]
    static extern int EnableMenuItem( IntPtr hMenu, int wIDEnableItem, int wEnable );

    [DllImport( "user32.dll" )]
    static extern int SetMenuDefaultItem( IntPtr hMenu, int wIDEfaultItem, int wByPos );

    [DllImport("user32.dll")] 
    static extern bool PostMessage( IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam );

    /// <summary>
    /// Returns true only when the event originated at this window's current WindowControl part; the
    /// comparison goes through object.Equals, so a null part matches no non-null source.
    /// </summary>
    bool IsCurrentWindow( object windowtoTest )
    {
      return object.Equals( _windowControl, windowtoTest );
    }

    /// <summary>
    /// Attached by OnHeaderMouseLeftButtonClicked while the window is maximized, and called on each
    /// header drag delta. It detaches itself once the window is no longer maximized, or once
    /// movement exceeds the system drag threshold on either axis. Jitter below the threshold leaves
    /// the window maximized and the handler attached.
    /// </summary>
    void OnMaximizedHeaderDrag( object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e )
    {
      if( this.WindowState != WindowState.Maximized )
      {
        _windowControl.HeaderDragDelta -= new System.Windows.Controls.Primitives.DragDeltaEventHandler( OnMaximizedHeaderDrag );
        return;
      }

      if( Math.Abs( e.HorizontalChange ) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs( e.VerticalChange ) > SystemParameters.MinimumVerticalDragDistance )
      {
        _windowControl.HeaderDragDelta -= new System.Windows.Controls.Primitives.DragDeltaEventHandler( OnMaximizedHeaderDrag );

        // Gets the cursor position relative to the window, then the same point in screen
        // coordinates, both before the state change below moves the window.
        Point currentHeaderPosition = Mouse.GetPosition( this );

        Point currentMousePosition = this.PointToScreen( currentHeaderPosition );

        this.WindowState = WindowState.Normal;

        // Centres the restored window horizontally on the cursor and keeps the cursor at its
        // height in the header, less the resize frame border. For example, cursor at screen (800,
        // 15), window-relative Y 15, Width 600 and a border of 4 give Left = 800 - 300 = 500 and
        // Top = 15 - (15 - 4) = 4.
        this.Left = currentMousePosition.X - ( this.Width / 2 );
        this.Top = currentMousePosition.Y - ( currentHeaderPosition.Y - SystemParameters.ResizeFrameVerticalBorderWidth );

        // Taking mouse capture on the window and releasing it moves capture away from whichever
        // element held it during the header drag, before DragMove starts the system move.
        this.CaptureMouse();
        this.ReleaseMouseCapture();
        this.DragMove();

        // Marks this delta consumed so that later handlers on its route do not also act on it.
        e.Handled = true;
      }
    }

    /// <summary>
    /// Default resize: passes the args to WindowUtilities.ResizeWindow together with getter and
    /// setter pairs for this window's Left and Top.
    /// </summary>
    private void ResizeWindow( WindowResizeDragEventArgs e )
    {
      WindowUtilities.ResizeWindow( e, this,
        () => this.Left,
        x => this.Left = x,
        () => this.Top,
        x => this.Top = x );
    }

    /// <summary>
    /// Toggles Maximized and Normal only when ResizeMode is CanResize or CanResizeWithGrip. With
    /// NoResize or CanMinimize, both the header double click and the maximize button leave the
    /// state unchanged. From Minimized it goes to Maximized, because only Maximized maps to Normal.
    /// </summary>
    void MaximizeNormal()
    {
      if( ( this.ResizeMode == ResizeMode.CanResize || this.ResizeMode == ResizeMode.CanResizeWithGrip ) )
      {
        this.WindowState = ( this.WindowState == WindowState.Maximized ) ? WindowState.Normal : WindowState.Maximized;
      }
    }

    /// <summary>
    /// Minimized goes to Normal and any other state goes to Minimized. A maximized window minimized
    /// here therefore comes back as Normal, not Maximized, on the next call.
    /// </summary>
    void MinimizeNormal()
    {
      this.WindowState = ( this.WindowState == WindowState.Minimized ) ? WindowState.Normal : WindowState.Minimized;
    }

    /// <summary>
    /// Shows the Win32 system menu for this window and posts the chosen command. For an icon click
    /// the anchor is Left and Top offset by WindowThickness and WindowBorderThickness, below the
    /// header: Left 100, Top 50, thickness 5, border 1 and header height 30 give (106, 81).
    /// Otherwise the click position is converted to screen coordinates.
    /// </summary>
    [SecuritySafeCritical]
    void ShowSystemMenu( MouseButtonEventArgs e, bool clickedIcon )
    {
      WindowInteropHelper windowInteropHelper = new WindowInteropHelper( this );

      Point menuPoint = ( clickedIcon ) ? new Point( ( this.Left + _windowControl.WindowThickness.Left + _windowControl.WindowBorderThickness.Left ), ( this.Top + _windowControl.GetHeaderHeight() + _windowControl.WindowBorderThickness.Top ) )
      : this.PointToScreen( e.GetPosition( this ) );

      // Passing bRevert false returns a handle to the window's current system menu rather than
      // resetting it.
      IntPtr menu = GetSystemMenu( windowInteropHelper.Handle, false );
      // Sets menu entries to match the window state. When maximized, Restore is enabled and
      // Maximize, Move and Size are disabled; otherwise the reverse. The default item is Restore
      // or Maximize accordingly, addressed by command ID because the last argument is 0.
      EnableMenuItem( menu, SystemMenuItem_Restore, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Enabled : SystemMenuItem_Disabled );
      EnableMenuItem( menu, SystemMenuItem_Maximize, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Disabled : SystemMenuItem_Enabled );
      EnableMenuItem( menu, SystemMenuItem_Move, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Disabled : SystemMenuItem_Enabled );
      EnableMenuItem( menu, SystemMenuItem_Size, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Disabled : SystemMenuItem_Enabled );
      SetMenuDefaultItem( menu, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Restore : SystemMenuItem_Maximize, 0 );

      var lprc = new RECT();
      // With the return-command flag, TrackPopupMenu waits until the menu closes and returns the
      // chosen item's command ID instead of sending it. PostMessage then delivers that ID to this
      // window as a system command.
      int retValue = TrackPopupMenu( menu, SystemMenuReturnCommand, ( int )menuPoint.X, ( int )menuPoint.Y, 0, windowInteropHelper.Handle, ref lprc );
      PostMessage( windowInteropHelper.Handle, SystemCommand, new IntPtr( retValue ), IntPtr.Zero );
    }

    #endregion

    #region Structures

    /// <summary>
    /// A zeroed rectangle passed by reference to TrackPopupMenu; its four int fields follow the
    /// Win32 RECT order.
    /// </summary>
    private struct RECT
    {
      public int Left;
      public int Top;
      public int Right;
      public int Bottom;
    }

    #endregion

    #region Constants

    /// <summary>
    /// The name the template must give the WindowControl part; the TemplatePart attribute uses the
    /// same constant.
    /// </summary>
    private const string PART_WindowControl = "PART_WindowControl";

    /// <summary>
    /// Message ID that ShowSystemMenu posts with the menu's chosen command.
    /// </summary>
    private const int SystemCommand = 0x112;
    /// <summary>
    /// TrackPopupMenu flag that makes the call return the selected command ID.
    /// </summary>
    private const int SystemMenuReturnCommand = 0x100;
    /// <summary>
    /// Flag values passed to EnableMenuItem.
    /// </summary>
    private const int SystemMenuItem_Enabled = 0x0;
    private const int SystemMenuItem_Disabled = 0x1;
    /// <summary>
    /// Command IDs of the system menu items whose state ShowSystemMenu sets.
    /// </summary>
    private const int SystemMenuItem_Size = 0xF000;
    private const int SystemMenuItem_Move = 0xF010;
    private const int SystemMenuItem_Restore = 0xF120;
    private const int SystemMenuItem_Maximize = 0xF030;

    #endregion

    #region INTERNAL FIELDS
 
    /// <summary>
    /// Template part found by OnApplyTemplate. Every On* handler compares event sources against it,
    /// and the maximized-drag and system menu code read it directly.
    /// </summary>
    private WindowControl _windowControl = null;

    #endregion


    #region Dependency Property Fields

    /// <summary>
    /// Assigned in the static constructor; the CLR properties above are thin GetValue and SetValue
    /// wrappers over these identifiers.
    /// </summary>
    public static readonly DependencyProperty CloseButtonStyleProperty;
    public static readonly DependencyProperty CloseButtonVisibilityProperty;
    public static readonly DependencyProperty MaximizeButtonStyleProperty;
    public static readonly DependencyProperty MinimizeButtonStyleProperty;
    public static readonly DependencyProperty RestoreButtonStyleProperty;
    public static readonly DependencyProperty TitleForegroundProperty;
    public static readonly DependencyProperty TitleShadowBrushProperty;
    public static readonly DependencyProperty WindowBackgroundProperty;
    public static readonly DependencyProperty WindowBorderBrushProperty;
    public static readonly DependencyProperty WindowOpacityProperty;
    public static readonly DependencyProperty WindowBorderThicknessProperty;
    public static readonly DependencyProperty WindowInactiveBackgroundProperty;
    public static readonly DependencyProperty WindowStyleOverrideProperty;
    public static readonly DependencyProperty WindowThicknessProperty;

    #endregion

    #region Routed Events Fields

    /// <summary>
    /// Assigned in the static constructor from WindowControl's events. The On* handlers raise these
    /// with this window as source, and the CLR events add and remove handlers through them.
    /// </summary>
    public static readonly RoutedEvent HeaderMouseLeftButtonClickedEvent;
    public static readonly RoutedEvent HeaderMouseLeftButtonDoubleClickedEvent;

    public static readonly RoutedEvent HeaderMouseRightButtonClickedEvent;

    public static readonly RoutedEvent HeaderIconClickedEvent;
    public static readonly RoutedEvent HeaderIconDoubleClickedEvent;

    public static readonly RoutedEvent CloseButtonClickedEvent;

    public static readonly RoutedEvent MaximizeButtonClickedEvent;

    public static readonly RoutedEvent MinimizeButtonClickedEvent;

    public static readonly RoutedEvent WindowResizeThumbDragEvent;

    #endregion

  }
}
