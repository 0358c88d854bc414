/*
 * Provides a list box item that plays a ripple when it is selected. A template ellipse grows from
 * the mouse point to a circle centred on the item and fades in, then fades out when the item is
 * deselected. The foreground also switches between the item's first-seen foreground and a material
 * foreground, as a colour animation when both brushes are solid colours. Ink brush, opacity,
 * active flag and material foreground are read first from the item, then from the parent
 * MaterialListBox, and otherwise fall back to null, 0.5 or false. The ink property callbacks act
 * only while the item is selected. Changing either MaterialAccent property throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  [TemplatePart( Name = PART_Ellipse, Type = typeof( Ellipse ) )]
  public class MaterialListBoxItem : ListBoxItem, IMaterialBrushes
  {
    /// <summary>
    /// Shares MaterialButton's property identifier with a null default. A null value means the
    /// brush is taken from the parent list box.
    /// </summary>
    public static readonly DependencyProperty InkEffectBrushProperty = MaterialButton.InkEffectBrushProperty.AddOwner( typeof( MaterialListBoxItem ), new UIPropertyMetadata( null, OnInkEffectBrushChanged ) );
    public static readonly DependencyProperty InkEffectOpacityProperty = DependencyProperty.Register( "InkEffectOpacity", typeof( double? ), typeof( MaterialListBoxItem ), new UIPropertyMetadata( null, OnInkEffectOpacityChanged ) );
    public static readonly DependencyProperty IsInkEffectActiveProperty = DependencyProperty.Register( "IsInkEffectActive", typeof( bool? ), typeof( MaterialListBoxItem ), new UIPropertyMetadata( null, OnIsInkEffectActiveChanged ) );
    public static readonly DependencyProperty MaterialAccentProperty = MaterialButton.MaterialAccentProperty.AddOwner( typeof( MaterialListBoxItem ), new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );
    public static readonly DependencyProperty MaterialAccentBrushProperty = MaterialButton.MaterialAccentBrushProperty.AddOwner( typeof( MaterialListBoxItem ), new UIPropertyMetadata( null, OnMaterialAccentBrushChanged ) );
    public static readonly DependencyProperty MaterialForegroundProperty = MaterialButton.MaterialForegroundProperty.AddOwner( typeof( MaterialListBoxItem ), new UIPropertyMetadata( null, OnMaterialForegroundChanged ) );
    /// <summary>
    /// This is the ripple shape from the template. It is null when the template lacks PART_Ellipse,
    /// and every ellipse method then does nothing.
    /// </summary>
    private Ellipse _ellipse;
    private const string PART_Ellipse = "PART_Ellipse";
    private const double EllipseDurationInMS = 500;
    /// <summary>
    /// Captured from Foreground on the first UpdateForeground call, normally from OnApplyTemplate.
    /// It is restored whenever the item is not selected.
    /// </summary>
    private Brush _defaultForeground;

    static MaterialListBoxItem()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialListBoxItem ), new FrameworkPropertyMetadata( typeof( MaterialListBoxItem ) ) );
    }

    public MaterialListBoxItem()
    {
      Licenser.VerifyLicense();
      Loaded += MaterialListBoxItem_Loaded;
    }

    #region properties

    public Brush InkEffectBrush
    {
      get
      {
        return ( Brush )GetValue( InkEffectBrushProperty );
      }
      set
      {
        SetValue( InkEffectBrushProperty, value );
      }
    }

    private static void OnInkEffectBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialListBoxItem ).OnInkEffectBrushChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
    }

    protected virtual void OnInkEffectBrushChanged( Brush oldValue, Brush newValue )
    {
      // An unselected item has no visible ripple, so the new brush is picked up by the next
      // StartEllipseAnimation instead.
      if( IsSelected )
        UpdateEllipseBrush();
    }

    public double? InkEffectOpacity
    {
      get
      {
        return ( double? )GetValue( InkEffectOpacityProperty );
      }
      set
      {
        SetValue( InkEffectOpacityProperty, value );
      }
    }

    private static void OnInkEffectOpacityChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialListBoxItem ).OnInkEffectOpacityChanged( ( double? )e.OldValue, ( double? )e.NewValue );
    }

    protected virtual void OnInkEffectOpacityChanged( double? oldValue, double? newValue )
    {
      if( IsSelected )
        UpdateEllipseOpacity();
    }

    public bool? IsInkEffectActive
    {
      get
      {
        return ( bool? )GetValue( IsInkEffectActiveProperty );
      }
      set
      {
        SetValue( IsInkEffectActiveProperty, value );
      }
    }

    private static void OnIsInkEffectActiveChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialListBoxItem ).OnIsInkEffectActiveChanged( ( bool? )e.OldValue, ( bool? )e.NewValue );
    }

    protected virtual void OnIsInkEffectActiveChanged( bool? oldValue, bool? newValue )
    {
      if( IsSelected )
        UpdateIsInkEffectActive();
    }

    #endregion

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      _ellipse = Template.FindName( PART_Ellipse, this ) as Ellipse;
      // A zero duration applies the selected or unselected foreground at once and records the
      // default foreground before any selection change.
      UpdateForeground( 0.0 );
    }

    #region protected methods

    protected override void OnSelected( RoutedEventArgs e )
    {
      base.OnSelected( e );
      // The foreground changes even when the ripple is off. Only the ellipse depends on the active
      // flag.
      if( GetIsInkEffectActive() )
        StartEllipseAnimation( EllipseDurationInMS );
      UpdateForeground( EllipseDurationInMS );
    }

    protected override void OnUnselected( RoutedEventArgs e )
    {
      base.OnUnselected( e );
      if( GetIsInkEffectActive() )
        RemoveEllipseAnimation();
      UpdateForeground( EllipseDurationInMS );
    }

    #endregion

    #region internal methods

    internal void UpdateIsInkEffectActive()
    {
      // Toggling the flag while the item is selected shows the ripple at its final state at once,
      // or fades it out.
      if( GetIsInkEffectActive() )
      {
        StartEllipseAnimation( 0.0 );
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
        // Fill is assigned directly because none of the storyboards here animate it.
        _ellipse.Fill = GetInkEffectBrush();
      }
    }

    internal void UpdateEllipseOpacity()
    {
      if( _ellipse != null )
      {
        // A zero-length animation is used instead of setting Opacity. A storyboard started earlier
        // holds its end value, and that value takes precedence over a local value, so only a
        // replacing animation can change it.
        Storyboard sb = new Storyboard();
        DoubleAnimation da = new DoubleAnimation( GetInkEffectOpacity(), TimeSpan.FromMilliseconds( 0.0 ) );
        Storyboard.SetTarget( da, _ellipse );
        Storyboard.SetTargetProperty( da, new PropertyPath( UIElement.OpacityProperty ) );
        sb.Children.Add( da );
        sb.Begin( this );
      }
    }

    internal void UpdateForeground( double animationDuration )
    {
      // Once this is set it is never refreshed, so later changes to Foreground's base value are
      // not treated as the default.
      if( this._defaultForeground == null )
        _defaultForeground = Foreground;
      var newForeground = IsSelected ? GetMaterialForeground() : _defaultForeground;

      // When GetMaterialForeground returns null or a non-solid brush, the second branch below
      // applies the value directly.
      if( newForeground is SolidColorBrush && Foreground is SolidColorBrush )
      {
        Foreground = new SolidColorBrush( ( ( SolidColorBrush )Foreground ).Color ); // This undo "LocalValueEnumerator search failed"
        SolidColorBrush newForegroundSolidColorBrush = newForeground as SolidColorBrush;
        Storyboard sb = new Storyboard();
        ColorAnimation aniColor = new ColorAnimation( ( ( SolidColorBrush )Foreground ).Color, newForegroundSolidColorBrush.Color, TimeSpan.FromMilliseconds( animationDuration ) );
        Storyboard.SetTarget( aniColor, this );
        // "(0).(1)" resolves to Foreground.Color on the brush just assigned, so the animation
        // changes the colour without replacing the brush again.
        Storyboard.SetTargetProperty( aniColor, new PropertyPath( "(0).(1)", Control.ForegroundProperty, SolidColorBrush.ColorProperty ) );
        sb.Children.Add( aniColor );
        sb.Begin( this );
        return;
      }

      // SetCurrentValue changes the effective value while keeping any binding or style source in
      // place.
      SetCurrentValue( Control.ForegroundProperty, newForeground );
    }

    #endregion

    #region private methods

    /// <summary>
    /// The parameter shadows the class constant. Callers pass 500 for a selection and 0 to jump
    /// straight to the end state.
    /// </summary>
    private void StartEllipseAnimation( double EllipseDurationInMS )
    {
      if( _ellipse != null )
      {
        Point position = Mouse.GetPosition( this );
        _ellipse.Fill = GetInkEffectBrush();
        // Sizes are based on the larger side. Example: for a 200 x 40 item, the ellipse grows from
        // 40 to 280.
        double maxWidthHeight = Math.Max( ActualWidth, ActualHeight );
        const double ellipseWidthHeightInitialSizeMultiplicator = 0.2;
        const double ellipseWidthHeightFinalSizeMultiplicator = 1.4;
        double ellipseWidthHeightInitialSize = maxWidthHeight * ellipseWidthHeightInitialSizeMultiplicator;
        double ellipseWidthHeightFinalSize = maxWidthHeight * ellipseWidthHeightFinalSizeMultiplicator;

        // Ellipse animation
        Storyboard sb = new Storyboard();
        // The fade-in runs over half the duration, 250 ms for 500, so the ripple is fully visible
        // while it is still growing.
        DoubleAnimation daOpacity = new DoubleAnimation( 0.0, GetInkEffectOpacity(), TimeSpan.FromMilliseconds( EllipseDurationInMS / 2 ) )
        {
          EasingFunction = new PowerEase { EasingMode = EasingMode.EaseOut, Power = 2.0 }
        };
        Storyboard.SetTarget( daOpacity, _ellipse );
        Storyboard.SetTargetProperty( daOpacity, new PropertyPath( UIElement.OpacityProperty ) );
        sb.Children.Add( daOpacity );

        DoubleAnimation daWidth = new DoubleAnimation( ellipseWidthHeightInitialSize, ellipseWidthHeightFinalSize, TimeSpan.FromMilliseconds( EllipseDurationInMS ) )
        {
          EasingFunction = new PowerEase { EasingMode = EasingMode.EaseOut, Power = 2.0 }
        };
        Storyboard.SetTarget( daWidth, _ellipse );
        Storyboard.SetTargetProperty( daWidth, new PropertyPath( Ellipse.WidthProperty ) );
        sb.Children.Add( daWidth );

        DoubleAnimation daHeight = new DoubleAnimation( ellipseWidthHeightInitialSize, ellipseWidthHeightFinalSize, TimeSpan.FromMilliseconds( EllipseDurationInMS ) )
        {
          EasingFunction = new PowerEase { EasingMode = EasingMode.EaseOut, Power = 2.0 }
        };
        Storyboard.SetTarget( daHeight, _ellipse );
        Storyboard.SetTargetProperty( daHeight, new PropertyPath( Ellipse.HeightProperty ) );
        sb.Children.Add( daHeight );
        // Left moves from being centred on the mouse to being centred on the item. Example: mouse
        // X 50 moves Left from 50 - 20 = 30 to 100 - 140 = -40, using the 200 x 40 item above.
        DoubleAnimation daLeft = new DoubleAnimation( position.X - ellipseWidthHeightInitialSize / 2, ActualWidth / 2 - ellipseWidthHeightFinalSize / 2, TimeSpan.FromMilliseconds( EllipseDurationInMS ) )
        {
          EasingFunction = new PowerEase { EasingMode = EasingMode.EaseOut, Power = 2.0 }
        };
        Storyboard.SetTarget( daLeft, _ellipse );
        Storyboard.SetTargetProperty( daLeft, new PropertyPath( Canvas.LeftProperty ) );
        sb.Children.Add( daLeft );

        // With mouse Y 20, Top moves from 0 to 20 - 140 = -120, so the final circle is centred on
        // the item's middle.
        DoubleAnimation daTop = new DoubleAnimation( position.Y - ellipseWidthHeightInitialSize / 2, ActualHeight / 2 - ellipseWidthHeightFinalSize / 2, TimeSpan.FromMilliseconds( EllipseDurationInMS ) )
        {
          EasingFunction = new PowerEase { EasingMode = EasingMode.EaseOut, Power = 2.0 }
        };
        Storyboard.SetTarget( daTop, _ellipse );
        Storyboard.SetTargetProperty( daTop, new PropertyPath( Canvas.TopProperty ) );
        sb.Children.Add( daTop );

        // Each storyboard holds its end values, so the ripple stays visible at full size until
        // something replaces the opacity animation.
        sb.Begin( this );
      }
    }

    private void RemoveEllipseAnimation()
    {
      // The opacity check skips the fade when the ripple is already invisible. Only the opacity
      // animation is replaced, so size and position keep their held values.
      if( _ellipse != null && _ellipse.Opacity > 0.0 )
      {
        Storyboard sb = new Storyboard();
        DoubleAnimation da = new DoubleAnimation( 0.0, TimeSpan.FromMilliseconds( EllipseDurationInMS ) );
        Storyboard.SetTarget( da, _ellipse );
        Storyboard.SetTargetProperty( da, new PropertyPath( UIElement.OpacityProperty ) );
        sb.Children.Add( da );
        sb.Begin( this );
      }
    }

    private bool GetIsInkEffectActive()
    {
      if( IsInkEffectActive.HasValue && IsInkEffectActive.HasValue )
        return IsInkEffectActive.Value;
      else
      {
        MaterialListBox materialListBox = GetParentMaterialListBox();
        // Without a parent MaterialListBox, or with its flag not equal to true, the effect is off.
        return ( materialListBox != null && materialListBox.IsInkEffectActive == true );
      }
    }

    private Brush GetInkEffectBrush()
    {
      // An item-level brush overrides the list box's brush. With neither, Fill becomes null.
      if( InkEffectBrush != null )
        return InkEffectBrush;
      else
      {
        MaterialListBox materialListBox = GetParentMaterialListBox();
        if( materialListBox != null )
          return materialListBox.InkEffectBrush;
      }
      return null;
    }

    private double GetInkEffectOpacity()
    {
      // Order: the item's value, then the parent list box's value, then 0.5 when the item has no
      // value and no MaterialListBox parent.
      if( InkEffectOpacity.HasValue )
      {
        if( InkEffectOpacity.HasValue )
          return InkEffectOpacity.Value;
      }
      else
      {
        MaterialListBox materialListBox = GetParentMaterialListBox();
        if( materialListBox != null )
          return materialListBox.InkEffectOpacity;
      }

      // Default value
      return 0.5;
    }

    /// <summary>
    /// Returns null when neither the item nor a parent list box supplies a brush. UpdateForeground
    /// then applies that null value through SetCurrentValue.
    /// </summary>
    private Brush GetMaterialForeground()
    {
      if( MaterialForeground != null )
        return MaterialForeground;
      else
      {
        MaterialListBox materialListBox = GetParentMaterialListBox();
        if( materialListBox != null )
          return materialListBox.MaterialForeground;
      }
      return null;
    }

    private MaterialListBox GetParentMaterialListBox()
    {
      // Returns the ItemsControl that generated this container. It is null when the item is not a
      // container of a MaterialListBox.
      return ItemsControl.ItemsControlFromItemContainer( this ) as MaterialListBox;
    }

    private void MaterialListBoxItem_Loaded( object sender, RoutedEventArgs e )
    {
      if( IsSelected && GetIsInkEffectActive() )
      {
        // An item already selected when it loads, with the ink effect active, shows its ripple at full size with no animation.
        StartEllipseAnimation( 0.0 );
      }
    }

    #endregion

    #region IMaterialBrushes implementation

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
      ( d as MaterialListBoxItem ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
    }

    /// <summary>
    /// Throws only when the value changes, not for the registered default. Assigning a different
    /// accent therefore fails at runtime.
    /// </summary>
    protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
    {
      throw new InvalidOperationException( "MaterialAccent property is not used in MaterialListBoxItem. Use InkEffectBrush property instead." );
    }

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
      ( d as MaterialListBoxItem ).OnMaterialAccentBrushChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
    }

    protected virtual void OnMaterialAccentBrushChanged( Brush oldValue, Brush newValue )
    {
      throw new InvalidOperationException( "MaterialAccent property is not used in MaterialListBoxItem. Use InkEffectBrush property instead." );
    }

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

    private static void OnMaterialForegroundChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialListBoxItem ).OnMaterialForegroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
    }

    /// <summary>
    /// Does nothing, so a new MaterialForeground takes effect only at the next selection change or
    /// template application.
    /// </summary>
    protected virtual void OnMaterialForegroundChanged( Brush oldValue, Brush newValue )
    { }

    #endregion
  }
}
