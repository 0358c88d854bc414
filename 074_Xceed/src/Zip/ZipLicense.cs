/*
 * Builds a license object for the Zip library from a key string, and returns null when no usable
 * key results. The base class does the work in Initialize; this subclass supplies the product
 * versions a key may unlock and the licensee type.
 */
using System;

using Xceed.Utils.Licensing;

namespace Xceed.Zip
{
  internal class ZipLicense : XceedLicense
  {
    #region Class Methods

    static public XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new ZipLicense();
      license.Initialize( licenseKey, licenserType );

      // A null or empty LicenseKey after Initialize counts as no license, so the caller gets null
      // instead of a half-built object.
      if( license.LicenseKey == null || license.LicenseKey.Length == 0 )
        return null;

      return license;
    }

    #endregion Class Methods

    #region Constructor

    /// <summary>
    /// The private constructor means instances come only from CreateLicense.
    /// </summary>
    private ZipLicense()
    {
    }

    #endregion Constructor

    #region Properties

    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        // Both entries use the same two version numbers and flag; only the product differs.
        return new XceedLicense.ProductVersion[] {
          new XceedLicense.ProductVersion( LicenseProduct.XceedZipXamarin, new XceedLicense.VersionNumber( "6.8" ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ), false ),
          new XceedLicense.ProductVersion( LicenseProduct.XceedFtpXamarin, new XceedLicense.VersionNumber( "6.8" ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ), false )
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

    #endregion Properties
  }
}
