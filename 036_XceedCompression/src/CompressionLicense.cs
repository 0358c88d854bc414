/*
 * Compression-module license type, made only through CreateLicense because its constructor is
 * private. CreateLicense initializes a new instance from a key and a licenser type and returns
 * null when the resulting key is null or empty. The overrides list four product entries that share
 * the same version bounds and flag, and name Licenser as the licensee type.
 */
using System;

namespace Xceed.Compression
{
  #region Class CompressionLicense
  internal class CompressionLicense : Xceed.Utils.Licensing.XceedLicense
  {
    #region Public Methods

    /// <summary>
    /// The new modifier hides the base static method of the same name, so calls through
    /// CompressionLicense build this type.
    /// </summary>
    new public static Xceed.Utils.Licensing.XceedLicense CreateLicense( string licenseKey, System.Type licenserType )
    {
      Xceed.Utils.Licensing.XceedLicense license = new CompressionLicense();

      license.Initialize( licenseKey, licenserType );

      if( license.LicenseKey == null || 0 == license.LicenseKey.Length ) return null;
      return license;
    }
    #endregion Public Methods

    #region Private Constructors

    private CompressionLicense(): base()
    {
    }
    #endregion Private Constructors

    #region Overrides

    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        return new ProductVersion[] {
          new ProductVersion( Xceed.Utils.Licensing.LicenseProduct.XceedZipXamarin, new VersionNumber( "6.8" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ), false ),
          new ProductVersion( Xceed.Utils.Licensing.LicenseProduct.XceedFtpXamarin, new VersionNumber( "6.8" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ), false ),
          new ProductVersion( Xceed.Utils.Licensing.LicenseProduct.XceedSFtpXamarin, new VersionNumber( "6.8" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ), false ),
          new ProductVersion( Xceed.Utils.Licensing.LicenseProduct.XceedRealTimeZipXamarin, new VersionNumber( "6.8" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ), false ),
        };
      }
    }

    protected override System.Type LicenseeType
    {
      get
      {
        return typeof( Licenser );
      }
    }
    #endregion Overrides
  }
  #endregion Class CompressionLicense
}
