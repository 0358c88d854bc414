/*
 * A WPF window that draws its own chrome through a templated part named PART_WindowControl, while
 * the native WindowStyle is held at None and ResizeMode at NoResize. The look and resize behaviour
 * the caller wants are kept in override properties instead. Once the template is applied, the
 * part's header, icon, button and resize-thumb events go to virtual handlers. Each handler
 * re-raises the event on the window and falls back to a default action (drag, maximize toggle,
 * system menu, close, minimize, resize) only when no subscriber handled it. After the native
 * handle exists, a message hook handles the min/max-info request, and the system menu is built and
 * shown through user32 calls. The field _windowControl is shared by all handlers and stays null
 * until OnApplyTemplate finds the part, so every default action that needs it checks for null
 * first.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Core;
using Xceed.Wpf.Toolkit.Core.UIAutomation;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    [TemplatePart( Name = "PART_WindowControl", Type = typeof( WindowControl ) )]
    public partial class StyleableWindow : Window
    {
        #region NativeMethods for controlling the size on maximizing.

        /// <summary>
        /// Native point of two 32-bit integers. C# structs default to sequential layout, so the
        /// fields marshal in the order they are declared.
        /// </summary>
        private struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Three point pairs read in declared order (Reserved, MaxSize, Position) from the pointer
        /// that the min/max-info message carries in lParam.
        /// </summary>
        private struct MINMAXINFO
        {
            public POINT Reserved;
            public POINT MaxSize;
            public POINT Position;
        }

        /// <summary>
        /// Native rectangle given as its edges, not as origin and size. Its width is Right - Left,
        /// so a rect from 100 to 900 is 800 wide.
        /// </summary>
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// A class rather than a struct, so it is passed to GetMonitorInfo by reference, and the
        /// native side can fill rcMonitor, rcWork and dwFlags in place.
        /// </summary>
        [ StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto ) ]
        private class MONITORINFO
        {
            /// <summary>
            /// The native call needs this size field filled in before the call, so it is set at
            /// construction to the marshaled size of this same class.
            /// </summary>
            public int cbSize = Marshal.SizeOf( typeof( MONITORINFO ) );
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// With bRevert false it returns the handle of the window's own system menu, which
        /// ShowSystemMenu edits and then shows.
        /// </summary>
        [ DllImport( "user32.dll", EntryPoint = "GetSystemMenu" ) ]
        private static extern IntPtr GetSystemMenu( IntPtr hWnd, bool bRevert );

        /// <summary>
        /// Called by ShowSystemMenu with the return-command flag, so the chosen item's command id
        /// comes back as the result instead of being sent to the window.
        /// </summary>
        [ DllImport( "user32.dll", EntryPoint = "TrackPopupMenu" ) ]
        private static extern int TrackPopupMenu( IntPtr hMenu, int wFlags, int x, int y, int nReserved, IntPtr hwnd, ref RECT lprc );

        /// <summary>
        /// Enables or grays one menu item, found by its command id, using the
        /// SystemMenuItem_Enabled or SystemMenuItem_Disabled flag.
        /// </summary>
        [ DllImport( "user32.dll", EntryPoint = "EnableMenuItem" ) ]
        private static extern int EnableMenuItem( IntPtr hMenu, int wIDEnableItem, int wEnable );

        [ DllImport( "user32.dll", EntryPoint = "SetMenuDefaultItem" ) ]
        private static extern int SetMenuDefaultItem( IntPtr hMenu, int wIDEfaultItem, int wByPos );

        /// <summary>
        /// Queues a message without waiting. ShowSystemMenu uses it to send the picked system
        /// command back to this window's own message loop.
        /// </summary>
        [ DllImport( "user32.dll", EntryPoint = "PostMessage" ) ]
        private static extern bool PostMessage( IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam );


        /// <summary>
        /// Win32 message and command ids used by the native paths below. SystemCommand and
        /// SystemGetMinMaxInfo are message ids, the SystemMenuItem_ ids name system-menu commands,
        /// and the two flag values control item enabling.
        /// </summary>
        private const int SystemCommand = 0x0112;
        private const int SystemMenuReturnCommand = 0x0100;
        private const int SystemMenuItem_Enabled = 0x00000000;
        private const int SystemMenuItem_Disabled = 0x00000001;
        private const int SystemMenuItem_Size = 0xF000;
        private const int SystemMenuItem_Move = 0xF010;
        private const int SystemMenuItem_Restore = 0xF120;
        private const int SystemMenuItem_Maximize = 0xF030;
        private const int SystemGetMinMaxInfo = 0x0024;
        private const int NearestMonitor = 2;

        /// <summary>
        /// With the NearestMonitor flag it returns the monitor closest to the window, even when the
        /// window lies on no monitor at all.
        /// </summary>
        [ DllImport( "User32", EntryPoint = "MonitorFromWindow" ) ]
        private static extern IntPtr MonitorFromWindow( IntPtr handle, Int32 flags );

        /// <summary>
        /// Fills the passed MONITORINFO with the monitor's full rectangle and its work area.
        /// </summary>
        [ DllImport( "user32", EntryPoint = "GetMonitorInfo" ) ]
        private static extern bool GetMonitorInfo( IntPtr hMonitor, MONITORINFO lpmi );
        #endregion

        #region Dependency Properties
        /// <summary>
        /// This DependencyProperty is associated with the Style used by the CloseButton.
        /// </summary>
        public static readonly DependencyProperty CloseButtonStyleProperty = WindowControl.CloseButtonStyleProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the Visibility property of the CloseButton.
        /// </summary>
        public static readonly DependencyProperty CloseButtonVisibilityProperty = WindowControl.CloseButtonVisibilityProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the Style used by the MaximizeButton.
        /// </summary>
        public static readonly DependencyProperty MaximizeButtonStyleProperty = WindowControl.MaximizeButtonStyleProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the Style used by the MinimizeButton.
        /// </summary>
        public static readonly DependencyProperty MinimizeButtonStyleProperty = WindowControl.MinimizeButtonStyleProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the ResizeMode of the window. Should not be set or based on other Controls.
        /// </summary>
        public static readonly DependencyProperty ResizeModeOverrideProperty = DependencyProperty.Register( "ResizeModeOverride"
            , typeof( ResizeMode )
            , typeof( StyleableWindow )
            , new PropertyMetadata( ResizeMode.CanResize ) );

        /// <summary>
        /// This DependencyProperty is associated with the Style used by the RestoreButton.
        /// </summary>
        public static readonly DependencyProperty RestoreButtonStyleProperty = WindowControl.RestoreButtonStyleProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the Foreground of the Header Title.
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register( "TitleForeground"
            , typeof( Brush )
            , typeof( StyleableWindow )
            , new UIPropertyMetadata( null ) );

        /// <summary>
        /// This DependencyProperty is associated with the DropShadowEffect of the Title.
        /// </summary>
        public static readonly DependencyProperty TitleShadowBrushProperty = DependencyProperty.Register( "TitleShadowBrush"
            , typeof( Brush )
            , typeof( StyleableWindow )
            , new UIPropertyMetadata( new SolidColorBrush( Color.FromArgb( 179,255,255,255 ) ) ) );

        /// <summary>
        /// This DependencyProperty is associated with Text within the header section of the Window.
        /// </summary>
        public static readonly DependencyProperty TitleFontSizeProperty = DependencyProperty.Register( "TitleFontSize"
            , typeof( double )
            , typeof( StyleableWindow )
            , new UIPropertyMetadata( 15.0 ) );

        /// <summary>
        /// This DependencyProperty is associated with the WindowBackground.
        /// </summary>
        public static readonly DependencyProperty WindowBackgroundProperty = WindowControl.WindowBackgroundProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the WindowBorderBrush property. Use this instead of BorderBrush.
        /// </summary>
        public static readonly DependencyProperty WindowBorderBrushProperty = WindowControl.WindowBorderBrushProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the Opacity property.
        /// </summary>
        public static readonly DependencyProperty WindowOpacityProperty = WindowControl.WindowOpacityProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the WindowBorderThickness property. Use this instead of BorderThickness.
        /// </summary>
        public static readonly DependencyProperty WindowBorderThicknessProperty = WindowControl.WindowBorderThicknessProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the WindowInactiveBackground
        /// </summary>
        public static readonly DependencyProperty WindowInactiveBackgroundProperty = WindowControl.WindowInactiveBackgroundProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the WindowStyle.
        /// </summary>
        public static readonly DependencyProperty WindowStyleOverrideProperty = DependencyProperty.Register( "WindowStyleOverride"
            , typeof( WindowStyle )
            , typeof( StyleableWindow )
            , new PropertyMetadata( WindowStyle.SingleBorderWindow ) );

        /// <summary>
        /// This DependencyProperty is associated with the WindowThickness (Margin around all Window Contents). This will affect the rendering of the WindowShadow and the size of the window.
        /// </summary>
        public static readonly DependencyProperty WindowThicknessProperty = WindowControl.WindowThicknessProperty.AddOwner( typeof( StyleableWindow ) );


        #endregion



        #region Coerce methods


        /// <summary>
        /// Replaces Window's defaults for this type: it takes its default style from
        /// StyleableWindowKey, and it sets WindowStyle and ResizeMode to None and NoResize with
        /// coercion callbacks. This means the native chrome and native resize frame are never used,
        /// and the template draws both.
        /// </summary>
        static StyleableWindow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( StyleableWindow ), new FrameworkPropertyMetadata( typeof( StyleableWindowKey ) ) );
            Window.WindowStyleProperty.OverrideMetadata( typeof( StyleableWindow ), new FrameworkPropertyMetadata( WindowStyle.None, null, CoerceWindowStyleProperty ) );
            Window.ResizeModeProperty.OverrideMetadata( typeof( StyleableWindow ), new FrameworkPropertyMetadata( ResizeMode.NoResize, null, CoerceResizeModeProperty ) );
        }

        /// <summary>
        /// Coercion callback for WindowStyle. None passes through unchanged; any other value throws
        /// instead of being coerced. The error message names the WindowStyleOverride property
        /// through ReflectionHelper.
        /// </summary>
        private static object CoerceWindowStyleProperty( DependencyObject sender, object value )
        {
            if( ( WindowStyle )value == WindowStyle.None )
                return WindowStyle.None;

            string styleOverridePropertyName = ReflectionHelper.GetPropertyOrFieldName( () => ( sender as StyleableWindow ).WindowStyleOverride );

            throw new InvalidOperationException( string.Format( "You cannot set the WindowStyle of a StyleableWindow to something else than None. Use {0} property instead", styleOverridePropertyName ) );
        }

        /// <summary>
        /// Same rule for ResizeMode: NoResize is accepted, any other value throws. The error
        /// message points to ResizeModeOverride, the property that holds the wanted resize
        /// behaviour.
        /// </summary>
        private static object CoerceResizeModeProperty( DependencyObject sender, object value )
        {
            if( ( ResizeMode )value == ResizeMode.NoResize )
                return ResizeMode.NoResize;

            string styleOverridePropertyName = ReflectionHelper.GetPropertyOrFieldName(() => (sender as StyleableWindow).ResizeModeOverride);

            throw new InvalidOperationException( String.Format( "You cannot set the resizeMode of a StyleableWindow to something else than NoResize. Use {0} property instead", styleOverridePropertyName ) );
        }
        #endregion Coerce methods

        #region Constructor

        /// <summary>
        /// The native handle does not exist yet at construction. So the message hook is attached
        /// later, in the SourceInitialized handler.
        /// </summary>
        public StyleableWindow()
        {
            Licenser.VerifyLicense();
            SourceInitialized += StyleableWindow_SourceInitialized;
        }
        #endregion Constructor



        #region Public Properties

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

        public Visibility CloseButtonVisibility
        {
            get
            {
                return ( Visibility )GetValue( CloseButtonVisibilityProperty );
            }
            set
            {
                SetValue( CloseButtonVisibilityProperty, value );
            }
        }

        public Style MaximizeButtonStyle
        {
            get
            {
                return ( Style )GetValue( MaximizeButtonStyleProperty );
            }
            set
            {
                SetValue( MaximizeButtonStyleProperty, value );
            }
        }
        
        public Style MinimizeButtonStyle
        {
            get
            {
                return ( Style )GetValue( MinimizeButtonStyleProperty );
            }
            set
            {
                SetValue( MinimizeButtonStyleProperty, value );
            }
        }
        
        /// <summary>
        /// Holds the resize behaviour the caller wants, because ResizeMode itself is locked to
        /// NoResize. MaximizeNormal reads it, and toggles maximize only for CanResize or
        /// CanResizeWithGrip.
        /// </summary>
        public ResizeMode ResizeModeOverride
        {
            get
            {
                return ( ResizeMode )GetValue( ResizeModeOverrideProperty );
            }
            set
            {
                SetValue( ResizeModeOverrideProperty, value );
            }
        }
        
        public Style RestoreButtonStyle
        {
            get
            {
                return ( Style )GetValue( RestoreButtonStyleProperty );
            }
            set
            {
                SetValue( RestoreButtonStyleProperty, value );
            }
        }

        public Brush TitleForeground
        {
            get
            {
                return ( Brush )GetValue( TitleForegroundProperty );
            }
            set
            {
                SetValue( TitleForegroundProperty, value );
            }
        }
        
        public Brush TitleShadowBrush
        {
            get
            {
                return ( Brush )GetValue( TitleShadowBrushProperty );
            }
            set
            {
                SetValue( TitleShadowBrushProperty, value );
            }
        }

        public double TitleFontSize
        {
            get
            {
                return ( double )GetValue( TitleFontSizeProperty );
            }
            set
            {
                SetValue( TitleFontSizeProperty, value );
            }
        }

        public Brush WindowBackground
        {
            get
            {
                return ( Brush )GetValue( WindowBackgroundProperty );
            }
            set
            {
                SetValue( WindowBackgroundProperty, value );
            }
        }
        public Brush WindowBorderBrush
        {
            get
            {
                return ( Brush )GetValue( WindowBorderBrushProperty );
            }
            set
            {
                SetValue( WindowBorderBrushProperty, value );
            }
        }
        
        public double WindowOpacity
        {
            get
            {
                return ( double )GetValue( WindowOpacityProperty );
            }
            set
            {
                SetValue( WindowOpacityProperty, value );
            }
        }
        
        public Thickness WindowBorderThickness
        {
            get
            {
                return ( Thickness )GetValue( WindowBorderThicknessProperty );
            }
            set
            {
                SetValue( WindowBorderThicknessProperty, value );
            }
        }
        
        public Brush WindowInactiveBackground
        {
            get
            {
                return ( Brush )GetValue( WindowInactiveBackgroundProperty );
            }
            set
            {
                SetValue( WindowInactiveBackgroundProperty, value );
            }
        }
        
        /// <summary>
        /// Holds the window style the caller wants, because WindowStyle itself is locked to None.
        /// The default is SingleBorderWindow.
        /// </summary>
        public WindowStyle WindowStyleOverride
        {
            get
            {
                return ( WindowStyle )GetValue( WindowStyleOverrideProperty );
            }
            set
            {
                SetValue( WindowStyleOverrideProperty, value );
            }
        }
        
        public Thickness WindowThickness
        {
            get
            {
                return ( Thickness )GetValue( WindowThicknessProperty );
            }
            set
            {
                SetValue( WindowThicknessProperty, value );
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Looks up PART_WindowControl in the applied template and routes each of its nine events
        /// into the matching virtual handler. When the template has no such part, _windowControl
        /// stays null, and the header-drag, system-menu and maximized-drag paths do nothing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A second check on top of coercion. It throws InvalidDataException if WindowStyle is
            // somehow not None when the template is applied.
            if( WindowStyle != WindowStyle.None )
                throw new InvalidDataException( "Property WindowStyle should be None. Use WindowStyleOverride to change the style of the StyleableWindow." );

            if( _windowControl != null )
            {
                _windowControl.HeaderMouseLeftButtonClicked -= ( o, e ) => OnHeaderMouseLeftButtonClicked( e );
                _windowControl.HeaderMouseLeftButtonDoubleClicked -= ( o, e ) => OnHeaderMouseLeftButtonDoubleClicked( e );
                _windowControl.HeaderMouseRightButtonClicked -= ( o, e ) => OnHeaderMouseRightButtonClicked( e );
                _windowControl.HeaderIconClicked -= ( o, e ) => OnHeaderIconClicked( e );
                _windowControl.HeaderIconDoubleClicked -= ( o, e ) => OnHeaderIconDoubleClicked( e );
                _windowControl.CloseButtonClicked -= ( o, e ) => OnCloseButtonClicked( e );
                _windowControl.MaximizeButtonClicked -= ( o, e ) => OnMaximizeButtonClicked( e );
                _windowControl.MinimizeButtonClicked -= ( o, e ) => OnMinimizeButtonClicked( e );
                _windowControl.WindowResizeThumbDrag -= ( o, e ) => OnWindowResize( e );
            }

            _windowControl = base.Template.FindName( PART_WindowControl, this ) as WindowControl;

            if( _windowControl != null )
            {
                _windowControl.HeaderMouseLeftButtonClicked += ( o, e ) => OnHeaderMouseLeftButtonClicked( e );
                _windowControl.HeaderMouseLeftButtonDoubleClicked += ( o, e ) => OnHeaderMouseLeftButtonDoubleClicked( e );
                _windowControl.HeaderMouseRightButtonClicked += ( o, e ) => OnHeaderMouseRightButtonClicked( e );
                _windowControl.HeaderIconClicked += ( o, e ) => OnHeaderIconClicked( e );
                _windowControl.HeaderIconDoubleClicked += ( o, e ) => OnHeaderIconDoubleClicked( e );
                _windowControl.CloseButtonClicked += ( o, e ) => OnCloseButtonClicked( e );
                _windowControl.MaximizeButtonClicked += ( o, e ) => OnMaximizeButtonClicked( e );
                _windowControl.MinimizeButtonClicked += ( o, e ) => OnMinimizeButtonClicked( e );
                _windowControl.WindowResizeThumbDrag += ( o, e ) => OnWindowResize( e );
            }
        }
        
        /// <summary>
        /// Supplies the toolkit's own WindowAutomationPeer for UI Automation, in place of the peer
        /// Window would create.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Xceed.Wpf.Toolkit.Core.UIAutomation.WindowAutomationPeer( this );
        }
        #endregion Overrides

        #region Public Events

        /// <summary>
        /// The public events use the routed-event ids shared with WindowControl through AddOwner.
        /// Handlers added here receive the copies that the On* methods raise with this window as
        /// Source.
        /// </summary>
        public event MouseButtonEventHandler HeaderMouseLeftButtonClicked
        {
            add
            {
                AddHandler( StyleableWindow.HeaderMouseLeftButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( StyleableWindow.HeaderMouseLeftButtonClickedEvent, value );
            }
        }

        public event MouseButtonEventHandler HeaderMouseLeftButtonDoubleClicked
        {
            add
            {
                AddHandler( StyleableWindow.HeaderMouseLeftButtonDoubleClickedEvent, value );
            }
            remove
            {
                RemoveHandler( StyleableWindow.HeaderMouseLeftButtonDoubleClickedEvent, value );
            }
        }

        public event MouseButtonEventHandler HeaderMouseRightButtonClicked
        {
            add
            {
                AddHandler( StyleableWindow.HeaderMouseRightButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( StyleableWindow.HeaderMouseRightButtonClickedEvent, value );
            }
        }
        public event MouseButtonEventHandler HeaderIconClicked
        {
            add
            {
                AddHandler( StyleableWindow.HeaderIconClickedEvent, value );
            }
            remove
            {
                RemoveHandler( StyleableWindow.HeaderIconClickedEvent, value );
            }
        }

        public event MouseButtonEventHandler HeaderIconDoubleClicked
        {
            add
            {
                AddHandler( StyleableWindow.HeaderIconDoubleClickedEvent, value );
            }
            remove
            {
                RemoveHandler( StyleableWindow.HeaderIconDoubleClickedEvent, value );
            }
        }

        public event RoutedEventHandler CloseButtonClicked
        {
            add
            {
                AddHandler( StyleableWindow.CloseButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( StyleableWindow.CloseButtonClickedEvent, value );
            }
        }
        public event RoutedEventHandler MaximizeButtonClicked
        {
            add
            {
                AddHandler( StyleableWindow.MaximizeButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( StyleableWindow.MaximizeButtonClickedEvent, value );
            }
        }
        public event RoutedEventHandler MinimizeButtonClicked
        {
            add
            {
                AddHandler( StyleableWindow.MinimizeButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( StyleableWindow.MinimizeButtonClickedEvent, value );
            }
        }

        public event WindowResizeDragEventHandler WindowResizeThumbDrag
        {
            add
            {
                AddHandler( StyleableWindow.WindowResizeThumbDragEvent, value );
            }
            remove
            {
                RemoveHandler( StyleableWindow.WindowResizeThumbDragEvent, value );
            }
        }

        
        #endregion Public Events

        #region Event handling

        /// <summary>
        /// Handles a left click on the header. The event is ignored unless it came from this
        /// window's own part, which filters out events from any other WindowControl nested in the
        /// content. The original event is marked handled and re-raised on the window. If no
        /// subscriber handles that copy, the window starts a drag.
        /// </summary>
        protected virtual void OnHeaderMouseLeftButtonClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            // The window's event ids are the same as the part's. Marking the original handled here
            // keeps it from also reaching window-level handlers as it routes up, so subscribers
            // see only the re-raised copy.
            e.Handled = true;

            var args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0 , MouseButton.Left )
            {
                RoutedEvent = StyleableWindow.HeaderMouseLeftButtonClickedEvent,
                Source = this
            };

            RaiseEvent( args );

            if( !args.Handled )
            {
                // A maximized window is not dragged at once. A HeaderDragDelta handler is attached
                // instead, so the window is restored and moved only after the pointer travels past
                // the system drag threshold. A plain click leaves it maximized.
                if( ( WindowState == WindowState.Maximized ) && ( _windowControl != null ) )
                {
                    _windowControl.HeaderDragDelta += OnMaximizedHeaderDrag;
                }
                else
                {
                    DragMove();
                }
            }
        }

        /// <summary>
        /// A double click on the header toggles between maximized and normal through
        /// MaximizeNormal, unless a subscriber handled the re-raised event. When ResizeModeOverride
        /// forbids resizing, MaximizeNormal does nothing.
        /// </summary>
        protected virtual void OnHeaderMouseLeftButtonDoubleClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            var args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left )
            {
                RoutedEvent = StyleableWindow.HeaderMouseLeftButtonDoubleClickedEvent,
                Source = this
            };

            RaiseEvent( args );

            if( !args.Handled )
            {
                MaximizeNormal();
            }
        }

        /// <summary>
        /// A right click on the header opens the system menu at the pointer. The original e is
        /// passed on because the re-raised copy has no position.
        /// </summary>
        protected virtual void OnHeaderMouseRightButtonClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            var args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Right )
            {
                RoutedEvent = StyleableWindow.HeaderMouseRightButtonClickedEvent,
                Source = this
            };

            RaiseEvent( args );

            if( !args.Handled )
            {
                ShowSystemMenu( e, false );
            }
         }

        /// <summary>
        /// A single click on the icon opens the system menu at a fixed point under the header, not
        /// at the pointer.
        /// </summary>
        protected virtual void OnHeaderIconClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            var args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left )
            {
                RoutedEvent = StyleableWindow.HeaderIconClickedEvent,
                Source = this
            };

            RaiseEvent( args );

            if( !args.Handled )
            {
                ShowSystemMenu( e, true );
            }
        }

        /// <summary>
        /// A double click on the icon closes the window, unless a subscriber handled the re-raised
        /// event.
        /// </summary>
        protected virtual void OnHeaderIconDoubleClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            var args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left )
            {
                RoutedEvent = StyleableWindow.HeaderIconDoubleClickedEvent,
                Source = this
            };

            RaiseEvent( args );

            if( !args.Handled )
            {
                Close();
            }
        }

        /// <summary>
        /// The close button closes the window unless a subscriber marks the re-raised
        /// CloseButtonClicked as handled. This lets a handler stop the default close.
        /// </summary>
        protected virtual void OnCloseButtonClicked( RoutedEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            var args = new RoutedEventArgs
            {
                RoutedEvent = StyleableWindow.CloseButtonClickedEvent,
                Source = this
            };

            RaiseEvent( args );

            if( !args.Handled )
            {
                Close();
            }
        }

        /// <summary>
        /// The maximize button and the restore state share one toggle, MaximizeNormal, which is a
        /// no-op for NoResize and CanMinimize.
        /// </summary>
        protected virtual void OnMaximizeButtonClicked( RoutedEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            var args = new RoutedEventArgs
            {
                RoutedEvent = StyleableWindow.MaximizeButtonClickedEvent,
                Source = this
            };

            RaiseEvent( args );

            if( !args.Handled )
            {
                MaximizeNormal();
            }
        }

        /// <summary>
        /// The minimize button goes through MinimizeNormal. That method switches between Minimized
        /// and Normal, so leaving the minimized state this way always lands on Normal.
        /// </summary>
        protected virtual void OnMinimizeButtonClicked( RoutedEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            var args = new RoutedEventArgs
            {
                RoutedEvent = StyleableWindow.MinimizeButtonClickedEvent,
                Source = this
            };

            RaiseEvent( args );

            if( !args.Handled )
            {
                MinimizeNormal();
            }
        }

        /// <summary>
        /// Handles a drag on one of the part's resize thumbs. The thumb id and the horizontal and
        /// vertical deltas are copied into a new event raised on the window. If that event is not
        /// handled, ResizeWindow applies it.
        /// </summary>
        protected virtual void OnWindowResize( WindowResizeDragEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            // SizeToContent is switched to Manual so that the sizes written during the drag are
            // not recomputed from the content. SetCurrentValue changes the value without replacing
            // a binding or a locally set value.
            this.SetCurrentValue( Window.SizeToContentProperty, SizeToContent.Manual );
            e.Handled = true;

            var args = new WindowResizeDragEventArgs( e.ThumbID, e.HorizontalChange, e.VerticalChange )
                            {
                                RoutedEvent = StyleableWindow.WindowResizeThumbDragEvent,
                                Source = this
                            };

            RaiseEvent( args );

            if( !args.Handled )
                ResizeWindow( args );
        }

        



        #endregion Event handling


        





        /// <summary>
        /// Runs once the native handle exists. It adds NativeMaximize as a hook, so that hook sees
        /// every message sent to this window from then on.
        /// </summary>
        private void StyleableWindow_SourceInitialized( object sender, EventArgs e )
        {
            HwndSource.FromHwnd( new WindowInteropHelper( this ).Handle ).AddHook( NativeMaximize );
        }


        /// <summary>
        /// True only when the event's original source is the exact part instance found in
        /// OnApplyTemplate. While that field is null, every event fails this test, unless the
        /// source is also null.
        /// </summary>
        private bool IsCurrentWindow( object windowtoTest )
        {
            return object.Equals( _windowControl, windowtoTest );
        }

        /// <summary>
        /// Restores a maximized window when the header is dragged far enough. If the window has
        /// left the maximized state some other way, the handler only detaches itself. Movement
        /// smaller than the system drag distance on both axes changes nothing, so a short jitter
        /// keeps the window maximized.
        /// </summary>
        private void OnMaximizedHeaderDrag( object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e )
        {
            if( ( WindowState != WindowState.Maximized ) && ( _windowControl != null ) )
            {
                _windowControl.HeaderDragDelta -= OnMaximizedHeaderDrag;
                return;
            }

            if( ( Math.Abs( e.HorizontalChange ) > SystemParameters.MinimumHorizontalDragDistance ) ||
                ( Math.Abs( e.VerticalChange ) > SystemParameters.MinimumVerticalDragDistance ) )
            {
                if( _windowControl != null )
                {
                    _windowControl.HeaderDragDelta -= OnMaximizedHeaderDrag;
                }

                // The pointer is read in window coordinates before the state changes, so the
                // offset from the window's top edge is known while the window is still maximized.
                var relativePosition = Mouse.GetPosition( this );

                var position = PointToScreen( relativePosition );

                WindowState = WindowState.Normal;

                // The restored window is centred on the pointer horizontally. For example, a
                // pointer at screen x 800 with Width 600 gives Left 500.
                Left = position.X - ( Width / 2 );
                // Keeps the pointer at the same height in the header, less the resize-frame
                // border. For example, screen y 10, window-relative y 10 and a border of 4 give
                // Top 4.
                Top = position.Y - ( relativePosition.Y - SystemParameters.ResizeFrameVerticalBorderWidth );

                CaptureMouse();

                ReleaseMouseCapture();

                // DragMove then continues the same press as a normal move of the restored window.
                DragMove();

                e.Handled = true;
            }
        }

        /// <summary>
        /// Hands the resize to WindowUtilities.ResizeWindow. Left and Top are passed as getter and
        /// setter delegates so the helper can move the window's origin when an edge on the left or
        /// top is dragged.
        /// </summary>
        private void ResizeWindow( WindowResizeDragEventArgs e )
        {
            WindowUtilities.ResizeWindow( e, this, () => Left, LeftHelper, () => Top, TopHelper );
        }

        /// <summary>
        /// Toggles between Maximized and Normal, but only when ResizeModeOverride allows resizing.
        /// For NoResize or CanMinimize the state is left as it is.
        /// </summary>
        private void MaximizeNormal()
        {
            if( ( ResizeModeOverride == ResizeMode.CanResize ) || ( ResizeModeOverride == ResizeMode.CanResizeWithGrip ) )
                WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        private void MinimizeNormal()
        {
            WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState.Minimized;
        }



        /// <summary>
        /// Window message hook. On the min/max-info message it passes the message's lParam pointer
        /// to SetDimensions. It always returns zero and never sets handled, so normal processing of
        /// every message continues after it.
        /// </summary>
        private IntPtr NativeMaximize( System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled )
        {
            if( msg == SystemGetMinMaxInfo )
            {
                //keep main window maximized size and position while showing in screen (use info about working area)
                SetDimensions( hwnd, lParam );
            }

            return (IntPtr)0;
        }


        /// <summary>
        /// Shows the native system menu for this custom-drawn window. When the template has no
        /// part, it returns at once.
        /// </summary>
        [SecuritySafeCritical]
        private void ShowSystemMenu( MouseButtonEventArgs e, bool clickedIcon )
        {
            if( _windowControl == null )
                return;

            var helper = new WindowInteropHelper( this );

            // For an icon click, the menu is placed at the window's left edge plus the outer and
            // border thickness, and just below the header height plus the top border. For a header
            // right click, the pointer position is converted to screen coordinates.
            var point = clickedIcon ? new Point( Left + _windowControl.WindowThickness.Left + _windowControl.WindowBorderThickness.Left, Top + _windowControl.GetHeaderHeight() + _windowControl.WindowBorderThickness.Top )
                : PointToScreen( e.GetPosition( this ) );

            var menu = GetSystemMenu( helper.Handle, false );

            // The items are set from the current state. When maximized, Restore is enabled while
            // Maximize, Move and Size are grayed. In any other state the reverse applies.
            EnableMenuItem( menu, SystemMenuItem_Restore, WindowState == WindowState.Maximized ? SystemMenuItem_Enabled : SystemMenuItem_Disabled );
            EnableMenuItem( menu, SystemMenuItem_Maximize, WindowState == WindowState.Maximized ? SystemMenuItem_Disabled : SystemMenuItem_Enabled );
            EnableMenuItem( menu, SystemMenuItem_Move, WindowState == WindowState.Maximized ? SystemMenuItem_Disabled : SystemMenuItem_Enabled );
            EnableMenuItem( menu, SystemMenuItem_Size, WindowState == WindowState.Maximized ? SystemMenuItem_Disabled : SystemMenuItem_Enabled );
            // Restore becomes the default item when maximized, otherwise Maximize. The last
            // argument is zero, so the item is found by its command id, not by its position.
            SetMenuDefaultItem( menu, WindowState == WindowState.Maximized ? SystemMenuItem_Restore : SystemMenuItem_Maximize, SystemMenuItem_Enabled );

            var rect = new RECT();

            // Because of the return-command flag, the call blocks until the menu closes and
            // returns the chosen command id, or zero if nothing was picked.
            var menuResult = TrackPopupMenu( menu, SystemMenuReturnCommand, ( int )point.X, ( int )point.Y, 0, helper.Handle, ref rect );

            // The chosen id is posted back as a system command, so the window's normal command
            // handling carries out Restore, Move, Size, Minimize, Maximize or Close.
            PostMessage( helper.Handle, SystemCommand, new IntPtr( menuResult ), IntPtr.Zero );
        }

        /// <summary>
        /// Sets Left and returns the new value. It is passed as a setter delegate to
        /// WindowUtilities.ResizeWindow.
        /// </summary>
        private double LeftHelper( double x )
        {
            return Left = x;
        }

        /// <summary>
        /// Sets Top and returns the new value, in the same way as LeftHelper.
        /// </summary>
        private double TopHelper( double x )
        {
            return Top = x;
        }

        #region Private Members

        /// <summary>
        /// The template part found in OnApplyTemplate. All handlers use it to filter events by
        /// source, and it is null until a template containing the part has been applied.
        /// </summary>
        private WindowControl _windowControl;
        private const string PART_WindowControl = "PART_WindowControl";
        #endregion Private Members

        #region Routed Event Declarations

        /// <summary>
        /// Each routed event is the part's event registered again for this type with AddOwner, so
        /// the window and the part share one event identity. This is why the On* handlers mark the
        /// original handled before raising their own copy.
        /// </summary>
        public static readonly RoutedEvent HeaderMouseLeftButtonClickedEvent = WindowControl.HeaderMouseLeftButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );
        public static readonly RoutedEvent HeaderMouseLeftButtonDoubleClickedEvent = WindowControl.HeaderMouseLeftButtonDoubleClickedEvent.AddOwner( typeof( StyleableWindow ) );
        public static readonly RoutedEvent HeaderMouseRightButtonClickedEvent = WindowControl.HeaderMouseRightButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );
        public static readonly RoutedEvent HeaderIconClickedEvent = WindowControl.HeaderIconClickedEvent.AddOwner( typeof( StyleableWindow ) );
        public static readonly RoutedEvent HeaderIconDoubleClickedEvent = WindowControl.HeaderIconDoubleClickedEvent.AddOwner( typeof( StyleableWindow ) );
        public static readonly RoutedEvent CloseButtonClickedEvent = WindowControl.CloseButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );
        public static readonly RoutedEvent MaximizeButtonClickedEvent = WindowControl.MaximizeButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );
        public static readonly RoutedEvent MinimizeButtonClickedEvent = WindowControl.MinimizeButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );

        public static readonly RoutedEvent WindowResizeThumbDragEvent = WindowControl.WindowResizeThumbDragEvent.AddOwner( typeof( StyleableWindow ) );
        #endregion Routed Event Declarations
    }
}
