using System;
using Xceed.Utils.Licensing;

namespace Xceed.GZip
{
  /// <summary>
  /// Licence implementation for this assembly; built only through CreateLicense. GZip ships with
  /// the Zip and FTP products, as Tar does.
  /// </summary>
  internal class GZipLicense : XceedLicense
  {
    /// <summary>
    /// The only way to build this licence, since the constructor is private: every instance has
    /// been passed through Initialize with the key and licenser type before it is returned.
    /// </summary>
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new GZipLicense();
      license.Initialize( licenseKey, licenserType );

      return license;
    }

    private GZipLicense()
      : base()
    {
    }

    override protected ProductVersion[] AllowedVersions
    {
      get
      {
        // Three products are accepted, and for each one both version arguments are the same
        // DMSMinVersion value.
        return new ProductVersion[] {
          new ProductVersion( LicenseProduct.XceedZipNET, new VersionNumber( _XceedVersionInfo.DMSMinVersion ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedZipNETSfx, new VersionNumber( _XceedVersionInfo.DMSMinVersion ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedFtpNET, new VersionNumber( _XceedVersionInfo.DMSMinVersion ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) )
        };
      }
    }

    override protected Type LicenseeType
    {
      get { return typeof( Licenser ); }
    }
  }
}
