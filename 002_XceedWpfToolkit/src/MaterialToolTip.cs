/*
 * Extends ToolTip into a material-styled tooltip whose only added behaviour is the accent chain. A
 * new MaterialAccent sets MaterialAccentBrush from DefaultMaterialBrushes, and a new accent brush
 * sets MaterialForeground from that brush. Both steps use SetCurrentValue, leaving bindings on the
 * targets in place. All three defaults come from the same default accent, so a fresh tooltip
 * starts consistent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  public class MaterialToolTip : ToolTip, IMaterialBrushes
  {
    #region Constructors

    static MaterialToolTip()
    {
      MaterialAccentProperty = MaterialButton.MaterialAccentProperty.AddOwner(
        typeof( MaterialToolTip ),
        new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );

      MaterialAccentBrushProperty = MaterialButton.MaterialAccentBrushProperty.AddOwner(
        typeof( MaterialToolTip ),
        new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ), OnMaterialAccentBrushChanged ) );

      MaterialForegroundProperty = MaterialButton.MaterialForegroundProperty.AddOwner(
        typeof( MaterialToolTip ),
        new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

      // Makes the theme style keyed on MaterialToolTip apply instead of the inherited ToolTip
      // style.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialToolTip ), new FrameworkPropertyMetadata( typeof( MaterialToolTip ) ) );
    }

    public MaterialToolTip()
    {
      Licenser.VerifyLicense();
    }

    #endregion //Constructors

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
    /// so subclasses can extend it.
    /// </summary>
    private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialToolTip ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
    }

    /// <summary>
    /// Example: changing MaterialAccent stores GetMaterialAccentBrush(new value) as the accent
    /// brush, which triggers OnMaterialAccentBrushChanged and updates the foreground; setting the
    /// same accent again raises no change.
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
      ( d as MaterialToolTip ).OnMaterialAccentBrushChanged( ( System.Windows.Media.Brush )e.OldValue, ( System.Windows.Media.Brush )e.NewValue );
    }

    /// <summary>
    /// A brush set directly, not through MaterialAccent, also drives MaterialForeground, since the
    /// foreground is derived only from the new brush.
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
