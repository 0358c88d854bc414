using System;
using Xceed.Utils.Licensing;

namespace Xceed.SSH.Client
{
  /// <summary>
  /// Licence implementation for this assembly; built only through CreateLicense. The SSH client
  /// ships with the SFtp product.
  /// </summary>
  internal class SSHClientLicense : XceedLicense
  {
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new SSHClientLicense();
      license.Initialize( licenseKey, licenserType );

      return license;
    }

    private SSHClientLicense()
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
