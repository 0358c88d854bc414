using System;
using Xceed.Utils.Licensing;

namespace Xceed.FileSystem
{
  /// <summary>
  /// Licence implementation for this assembly; instances are built only through CreateLicense,
  /// since the constructor is private. The file system is licensed with the products that ship
  /// it: Zip, FTP and SFTP (their Licensers forward their key here).
  /// </summary>
  internal class FileSystemLicense : XceedLicense
  {
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new FileSystemLicense();
      license.Initialize( licenseKey, licenserType );

      // Don't return the license if the "no-license" string is used
      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    private FileSystemLicense()
      : base()
    {
    }

    override protected ProductVersion[] AllowedVersions
    {
      get
      {
        return new ProductVersion[] {
          new ProductVersion( LicenseProduct.XceedZipNET, new VersionNumber( "7.1" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedZipNETSfx, new VersionNumber( "7.1" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedFtpNET, new VersionNumber( "7.1" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
          new ProductVersion( LicenseProduct.XceedSFtpNET, new VersionNumber( "7.1" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) )
        };
      }
    }

    override protected Type LicenseeType
    {
      get { return typeof( Licenser ); }
    }
  }
}
