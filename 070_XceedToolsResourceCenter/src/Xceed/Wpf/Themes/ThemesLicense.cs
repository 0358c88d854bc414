using System;
using Xceed.Utils.Licensing;
using Xceed.Utils.Exceptions;

namespace Xceed.Wpf.Themes
{
  /// <summary>
  /// License of the themes product, looked up by name by XPTSessionData
  /// (Type.GetType( "Xceed.Wpf.Themes.ThemesLicense" ) searches only this assembly). The Resource
  /// Center creates it through its public parameterless constructor to inspect and store keys, and
  /// reads GetAllowedVersions() to find the registry codes of the installed keys.
  /// </summary>
  internal class ThemesLicense : XceedLicense
  {
    public ThemesLicense()
    {
    }

    protected override void ThrowNoKeyInCodeAndRegistry()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
        "A valid license key must be set before using Xceed Pro Themes for WPF. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override void ThrowKeyInvalid()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
        "The license key used to license this Xceed product is invalid. Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
    }

    protected override void ThrowKeyInvalidProductVersion()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
        "License key version too old, it does not qualify to unlock this version of Xceed Pro Themes for WPF." );
    }

    protected override void ThrowTrialKeyExpired()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
        "The trial period of Xceed Pro Themes for WPF has expired. A valid license key must be set. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        return GetAllowedVersions();
      }
    }

    /// <summary>
    /// The themes product and the toolkit, both at the Resource Center's base version (3.0).
    /// </summary>
    public static ProductVersion[] GetAllowedVersions()
    {
      VersionNumber currentVersion = new VersionNumber( "3.0" );

      return new ProductVersion[] {
        new ProductVersion( LicenseProduct.XceedProThemesForWPF, currentVersion, currentVersion ),
        new ProductVersion( LicenseProduct.XceedToolkitWPF,      currentVersion, currentVersion )
      };
    }

    protected override Type LicenseeType
    {
      get
      {
        return GetType();
      }
    }
  }
}
