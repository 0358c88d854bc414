/*
 * Circular material progress bar that animates an AngleArc template part. In indeterminate mode
 * the arc spins forever through its RotateTransform. Meanwhile the arc alternately grows its
 * EndAngle and then pulls its StartAngle up behind it, each step's Completed handler starting the
 * other step while IsIndeterminate stays true. The animations start either when IsIndeterminate
 * turns true on a loaded control or on Loaded, and they stop when IsIndeterminate turns false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Xceed.Wpf.Toolkit
{
  [TemplatePart( Name = PART_Indicator, Type = typeof( AngleArc ) )]
  public class MaterialProgressBarCircular : MaterialProgressBarBase
  {
    static MaterialProgressBarCircular()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialProgressBarCircular ), new FrameworkPropertyMetadata( typeof( MaterialProgressBarCircular ) ) );
      // With 0.75 and 0.04, each grow step adds (0.75 - 0.04) * 360 = 255.6 degrees to EndAngle,
      // and each shrink step leaves a 0.04 * 360 = 14.4 degree arc.
      MaterialProgressBarBase.IndeterminateIndicatorMaxLengthProperty.OverrideMetadata( typeof( MaterialProgressBarCircular ), new FrameworkPropertyMetadata( 0.75 ) );
      MaterialProgressBarBase.IndeterminateIndicatorMinLengthProperty.OverrideMetadata( typeof( MaterialProgressBarCircular ), new FrameworkPropertyMetadata( 0.04 ) );
      MaterialProgressBarBase.IndeterminateIndicatorSpeedRatioProperty.OverrideMetadata( typeof( MaterialProgressBarCircular ), new FrameworkPropertyMetadata( 1.0 ) );
    }

    public MaterialProgressBarCircular()
    {
      Licenser.VerifyLicense();
      this.Loaded += new RoutedEventHandler( MaterialProgressBarCircular_Loaded );
    }

    /// <summary>
    /// Scales the 3750 ms rotation period; a ratio of 2 gives one full turn every 1875 ms.
    /// </summary>
    public static readonly DependencyProperty IndeterminateRotationSpeedRatioProperty
      = DependencyProperty.Register( nameof( IndeterminateRotationSpeedRatio ), typeof( double ), typeof( MaterialProgressBarCircular ), new FrameworkPropertyMetadata( 1d, OnIndeterminateRotationSpeedRatioChanged ) );
    public double IndeterminateRotationSpeedRatio
    {
      get => (double)GetValue( IndeterminateRotationSpeedRatioProperty );
      set => SetValue( IndeterminateRotationSpeedRatioProperty, value );
    }

    private static void OnIndeterminateRotationSpeedRatioChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( MaterialProgressBarCircular )d ).OnIndeterminateRotationSpeedRatioChanged( (double)e.OldValue, (double)e.NewValue );
    }

    /// <summary>
    /// The ratio is captured in a frozen animation when it is built, so the rotation storyboard is
    /// rebuilt to apply the new value; the rebuilt spin starts again from angle 0.
    /// </summary>
    protected virtual void OnIndeterminateRotationSpeedRatioChanged( double oldValue, double newValue )
    {
      if( this.IsIndeterminate )
      {
        this.AnimateIndeterminateProgressBarRotation();
      }
    }

    public static readonly DependencyProperty ThicknessProperty =
      DependencyProperty.Register( nameof( Thickness ), typeof( double ), typeof( MaterialProgressBarCircular ), new UIPropertyMetadata( 5.0 ) );
    public double Thickness
    {
      get => (double)GetValue( ThicknessProperty );
      set => SetValue( ThicknessProperty, value );
    }

    /// <summary>
    /// Stays null when the template has no part of that name or the part is not an AngleArc; each
    /// Animate method then returns without creating a storyboard.
    /// </summary>
    private AngleArc _indicator;
    private Storyboard _rotationAnimStoryboard;
    private Storyboard _endAngleAnimStoryboard;
    private Storyboard _startAngleAnimStoryboard;
    private const string PART_Indicator = "PART_Indicator";
    /// <summary>
    /// Length of one full 0 to 360 degree turn at a rotation speed ratio of 1.
    /// </summary>
    private const double AnimationDurationInMS = 3750.0;

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      _indicator = this.Template.FindName( PART_Indicator, this ) as AngleArc;
    }

    /// <summary>
    /// Called after one of the dependency properties changes
    /// </summary>
    /// <param name="e">Dependency Property Changed event</param>
    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );
      // Matching by name picks up the inherited ProgressBar.IsIndeterminate property.
      if( e.Property.Name == "IsIndeterminate" )
      {
        if( ( bool )e.NewValue )
        {
          // Before loading, the Loaded handler starts the animations instead; this path targets
          // EndAngle from zero, so with the default fractions the first grow step animates
          // EndAngle to 255.6.
          if( this.IsLoaded )
          {
            this.AnimateIndeterminateProgressBarRotation();
            this.AnimateIndeterminateProgressBarEndAngle( true );
          }
        }
        else if( _rotationAnimStoryboard != null )
        {
          // Stop works only on storyboards begun as controllable, which each Begin(this, true)
          // call does; the angle steps also stop chaining because both Completed handlers check
          // IsIndeterminate.
          _rotationAnimStoryboard.Stop( this );
          _endAngleAnimStoryboard?.Stop( this );
          _startAngleAnimStoryboard?.Stop( this );
        }
      }
    }

    /// <summary>
    /// Neither From nor Duration is set, so EndAngle animates from its current value over the
    /// default one second, divided by the speed ratio. With the default fractions and an arc from
    /// 241.2 to 255.6, the next target is 255.6 + 255.6 = 511.2, so the angles keep increasing
    /// instead of wrapping.
    /// </summary>
    private void AnimateIndeterminateProgressBarEndAngle( bool startFromZero )
    {
      if( _endAngleAnimStoryboard != null )
      {
        // Detaching the handler before dropping the old storyboard keeps that storyboard's
        // completion from starting a second chain.
        _endAngleAnimStoryboard.Completed -= this.IndeterminateProgressBarEndAngle_Completed;
        _endAngleAnimStoryboard = null;
      }

      if( _indicator == null )
        return;

      _endAngleAnimStoryboard = new Storyboard();
      DoubleAnimation endAngle = new DoubleAnimation()
      {
        To = ( ( startFromZero ) ? 0 : _indicator.EndAngle ) + ( this.IndeterminateIndicatorMaxLength - this.IndeterminateIndicatorMinLength )
        * 360.0
        ,
        SpeedRatio = this.IndeterminateIndicatorSpeedRatio,
        EasingFunction = new PowerEase() { Power = 3, EasingMode = EasingMode.EaseOut },
      };
      Storyboard.SetTarget( endAngle, _indicator );
      Storyboard.SetTargetProperty( endAngle, new PropertyPath( AngleArc.EndAngleProperty ) );
      endAngle.Freeze();

      _endAngleAnimStoryboard.Children.Add( endAngle );
      // Completion hands over to the StartAngle step, which keeps the grow and shrink cycle going.
      _endAngleAnimStoryboard.Completed += this.IndeterminateProgressBarEndAngle_Completed;

      _endAngleAnimStoryboard.Begin( this, true );
    }

    /// <summary>
    /// Moves StartAngle up to MinLength * 360 degrees behind the current EndAngle. With EndAngle at
    /// 255.6 and the default 0.04, the target is 255.6 - 14.4 = 241.2, leaving a 14.4 degree arc.
    /// EndAngle is read here after the grow step has completed, so the target follows that step's
    /// final value.
    /// </summary>
    private void AnimateIndeterminateProgressBarStartAngle()
    {
      if( _startAngleAnimStoryboard != null )
      {
        _startAngleAnimStoryboard.Completed -= this.IndeterminateProgressBarStartAngle_Completed;
        _startAngleAnimStoryboard = null;
      }

      if( _indicator == null )
        return;

      _startAngleAnimStoryboard = new Storyboard();
      DoubleAnimation startAngle = new DoubleAnimation()
      {
        To = _indicator.EndAngle - this.IndeterminateIndicatorMinLength * 360.0,
        SpeedRatio = this.IndeterminateIndicatorSpeedRatio,
        EasingFunction = new PowerEase() { Power = 3, EasingMode = EasingMode.EaseOut },
      };
      Storyboard.SetTarget( startAngle, _indicator );
      Storyboard.SetTargetProperty( startAngle, new PropertyPath( AngleArc.StartAngleProperty ) );
      startAngle.Freeze();

      _startAngleAnimStoryboard.Children.Add( startAngle );
      _startAngleAnimStoryboard.Completed += this.IndeterminateProgressBarStartAngle_Completed;

      _startAngleAnimStoryboard.Begin( this, true );
    }

    /// <summary>
    /// The previous rotation storyboard is released without being stopped; the new one runs from 0
    /// to 360 and repeats forever.
    /// </summary>
    private void AnimateIndeterminateProgressBarRotation()
    {
      if( _rotationAnimStoryboard != null )
      {
        _rotationAnimStoryboard = null;
      }

      if( _indicator == null )
        return;

      _rotationAnimStoryboard = new Storyboard();
      _rotationAnimStoryboard.RepeatBehavior = RepeatBehavior.Forever;
      DoubleAnimation rotationAnim = new DoubleAnimation( 0, 360, TimeSpan.FromMilliseconds( AnimationDurationInMS ) )
      {
        SpeedRatio = this.IndeterminateRotationSpeedRatio,
      };
      Storyboard.SetTarget( rotationAnim, _indicator );
      // The path (0).(1) resolves to RenderTransform.Angle, so the indicator's RenderTransform
      // must be a RotateTransform for the spin to animate.
      Storyboard.SetTargetProperty( rotationAnim, new PropertyPath( "(0).(1)", UIElement.RenderTransformProperty, RotateTransform.AngleProperty ) );
      rotationAnim.Freeze();

      _rotationAnimStoryboard.Children.Add( rotationAnim );

      _rotationAnimStoryboard.Begin( this, true );
    }

    /// <summary>
    /// Starts the animations for a control that was already indeterminate before loading; EndAngle
    /// continues from its current value instead of from zero.
    /// </summary>
    private void MaterialProgressBarCircular_Loaded( object sender, RoutedEventArgs e )
    {
      if( this.IsIndeterminate )
      {
        this.AnimateIndeterminateProgressBarRotation();
        this.AnimateIndeterminateProgressBarEndAngle( false );
      }
    }

    /// <summary>
    /// Switches from growing to shrinking, but only while indeterminate; otherwise the cycle ends
    /// here.
    /// </summary>
    private void IndeterminateProgressBarEndAngle_Completed( object sender, EventArgs e )
    {
      if( this.IsIndeterminate )
      {
        this.AnimateIndeterminateProgressBarStartAngle();
      }
    }

    /// <summary>
    /// Closes the cycle by starting the next grow step from the current EndAngle.
    /// </summary>
    private void IndeterminateProgressBarStartAngle_Completed( object sender, EventArgs e )
    {
      if( this.IsIndeterminate )
      {
        this.AnimateIndeterminateProgressBarEndAngle( false );
      }
    }

  }
}
