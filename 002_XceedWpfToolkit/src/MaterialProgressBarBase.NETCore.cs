/*
 * Abstract base for the material-styled progress bars: it adds two fraction properties that bound
 * the indeterminate indicator, a speed ratio for that indicator's animation, and the three accent
 * properties shared with MaterialButton. Each fraction property passes changes through a static
 * callback into an overridable instance hook, and its coerce callback rejects values outside 0..1.
 * The accent properties form a chain. A new MaterialAccent sets MaterialAccentBrush, and that
 * brush change then sets MaterialForeground, both through SetCurrentValue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Core.UIAutomation;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  public abstract class MaterialProgressBarBase : ProgressBar, IMaterialBrushes
  {
    public MaterialProgressBarBase() : base()
    {
      Licenser.VerifyLicense();
    }

    /// <summary>
    /// Default 0.3, meaning 30% of the bar; derived classes can override this default, as the
    /// circular bar does with 0.75.
    /// </summary>
    public static readonly DependencyProperty IndeterminateIndicatorMaxLengthProperty =
       DependencyProperty.Register( nameof( IndeterminateIndicatorMaxLength ), typeof( double ), typeof( MaterialProgressBarBase ), new FrameworkPropertyMetadata( 0.3, OnIndeterminateIndicatorMaxLengthChanged, OnIndeterminateIndicatorMaxLengthCoerce ) );

    /// <summary>
    /// The percent limit that progressbar can complete when in indeterminate mode.
    /// </summary>
    public double IndeterminateIndicatorMaxLength
    {
      get { return (double)this.GetValue( IndeterminateIndicatorMaxLengthProperty ); }
      set { this.SetValue( IndeterminateIndicatorMaxLengthProperty, value ); }
    }

    /// <summary>
    /// Static bridge from the property system to the virtual hook; a sender that is not a
    /// MaterialProgressBarBase is ignored.
    /// </summary>
    private static void OnIndeterminateIndicatorMaxLengthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      MaterialProgressBarBase self = d as MaterialProgressBarBase;
      if( self != null )
        self.OnIndeterminateIndicatorMaxLengthChanged( (double)e.OldValue, (double)e.NewValue );
    }

    /// <summary>
    /// Empty hook for subclasses, called after each accepted change with the old and new fractions.
    /// </summary>
    protected virtual void OnIndeterminateIndicatorMaxLengthChanged( double oldValue, double newValue )
    {
    }

    /// <summary>
    /// Runs before the value is stored, so an out-of-range value such as 1.5 or -0.1 throws instead
    /// of being clamped; 0 and 1 themselves are accepted.
    /// </summary>
    private static object OnIndeterminateIndicatorMaxLengthCoerce( DependencyObject d, object basevalue )
    {
      MaterialProgressBarBase control = d as MaterialProgressBarBase;
      if( control == null )
        return basevalue;

      double value = (double)basevalue;

      if( value > 1 || value < 0 )
        throw new InvalidOperationException( "The IndicatorMaxLength is a percentage value of the ProgressBar and should be between 0 and 1." );

      return value;
    }

    /// <summary>
    /// Default 0.0; the circular bar overrides it to 0.04 and uses it as the arc span left after
    /// each shrink step, 0.04 * 360 = 14.4 degrees.
    /// </summary>
    public static readonly DependencyProperty IndeterminateIndicatorMinLengthProperty =
       DependencyProperty.Register( nameof( IndeterminateIndicatorMinLength ), typeof( double ), typeof( MaterialProgressBarBase ), new FrameworkPropertyMetadata( 0.0, OnIndeterminateIndicatorMinLengthChanged, OnIndeterminateIndicatorMinLengthCoerce ) );

    /// <summary>
    /// Percent of the left side of progressbar that will be removed from indeterminate animation.
    /// </summary>
    public double IndeterminateIndicatorMinLength
    {
      get { return (double)this.GetValue( IndeterminateIndicatorMinLengthProperty ); }
      set { this.SetValue( IndeterminateIndicatorMinLengthProperty, value ); }
    }

    private static void OnIndeterminateIndicatorMinLengthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      MaterialProgressBarBase self = d as MaterialProgressBarBase;
      if( self != null )
        self.OnIndeterminateIndicatorMinLengthChanged( (double)e.OldValue, (double)e.NewValue );
    }

    protected virtual void OnIndeterminateIndicatorMinLengthChanged( double oldValue, double newValue )
    {
    }

    /// <summary>
    /// Same 0..1 check as the maximum; an out-of-range value throws rather than being stored.
    /// </summary>
    private static object OnIndeterminateIndicatorMinLengthCoerce( DependencyObject d, object basevalue )
    {
      MaterialProgressBarBase control = d as MaterialProgressBarBase;
      if( control == null )
        return basevalue;

      double value = (double)basevalue;

      if( value > 1 || value < 0 )
        throw new InvalidOperationException( "Indicator Min Length is a percent of ProgressBar. It should be between 0 and 1." );

      return value;
    }

    /// <summary>
    /// Has no change callback: the circular bar reads it only when it builds each start or end
    /// angle animation, so a new value applies from the next animation step.
    /// </summary>
    public static readonly DependencyProperty IndeterminateIndicatorSpeedRatioProperty =
      DependencyProperty.Register( nameof( IndeterminateIndicatorSpeedRatio ), typeof( double ), typeof( MaterialProgressBarBase ), new FrameworkPropertyMetadata( 1.0 ) );
    public double IndeterminateIndicatorSpeedRatio
    {
      get => (double)GetValue( IndeterminateIndicatorSpeedRatioProperty );
      set => SetValue( IndeterminateIndicatorSpeedRatioProperty, value );
    }

    /// <summary>
    /// Supplies the toolkit's ProgressBarAutomationPeer in place of the default peer that
    /// ProgressBar would create.
    /// </summary>
    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new ProgressBarAutomationPeer( this );
    }

    #region IMaterialBrushes Members

    /// <summary>
    /// Shares MaterialButton's property identifier through AddOwner while giving this type its own
    /// default and change callback.
    /// </summary>
    public static readonly DependencyProperty MaterialAccentProperty =
    MaterialButton.MaterialAccentProperty.AddOwner( typeof( MaterialProgressBarBase ),
    new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );

    public MaterialAccentEnum MaterialAccent
    {
      get { return ( MaterialAccentEnum )GetValue( MaterialAccentProperty ); }
      set { SetValue( MaterialAccentProperty, value ); }
    }

    private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialProgressBarBase ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
    }

    /// <summary>
    /// SetCurrentValue changes the effective brush without replacing a local value or binding on
    /// MaterialAccentBrush; that change then runs OnMaterialAccentBrushChanged, so one accent
    /// change updates both the brush and the foreground.
    /// </summary>
    protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
    {
      this.SetCurrentValue( MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
    }

    public static readonly DependencyProperty MaterialAccentBrushProperty =
      MaterialButton.MaterialAccentBrushProperty.AddOwner( typeof( MaterialProgressBarBase ),
      new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ), OnMaterialAccentBrushChanged ) );

    public System.Windows.Media.Brush MaterialAccentBrush
    {
      get { return ( System.Windows.Media.Brush )GetValue( MaterialAccentBrushProperty ); }
      set { SetValue( MaterialAccentBrushProperty, value ); }
    }

    private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialProgressBarBase ).OnMaterialAccentBrushChanged( ( System.Windows.Media.Brush )e.OldValue, ( System.Windows.Media.Brush )e.NewValue );
    }

    /// <summary>
    /// Derives the foreground from the brush, so setting MaterialAccentBrush directly also updates
    /// MaterialForeground.
    /// </summary>
    protected virtual void OnMaterialAccentBrushChanged( System.Windows.Media.Brush oldValue, System.Windows.Media.Brush newValue )
    {
      this.SetCurrentValue( MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );
    }

    /// <summary>
    /// Has no change callback, so it ends the accent chain.
    /// </summary>
    public static readonly DependencyProperty MaterialForegroundProperty =
      MaterialButton.MaterialForegroundProperty.AddOwner( typeof( MaterialProgressBarBase ), new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

    public System.Windows.Media.Brush MaterialForeground
    {
      get { return ( System.Windows.Media.Brush )GetValue( MaterialForegroundProperty ); }
      set { SetValue( MaterialForegroundProperty, value ); }
    }

    #endregion IMaterialBrushes Members

  }
}
