// Stand-in: the Toolkit core's WindowControl, ChildWindow and MessageBox. Plain: dependency
// properties and routed events the callers use, the header/close parts found by name in the
// template, a Window container for the message box. No chrome of their own (see Themes/Generic.xaml).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit.Primitives
{
  public class WindowControl : ContentControl
  {
    public static readonly DependencyProperty LeftProperty = DependencyProperty.Register( "Left", typeof( double ), typeof( WindowControl ), new FrameworkPropertyMetadata( 0d ) );
    public static readonly DependencyProperty TopProperty = DependencyProperty.Register( "Top", typeof( double ), typeof( WindowControl ), new FrameworkPropertyMetadata( 0d ) );
    public static readonly DependencyProperty WindowBackgroundProperty = DependencyProperty.Register( "WindowBackground", typeof( Brush ), typeof( WindowControl ) );
    public static readonly DependencyProperty WindowInactiveBackgroundProperty = DependencyProperty.Register( "WindowInactiveBackground", typeof( Brush ), typeof( WindowControl ) );
    public static readonly DependencyProperty WindowBorderBrushProperty = DependencyProperty.Register( "WindowBorderBrush", typeof( Brush ), typeof( WindowControl ) );
    public static readonly DependencyProperty WindowBorderThicknessProperty = DependencyProperty.Register( "WindowBorderThickness", typeof( Thickness ), typeof( WindowControl ) );
    public static readonly DependencyProperty WindowThicknessProperty = DependencyProperty.Register( "WindowThickness", typeof( Thickness ), typeof( WindowControl ) );
    public static readonly DependencyProperty WindowOpacityProperty = DependencyProperty.Register( "WindowOpacity", typeof( double ), typeof( WindowControl ), new FrameworkPropertyMetadata( 1d ) );
    public static readonly DependencyProperty CloseButtonStyleProperty = DependencyProperty.Register( "CloseButtonStyle", typeof( Style ), typeof( WindowControl ) );
    public static readonly DependencyProperty CloseButtonVisibilityProperty = DependencyProperty.Register( "CloseButtonVisibility", typeof( Visibility ), typeof( WindowControl ), new FrameworkPropertyMetadata( Visibility.Visible ) );
    public static readonly DependencyProperty MinimizeButtonStyleProperty = DependencyProperty.Register( "MinimizeButtonStyle", typeof( Style ), typeof( WindowControl ) );
    public static readonly DependencyProperty MaximizeButtonStyleProperty = DependencyProperty.Register( "MaximizeButtonStyle", typeof( Style ), typeof( WindowControl ) );
    public static readonly DependencyProperty RestoreButtonStyleProperty = DependencyProperty.Register( "RestoreButtonStyle", typeof( Style ), typeof( WindowControl ) );

    public static readonly RoutedEvent CloseButtonClickedEvent = EventManager.RegisterRoutedEvent( "CloseButtonClicked", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( WindowControl ) );
    public static readonly RoutedEvent MinimizeButtonClickedEvent = EventManager.RegisterRoutedEvent( "MinimizeButtonClicked", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( WindowControl ) );
    public static readonly RoutedEvent MaximizeButtonClickedEvent = EventManager.RegisterRoutedEvent( "MaximizeButtonClicked", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( WindowControl ) );
    public static readonly RoutedEvent HeaderIconClickedEvent = EventManager.RegisterRoutedEvent( "HeaderIconClicked", RoutingStrategy.Bubble, typeof( MouseButtonEventHandler ), typeof( WindowControl ) );
    public static readonly RoutedEvent HeaderIconDoubleClickedEvent = EventManager.RegisterRoutedEvent( "HeaderIconDoubleClicked", RoutingStrategy.Bubble, typeof( MouseButtonEventHandler ), typeof( WindowControl ) );
    public static readonly RoutedEvent HeaderMouseLeftButtonClickedEvent = EventManager.RegisterRoutedEvent( "HeaderMouseLeftButtonClicked", RoutingStrategy.Bubble, typeof( MouseButtonEventHandler ), typeof( WindowControl ) );
    public static readonly RoutedEvent HeaderMouseLeftButtonDoubleClickedEvent = EventManager.RegisterRoutedEvent( "HeaderMouseLeftButtonDoubleClicked", RoutingStrategy.Bubble, typeof( MouseButtonEventHandler ), typeof( WindowControl ) );
    public static readonly RoutedEvent HeaderMouseRightButtonClickedEvent = EventManager.RegisterRoutedEvent( "HeaderMouseRightButtonClicked", RoutingStrategy.Bubble, typeof( MouseButtonEventHandler ), typeof( WindowControl ) );
    public static readonly RoutedEvent WindowResizeThumbDragEvent = EventManager.RegisterRoutedEvent( "WindowResizeThumbDrag", RoutingStrategy.Bubble, typeof( WindowResizeDragEventHandler ), typeof( WindowControl ) );

    private FrameworkElement m_header;

    public double Left
    {
      get { return ( double )this.GetValue( LeftProperty ); }
      set { this.SetValue( LeftProperty, value ); }
    }

    public double Top
    {
      get { return ( double )this.GetValue( TopProperty ); }
      set { this.SetValue( TopProperty, value ); }
    }

    public Thickness WindowBorderThickness
    {
      get { return ( Thickness )this.GetValue( WindowBorderThicknessProperty ); }
      set { this.SetValue( WindowBorderThicknessProperty, value ); }
    }

    public Thickness WindowThickness
    {
      get { return ( Thickness )this.GetValue( WindowThicknessProperty ); }
      set { this.SetValue( WindowThicknessProperty, value ); }
    }

    public event RoutedEventHandler CloseButtonClicked { add { this.AddHandler( CloseButtonClickedEvent, value ); } remove { this.RemoveHandler( CloseButtonClickedEvent, value ); } }
    public event RoutedEventHandler MinimizeButtonClicked { add { this.AddHandler( MinimizeButtonClickedEvent, value ); } remove { this.RemoveHandler( MinimizeButtonClickedEvent, value ); } }
    public event RoutedEventHandler MaximizeButtonClicked { add { this.AddHandler( MaximizeButtonClickedEvent, value ); } remove { this.RemoveHandler( MaximizeButtonClickedEvent, value ); } }
    public event MouseButtonEventHandler HeaderIconClicked { add { this.AddHandler( HeaderIconClickedEvent, value ); } remove { this.RemoveHandler( HeaderIconClickedEvent, value ); } }
    public event MouseButtonEventHandler HeaderIconDoubleClicked { add { this.AddHandler( HeaderIconDoubleClickedEvent, value ); } remove { this.RemoveHandler( HeaderIconDoubleClickedEvent, value ); } }
    public event MouseButtonEventHandler HeaderMouseLeftButtonClicked { add { this.AddHandler( HeaderMouseLeftButtonClickedEvent, value ); } remove { this.RemoveHandler( HeaderMouseLeftButtonClickedEvent, value ); } }
    public event MouseButtonEventHandler HeaderMouseLeftButtonDoubleClicked { add { this.AddHandler( HeaderMouseLeftButtonDoubleClickedEvent, value ); } remove { this.RemoveHandler( HeaderMouseLeftButtonDoubleClickedEvent, value ); } }
    public event MouseButtonEventHandler HeaderMouseRightButtonClicked { add { this.AddHandler( HeaderMouseRightButtonClickedEvent, value ); } remove { this.RemoveHandler( HeaderMouseRightButtonClickedEvent, value ); } }
    public event WindowResizeDragEventHandler WindowResizeThumbDrag { add { this.AddHandler( WindowResizeThumbDragEvent, value ); } remove { this.RemoveHandler( WindowResizeThumbDragEvent, value ); } }

    /// <summary>Raised while the header thumb (PART_HeaderThumb) is dragged.</summary>
    public event DragDeltaEventHandler HeaderDragDelta;

    public double GetHeaderHeight()
    {
      return ( m_header != null ) ? m_header.ActualHeight : 0d;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      m_header = this.GetTemplateChild( "PART_Header" ) as FrameworkElement;
      if( m_header != null )
      {
        m_header.MouseLeftButtonDown += ( s, e ) => this.RaiseEvent( new MouseButtonEventArgs( e.MouseDevice, e.Timestamp, e.ChangedButton ) { RoutedEvent = ( e.ClickCount == 2 ) ? HeaderMouseLeftButtonDoubleClickedEvent : HeaderMouseLeftButtonClickedEvent } );
        m_header.MouseRightButtonDown += ( s, e ) => this.RaiseEvent( new MouseButtonEventArgs( e.MouseDevice, e.Timestamp, e.ChangedButton ) { RoutedEvent = HeaderMouseRightButtonClickedEvent } );
      }

      Thumb headerThumb = this.GetTemplateChild( "PART_HeaderThumb" ) as Thumb;
      if( headerThumb != null )
        headerThumb.DragDelta += ( s, e ) => { if( this.HeaderDragDelta != null ) this.HeaderDragDelta( this, e ); };

      this.HookButton( "PART_CloseButton", CloseButtonClickedEvent );
      this.HookButton( "PART_MinimizeButton", MinimizeButtonClickedEvent );
      this.HookButton( "PART_MaximizeButton", MaximizeButtonClickedEvent );

      foreach( string thumbName in new string[] { "Left", "Right", "Top", "Bottom", "TopLeft", "TopRight", "BottomLeft", "BottomRight" } )
      {
        Thumb thumb = this.GetTemplateChild( "PART_" + thumbName + "ResizeThumb" ) as Thumb;
        if( thumb != null )
        {
          string id = thumbName;
          thumb.DragDelta += ( s, e ) => this.RaiseEvent( new WindowResizeDragEventArgs( id, e.HorizontalChange, e.VerticalChange ) { RoutedEvent = WindowResizeThumbDragEvent } );
        }
      }
    }

    private void HookButton( string partName, RoutedEvent routedEvent )
    {
      ButtonBase button = this.GetTemplateChild( partName ) as ButtonBase;
      if( button != null )
        button.Click += ( s, e ) => this.RaiseEvent( new RoutedEventArgs( routedEvent, this ) );
    }
  }
}

namespace Xceed.Wpf.Toolkit
{
  /// <summary>A window drawn inside its parent's content (a WindowItemsControl's item).</summary>
  public class ChildWindow : WindowControl
  {
    public event EventHandler Closed;

    public bool IsActive { get; private set; }

    internal void SetIsActiveInternal( bool isActive )
    {
      this.IsActive = isActive;
    }

    public void Close()
    {
      this.Visibility = Visibility.Collapsed;
      if( this.Closed != null )
        this.Closed( this, EventArgs.Empty );
    }
  }

  /// <summary>Implemented by message boxes that can be closed with a result from outside (inactivity).</summary>
  public interface IAutoClose
  {
    void SetMessageBoxResultAndClose( MessageBoxResult result );
  }

  /// <summary>A message box shown in a Window (CreateContainer) with Yes/No/OK/Cancel parts of its template.</summary>
  public class MessageBox : WindowControl, IAutoClose
  {
    protected const string PART_YesButton = "PART_YesButton";
    protected const string PART_NoButton = "PART_NoButton";
    protected const string PART_OkButton = "PART_OkButton";
    protected const string PART_CancelButton = "PART_CancelButton";

    static MessageBox()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MessageBox ), new FrameworkPropertyMetadata( typeof( MessageBox ) ) );
    }

    public string Text { get; set; }

    public string Caption { get; set; }

    public MessageBoxButton Button { get; private set; }

    public MessageBoxImage Image { get; private set; }

    public MessageBoxResult MessageBoxResult { get; private set; }

    protected Window Container { get; private set; }

    protected void InitializeMessageBox( Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult )
    {
      this.Text = text;
      this.Caption = caption;
      this.Button = button;
      this.Image = image;
      this.MessageBoxResult = defaultResult;
      this.Owner = owner;
    }

    private Window Owner { get; set; }

    protected virtual Window CreateContainer()
    {
      Window container = new Window();
      container.WindowStyle = WindowStyle.None;
      container.AllowsTransparency = true;
      container.Background = Brushes.Transparent;
      container.SizeToContent = SizeToContent.WidthAndHeight;
      container.ShowInTaskbar = false;
      container.Title = this.Caption;
      container.Content = this;
      if( this.Owner != null )
        container.Owner = this.Owner;

      this.Container = container;
      // Open boxes are closed with Cancel when the session is locked (IAutoClose).
      MessageBoxInactivityNotificationData.RegisterMessageBoxToDisplay( this );
      return container;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      this.HookResult( PART_YesButton, MessageBoxResult.Yes );
      this.HookResult( PART_NoButton, MessageBoxResult.No );
      this.HookResult( PART_OkButton, MessageBoxResult.OK );
      this.HookResult( PART_CancelButton, MessageBoxResult.Cancel );
    }

    public void SetMessageBoxResultAndClose( MessageBoxResult result )
    {
      this.MessageBoxResult = result;
      if( this.Container != null )
        this.Container.Close();
    }

    private void HookResult( string partName, MessageBoxResult result )
    {
      ButtonBase button = this.GetTemplateChild( partName ) as ButtonBase;
      if( button != null )
        button.Click += ( s, e ) => { if( !e.Handled ) this.SetMessageBoxResultAndClose( result ); };
    }
  }
}
