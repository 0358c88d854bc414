using System;
using System.Collections;
using Xceed.Utils.Licensing;

namespace Xceed.SSH.SFtp
{
  /// <summary>
  /// Keeps the licences registered for this library. The SSH Client forwards its key here.
  /// </summary>
  public static class Licenser
  {
    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );

        // Throws a licence exception when the key is refused; the key is kept only after.
        CreateLicense( value );

        _licenseKey = value;
      }
    }

    private static void CreateLicense( string licenseKey )
    {
      XceedLicense newLicense = SFtpLicense.CreateLicense( licenseKey, typeof( Licenser ) );

      lock( LicenseList.SyncRoot )
      {
        // A licence of the same product and version replaces the one in the list.
        foreach( XceedLicense license in LicenseList )
        {
          if( ( license.Product == newLicense.Product )
            && ( license.VersionMajor == newLicense.VersionMajor )
            && ( license.VersionMinor == newLicense.VersionMinor ) )
          {
            LicenseList.Remove( license );
            break;
          }
        }

        LicenseList.Add( newLicense );
      }
    }

    private static ArrayList LicenseList = new ArrayList();

    private static string _licenseKey = string.Empty;
  }
}
