/*
 * Base for the data grid's Metro theme dictionaries. It names ImplicitStyles and ExplicitStyles as
 * the initial style types. On each resource update it adds a TableflowView style whose Theme is a
 * MetroTheme built over this dictionary, then registers the instance once in the shared
 * CurrentTheme collection. Setting its license key copies the value to three licensers before
 * verifying. When the Metro key is empty, the Metro licenser borrows the Toolkit key.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.Themes;
using Xceed.Wpf.Themes.Metro;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid.Themes.Metro
{
  public abstract class MetroThemeResourceDictionaryBase : Wpf.Themes.Metro.MetroThemeResourceDictionaryBase
  {
    protected MetroThemeResourceDictionaryBase()
      : base()
    {
    }

    protected MetroThemeResourceDictionaryBase( ColorModeEnum colorMode )
      : base( colorMode )
    {
    }

    protected MetroThemeResourceDictionaryBase( Brush accentBrush, ColorModeEnum colorMode )
      : base( accentBrush, colorMode )
    {
    }

    public override string LicenseKey
    {
      get
      {
        return Licenser.LicenseKey;
      }
      set
      {
        Licenser.LicenseKey = value;
        Wpf.Themes.Metro.Licenser.LicenseKey = value;
        Xceed.Wpf.Toolkit.Licenser.LicenseKey = value;
        Licenser.VerifyLicense();
      }
    }

    protected override Type GetInitialImplicitType()
    {
      return typeof( ImplicitStyles );
    }

    protected override Type GetInitialExplicitType()
    {
      return typeof( ExplicitStyles );
    }

    internal static ObservableCollection<MetroThemeResourceDictionaryBase> CurrentTheme = new ObservableCollection<MetroThemeResourceDictionaryBase>();

    protected override void UpdateResources()
    {
      // Runs before base.UpdateResources so the Metro key is already filled from the Toolkit when
      // the base update starts.
      this.SetMetroLicenseFromToolkit();

      base.UpdateResources();

      var tableFlowViewStyle = new Style( typeof( TableflowView ) );
      tableFlowViewStyle.Setters.Add( new Setter( ViewBase.ThemeProperty, new MetroTheme( this ) ) );

      // A TableflowView style already stored under this type key is kept; the new style is added
      // only when the entry is missing.
      if( this[ typeof( TableflowView ) ] == null )
        this.Add( typeof( TableflowView ), tableFlowViewStyle );

      if( !CurrentTheme.Contains( this ) )
        CurrentTheme.Add( this );
    }

    private void SetMetroLicenseFromToolkit()
    {
      // If no authorization is set yet for the Metro Library, use the Toolkit's.
      if( string.IsNullOrEmpty( Wpf.Themes.Metro.Licenser.LicenseKey ) && !string.IsNullOrEmpty( Xceed.Wpf.Toolkit.Licenser.LicenseKey ) )
      {
        Xceed.Wpf.Themes.Metro.Licenser.LicenseKey = Xceed.Wpf.Toolkit.Licenser.LicenseKey;
      }
    }
  }
}
