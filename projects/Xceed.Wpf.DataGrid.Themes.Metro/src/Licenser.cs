// The licence holder of the grid's Metro theme, on the pattern of Xceed.Wpf.DataGrid.Licenser: LicenseKey creates a
// DataGridLicense (066); the theme's LicenseKey setter calls VerifyLicense, which refuses without a valid key.
using System;
using Xceed.Utils.Licensing;

namespace Xceed.Wpf.DataGrid.Themes.Metro
{
  public static class Licenser
  {
    static Licenser()
    {
      _licenseKey = string.Empty;

      // In the designer the full unlock is set at type initialization, so VerifyLicense returns
      // early there.
      if( Xceed.Utils.Licensing.DesignerProperties.GetIsInDesignMode() )
      {
        Unlock();
      }
    }

    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException("LicenseKey");

        // Once the license has come from the registry, assigning a key throws.
        if (_license != null && _license.IsFromRegistry)
        {
          Xceed.Utils.Exceptions.ThrowException.ThrowLicenseException(null, null, typeof(Licenser).FullName + ".LicenseKey must be set to a valid license key in your code before the product is used.  Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception.");
        }

        // A key is stored only after CreateLicense returns, so a throwing key leaves the previous
        // key and license as they were.
        _license = DataGridLicense.CreateLicense(value, typeof(Licenser));

        _licenseKey = value;
      }
    }

    internal static void Unlock()
    {
      m_fullyUnlock = true;
    }

    /// <summary>
    /// Returns at once when fully unlocked. Otherwise it creates the license once from an empty
    /// key.
    /// </summary>
    internal static void VerifyLicense()
    {
      if( m_fullyUnlock )
      {
        return;
      }

      if( _license == null )
      {
        _license = DataGridLicense.CreateLicense( string.Empty, typeof( Licenser ) );
      }
    }

    private static XceedLicense _license;
    private static bool m_fullyUnlock;
    private static string _licenseKey;
  }
}
