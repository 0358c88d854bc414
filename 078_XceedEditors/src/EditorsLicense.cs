/*
 * Builds and validates the license for this editors assembly, listing the product versions a key
 * may be issued for and the type that supplies the key.
 */
using System;
using Xceed.Utils.Licensing;

namespace Xceed.Editors
{
  internal class EditorsLicense : XceedLicense
  {
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new EditorsLicense();
      license.Initialize( licenseKey, licenserType );

      // Initialize may leave the key empty, and in that case no license object is returned.
      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    private EditorsLicense()
      : base()
    {
    }

    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        // Each allowed entry uses the same minimum and maximum, so it accepts exactly one version.
        VersionNumber version = new VersionNumber( "2.6" );

        return new XceedLicense.ProductVersion[]
        {
          // Do not rename the product name!
          new XceedLicense.ProductVersion( LicenseProduct.XceedEditorsNET, version, version ),
          new XceedLicense.ProductVersion( LicenseProduct.XceedGridNET, new VersionNumber( 4, 2 ), new VersionNumber( 4, 2 ) )
        };
      }
    }

    /// <summary>
    /// The latest editors version among AllowedVersions, which the license analyser is started with.
    /// </summary>
    public static XceedLicense.ProductVersion LatestVersionStatic
    {
      get
      {
        XceedLicense.ProductVersion latest = null;

        // A throwaway instance is created because AllowedVersions is an instance member. Among the
        // editors entries, the one with the largest MaxVersion is kept.
        foreach( XceedLicense.ProductVersion productVersion in new EditorsLicense().AllowedVersions )
        {
          if( ( productVersion.Product == LicenseProduct.XceedEditorsNET )
            && ( ( latest == null ) || ( productVersion.MaxVersion.CompareTo( latest.MaxVersion ) > 0 ) ) )
            latest = productVersion;
        }

        return latest;
      }
    }

    protected override Type LicenseeType
    {
      get
      {
        return typeof( Licenser );
      }
    }
  }
}
