/*
 * License type for the grid that allows a single product version entry and names Licenser as its
 * licensee type; instances are created only through CreateLicense.
 */
using System;
using Xceed.Utils.Licensing;

namespace Xceed.Grid
{
  class GridLicense : XceedLicense
  {
    public static new XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new GridLicense();

      license.Initialize( licenseKey, licenserType );

      // After Initialize, a null or empty LicenseKey makes the method return null instead of an
      // unusable license object.
      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    private GridLicense()
    {
    }

    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        VersionNumber version = new VersionNumber("4.3");
        return new ProductVersion[] 
        {
          new ProductVersion( LicenseProduct.XceedGridNET, version, version )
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
  }
}
