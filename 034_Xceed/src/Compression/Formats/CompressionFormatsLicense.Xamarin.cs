/*
 * Builds the license object for this assembly. CreateLicense makes an instance, initializes it
 * from a key and the licenser type, and returns null when no key is left after initialization. The
 * base class reads the two overridden properties to learn which product versions are accepted and
 * which type owns the license.
 */
using System;
using Xceed.Utils.Licensing;

namespace Xceed.Compression.Formats
{
  internal class CompressionFormatsLicense : XceedLicense
  {
    #region public static XceedLicense CreateLicense( string licenseKey, Type licenserType )

    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new CompressionFormatsLicense();

      // Initialize runs first, and the check below reads LicenseKey as Initialize left it, so a
      // null or empty key yields null rather than a license and callers must handle that.
      license.Initialize( licenseKey, licenserType );

      // Return null if the license is not set.
      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      // Return the license.
      return license;
    }

    #endregion

    #region Hidden constructors

    CompressionFormatsLicense()
    {
    }

    #endregion

    #region Protected properties

    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        // A new array is built on every get. Its three entries pass the same two version values
        // and differ only in the product.
        return new XceedLicense.ProductVersion[] 
        {
          new XceedLicense.ProductVersion(LicenseProduct.XceedZipXamarin, new XceedLicense.VersionNumber( "6.8" ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ), false ),
          new XceedLicense.ProductVersion(LicenseProduct.XceedFtpXamarin, new XceedLicense.VersionNumber( "6.8" ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ), false ),
          new XceedLicense.ProductVersion(LicenseProduct.XceedRealTimeZipXamarin, new XceedLicense.VersionNumber( "6.8" ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ), false ),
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

    #endregion
  }
}
