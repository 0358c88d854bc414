/*
 * Creates license objects for the Zip library, returns null for a null or empty key, and lists the
 * product versions a key may unlock.
 */
using System;
using Xceed.Utils.Licensing;

namespace Xceed.Zip
{
  internal class ZipLicense : XceedLicense
  {
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new ZipLicense();
      // The key is checked only after Initialize runs, so a null or empty key gives null instead
      // of a license.
      license.Initialize( licenseKey, licenserType );

      // check if the license is empty
      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    /// <summary>
    /// Private, so instances come only through CreateLicense.
    /// </summary>
    private ZipLicense()
    {
    }

    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        // A new two-entry array is built on each read: the Zip and FTP products, both with version
        // "6.8".
        return new ProductVersion[]
        {           
            new ProductVersion( LicenseProduct.XceedZipXamarin, new VersionNumber( "6.8"),
                                new VersionNumber( _XceedVersionInfo.DMSMinVersion ), false ),
            new ProductVersion( LicenseProduct.XceedFtpXamarin, new VersionNumber( "6.8"),
                                new VersionNumber( _XceedVersionInfo.DMSMinVersion ), false )
                                                       
        };
      }
    }

    protected override Type LicenseeType
    {
      get { return typeof( Licenser ); }
    }
  }
}
