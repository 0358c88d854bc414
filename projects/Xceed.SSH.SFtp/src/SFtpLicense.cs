using System;
using Xceed.Utils.Licensing;

namespace Xceed.SSH.SFtp
{
  /// <summary>
  /// Licence implementation for this assembly; built only through CreateLicense. The SFTP library
  /// ships with the SFtp product.
  /// </summary>
  internal class SFtpLicense : XceedLicense
  {
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new SFtpLicense();
      license.Initialize( licenseKey, licenserType );

      return license;
    }

    private SFtpLicense()
      : base()
    {
    }

    override protected ProductVersion[] AllowedVersions
    {
      get
      {
        return new ProductVersion[] {
          new ProductVersion( LicenseProduct.XceedSFtpNET, new VersionNumber( _XceedVersionInfo.DMSMinVersion ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) )
        };
      }
    }

    override protected Type LicenseeType
    {
      get { return typeof( Licenser ); }
    }
  }
}
