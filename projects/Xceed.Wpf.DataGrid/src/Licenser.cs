// The grid's licence holder, on the pattern of Xceed.Wpf.Controls.Licenser (013): LicenseKey creates a
// DataGridLicense (066); DataGridControl's constructor calls VerifyLicense, which refuses without a valid key
// (a designer is let through).
using System;
using System.ComponentModel;
using Xceed.Utils.Licensing;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  public static class Licenser
  {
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

    /// <summary>
    /// Returns at once in the designer. Otherwise it creates the license once from an empty key.
    /// </summary>
    internal static void VerifyLicense()
    {
      if( Licenser.IsInDesignMode() )
      {
        return;
      }

      if( _license == null )
      {
        _license = DataGridLicense.CreateLicense( string.Empty, typeof( Licenser ) );
      }
    }

    private static bool IsInDesignMode()
    {
      return DesignerProperties.GetIsInDesignMode( DesignModeReferenceObject );
    }

    private static DependencyObject DesignModeReferenceObject = new DependencyObject();
    private static XceedLicense _license;
    private static string _licenseKey = string.Empty;
  }
}
