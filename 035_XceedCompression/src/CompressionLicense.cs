/*
 * Builds the compression library's license object and lists the products and version pairs it
 * accepts; CreateLicense initializes a new instance from a key and type, and returns null when the
 * resulting key is empty.
 */
using System;
using Xceed.Utils.Licensing;

namespace Xceed.Compression
{
  internal class CompressionLicense : XceedLicense
  {
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new CompressionLicense();

      license.Initialize( licenseKey, licenserType );
      // A null or empty LicenseKey after Initialize makes the caller get null instead of an
      // instance.
      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    #region Private Constructors

    /// <summary>
    /// Private, so instances come from CreateLicense.
    /// </summary>
    private CompressionLicense()
    {
    }

    #endregion

    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        // Each entry pairs a product with the literal version 6.8 and
        // _XceedVersionInfo.DMSMinVersion; a new array is built on every get.
        return new ProductVersion[]
        {
          new ProductVersion( LicenseProduct.XceedZipNET, new XceedLicense.VersionNumber( "6.8" ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedFtpNET , new XceedLicense.VersionNumber( "6.8"  ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedSFtpNET, new XceedLicense.VersionNumber( "6.8" ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedZipNETSfx, new XceedLicense.VersionNumber( "6.8" ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedRealTimeZipNET, new XceedLicense.VersionNumber( "6.8" ), new XceedLicense.VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
        };
      }
    }

    protected override Type LicenseeType
    {
      // Licenser is also the class whose VerifyLicense the Compressor constructor calls.
      get { return typeof( Licenser ); }
    }
  }
}
