using System;

using Xceed.Utils.Licensing;

namespace Xceed.Ftp
{
  /// <summary>
  /// Licence check for the FTP component. A key from any of the listed products is accepted within
  /// the version range shown.
  /// </summary>
  internal class FtpLicense : XceedLicense
  {
    // Public Static Methods

    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new FtpLicense();
      license.Initialize( licenseKey, licenserType );

      // If the LicenseKey is null or empty, there was difficulty extracting
      // or decrypting it; in which case, we return null, indicating that
      // the license isn't OK
      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    // Private Constructors

    private FtpLicense()
    {
    }

    // Protected Properties

    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        // Each entry is a product with a minimum version of 7.0 and an upper bound taken from
        // DMSMinVersion.
        return new XceedLicense.ProductVersion[]
        {
          new XceedLicense.ProductVersion( Xceed.Utils.Licensing.LicenseProduct.XceedFtpNET,
              new XceedLicense.VersionNumber( "7.0" ), 
              new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new XceedLicense.ProductVersion( Xceed.Utils.Licensing.LicenseProduct.XceedZipNET,
              new XceedLicense.VersionNumber( "7.0" ), 
              new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new XceedLicense.ProductVersion( Xceed.Utils.Licensing.LicenseProduct.XceedZipNETSfx,
              new XceedLicense.VersionNumber( "7.0" ), 
              new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
        };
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
