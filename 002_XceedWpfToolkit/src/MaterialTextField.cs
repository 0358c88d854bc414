/*
 * A WPF TextBox with a floating watermark label: while the field is focused or holds text, the
 * template's watermark presenter is shrunk and lifted above the text, and otherwise it sits at
 * full size in its resting place. OnApplyTemplate caches the PART_Watermark ContentPresenter, and
 * helper methods find the first ScaleTransform and TranslateTransform inside its RenderTransform
 * TransformGroup. The focus and text-change overrides use WatermarkMode to decide when to run 100
 * ms storyboards that animate scale, vertical offset and foreground color. UpdateWatermark instead
 * snaps the transforms straight to their end values on load, on template application and on mode
 * or scale changes. Accent properties chain: setting MaterialAccent sets MaterialAccentBrush,
 * which in turn sets MaterialForeground.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// The template should supply a ContentPresenter with this name whose RenderTransform is a
  /// TransformGroup holding a ScaleTransform and a TranslateTransform, because every watermark
  /// movement here targets those two children.
  /// </summary>
  [TemplatePart( Name = "PART_Watermark", Type = typeof( ContentPresenter ) )]
  public class MaterialTextField : TextBox, IMaterialBrushes
  {
    #region Private Members

    private const string PART_Watermark = "PART_Watermark";
    /// <summary>
    /// Duration of every scale, offset and color animation this control starts.
    /// </summary>
    private const int AnimationDurationInMS = 100;

    /// <summary>
    /// Set in OnApplyTemplate and null until then or when the template has no such part; the
    /// animation methods return early while it is null, and the transform lookups return null or
    /// -1.
    /// </summary>
    private ContentPresenter _watermark = null;

    #endregion

    #region Properties

    #region LineBrush

    /// <summary>
    /// No code in this class reads LineBrush, LineFocusBrush, Watermark or WatermarkTemplate; they
    /// take effect only through template bindings.
    /// </summary>
    public static readonly DependencyProperty LineBrushProperty =
      DependencyProperty.Register( "LineBrush", typeof( Brush ), typeof( MaterialTextField ), new UIPropertyMetadata( null ) );

    public Brush LineBrush
    {
      get
      {
        return ( Brush ) GetValue( LineBrushProperty );
      }
      set
      {
        SetValue( LineBrushProperty, value );
      }
    }

    #endregion


    #region LineFocusBrush

    public static readonly DependencyProperty LineFocusBrushProperty =
      DependencyProperty.Register( "LineFocusBrush", typeof( Brush ), typeof( MaterialTextField ), new UIPropertyMetadata( null ) );

    public Brush LineFocusBrush
    {
      get
      {
        return ( Brush ) GetValue( LineFocusBrushProperty );
      }
      set
      {
        SetValue( LineFocusBrushProperty, value );
      }
    }

    #endregion


    #region Watermark

    public static readonly DependencyProperty WatermarkProperty =
      DependencyProperty.Register( "Watermark", typeof( object ), typeof( MaterialTextField ), new UIPropertyMetadata( null ) );

    public object Watermark
    {
      get
      {
        return GetValue( WatermarkProperty );
      }
      set
      {
        SetValue( WatermarkProperty, value );
      }
    }

    #endregion


    #region WatermarkFocusBrush

    /// <summary>
    /// Foreground the watermark animates to when it is raised by focus or by non-empty text.
    /// </summary>
    public static readonly DependencyProperty WatermarkFocusBrushProperty =
      DependencyProperty.Register( "WatermarkFocusBrush", typeof( Brush ), typeof( MaterialTextField ), new UIPropertyMetadata( null ) );

    public Brush WatermarkFocusBrush
    {
      get
      {
        return ( Brush ) GetValue( WatermarkFocusBrushProperty );
      }
      set
      {
        SetValue( WatermarkFocusBrushProperty, value );
      }
    }

    #endregion


    #region WatermarkForeground

    /// <summary>
    /// Foreground the watermark returns to on every loss of focus, and when the text becomes empty
    /// in the modes OnTextChanged handles.
    /// </summary>
    public static readonly DependencyProperty WatermarkForegroundProperty =
      DependencyProperty.Register( "WatermarkForeground", typeof( Brush ), typeof( MaterialTextField ), new UIPropertyMetadata( null ) );

    public Brush WatermarkForeground
    {
      get
      {
        return ( Brush ) GetValue( WatermarkForegroundProperty );
      }
      set
      {
        SetValue( WatermarkForegroundProperty, value );
      }
    }

    #endregion


    #region WatermarkMode

    /// <summary>
    /// Defaults to OnFocus. In OnFocus the label rises on focus and falls on blur when the field is
    /// empty. In OnTyping it stays up only while there is text. With Disabled, UpdateWatermark
    /// keeps it raised whether or not there is text.
    /// </summary>
    public static readonly DependencyProperty WatermarkModeProperty =
      DependencyProperty.Register( "WatermarkMode", typeof( MaterialTextFieldModeEnum ), typeof( MaterialTextField ), new FrameworkPropertyMetadata( MaterialTextFieldModeEnum.OnFocus, new PropertyChangedCallback( OnWatermarkModeChanged ) ) );

    public MaterialTextFieldModeEnum WatermarkMode
    {
      get
      {
        return ( MaterialTextFieldModeEnum ) GetValue( WatermarkModeProperty );
      }
      set
      {
        SetValue( WatermarkModeProperty, value );
      }
    }

    private static void OnWatermarkModeChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( MaterialTextField ) d ).OnWatermarkModeChanged( ( MaterialTextFieldModeEnum ) e.OldValue, ( MaterialTextFieldModeEnum ) e.NewValue );
    }

    /// <summary>
    /// Snaps the watermark to the new mode's position at once, with no animation.
    /// </summary>
    protected virtual void OnWatermarkModeChanged( MaterialTextFieldModeEnum oldValue, MaterialTextFieldModeEnum newValue )
    {
      UpdateWatermark();
    }

    #endregion


    #region WatermarkScaleFactor

    /// <summary>
    /// Scale applied to both axes while the label is raised, with a default of 0.9. For example, a
    /// 20 px tall label becomes 18 px tall.
    /// </summary>
    public static readonly DependencyProperty WatermarkScaleFactorProperty =
      DependencyProperty.Register( "WatermarkScaleFactor", typeof( double ), typeof( MaterialTextField ), new UIPropertyMetadata( 0.9, new PropertyChangedCallback( OnWatermarkScaleFactorChanged ) ) );

    public double WatermarkScaleFactor
    {
      get
      {
        return ( double ) GetValue( WatermarkScaleFactorProperty );
      }
      set
      {
        SetValue( WatermarkScaleFactorProperty, value );
      }
    }

    private static void OnWatermarkScaleFactorChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( MaterialTextField ) d ).OnWatermarkScaleFactorChanged( ( double ) e.OldValue, ( double ) e.NewValue );
    }

    /// <summary>
    /// While the label is at rest, UpdateWatermark sets a scale of 1.0, so the new factor shows
    /// only once the label is raised.
    /// </summary>
    protected virtual void OnWatermarkScaleFactorChanged( double oldValue, double newValue )
    {
      UpdateWatermark();
    }

    #endregion


    #region WatermarkTemplate

    public static readonly DependencyProperty WatermarkTemplateProperty =
      DependencyProperty.Register( "WatermarkTemplate", typeof( DataTemplate ), typeof( MaterialTextField ), new UIPropertyMetadata( null ) );

    public DataTemplate WatermarkTemplate
    {
      get
      {
        return ( DataTemplate ) GetValue( WatermarkTemplateProperty );
      }
      set
      {
        SetValue( WatermarkTemplateProperty, value );
      }
    }

    #endregion


    #region MaterialAccent

    /// <summary>
    /// AddOwner shares MaterialButton's accent property, so styles and bindings written for that
    /// property work here as well.
    /// </summary>
    public static readonly DependencyProperty MaterialAccentProperty =
      MaterialButton.MaterialAccentProperty.AddOwner(
      typeof( MaterialTextField ), new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );

    public MaterialAccentEnum MaterialAccent
    {
      get
      {
        return ( MaterialAccentEnum ) GetValue( MaterialAccentProperty );
      }
      set
      {
        SetValue( MaterialAccentProperty, value );
      }
    }

    private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      MaterialTextField materialTextField = d as MaterialTextField;
      materialTextField.OnMaterialAccentChanged( ( MaterialAccentEnum ) e.OldValue, ( MaterialAccentEnum ) e.NewValue );
    }

    /// <summary>
    /// SetCurrentValue changes the effective brush without replacing its value source. Its own
    /// change callback then updates MaterialForeground, so one accent change flows through both
    /// brushes.
    /// </summary>
    protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
    {
      this.SetCurrentValue( MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
    }

    #endregion


    #region MaterialAccentBrush

    /// <summary>
    /// The default brush is derived once, at type initialization, from the default accent.
    /// </summary>
    public static readonly DependencyProperty MaterialAccentBrushProperty =
      MaterialButton.MaterialAccentBrushProperty.AddOwner(
      typeof( MaterialTextField ), new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ), OnMaterialAccentBrushChanged ) );

    public Brush MaterialAccentBrush
    {
      get
      {
        return ( Brush ) GetValue( MaterialAccentBrushProperty );
      }
      set
      {
        SetValue( MaterialAccentBrushProperty, value );
      }
    }

    private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      MaterialTextField materialTextField = d as MaterialTextField;
      materialTextField.OnMaterialAccentBrushChanged( ( Brush ) e.OldValue, ( Brush ) e.NewValue );
    }

    /// <summary>
    /// MaterialForeground is recomputed from each new accent brush using DefaultMaterialBrushes. It
    /// is set with SetCurrentValue so that bindings on it are kept.
    /// </summary>
    protected virtual void OnMaterialAccentBrushChanged( Brush oldValue, Brush newValue )
    {
      this.SetCurrentValue( MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );
    }

    #endregion


    #region MaterialForeground

    public static readonly DependencyProperty MaterialForegroundProperty =
      MaterialButton.MaterialForegroundProperty.AddOwner(
      typeof( MaterialTextField ), new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

    public Brush MaterialForeground
    {
      get
      {
        return ( Brush ) GetValue( MaterialForegroundProperty );
      }
      set
      {
        SetValue( MaterialForegroundProperty, value );
      }
    }

    #endregion

    #endregion

    #region Construtors

    /// <summary>
    /// Points the default style key at this type so the theme style for MaterialTextField applies
    /// instead of TextBox's.
    /// </summary>
    static MaterialTextField()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialTextField ), new FrameworkPropertyMetadata( typeof( MaterialTextField ) ) );
    }

    public MaterialTextField()
    {
      Licenser.VerifyLicense();
      // OnTextChanged ignores changes made before Loaded, so this handler is what places the label
      // to match text assigned at initialization.
      this.Loaded += this.MaterialTextField_Loaded;
    }

    #endregion

    #region Override Methods

    /// <summary>
    /// Runs each time a template is applied: it refreshes the cached presenter and snaps the
    /// transforms to match the current text and mode.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      _watermark = this.Template.FindName( PART_Watermark, this ) as ContentPresenter;

      UpdateWatermark();
    }

    /// <summary>
    /// Focus raises the label only in OnFocus mode. The focus color is applied in every mode except
    /// OnTyping with an empty field, so an empty OnTyping label keeps its resting color.
    /// </summary>
    protected override void OnGotKeyboardFocus( System.Windows.Input.KeyboardFocusChangedEventArgs e )
    {
      base.OnGotKeyboardFocus( e );

      if( WatermarkMode == MaterialTextFieldModeEnum.OnFocus )
      {
        AnimateWatermarkUp();
      }

      if( WatermarkMode != MaterialTextFieldModeEnum.OnTyping || !string.IsNullOrEmpty( this.Text ) )
      {
        AnimateWatermarkBrush( this.WatermarkFocusBrush );
      }
    }

    /// <summary>
    /// The label is lowered only in OnFocus mode, and AnimateWatermarkDown does nothing while there
    /// is text, so a filled field keeps its label raised. The color always returns to
    /// WatermarkForeground, even for a raised label.
    /// </summary>
    protected override void OnLostKeyboardFocus( System.Windows.Input.KeyboardFocusChangedEventArgs e )
    {
      base.OnLostKeyboardFocus( e );

      if( WatermarkMode == MaterialTextFieldModeEnum.OnFocus )
      {
        AnimateWatermarkDown();
      }

      AnimateWatermarkBrush( this.WatermarkForeground );
    }

    protected override void OnTextChanged( TextChangedEventArgs e )
    {
      base.OnTextChanged( e );

      // Before Loaded, no animations are started; the Loaded handler places the label instead.
      if( IsLoaded == false )
      {
        return;
      }

      // OnFocus while focused is skipped because focus has already raised the label, and Disabled
      // is never animated here. For example, typing "a" in OnTyping raises the label with the
      // focus brush, and deleting it lowers the label and restores WatermarkForeground.
      if( WatermarkMode == MaterialTextFieldModeEnum.OnTyping || ( WatermarkMode == MaterialTextFieldModeEnum.OnFocus && !this.IsKeyboardFocusWithin ) )
      {
        if( string.IsNullOrEmpty( this.Text ) )
        {
          AnimateWatermarkDown();
          AnimateWatermarkBrush( this.WatermarkForeground );
        }
        else
        {
          AnimateWatermarkUp();
          AnimateWatermarkBrush( this.WatermarkFocusBrush );
        }
      }
    }

    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new Core.UIAutomation.GenericAutomationPeer( this );
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Snaps without animation. The label is raised when there is text or the mode is Disabled: Y
    /// is set to GetWatermarkYOffset and the scale to WatermarkScaleFactor. Otherwise Y is set to 0
    /// and the scale to 1. Keyboard focus is not taken into account. The method does nothing until
    /// the element is initialized.
    /// </summary>
    private void UpdateWatermark()
    {
      if( !IsInitialized )
      {
        return;
      }
      if( !string.IsNullOrEmpty( this.Text ) || WatermarkMode == MaterialTextFieldModeEnum.Disabled )
      {
        TranslateTransform translateTransform = this.GetWatermarkTranslateTransform();
        if( translateTransform is not null )
        {
          // SetCurrentValue moves the transform while keeping whatever value source the template
          // gave it.
          translateTransform.SetCurrentValue( TranslateTransform.YProperty, this.GetWatermarkYOffset() );
        }

        ScaleTransform scaleTransform = this.GetWatermarkScaleTransform();
        if( scaleTransform is not null )
        {
          scaleTransform.SetCurrentValue( ScaleTransform.ScaleXProperty, this.WatermarkScaleFactor );
          scaleTransform.SetCurrentValue( ScaleTransform.ScaleYProperty, this.WatermarkScaleFactor );
        }
      }
      else
      {
        TranslateTransform translateTransform = this.GetWatermarkTranslateTransform();
        if( translateTransform is not null )
        {
          translateTransform.SetCurrentValue( TranslateTransform.YProperty, 0.0 );
        }

        ScaleTransform scaleTransform = this.GetWatermarkScaleTransform();
        if( scaleTransform is not null )
        {
          scaleTransform.SetCurrentValue( ScaleTransform.ScaleXProperty, 1.0 );
          scaleTransform.SetCurrentValue( ScaleTransform.ScaleYProperty, 1.0 );
        }
      }
    }

    /// <summary>
    /// Looks only at the direct children of a TransformGroup and returns the first
    /// TranslateTransform. It returns null when RenderTransform is any other kind of transform.
    /// </summary>
    private TranslateTransform GetWatermarkTranslateTransform()
    {
      if( _watermark == null )
      {
        return null;
      }

      if( _watermark.RenderTransform is TransformGroup transformGroup )
      {
        // Return the first TranslateTransform found.
        foreach( Transform transform in transformGroup.Children )
        {
          if( transform is TranslateTransform )
          {
            return transform as TranslateTransform;
          }
        }
      }
      return null;
    }

    private ScaleTransform GetWatermarkScaleTransform()
    {
      if( _watermark == null )
      {
        return null;
      }

      if( _watermark.RenderTransform is TransformGroup transformGroup )
      {
        // Return the first ScaleTransform found.
        foreach( Transform transform in transformGroup.Children )
        {
          if( transform is ScaleTransform )
          {
            return transform as ScaleTransform;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Index form of the lookup, used in storyboard property paths. It returns -1 when there is no
    /// group or no match. For the children [Scale, Translate], this returns 1 and the scale lookup
    /// returns 0.
    /// </summary>
    private int GetWatermarkTranslateTransformID()
    {
      if( _watermark == null )
      {
        return -1;
      }

      if( _watermark.RenderTransform is TransformGroup transformGroup )
      {
        // Return the first TranslateTransform found.
        for( int i = 0; i < transformGroup.Children.Count; ++i )
        {
          if( transformGroup.Children[ i ] is TranslateTransform )
          {
            return i;
          }
        }
        return -1;
      }

      return -1;
    }

    private int GetWatermarkScaleTransformID()
    {
      if( _watermark == null )
      {
        return -1;
      }

      if( _watermark.RenderTransform is TransformGroup transformGroup )
      {
        // Return the first ScaleTransform found.
        for( int i = 0; i < transformGroup.Children.Count; ++i )
        {
          if( transformGroup.Children[ i ] is ScaleTransform )
          {
            return i;
          }
        }
        return -1;
      }

      return -1;
    }

    /// <summary>
    /// The raised label sits one and a half font sizes above its rest position; for example, a
    /// FontSize of 12 gives a Y of -18.
    /// </summary>
    private double GetWatermarkYOffset()
    {
      return -FontSize * 1.5;
    }

    /// <summary>
    /// Each animation starts from the transform's current value and ends at the raised value, so
    /// the motion stays continuous even when a previous animation is interrupted.
    /// </summary>
    private void AnimateWatermarkUp()
    {
      if( _watermark == null )
      {
        return;
      }

      // A new storyboard is built on every call. Begin's default SnapshotAndReplace handoff means
      // it replaces any running animations on the same properties.
      Storyboard storyboard = new();

      DoubleAnimation animScaleXStart = new( this.GetWatermarkScaleTransform().ScaleX, this.WatermarkScaleFactor, TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
      Storyboard.SetTarget( animScaleXStart, _watermark );
      // "(0).(1)[i].(2)" resolves to RenderTransform.Children[i].ScaleX on the presenter, with i
      // found at call time so the order of the transforms in the template does not matter.
      Storyboard.SetTargetProperty( animScaleXStart, new PropertyPath( "(0).(1)[" + this.GetWatermarkScaleTransformID().ToString() + "].(2)",
                                                                  UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, ScaleTransform.ScaleXProperty ) );
      storyboard.Children.Add( animScaleXStart );

      DoubleAnimation animScaleYStart = new( this.GetWatermarkScaleTransform().ScaleX, this.WatermarkScaleFactor, TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
      Storyboard.SetTarget( animScaleYStart, _watermark );
      Storyboard.SetTargetProperty( animScaleYStart, new PropertyPath( "(0).(1)[" + this.GetWatermarkScaleTransformID().ToString() + "].(2)",
                                                                  UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, ScaleTransform.ScaleYProperty ) );
      storyboard.Children.Add( animScaleYStart );

      // Moves from the current Y to the raised offset taken from FontSize.
      DoubleAnimation animYStart = new( this.GetWatermarkTranslateTransform().Y, this.GetWatermarkYOffset(), TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
      Storyboard.SetTarget( animYStart, _watermark );
      Storyboard.SetTargetProperty( animYStart, new PropertyPath( "(0).(1)[" + this.GetWatermarkTranslateTransformID().ToString() + "].(2)",
                                                                  UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, TranslateTransform.YProperty ) );
      storyboard.Children.Add( animYStart );

      // The storyboard is begun with this control as the containing element. With the default
      // HoldEnd fill behavior, the final values remain after it completes.
      storyboard.Begin( this );
    }

    private void AnimateWatermarkDown()
    {
      if( _watermark == null )
      {
        return;
      }

      // Lowering happens only when the field is empty, so the label never drops back over text.
      if( string.IsNullOrEmpty( this.Text ) )
      {
        Storyboard storyboard = new();

        // These To-only animations start from whatever value is current, including a value held by
        // an earlier storyboard, and end at full scale and zero offset.
        DoubleAnimation animScaleXStart = new( 1, TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
        Storyboard.SetTarget( animScaleXStart, _watermark );
        Storyboard.SetTargetProperty( animScaleXStart, new PropertyPath( "(0).(1)[" + this.GetWatermarkScaleTransformID().ToString() + "].(2)",
                                                                    UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, ScaleTransform.ScaleXProperty ) );
        storyboard.Children.Add( animScaleXStart );

        DoubleAnimation animScaleYStart = new( 1, TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
        Storyboard.SetTarget( animScaleYStart, _watermark );
        Storyboard.SetTargetProperty( animScaleYStart, new PropertyPath( "(0).(1)[" + this.GetWatermarkScaleTransformID().ToString() + "].(2)",
                                                                    UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, ScaleTransform.ScaleYProperty ) );
        storyboard.Children.Add( animScaleYStart );

        DoubleAnimation animYStart = new( 0, TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
        Storyboard.SetTarget( animYStart, _watermark );
        Storyboard.SetTargetProperty( animYStart, new PropertyPath( "(0).(1)[" + this.GetWatermarkTranslateTransformID().ToString() + "].(2)",
                                                                    UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, TranslateTransform.YProperty ) );
        storyboard.Children.Add( animYStart );

        storyboard.Begin( this );
      }
    }

    /// <summary>
    /// Color changes are tweened only when both the new brush and the presenter's current
    /// foreground are SolidColorBrush, because a ColorAnimation can only drive a Color. In every
    /// other case, such as a gradient or a null brush, the new brush is swapped in at once.
    /// </summary>
    private void AnimateWatermarkBrush( Brush newBrush )
    {
      if( _watermark == null )
      {
        return;
      }

      // Control.ForegroundProperty is the same inherited property as
      // TextElement.ForegroundProperty, which lets it be read and set on the ContentPresenter.
      if( ( newBrush is SolidColorBrush ) && ( _watermark.GetValue( Control.ForegroundProperty ) is SolidColorBrush ) )
      {
        Storyboard storyboard = new();

        ColorAnimation animToColor = new( ( ( SolidColorBrush ) newBrush ).Color, TimeSpan.FromMilliseconds( AnimationDurationInMS ) );
        Storyboard.SetTarget( animToColor, _watermark );
        // Animates the Color of the brush that is currently in the presenter's Foreground.
        Storyboard.SetTargetProperty( animToColor, new PropertyPath( "(Control.Foreground).Color" ) );
        storyboard.Children.Add( animToColor );

        storyboard.Begin( this );
      }
      else
      {
        _watermark.SetCurrentValue( Control.ForegroundProperty, newBrush );
      }
    }


    private void MaterialTextField_Loaded( object sender, RoutedEventArgs e )
    {
      // Places the label once Loaded has fired, because OnTextChanged ignores any text set before
      // this point.
      UpdateWatermark();
    }

    #endregion
  }
}
