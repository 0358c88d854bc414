/*
 * Implements a two-state switch control. The template supplies a border, a thumb, and two grids
 * placed with Canvas.Left: one holds the checked and unchecked labels and the other holds the
 * thumb. UpdateCheckedUncheckedPositions turns ActualWidth, ThumbWidth and BorderThickness into
 * four cached Canvas.Left targets, and UpdateCanvasPosition moves both grids to the pair that
 * matches IsChecked, either snapping or sliding through RenderTransform.X. IsChecked flips on a
 * border click, on Enter or Space, on a click on the thumb, or when a thumb drag is released after
 * covering at least ThumbElasticity percent of the travel. Changes to size, border, thumb width,
 * side or template recompute the targets and snap, while IsChecked changes slide the grids and
 * raise a bubbling routed event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Declares the named elements the control looks up in OnApplyTemplate; a template can leave any
  /// of them out, and the matching field then stays null.
  /// </summary>
  [TemplatePart( Name = PART_OuterBorder, Type = typeof( Border ) )]
  [TemplatePart( Name = PART_InnerContent, Type = typeof( Grid ) )]
  [TemplatePart( Name = PART_ThumbContent, Type = typeof( Grid ) )]
  [TemplatePart( Name = PART_Thumb, Type = typeof( Thumb ) )]
  public class ToggleSwitch : Control
  {
    #region Constants

    /// <summary>
    /// These names are passed to Template.FindName, so a found element's own Name equals the
    /// constant; the animations later reuse that Name to register and target the grid.
    /// </summary>
    private const string PART_OuterBorder = "PART_OuterBorder";
    private const string PART_InnerContent = "PART_InnerContent";
    private const string PART_ThumbContent = "PART_ThumbContent";
    private const string PART_Thumb = "PART_Thumb";

    #endregion //Constants

    #region Members

    /// <summary>
    /// Template parts resolved in OnApplyTemplate. They are replaced each time a template is
    /// applied, and the border and thumb are unhooked first.
    /// </summary>
    private Border _outerBorder;
    private Grid _innerContent;
    private Grid _thumbContent;
    private Thumb _thumbButton;

    /// <summary>
    /// Watches the inherited BorderThickness property, which has no change callback in this class;
    /// subscribed in the constructor and released on Unloaded.
    /// </summary>
    private DependencyPropertyDescriptor _borderThicknessPropertyDescriptor;

    /// <summary>
    /// Canvas.Left targets for the labels grid and the thumb grid in each state.
    /// UpdateCheckedUncheckedPositions writes them, and dragging, snapping and both animations read
    /// them; they stay 0 until the first non-animated update runs.
    /// </summary>
    private double _labelsCheckedLeft;
    private double _labelsUncheckedLeft;
    private double _thumbCheckedLeft;
    private double _thumbUncheckedLeft;

    #endregion //Members

    #region Properties

    #region IsChecked Property

    /// <summary>
    /// Defaults to unchecked; every change goes through the callback below, which slides the parts
    /// and raises IsCheckedValueChanged.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty
        = DependencyProperty.Register( "IsChecked",
                                       typeof( bool ),
                                       typeof( ToggleSwitch ),
                                       new PropertyMetadata( false,
                                                             OnIsCheckedValueChanged ) );

    public bool IsChecked
    {
      get
      {
        return ( bool )this.GetValue( ToggleSwitch.IsCheckedProperty );
      }
      set
      {
        this.SetValue( ToggleSwitch.IsCheckedProperty, value );
      }
    }

    /// <summary>
    /// The cast uses as with a null-conditional call, so an owner that isn't a ToggleSwitch is
    /// ignored instead of throwing.
    /// </summary>
    private static void OnIsCheckedValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {

      ToggleSwitch c = o as ToggleSwitch;
      c?.OnIsCheckedValueChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }
    /// <summary>
    /// Slides using the cached targets without recomputing them, then raises the bubbling routed
    /// event with the old and new values; an override that skips the base call loses both.
    /// </summary>
    protected virtual void OnIsCheckedValueChanged( bool oldValue, bool newValue )
    {
      this.UpdateCanvasPosition( true );

      RoutedPropertyChangedEventArgs<bool> args = new RoutedPropertyChangedEventArgs<bool>( oldValue, newValue );

      args.RoutedEvent = IsCheckedValueChangedEvent;
      this.RaiseEvent( args );
    }

    #endregion //IsChecked Property

    #region IsCheckedLeft Property

    /// <summary>
    /// Defaults to true. That places the checked targets at 0 for the labels and at the right
    /// border width for the thumb, with the unchecked targets at negative offsets; false swaps the
    /// two.
    /// </summary>
    public static readonly DependencyProperty IsCheckedLeftProperty
        = DependencyProperty.Register( "IsCheckedLeft",
                                       typeof( bool ),
                                       typeof( ToggleSwitch ),
                                       new PropertyMetadata( true,
                                                             OnIsCheckedLeftValueChanged ) );

    public bool IsCheckedLeft
    {
      get
      {
        return ( bool )this.GetValue( ToggleSwitch.IsCheckedLeftProperty );
      }
      set
      {
        this.SetValue( ToggleSwitch.IsCheckedLeftProperty, value );
      }
    }

    private static void OnIsCheckedLeftValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      ToggleSwitch c = o as ToggleSwitch;
      c?.OnIsCheckedLeftValueChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    /// <summary>
    /// Changing sides moves each part to the opposite end, so all four targets are recomputed and
    /// the parts snap without animation.
    /// </summary>
    protected virtual void OnIsCheckedLeftValueChanged( bool oldValue, bool newValue )
    {
      this.UpdateCanvasPosition( false );

      RoutedPropertyChangedEventArgs<bool> args = new RoutedPropertyChangedEventArgs<bool>( oldValue, newValue );

      args.RoutedEvent = IsCheckedLeftValueChangedEvent;
      this.RaiseEvent( args );
    }

    #endregion //IsCheckedLeft Property

    #region CornerRadius Property

    /// <summary>
    /// Like the margins, contents, tooltips, brushes and ThumbStyle below, this value is only
    /// stored; no code in this class reads it, so any visible effect comes from the control
    /// template.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty
        = DependencyProperty.Register( "CornerRadius", typeof( CornerRadius ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( new CornerRadius( 0 ) ) );

    public CornerRadius CornerRadius
    {
      get
      {
        return ( CornerRadius )( this.GetValue( ToggleSwitch.CornerRadiusProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.CornerRadiusProperty, value );
      }
    }

    #endregion //CornerRadius Property

    #region OuterMargin Property

    public static readonly DependencyProperty OuterMarginProperty
        = DependencyProperty.Register( "OuterMargin", typeof( Thickness ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( new Thickness( 0 ) ) );

    public Thickness OuterMargin
    {
      get
      {
        return ( Thickness )( this.GetValue( ToggleSwitch.OuterMarginProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.OuterMarginProperty, value );
      }
    }

    #endregion //OuterMargin Property

    #region InnerMargin Property

    public static readonly DependencyProperty InnerMarginProperty
        = DependencyProperty.Register( "InnerMargin", typeof( Thickness ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( new Thickness( 0 ) ) );

    public Thickness InnerMargin
    {
      get
      {
        return ( Thickness )( this.GetValue( ToggleSwitch.InnerMarginProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.InnerMarginProperty, value );
      }
    }

    #endregion //InnerMargin Property

    #region CheckedContent Property

    public static readonly DependencyProperty CheckedContentProperty
        = DependencyProperty.Register( "CheckedContent", typeof( object ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( null ));

    public object CheckedContent
    {
      get
      {
        return this.GetValue( ToggleSwitch.CheckedContentProperty );
      }
      set
      {
        this.SetValue( ToggleSwitch.CheckedContentProperty, value );
      }
    }

    #endregion //CheckedContent Property

    #region CheckedToolTip Property

    public static readonly DependencyProperty CheckedToolTipProperty
        = DependencyProperty.Register( "CheckedToolTip", typeof( string ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( string.Empty ) );

    public string CheckedToolTip
    {
      get
      {
        return ( string )( this.GetValue( ToggleSwitch.CheckedToolTipProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.CheckedToolTipProperty, value );
      }
    }

    #endregion //CheckedToolTip Property

    #region CheckedForeground Property

    public static readonly DependencyProperty CheckedForegroundProperty
        = DependencyProperty.Register( "CheckedForeground", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.Black ) );

    public System.Windows.Media.Brush CheckedForeground
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.CheckedForegroundProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.CheckedForegroundProperty, value );
      }
    }

    #endregion //CheckedForeground Property

    #region CheckedBackground Property

    public static readonly DependencyProperty CheckedBackgroundProperty
        = DependencyProperty.Register( "CheckedBackground", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.CornflowerBlue ) );

    public System.Windows.Media.Brush CheckedBackground
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.CheckedBackgroundProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.CheckedBackgroundProperty, value );
      }
    }

    #endregion //CheckedBackground Property

    #region UncheckedContent Property

    public static readonly DependencyProperty UncheckedContentProperty
        = DependencyProperty.Register( "UncheckedContent", typeof( object ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( null ));

    public object UncheckedContent
    {
      get
      {
        return this.GetValue( ToggleSwitch.UncheckedContentProperty );
      }
      set
      {
        this.SetValue( ToggleSwitch.UncheckedContentProperty, value );
      }
    }

    #endregion //UncheckedContent Property

    #region UncheckedToolTip Property

    public static readonly DependencyProperty UncheckedToolTipProperty
        = DependencyProperty.Register( "UncheckedToolTip", typeof( string ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( string.Empty ) );

    public string UncheckedToolTip
    {
      get
      {
        return ( string )( this.GetValue( ToggleSwitch.UncheckedToolTipProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.UncheckedToolTipProperty, value );
      }
    }

    #endregion //UncheckedToolTip Property

    #region UncheckedForeground Property

    public static readonly DependencyProperty UncheckedForegroundProperty
        = DependencyProperty.Register( "UncheckedForeground", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.Black ) );

    public System.Windows.Media.Brush UncheckedForeground
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.UncheckedForegroundProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.UncheckedForegroundProperty, value );
      }
    }

    #endregion //UncheckedForeground Property

    #region UncheckedBackground Property

    public static readonly DependencyProperty UncheckedBackgroundProperty
        = DependencyProperty.Register( "UncheckedBackground", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.DarkGray ) );

    public System.Windows.Media.Brush UncheckedBackground
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.UncheckedBackgroundProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.UncheckedBackgroundProperty, value );
      }
    }

    #endregion //UncheckedBackground Property

    #region ThumbWidth Property

    /// <summary>
    /// Defaults to 24 and enters every position formula, so a change recomputes the targets and
    /// snaps the parts.
    /// </summary>
    public static readonly DependencyProperty ThumbWidthProperty
        = DependencyProperty.Register( "ThumbWidth", typeof( double ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( 24.0, OnThumbWidthValueChanged ) );

    public double ThumbWidth
    {
      get
      {
        return ( double )( this.GetValue( ToggleSwitch.ThumbWidthProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbWidthProperty, value );
      }
    }

    private static void OnThumbWidthValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      ToggleSwitch c = o as ToggleSwitch;
      c?.OnThumbWidthValueChanged( ( double )e.OldValue, ( double )e.NewValue );
    }

    private void OnThumbWidthValueChanged( double oldValue, double newValue )
    {
      this.UpdateCanvasPosition( false );
    }

    #endregion //ThumbWidth Property

    #region ThumbHeight Property

    public static readonly DependencyProperty ThumbHeightProperty
        = DependencyProperty.Register( "ThumbHeight", typeof( double ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( 0.0, OnThumbHeightValueChanged ) );

    public double ThumbHeight
    {
      get
      {
        return ( double )( this.GetValue( ToggleSwitch.ThumbHeightProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbHeightProperty, value );
      }
    }

    private static void OnThumbHeightValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      ToggleSwitch c = o as ToggleSwitch;
      c?.OnThumbHeightValueChanged( ( double )e.OldValue, ( double )e.NewValue );
    }

    private void OnThumbHeightValueChanged( double oldValue, double newValue )
    {
    }

    #endregion //ThumbHeight Property

    #region ThumbElasticity Property

    /// <summary>
    /// This is the percentage of the full travel that a drag must cover before release flips
    /// IsChecked; at the default of 50 the thumb must reach the midpoint. Values above 100 can
    /// never be met, because the measured distance is clamped to the full travel.
    /// </summary>
    public static readonly DependencyProperty ThumbElasticityProperty
        = DependencyProperty.Register( "ThumbElasticity", typeof( double ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( 50.0 ) );

    public double ThumbElasticity
    {
      get
      {
        return ( double )( this.GetValue( ToggleSwitch.ThumbElasticityProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbElasticityProperty, value );
      }
    }

    #endregion //ThumbElasticity Property

    #region ThumbLeftContent Property

    public static readonly DependencyProperty ThumbLeftContentProperty
        = DependencyProperty.Register( "ThumbLeftContent", typeof( object ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( null ));

    public object ThumbLeftContent
    {
      get
      {
        return this.GetValue( ToggleSwitch.ThumbLeftContentProperty );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbLeftContentProperty, value );
      }
    }

    #endregion //ThumbLeftContent Property

    #region ThumbRightContent Property

    public static readonly DependencyProperty ThumbRightContentProperty
        = DependencyProperty.Register( "ThumbRightContent", typeof( object ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( null));

    public object ThumbRightContent
    {
      get
      {
        return this.GetValue( ToggleSwitch.ThumbRightContentProperty );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbRightContentProperty, value );
      }
    }

    #endregion //ThumbRightContent Property

    #region ThumbForeground Property

    public static readonly DependencyProperty ThumbForegroundProperty
        = DependencyProperty.Register( "ThumbForeground", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.Black ) );

    public System.Windows.Media.Brush ThumbForeground
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.ThumbForegroundProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbForegroundProperty, value );
      }
    }

    #endregion //ThumbForeground Property

    #region ThumbBackground Property

    public static readonly DependencyProperty ThumbBackgroundProperty
        = DependencyProperty.Register( "ThumbBackground", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.LightGray, OnThumbBackgroundChanged ) );

    public System.Windows.Media.Brush ThumbBackground
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.ThumbBackgroundProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbBackgroundProperty, value );
      }
    }

    /// <summary>
    /// Forwards the old and new brushes to the virtual hook below, which does nothing in this class
    /// and gives subclasses a place to react.
    /// </summary>
    private static void OnThumbBackgroundChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ToggleSwitch )d ).OnThumbBackgroundChanged( ( System.Windows.Media.Brush )e.OldValue,
                                                      ( System.Windows.Media.Brush )e.NewValue );
    }

    protected virtual void OnThumbBackgroundChanged( System.Windows.Media.Brush oldValue, System.Windows.Media.Brush newValue )
    {
    }

    #endregion //ThumbBackground Property

    #region ThumbBorderBrush Property

    public static readonly DependencyProperty ThumbBorderBrushProperty
        = DependencyProperty.Register( "ThumbBorderBrush", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.Black ) );

    public System.Windows.Media.Brush ThumbBorderBrush
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.ThumbBorderBrushProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbBorderBrushProperty, value );
      }
    }

    #endregion //ThumbBorderBrush Property

    #region ThumbBorderThickness Property

    public static readonly DependencyProperty ThumbBorderThicknessProperty
        = DependencyProperty.Register( "ThumbBorderThickness", typeof( Thickness ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( new Thickness( 1 ) ) );

    public Thickness ThumbBorderThickness
    {
      get
      {
        return ( Thickness )( this.GetValue( ToggleSwitch.ThumbBorderThicknessProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbBorderThicknessProperty, value );
      }
    }

    #endregion //ThumbBorderThickness Property

    #region ThumbHoverBackground Property

    public static readonly DependencyProperty ThumbHoverBackgroundProperty
        = DependencyProperty.Register( "ThumbHoverBackground", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.DarkGray ) );

    public System.Windows.Media.Brush ThumbHoverBackground
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.ThumbHoverBackgroundProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbHoverBackgroundProperty, value );
      }
    }

    #endregion //ThumbHoverBackground Property

    #region ThumbHoverBorderBrush Property

    public static readonly DependencyProperty ThumbHoverBorderBrushProperty
        = DependencyProperty.Register( "ThumbHoverBorderBrush", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.Black ) );

    public System.Windows.Media.Brush ThumbHoverBorderBrush
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.ThumbHoverBorderBrushProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbHoverBorderBrushProperty, value );
      }
    }

    #endregion //ThumbHoverBorderBrush Property

    #region ThumbPressedBackground Property

    public static readonly DependencyProperty ThumbPressedBackgroundProperty
        = DependencyProperty.Register( "ThumbPressedBackground", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.Gray ) );

    public System.Windows.Media.Brush ThumbPressedBackground
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.ThumbPressedBackgroundProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbPressedBackgroundProperty, value );
      }
    }

    #endregion //ThumbPressedBackground Property

    #region ThumbPressedBorderBrush Property

    public static readonly DependencyProperty ThumbPressedBorderBrushProperty
        = DependencyProperty.Register( "ThumbPressedBorderBrush", typeof( Brush ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( System.Windows.Media.Brushes.Black ) );

    public System.Windows.Media.Brush ThumbPressedBorderBrush
    {
      get
      {
        return ( System.Windows.Media.Brush )( this.GetValue( ToggleSwitch.ThumbPressedBorderBrushProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbPressedBorderBrushProperty, value );
      }
    }

    #endregion //ThumbPressedBorderBrush Property

    #region ThumbStyle Property

    public static readonly DependencyProperty ThumbStyleProperty
        = DependencyProperty.Register( "ThumbStyle", typeof( Style ), typeof( ToggleSwitch ),
                                       new PropertyMetadata( null ));

    public Style ThumbStyle
    {
      get
      {
        return ( Style )( this.GetValue( ToggleSwitch.ThumbStyleProperty ) );
      }
      set
      {
        this.SetValue( ToggleSwitch.ThumbStyleProperty, value );
      }
    }

    #endregion //ThumbStyle Property

    #endregion //Properties

    #region Custom Events

    #region IsChecked Value Changed Event

    /// <summary>
    /// Uses the bubble strategy, so a handler on any ancestor element also receives the change.
    /// </summary>
    public static readonly RoutedEvent IsCheckedValueChangedEvent
        = EventManager.RegisterRoutedEvent( "IsCheckedValueChanged", RoutingStrategy.Bubble,
                                            typeof( RoutedPropertyChangedEventHandler<bool> ), typeof( ToggleSwitch ) );

    /// <summary>
    /// Event raised when the IsChecked value has changed.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> IsCheckedValueChanged
    {
      add
      {
        this.AddHandler( ToggleSwitch.IsCheckedValueChangedEvent, value );
      }
      remove
      {
        this.RemoveHandler( ToggleSwitch.IsCheckedValueChangedEvent, value );
      }
    }

    #endregion //IsChecked Value Changed Event

    #region IsCheckedLeft Value Changed Event

    public static readonly RoutedEvent IsCheckedLeftValueChangedEvent
        = EventManager.RegisterRoutedEvent( "IsCheckedLeftValueChanged", RoutingStrategy.Bubble,
                                            typeof( RoutedPropertyChangedEventHandler<bool> ), typeof( ToggleSwitch ) );

    /// <summary>
    /// Event raised when the IsCheckedLeft value has changed.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> IsCheckedLeftValueChanged
    {
      add
      {
        this.AddHandler( ToggleSwitch.IsCheckedLeftValueChangedEvent, value );
      }
      remove
      {
        this.RemoveHandler( ToggleSwitch.IsCheckedLeftValueChangedEvent, value );
      }
    }

    #endregion //IsCheckedLeft Value Changed Event

    #endregion //Custom Events

    #region Constructors

    /// <summary>
    /// Overrides DefaultStyleKey so WPF finds this control's theme style by its own type instead of
    /// by Control's.
    /// </summary>
    static ToggleSwitch()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ToggleSwitch ), new FrameworkPropertyMetadata( typeof( ToggleSwitch ) ) );
    }

    public ToggleSwitch()
    {
      Licenser.VerifyLicense();

      // Enter and Space are handled on key release by ToggleSwitch_KeyUp.
      this.KeyUp += this.ToggleSwitch_KeyUp;

      // FromProperty can return null, which is why the subscription below is guarded.
      this._borderThicknessPropertyDescriptor = DependencyPropertyDescriptor
          .FromProperty( Control.BorderThicknessProperty, typeof( ToggleSwitch ) );

      if( this._borderThicknessPropertyDescriptor != null )
      {
        this._borderThicknessPropertyDescriptor.AddValueChanged( this, this.OnBorderThicknessChanged );
      }

      // ActualWidth is part of every position formula, so a resize recomputes the targets and
      // snaps the parts.
      this.SizeChanged += this.ToggleSwitch_SizeChanged;
      this.Unloaded += this.ToggleSwitch_Unloaded;
    }

    #endregion //Constructors

    #region Base Class Overrides

    /// <summary>
    /// Looks up the four parts, rewires the border click and the thumb drag handlers, and finishes
    /// by computing and applying the initial targets now that the grids exist.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Handlers come off the previous template's parts before the lookup, so applying a template
      // again neither leaves handlers on discarded elements nor attaches them twice to the same
      // one.
      if( _outerBorder != null )
      {
        _outerBorder.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler( this.OuterBorder_MouseLeftButtonUp );
      }

      // as yields null when the part is missing or has another type, and no handler is attached in
      // that case.
      _outerBorder = this.Template.FindName( PART_OuterBorder, this ) as Border;

      if( _outerBorder != null )
      {
        _outerBorder.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler( this.OuterBorder_MouseLeftButtonUp );
      }

      if( _thumbButton != null )
      {
        _thumbButton.DragDelta -= this.ThumbButton_DragDelta;
        _thumbButton.DragCompleted -= this.ThumbButton_DragCompleted;
      }

      _thumbButton = this.Template.FindName( PART_Thumb, this ) as Thumb;

      if( _thumbButton != null )
      {
        _thumbButton.DragDelta += this.ThumbButton_DragDelta;
        _thumbButton.DragCompleted += this.ThumbButton_DragCompleted;
      }

      // These two grids are only positioned and never subscribed to, so they need no unhooking.
      _innerContent = this.Template.FindName( PART_InnerContent, this ) as Grid;
      _thumbContent = this.Template.FindName( PART_ThumbContent, this ) as Grid;

      // Uses the non-animated path so the targets are computed from the new template's layout
      // before anything is placed.
      this.UpdateCanvasPosition( false );
    }

    /// <summary>
    /// Returns the toolkit's GenericAutomationPeer for this control to UI Automation.
    /// </summary>
    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new Xceed.Wpf.Toolkit.Core.UIAutomation.GenericAutomationPeer( this );
    }

    #endregion //Base Class Overrides

    #region Event Handlers

    /// <summary>
    /// BorderThickness enters the formulas for both the travel and the thumb offsets, so any change
    /// recomputes the targets and snaps the parts.
    /// </summary>
    private void OnBorderThicknessChanged( object sender, EventArgs e )
    {
      this.UpdateCanvasPosition( false );
    }

    /// <summary>
    /// Detaches from the descriptor so it no longer keeps this control's handler.
    /// </summary>
    private void ToggleSwitch_Unloaded( object sender, RoutedEventArgs e )
    {
      if( this._borderThicknessPropertyDescriptor != null )
      {
        this._borderThicknessPropertyDescriptor.RemoveValueChanged( this, this.OnBorderThicknessChanged );
      }
    }

    private void ToggleSwitch_SizeChanged( object sender, SizeChangedEventArgs e )
    {
      this.UpdateCanvasPosition( false );
    }

    /// <summary>
    /// Flips the state when the left button is released over the border, then takes focus so a
    /// following Enter or Space reaches ToggleSwitch_KeyUp.
    /// </summary>
    private void OuterBorder_MouseLeftButtonUp( object sender, System.Windows.Input.MouseButtonEventArgs e )
    {
      this.IsChecked = !this.IsChecked;
      this.Focus();
    }

    /// <summary>
    /// Subscribed on the control itself, so the key must be released while focus is within it;
    /// every key other than Enter and Space is ignored.
    /// </summary>
    private void ToggleSwitch_KeyUp( object sender, System.Windows.Input.KeyEventArgs e )
    {
      if( e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Space )
      {
        this.IsChecked = !this.IsChecked;
      }
    }

    private void ThumbButton_DragCompleted( object sender, DragCompletedEventArgs e )
    {
      // The mouse distance only tells a click from a drag. For a drag, the thumb's clamped distance
      // from its current state's offset is used, so only movement toward the other state counts.
      double horizontalChange = Math.Abs( e.HorizontalChange );
      // This is the full travel: width minus the thumb and both borders. At width 100, ThumbWidth
      // 24 and 1-pixel borders it is 100 - 24 - 1 - 1 = 74.
      double wholeLenghtMinusThumb = base.ActualWidth - this.ThumbWidth - this.BorderThickness.Left - this.BorderThickness.Right;

      if( horizontalChange < 0 )
        return;

      // No pointer movement means a plain click on the thumb, which toggles directly without any
      // threshold.
      if( horizontalChange == 0 )
      {
        this.IsChecked = !this.IsChecked;
        return;
      }

      // When either grid is missing, the raw mouse distance is used instead.
      if( this._innerContent != null && this._thumbContent != null )
        horizontalChange = Math.Abs( Canvas.GetLeft( this._thumbContent ) - ( this.IsChecked ? _thumbCheckedLeft : _thumbUncheckedLeft ) );

      //check for max boundries (left/right)
      if( horizontalChange > wholeLenghtMinusThumb )
        horizontalChange = wholeLenghtMinusThumb;

      //check if elasticity reached
      if( ( horizontalChange / wholeLenghtMinusThumb ) * 100 >= this.ThumbElasticity )
      {
        // Worked case with a travel of 74: the thumb dragged from 1 to -40 gives a distance of 41,
        // about 55 percent, which meets the default 50 and flips the state. The change callback
        // then slides the parts the rest of the way. With a travel of 0, the clamp makes the ratio
        // 0/0, which is NaN and fails the test.
        this.IsChecked = !this.IsChecked;
        return;
      }
      else
      {
        // Below the threshold IsChecked is unchanged, so this slides both grids back to the
        // targets for the current state.
        this.UpdateCanvasPosition( true );
      }
    }

    /// <summary>
    /// Adds e.HorizontalChange to each grid's current Canvas.Left and clamps the result between
    /// that grid's checked and unchecked targets, so neither part leaves its track during the drag.
    /// The state itself is decided only on release.
    /// </summary>
    private void ThumbButton_DragDelta( object sender, DragDeltaEventArgs e )
    {
      double labelsLeftPosition = 0;
      double thumbLeftPosition = 0;
      double change = e.HorizontalChange;

      //Thumb
      if( this._thumbContent != null )
      {
        thumbLeftPosition = Canvas.GetLeft( this._thumbContent ) + change;

        // With IsCheckedLeft true the checked target is the larger value, for example 1 against
        // -75 for the thumb at width 100, ThumbWidth 24 and 1-pixel borders, so it is the upper
        // bound; otherwise the bounds swap.
        if( this.IsCheckedLeft )
        {
          if( thumbLeftPosition > _thumbCheckedLeft )
            thumbLeftPosition = _thumbCheckedLeft;
          if( thumbLeftPosition < _thumbUncheckedLeft )
            thumbLeftPosition = _thumbUncheckedLeft;
        }
        else
        {
          if( thumbLeftPosition > _thumbUncheckedLeft )
            thumbLeftPosition = _thumbUncheckedLeft;
          if( thumbLeftPosition < _thumbCheckedLeft )
            thumbLeftPosition = _thumbCheckedLeft;
        }

        // Writes only when the clamped value differs from the current one.
        if( Canvas.GetLeft( this._thumbContent ) != thumbLeftPosition )
          Canvas.SetLeft( this._thumbContent, thumbLeftPosition );
      }

      //Checked/Unchecked Text
      if( this._innerContent != null )
      {
        // The labels grid is clamped the same way; in the same example its range is -74 to 0.
        labelsLeftPosition = Canvas.GetLeft( this._innerContent ) + change;

        if( this.IsCheckedLeft )
        {
          if( labelsLeftPosition > _labelsCheckedLeft )
            labelsLeftPosition = _labelsCheckedLeft;
          if( labelsLeftPosition < _labelsUncheckedLeft )
            labelsLeftPosition = _labelsUncheckedLeft;
        }
        else
        {
          if( labelsLeftPosition > _labelsUncheckedLeft )
            labelsLeftPosition = _labelsUncheckedLeft;
          if( labelsLeftPosition < _labelsCheckedLeft )
            labelsLeftPosition = _labelsCheckedLeft;
        }

        if( Canvas.GetLeft( this._innerContent ) != labelsLeftPosition )
          Canvas.SetLeft( this._innerContent, labelsLeftPosition );
      }
    }

    #endregion //Event Handlers

    #region Private Methods

    /// <summary>
    /// Derives the four targets from ActualWidth, ThumbWidth and BorderThickness. The labels travel
    /// by the width minus the thumb and both borders. The thumb's far target subtracts only the
    /// left border, and its near target sits at the right border width. Example with width 100,
    /// ThumbWidth 24, 1-pixel borders and IsCheckedLeft true: labels checked 0 and unchecked -74,
    /// thumb checked 1 and unchecked -75. With IsCheckedLeft false, the checked and unchecked
    /// values trade places.
    /// </summary>
    private void UpdateCheckedUncheckedPositions()
    {
      // Each target is reset first, so the side not assigned below ends at 0 rather than keeping a
      // value from the other orientation.
      this._labelsCheckedLeft = 0;
      this._labelsUncheckedLeft = 0;
      this._thumbCheckedLeft = 0;
      this._thumbUncheckedLeft = 0;

      if( this.IsCheckedLeft )
      {
        //Checked/Unchecked Contents
        this._labelsUncheckedLeft = 0 - ( base.ActualWidth - this.ThumbWidth - base.BorderThickness.Left - base.BorderThickness.Right );

        //Thumb
        this._thumbUncheckedLeft = 0 - ( base.ActualWidth - this.ThumbWidth - base.BorderThickness.Left );
        this._thumbCheckedLeft = 0 + base.BorderThickness.Right;
      }
      else
      {
        //Checked/Unchecked Contents
        this._labelsCheckedLeft = 0 - ( base.ActualWidth - this.ThumbWidth - base.BorderThickness.Left - base.BorderThickness.Right );

        //Thumb
        this._thumbCheckedLeft = 0 - ( base.ActualWidth - this.ThumbWidth - base.BorderThickness.Left );
        this._thumbUncheckedLeft = 0 + base.BorderThickness.Right;
      }
    }

    /// <summary>
    /// With pAnimate false, recomputes the targets and snaps. With true, it keeps the cached
    /// targets and starts a storyboard only if the labels grid is not already at the current
    /// state's target. In both cases Canvas.Left is then set to the final target at once, while the
    /// animations run RenderTransform.X from an offset down to 0, so the parts appear to slide from
    /// where they were.
    /// </summary>
    private void UpdateCanvasPosition( bool pAnimate )
    {
      // Nothing happens until the labels grid exists, which also keeps this a no-op before a
      // template is applied.
      if( this._innerContent != null )
      {
        if( pAnimate )
        {
          if( ( this.IsChecked && _labelsCheckedLeft != Canvas.GetLeft( this._innerContent ) ) ||
              ( !this.IsChecked && _labelsUncheckedLeft != Canvas.GetLeft( this._innerContent ) ) )
          {
            // A fresh name scope on every run lets the two animation builders register the part
            // names again; registering the same name twice in one scope throws.
            NameScope.SetNameScope( this, new NameScope() );

            AnimationTimeline backgroundAnimation = this.GetBackgroundAnimation();
            AnimationTimeline thumbAnimation = this.GetThumbAnimation();

            Storyboard story = new Storyboard();
            story.Children.Add( backgroundAnimation );
            story.Children.Add( thumbAnimation );

            // Begin(this) resolves the animations' target names in the name scope just set on this
            // control.
            story.Begin( this );
          }
        }
        else
        {
          this.UpdateCheckedUncheckedPositions();
        }

        if( this.IsChecked )
        {
          Canvas.SetLeft( this._innerContent, _labelsCheckedLeft );
          Canvas.SetLeft( this._thumbContent, _thumbCheckedLeft );
        }
        else
        {
          Canvas.SetLeft( this._innerContent, _labelsUncheckedLeft );
          Canvas.SetLeft( this._thumbContent, _thumbUncheckedLeft );
        }
      }
    }

    /// <summary>
    /// Builds a 100 ms animation of the labels grid's RenderTransform.X that ends at 0. It must run
    /// before Canvas.Left is moved, because From is derived from the current Canvas.Left. The
    /// template has to give the grid a RenderTransform with an X property, such as a
    /// TranslateTransform, for the path to resolve. Without the grid, a bare DoubleAnimation is
    /// returned.
    /// </summary>
    protected virtual AnimationTimeline GetBackgroundAnimation()
    {
      if( this._innerContent == null )
        return new DoubleAnimation();

      // Registration in the name scope that UpdateCanvasPosition just created is what lets
      // Storyboard.SetTargetName below find the grid.
      this.RegisterName( this._innerContent.Name, this._innerContent );

      DoubleAnimation backgroundMoveAnimation = new DoubleAnimation();
      backgroundMoveAnimation.Duration = new Duration( TimeSpan.FromMilliseconds( 100 ) );
      backgroundMoveAnimation.To = 0;

      if( this.IsCheckedLeft )
      {
        if( this.IsChecked )
        {
          // Moving to checked on the 0 side: From is the current Canvas.Left. Starting at -74,
          // Canvas.Left becomes 0 and X runs from -74 to 0, so the visible position goes from -74
          // to 0.
          backgroundMoveAnimation.From = Canvas.GetLeft( this._innerContent );
        }
        else
        {
          // Moving to unchecked from 0: From is 74 + 0 = 74, and Canvas.Left becomes -74, so the
          // sum slides from 0 to -74. After a partial drag that left the grid at -40, From is 34
          // and the slide starts at -40.
          backgroundMoveAnimation.From = Math.Abs( this._labelsUncheckedLeft ) + Canvas.GetLeft( this._innerContent );
        }
      }
      else
      {
        // Mirror case for IsCheckedLeft false, where unchecked is the 0 side and checked is the
        // negative one.
        if( !this.IsChecked )
        {
          backgroundMoveAnimation.From = Canvas.GetLeft( this._innerContent );
        }
        else
        {
          backgroundMoveAnimation.From = Math.Abs( this._labelsCheckedLeft ) + Canvas.GetLeft( this._innerContent );
        }
      }

      // The animation targets the grid by name, which is why the grid was registered above.
      Storyboard.SetTargetName( backgroundMoveAnimation, this._innerContent.Name );
      Storyboard.SetTargetProperty( backgroundMoveAnimation, new PropertyPath( "RenderTransform.X" ) );

      return backgroundMoveAnimation;
    }

    /// <summary>
    /// Built the same way as the labels animation, but for the thumb grid and its targets. In the
    /// running example the thumb ends at 1 when checked and at -75 when unchecked.
    /// </summary>
    protected virtual AnimationTimeline GetThumbAnimation()
    {
      if( this._thumbContent == null )
        return new DoubleAnimation();

      this.RegisterName( this._thumbContent.Name, this._thumbContent );

      DoubleAnimation thumbMoveAnimation = new DoubleAnimation();
      thumbMoveAnimation.Duration = new Duration( TimeSpan.FromMilliseconds( 100 ) );
      thumbMoveAnimation.To = 0;

      if( this.IsCheckedLeft )
      {
        if( this.IsChecked )
        {
          // From is the current Canvas.Left, matching the labels case for the side whose target is
          // not negative.
          thumbMoveAnimation.From = Canvas.GetLeft( this._thumbContent );
        }
        else
        {
          // Moving to unchecked from the checked target 1: From is 75 + 1 = 76, and with
          // Canvas.Left set to -75 the sum runs from 1 to -75.
          thumbMoveAnimation.From = Math.Abs( this._thumbUncheckedLeft ) + Canvas.GetLeft( this._thumbContent );
        }
      }
      else
      {
        if( !this.IsChecked )
        {
          thumbMoveAnimation.From = Canvas.GetLeft( this._thumbContent );
        }
        else
        {
          // Mirror of the case above for IsCheckedLeft false, adding the size of the negative
          // checked target to the current Canvas.Left.
          thumbMoveAnimation.From = Math.Abs( this._thumbCheckedLeft ) + Canvas.GetLeft( this._thumbContent );
        }
      }

      Storyboard.SetTargetName( thumbMoveAnimation, this._thumbContent.Name );
      Storyboard.SetTargetProperty( thumbMoveAnimation, new PropertyPath( "RenderTransform.X" ) );

      return thumbMoveAnimation;
    }

    #endregion //Private Methods
  }
}
