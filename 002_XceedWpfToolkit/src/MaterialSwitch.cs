/*
 * Extends ToggleSwitch so the thumb's background fades between ThumbBackground and
 * ThumbCheckedBackground when IsChecked changes. It also lengthens and eases the base background
 * and thumb animations. All thumb colouring happens only while ThumbStyle comes from the default
 * style, and only for SolidColorBrush values. The thumb is found in OnApplyTemplate, and all later
 * colour work goes through that cached reference. Setting MaterialAccent sets MaterialAccentBrush,
 * and that change then sets MaterialForeground, so changing the accent updates both brushes.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.Core;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.Core.UIAutomation;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  public class MaterialSwitch : ToggleSwitch, IMaterialBrushes
  {
    private const string PART_Thumb = "PART_Thumb";
    /// <summary>
    /// Shared by the thumb colour animation and both overridden base animations.
    /// </summary>
    private const double AnimationDurationInMS = 400;

    /// <summary>
    /// Null until a template containing a Thumb named PART_Thumb is applied, so every use checks
    /// for null.
    /// </summary>
    private Thumb _thumb;

    public static readonly DependencyProperty ThumbCheckedBackgroundProperty
        = DependencyProperty.Register("ThumbCheckedBackground", typeof( Brush ), typeof( MaterialSwitch ), new UIPropertyMetadata(null, OnThumbCheckedBackgroundChanged));

    /// <summary>
    /// AddOwner reuses the MaterialButton property identifiers, so these properties share one
    /// identity with MaterialButton's properties while this class supplies its own defaults and
    /// callbacks.
    /// </summary>
    public static readonly DependencyProperty MaterialAccentProperty =
        MaterialButton.MaterialAccentProperty.AddOwner(typeof(MaterialSwitch), new UIPropertyMetadata(DefaultMaterialBrushes.DefaultMaterialAccent,
            new PropertyChangedCallback(OnMaterialAccentChanged)));
    public static readonly DependencyProperty MaterialAccentBrushProperty =
        MaterialButton.MaterialAccentBrushProperty.AddOwner(typeof(MaterialSwitch), new UIPropertyMetadata(DefaultMaterialBrushes.GetMaterialAccentBrush(DefaultMaterialBrushes.DefaultMaterialAccent),
            new PropertyChangedCallback(OnMaterialAccentBrushChanged)));
    public static readonly DependencyProperty MaterialForegroundProperty =
        MaterialButton.MaterialForegroundProperty.AddOwner(typeof(MaterialSwitch), new UIPropertyMetadata(DefaultMaterialBrushes.GetMaterialForeground(DefaultMaterialBrushes.DefaultMaterialAccent)));


    static MaterialSwitch()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialSwitch ), new FrameworkPropertyMetadata( typeof( MaterialSwitch ) ) );
    }

    public MaterialSwitch()
      : base()
    {
      Licenser.VerifyLicense();
      Loaded += MaterialSwitch_Loaded;
    }

    public Brush ThumbCheckedBackground
    {
      get
      {
        return ( Brush ) GetValue(ThumbCheckedBackgroundProperty);
      }
      set
      {
        SetValue(ThumbCheckedBackgroundProperty, value);
      }
    }

    private static void OnThumbCheckedBackgroundChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( MaterialSwitch )d ).OnThumbCheckedBackgroundChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
    }

    /// <summary>
    /// A new brush is built from the colour, so the thumb does not hold the caller's brush
    /// instance. The thumb is only updated while checked, because in the unchecked state it shows
    /// ThumbBackground.
    /// </summary>
    protected virtual void OnThumbCheckedBackgroundChanged( Brush oldValue, Brush newValue )
    {
      if( IsUsingDefaultThumbStyle() && IsChecked && ( newValue is SolidColorBrush ) && ( _thumb != null ) )
      {
        _thumb.SetCurrentValue( Control.BackgroundProperty, new SolidColorBrush( ( ( SolidColorBrush )( newValue ) ).Color ) );
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      _thumb = this.Template.FindName( PART_Thumb, this ) as Thumb;

      if( IsUsingDefaultThumbStyle() && ( _thumb != null ) )
      {
        // Sets the initial colour with no animation. This brush instance may be the same object as
        // the property value, which is why AnimateThumbColor clones it first.
        _thumb.SetCurrentValue( Control.BackgroundProperty, IsChecked ? ThumbCheckedBackground : ThumbBackground );
      }
    }


    protected override void OnIsCheckedValueChanged( bool oldValue, bool newValue )
    {
      // The base handler runs first, then the thumb colour starts its animation toward the new
      // state.
      base.OnIsCheckedValueChanged( oldValue, newValue );

      if( IsUsingDefaultThumbStyle() )
      {
        AnimateThumbColor( newValue, AnimationDurationInMS );
      }
    }

    protected override AnimationTimeline GetBackgroundAnimation()
    {
      // Only a DoubleAnimation is adjusted. It is given 400 ms and a quadratic ease-in-out,
      // matching the thumb animation below.
      var animation = base.GetBackgroundAnimation() as DoubleAnimation;

      if( animation != null )
      {
        animation.Duration = TimeSpan.FromMilliseconds( AnimationDurationInMS );
        animation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseInOut };
      }

      return animation;
    }

    protected override AnimationTimeline GetThumbAnimation()
    {
      var animation = base.GetThumbAnimation() as DoubleAnimation;

      if( animation != null )
      {
        animation.Duration = TimeSpan.FromMilliseconds( AnimationDurationInMS );
        animation.EasingFunction = new PowerEase() { Power = 2, EasingMode = EasingMode.EaseInOut };
      }

      return animation;
    }

    protected override void OnThumbBackgroundChanged( Brush oldValue, Brush newValue )
    {
      // Mirrors the checked-background handler: only the unchecked state shows ThumbBackground.
      if( IsUsingDefaultThumbStyle() && ( !IsChecked ) && ( newValue is SolidColorBrush ) && ( _thumb != null ) )
      {
        _thumb.SetCurrentValue( Control.BackgroundProperty, new SolidColorBrush( ( ( SolidColorBrush )( newValue ) ).Color ) );
      }
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new GenericAutomationPeer( this );
    }

    private void AnimateThumbColor( bool isChecked, double animationDuration )
    {
      // If either brush is not a SolidColorBrush, no colour is animated and the thumb keeps its
      // current background.
      if( ( ThumbBackground is SolidColorBrush ) && ( ThumbCheckedBackground is SolidColorBrush ) )
      {
        Color resultColor = isChecked ? ( ( SolidColorBrush )( ThumbCheckedBackground ) ).Color : ( ( SolidColorBrush )( ThumbBackground ) ).Color;

        if( _thumb != null )
        {
          Storyboard sbColor = new Storyboard();

          // Gives the thumb its own copy of the brush, so the animation changes that copy's Color
          // and not a brush that ThumbBackground or ThumbCheckedBackground may still hold.
          _thumb.SetCurrentValue( Control.BackgroundProperty, _thumb.Background.Clone() );

          ColorAnimation colorAnim = new ColorAnimation( resultColor, TimeSpan.FromMilliseconds( animationDuration ) );
          Storyboard.SetTarget( colorAnim, _thumb );
          // "(0).(1)" resolves to Background.Color, the colour of the thumb's current brush.
          Storyboard.SetTargetProperty( colorAnim, new PropertyPath( "(0).(1)", Control.BackgroundProperty, SolidColorBrush.ColorProperty ) );
          sbColor.Children.Add( colorAnim );

          // Once the animation finishes, the animated brush is replaced with a new solid brush of
          // the target colour.
          sbColor.Completed += ( s, e ) => ThumbColorAnimation_Completed( sbColor, resultColor );

          sbColor.Begin( this );
        }
      }
    }

    private bool IsUsingDefaultThumbStyle()
    {
      // Setting ThumbStyle locally or through a style setter changes the base value source, which
      // turns off all the thumb colour handling in this class.
      return ( DependencyPropertyHelper.GetValueSource( this, ThumbStyleProperty ).BaseValueSource == BaseValueSource.DefaultStyle );
    }

    private void ThumbColorAnimation_Completed( Storyboard storyboard, Color finalColor )
    {
      if( _thumb != null )
      {
        _thumb.SetCurrentValue( Control.BackgroundProperty, new SolidColorBrush( finalColor ) );
      }
    }

    private void MaterialSwitch_Loaded(object sender, RoutedEventArgs e)
    {
      // A ThumbHeight of 0 counts as unset. For example, an ActualHeight of 20 gives a thumb
      // height of 26.
      if (ThumbHeight == 0)
      {
        SetCurrentValue(ThumbHeightProperty, ActualHeight * 1.3);
      }
    }

    public MaterialAccentEnum MaterialAccent
    {
      get { return (MaterialAccentEnum)GetValue(MaterialAccentProperty); }
      set { SetValue(MaterialAccentProperty, value); }
    }

    private static void OnMaterialAccentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as MaterialSwitch).OnMaterialAccentChanged((MaterialAccentEnum)e.OldValue, (MaterialAccentEnum)e.NewValue);
    }

    protected virtual void OnMaterialAccentChanged(MaterialAccentEnum oldValue, MaterialAccentEnum newValue)
    {
      // SetCurrentValue leaves any binding or local value in place. The brush change then triggers
      // OnMaterialAccentBrushChanged, which updates MaterialForeground.
      SetCurrentValue(MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush(newValue));
    }

    public Brush MaterialAccentBrush
    {
      get { return (Brush)GetValue(MaterialAccentBrushProperty); }
      set { SetValue(MaterialAccentBrushProperty, value); }
    }

    private static void OnMaterialAccentBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as MaterialSwitch).OnMaterialAccentBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
    }

    protected virtual void OnMaterialAccentBrushChanged(Brush oldValue, Brush newValue)
    {
      SetCurrentValue(MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground(newValue));
    }

    public Brush MaterialForeground
    {
      get { return (Brush)GetValue(MaterialForegroundProperty); }
      set { SetValue(MaterialForegroundProperty, value); }
    }
  }
}
