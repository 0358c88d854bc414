/*
 * Holds the theme's license state in static fields that every Office2007 dictionary in the process
 * shares. The license is created either from a key assigned through LicenseKey or, on the first
 * VerifyLicense call with none present, from an empty key. Once a license exists, VerifyLicense
 * leaves it in place. In design mode the static constructor sets the unlock flag, and after that
 * VerifyLicense returns at once.
 */
using System.ComponentModel;
using System.Windows;
using Xceed.Utils.Licensing;
using Xceed.Wpf.Themes;

namespace Xceed.Wpf.Themes.Office2007
{
  internal static class Licenser
  {
    static Licenser()
    {

      _licenseKey = string.Empty;

      // DesignModeReferenceObject is already assigned here, because static field initializers run
      // before the static constructor body.
      if( DesignerProperties.GetIsInDesignMode( DesignModeReferenceObject ) )
      {
        Unlock();
        }
      }

    private static DependencyObject DesignModeReferenceObject = new DependencyObject();
    private static XceedLicense _license;
    private static bool m_fullyUnlock;
    private static string _licenseKey;

    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }
      set
      {
        if( value == null )
        {
            throw new System.ArgumentNullException( "LicenseKey" );
          }
        
        if( _license != null && _license.IsFromRegistry )
        {
          Xceed.Utils.Exceptions.ThrowException.ThrowLicenseException( null, null, "The LicenseKey property of one of the Office2007 ResourceDictionary must be set to a valid license key before the product is used.  Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
          }
          
        // The key is stored only after CreateLicense returns, so if creation throws, LicenseKey
        // keeps its previous value.
        _license = Office2007ThemeLicense.CreateLicense( value, typeof( Licenser ) );
        _licenseKey = value;
        }
      }

    internal static void Unlock()
    {
      m_fullyUnlock = true;
    }

    internal static void VerifyLicense()
    {
      if( m_fullyUnlock )
        return;

      //The License might have been retrieved in the registry, we only recreate it if there is no License.
      if( _license == null )
      {
        _license = Office2007ThemeLicense.CreateLicense( string.Empty, typeof( Licenser ) );
      }
    }

    internal static void VerifyLicenseDesignMode()
    {
      if( _license == null )
      {
        // Nothing happens when a license already exists, and any exception raised while creating
        // one is swallowed here.
        try
        {
          VerifyLicense();
        }
        catch
        {
        }
      }
    }

    internal static XceedLicense License
    {
      get
      {
        return _license;
      }
    }
  }
}
