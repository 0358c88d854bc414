/*
 * Radio button that adds a CheckMarkBrush property and the same three accent properties as
 * MaterialButton. The accent properties are linked so that a new MaterialAccent sets
 * MaterialAccentBrush, and a new MaterialAccentBrush in turn sets MaterialForeground.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  public class MaterialRadioButton : RadioButton, IMaterialBrushes
  {
    /// <summary>
    /// Defaults to null and has no change callback.
    /// </summary>
    public static readonly DependencyProperty CheckMarkBrushProperty = DependencyProperty.Register( "CheckMarkBrush", typeof( System.Windows.Media.Brush ), typeof( MaterialRadioButton ), new UIPropertyMetadata( null ) );

    static MaterialRadioButton()
    {
      // Points the default style key at this type, so the style registered for MaterialRadioButton
      // is used instead of the plain RadioButton style.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialRadioButton ), new FrameworkPropertyMetadata( typeof( MaterialRadioButton ) ) );
    }

    public MaterialRadioButton()
    {
      Licenser.VerifyLicense();
    }

    public System.Windows.Media.Brush CheckMarkBrush
    {
      get { return ( System.Windows.Media.Brush )GetValue( CheckMarkBrushProperty ); }
      set { SetValue( CheckMarkBrushProperty, value ); }
    }

    #region IMaterialBrushes Members

    /// <summary>
    /// AddOwner reuses MaterialButton's identifier while giving this type its own default and
    /// change callback.
    /// </summary>
    public static readonly DependencyProperty MaterialAccentProperty =
    MaterialButton.MaterialAccentProperty.AddOwner( typeof( MaterialRadioButton ),
    new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );

    public MaterialAccentEnum MaterialAccent
    {
      get { return ( MaterialAccentEnum )GetValue( MaterialAccentProperty ); }
      set { SetValue( MaterialAccentProperty, value ); }
    }

    private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialRadioButton ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
    }

    /// <summary>
    /// Uses SetCurrentValue so a local value or binding on MaterialAccentBrush is not replaced; the
    /// resulting brush change then runs OnMaterialAccentBrushChanged.
    /// </summary>
    protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
    {
      this.SetCurrentValue( MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
    }

    public static readonly DependencyProperty MaterialAccentBrushProperty =
      MaterialButton.MaterialAccentBrushProperty.AddOwner( typeof( MaterialRadioButton ),
      new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ), OnMaterialAccentBrushChanged ) );

    public System.Windows.Media.Brush MaterialAccentBrush
    {
      get { return ( System.Windows.Media.Brush )GetValue( MaterialAccentBrushProperty ); }
      set { SetValue( MaterialAccentBrushProperty, value ); }
    }

    private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialRadioButton ).OnMaterialAccentBrushChanged( ( System.Windows.Media.Brush )e.OldValue, ( System.Windows.Media.Brush )e.NewValue );
    }

    /// <summary>
    /// Derives the foreground from the brush; this runs both after an accent change and when the
    /// brush is set directly.
    /// </summary>
    protected virtual void OnMaterialAccentBrushChanged( System.Windows.Media.Brush oldValue, System.Windows.Media.Brush newValue )
    {
      this.SetCurrentValue( MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );
    }

    /// <summary>
    /// The default foreground is computed from the default accent, matching the default brush
    /// above; it has no callback, so the chain ends here.
    /// </summary>
    public static readonly DependencyProperty MaterialForegroundProperty =
      MaterialButton.MaterialForegroundProperty.AddOwner( typeof( MaterialRadioButton ), new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

    public System.Windows.Media.Brush MaterialForeground
    {
      get { return ( System.Windows.Media.Brush )GetValue( MaterialForegroundProperty ); }
      set { SetValue( MaterialForegroundProperty, value ); }
    }

    #endregion IMaterialBrushes Members
  }
}
