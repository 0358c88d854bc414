// Stand-in: the base of the five theme assemblies ThemeExplorer (071) names (LiveExplorer, Media, Glass, Windows7,
// Windows10), which are in no folder and on no registry. Plain: a theme dictionary holds its
// ApplicationBackgroundBrush and, with implicit styles, a Page style painting with it. No licence can be checked
// here: every LicenseKey is refused, and so is the style when it is applied (as a theme's styles check its licence).
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Themes
{
  public abstract class StandInThemeResourceDictionary : ThemeResourceDictionary
  {
    private readonly Brush m_applicationBackgroundBrush;

    protected StandInThemeResourceDictionary( Brush applicationBackgroundBrush )
    {
      m_applicationBackgroundBrush = applicationBackgroundBrush;
      this.UpdateResources();
    }

    public override string LicenseKey
    {
      get
      {
        return base.LicenseKey;
      }
      set
      {
        throw new LicenseException( this.GetType(), this, "The LicenseKey of " + this.GetType().Name + " cannot be checked by this stand-in; every key is refused." );
      }
    }

    protected override void UpdateResources()
    {
      this.Clear();
      this[ "ApplicationBackgroundBrush" ] = m_applicationBackgroundBrush;

      if( this.StyleUsageMode == StyleUsageMode.Implicit )
      {
        var pageStyle = new Style( typeof( Page ) );
        pageStyle.Setters.Add( new Setter( LicenseCheckProperty, true ) );
        pageStyle.Setters.Add( new Setter( Page.BackgroundProperty, m_applicationBackgroundBrush ) );
        this[ typeof( Page ) ] = pageStyle;
      }
    }

    // Set by the theme's styles: an element styled by a stand-in theme is refused its licence.
    private static readonly DependencyProperty LicenseCheckProperty = DependencyProperty.RegisterAttached( "LicenseCheck", typeof( bool ),
      typeof( StandInThemeResourceDictionary ), new FrameworkPropertyMetadata( false, OnLicenseCheckChanged ) );

    private static void OnLicenseCheckChanged( DependencyObject element, DependencyPropertyChangedEventArgs e )
    {
      throw new LicenseException( typeof( StandInThemeResourceDictionary ), element, "The theme's licence cannot be checked by this stand-in; its styles are refused." );
    }

    internal static Brush CreateBrush( byte r, byte g, byte b )
    {
      return ( Brush )new SolidColorBrush( Color.FromRgb( r, g, b ) ).GetAsFrozen();
    }
  }
}
