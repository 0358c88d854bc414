using System;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Wpf.Themes.Office2007
{
  /// <summary>
  /// Licence of the Office 2007 themes (Licenser.LicenseKey and VerifyLicense create it): a key of
  /// the Pro Themes for WPF at 2.0, this assembly's version.
  /// </summary>
  internal class Office2007ThemeLicense : XceedLicense
  {
    private Office2007ThemeLicense()
    {
    }

    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new Office2007ThemeLicense();
      license.Initialize( licenseKey, licenserType );

      // A license whose key is null or empty after Initialize is not returned; the caller gets
      // null.
      if( license.LicenseKey == null || license.LicenseKey.Length == 0 )
        return null;

      return license;
    }

    protected override void ThrowNoKeyInCodeAndRegistry()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null, "The LicenseKey property of one of the Office2007 ResourceDictionary must be set to a valid license key before the product is used. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        // The minimum and maximum are the same, so only keys for version 2.0 are accepted.
        var version = new XceedLicense.VersionNumber( 2, 0 );
        return new XceedLicense.ProductVersion[] { new XceedLicense.ProductVersion( LicenseProduct.XceedProThemesForWPF, version, version ) };
      }
    }

    protected override Type LicenseeType
    {
      get
      {
        // Licenser is the type named as the licensee when the license exception is thrown.
        return typeof( Licenser );
      }
    }
  }
}
