/*
 * Extends DropDownButton into a material-styled drop-down that opens when the templated content
 * button is clicked, and carries ink-effect, fade-animation and accent settings for its template
 * to use. The accent settings form a chain. Changing MaterialAccent pushes a matching brush into
 * MaterialAccentBrush, and that change pushes a derived brush into MaterialForeground. Each step
 * uses SetCurrentValue, so bindings on the target properties stay in place. The click hookup is
 * made in OnApplyTemplate, so opening on click works only after a template containing
 * PART_ButtonContent has been applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.Core.Input;
using Xceed.Wpf.Toolkit.MaterialControls;


namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Tells tools and template authors that the template may hold a Button named PART_ButtonContent;
  /// OnApplyTemplate looks it up but tolerates its absence.
  /// </summary>
  [TemplatePart( Name = PART_ButtonContent, Type = typeof( Button ) )]
  public class MaterialDropDown : DropDownButton, IMaterialBrushes
  {
    #region Constructors

    static MaterialDropDown()
    {
      // AddOwner reuses the MaterialButton property identifiers, while the metadata given here
      // sets this control's own defaults: no ink brush, 0.25 opacity, ink active.
      InkEffectBrushProperty = MaterialButton.InkEffectBrushProperty.AddOwner( typeof( MaterialDropDown ), new UIPropertyMetadata( null ) );
      InkEffectOpacityProperty = MaterialButton.InkEffectOpacityProperty.AddOwner( typeof( MaterialDropDown ), new UIPropertyMetadata( 0.25 ) );
      IsInkEffectActiveProperty = MaterialButton.IsInkEffectActiveProperty.AddOwner( typeof( MaterialDropDown ), new UIPropertyMetadata( true ) );

      // Registered fresh rather than shared, and it has no change callback, so nothing in this
      // class reacts when it changes.
      IsUsingFadeAnimationProperty = DependencyProperty.Register( "IsUsingFadeAnimation", typeof( bool ), typeof( MaterialDropDown ), new UIPropertyMetadata( true ) );

      // The default accent brush and foreground below are computed from the same default accent,
      // so a fresh instance starts consistent even though change callbacks do not run for default
      // values.
      MaterialAccentProperty = MaterialButton.MaterialAccentProperty.AddOwner(
        typeof( MaterialDropDown ),
        new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );

      MaterialAccentBrushProperty = MaterialButton.MaterialAccentBrushProperty.AddOwner(
        typeof( MaterialDropDown ),
        new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ), OnMaterialAccentBrushChanged ) );

      MaterialForegroundProperty = MaterialButton.MaterialForegroundProperty.AddOwner(
        typeof( MaterialDropDown ),
        new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

      // Points the default style lookup at this type, so the theme style keyed on MaterialDropDown
      // is used instead of the inherited DropDownButton one.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialDropDown ), new FrameworkPropertyMetadata( typeof( MaterialDropDown ) ) );
    }

    public MaterialDropDown()
    {
      Licenser.VerifyLicense();
    }

    #endregion

    #region Fields

    Button _buttonContent;
    private const string PART_ButtonContent = "PART_ButtonContent";

    #endregion

    #region InkEffectBrush

    public static readonly DependencyProperty InkEffectBrushProperty;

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

    #endregion //InkEffectBrush

    #region InkEffectOpacity

    public static readonly DependencyProperty InkEffectOpacityProperty;

    public double InkEffectOpacity
    {
      get
      {
        return ( double )GetValue( InkEffectOpacityProperty );
      }
      set
      {
        SetValue( InkEffectOpacityProperty, value );
      }
    }
    #endregion //InkEffectOpacity

    #region IsInkEffectActive

    public static readonly DependencyProperty IsInkEffectActiveProperty;

    public bool IsInkEffectActive
    {
      get
      {
        return ( bool )GetValue( IsInkEffectActiveProperty );
      }
      set
      {
        SetValue( IsInkEffectActiveProperty, value );
      }
    }

    #endregion //IsInkEffectActive

    #region IsUsingFadeAnimation

    public static readonly DependencyProperty IsUsingFadeAnimationProperty;

    public bool IsUsingFadeAnimation
    {
      get
      {
        return ( bool )GetValue( IsUsingFadeAnimationProperty );
      }
      set
      {
        SetValue( IsUsingFadeAnimationProperty, value );
      }
    }

    #endregion

    #region Overrides

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // FindName with this as the templated parent searches the applied template; the as-cast
      // gives null when the part is missing or not a Button, and the click hookup is then skipped.
      _buttonContent = Template.FindName( PART_ButtonContent, this ) as Button;

      if( _buttonContent != null )
        _buttonContent.Click += this.ButtonContent_Click;
    }

    #endregion //Overrides

    #region Events

    /// <summary>
    /// Only ever sets IsOpen to true, so clicking the content of an already open drop-down changes
    /// nothing here.
    /// </summary>
    private void ButtonContent_Click( object sender, RoutedEventArgs e )
    {
      this.IsOpen = true;
    }

    #endregion //Events

    #region MaterialAccent

    public static readonly DependencyProperty MaterialAccentProperty;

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

    /// <summary>
    /// The metadata needs a static callback; it forwards old and new values to the virtual overload
    /// so subclasses can extend the reaction.
    /// </summary>
    private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialDropDown ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
    }

    /// <summary>
    /// Example: setting MaterialAccent to a new value stores GetMaterialAccentBrush(new value) as
    /// the current accent brush, which fires OnMaterialAccentBrushChanged in turn; a binding on
    /// MaterialAccentBrush survives because only its current value changes.
    /// </summary>
    protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
    {
      this.SetCurrentValue( MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
    }

    #endregion //MaterialAccent

    #region MaterialAccentBrush

    public static readonly DependencyProperty MaterialAccentBrushProperty;

    public System.Windows.Media.Brush MaterialAccentBrush
    {
      get
      {
        return ( System.Windows.Media.Brush )GetValue( MaterialAccentBrushProperty );
      }
      set
      {
        SetValue( MaterialAccentBrushProperty, value );
      }
    }

    private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialDropDown ).OnMaterialAccentBrushChanged( ( System.Windows.Media.Brush )e.OldValue, ( System.Windows.Media.Brush )e.NewValue );
    }

    /// <summary>
    /// Because the foreground is derived from the brush, setting MaterialAccentBrush directly also
    /// drives MaterialForeground; if the new brush equals the old one, WPF raises no change and
    /// this does not run.
    /// </summary>
    protected virtual void OnMaterialAccentBrushChanged( System.Windows.Media.Brush oldValue, System.Windows.Media.Brush newValue )
    {
      this.SetCurrentValue( MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );
    }

    #endregion //MaterialAccentBrush

    #region MaterialForeground

    public static readonly DependencyProperty MaterialForegroundProperty;

    public System.Windows.Media.Brush MaterialForeground
    {
      get
      {
        return ( System.Windows.Media.Brush )GetValue( MaterialForegroundProperty );
      }
      set
      {
        SetValue( MaterialForegroundProperty, value );
      }
    }
    #endregion //MaterialForeground
  }
}
