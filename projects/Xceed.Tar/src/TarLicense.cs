using System;
using Xceed.Utils.Licensing;

namespace Xceed.Tar
{
  /// <summary>
  /// Licence implementation for this assembly; built only through CreateLicense. Tar ships with the
  /// products Licenser.AllowQuickTar names.
  /// </summary>
  internal class TarLicense : XceedLicense
  {
    /// <summary>
    /// Only way to get an instance: the constructor is private and takes no key, so every licence
    /// handed out has already had Initialize run on it.
    /// </summary>
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new TarLicense();
      license.Initialize( licenseKey, licenserType );

      return license;
    }

    private TarLicense()
      : base()
    {
    }

    /// <summary>
    /// A key for any product listed here also licenses Tar. A new array is built on each read, so
    /// changing a returned array never affects later checks.
    /// </summary>
    override protected ProductVersion[] AllowedVersions
    {
      get
      {
        return new ProductVersion[] {
          new ProductVersion( LicenseProduct.XceedZipNET, new VersionNumber( 3, 3 ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedZipNETSfx, new VersionNumber( 3, 3 ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedFtpNET, new VersionNumber( 3, 3 ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedWorkflowActivitiesNET, new VersionNumber( 1, 0 ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) )
        };
      }
    }

    override protected Type LicenseeType
    {
      get { return typeof( Licenser ); }
    }
  }
}
