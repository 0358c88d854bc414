using System;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Wpf.Controls
{
  // The licence of this assembly, created by Licenser.LicenseKey and Licenser.VerifyLicense.
  internal class ControlsLicense : XceedLicense
  {
    private ControlsLicense()
    {
    }

    // Null when the key is empty, so that no key and an empty key both leave no licence.
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new ControlsLicense();
      license.Initialize( licenseKey, licenserType );

      if( license.LicenseKey == null || license.LicenseKey.Length == 0 )
        return null;

      return license;
    }

    protected override void ThrowNoKeyInCodeAndRegistry()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null, "Xceed.Wpf.Controls.Licenser.LicenseKey must be set to a valid license key in the code of your application before using this product. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        var version = new XceedLicense.VersionNumber( "6.7" );
        return new XceedLicense.ProductVersion[] { new XceedLicense.ProductVersion( LicenseProduct.XceedDataGridProWPFNET, version, version ) };
      }
    }

    protected override Type LicenseeType
    {
      get
      {
        return typeof( Licenser );
      }
    }
  }
}
