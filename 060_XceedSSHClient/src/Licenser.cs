using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xceed.FileSystem;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xceed.SSH.SFtp;
using Xceed.Utils.Licensing;

namespace Xceed.SSH.Client
{
  /// <summary>
  /// Holds the client license and forwards the same key to the file system and SFTP libraries.
  /// </summary>
  public static class Licenser
  {
    private static List<XceedLicense> LicenseList = new List<XceedLicense>();

    private static string _licenseKey = String.Empty;

    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }
      set
      {
        if( value == null )
        {
          throw new ArgumentNullException( "LicenseKey" );
        }

        // An invalid key throws here before anything is stored or forwarded.
        CreateNewLicense( value );
        _licenseKey = value;


        // Get and pass on the FileSystem license.
        Xceed.FileSystem.Licenser.LicenseKey = _licenseKey;

        // Get and pass on the SSH.SFTP license.
        SFtp.Licenser.LicenseKey = _licenseKey;

        // Force Protocols license verification.
        SSHHostKeyUtils.GetHostKeyLength( null, null );

        // Force Core license verification.
        SSHBool temp;
        temp.Value = true;
      }
    }

    internal static void VerifyLicense()
    {
      if( LicenseList.Count == 0 )
      {
        if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
        {
          // We are in Runtime and the Add LicenseKey.
          CreateNewLicense( string.Empty );
        }
      }
    }

    private static void CreateNewLicense( string licenseKey )
    {
      XceedLicense newLicense = SSHClientLicense.CreateLicense( licenseKey, typeof( Licenser ) );

      // A static list shared across threads, so updates happen under its SyncRoot.
      lock( ( (System.Collections.ICollection)LicenseList ).SyncRoot )
      {
        foreach( SSHClientLicense currentLicense in LicenseList )
        {
          // At most one license per product and major.minor version; a newer key replaces the
          // older one.
          if( ( currentLicense.Product == newLicense.Product ) && ( currentLicense.VersionMajor == newLicense.VersionMajor ) && ( currentLicense.VersionMinor == newLicense.VersionMinor ) )
          {
            // We already have a license with the same product and version; remove it.
            LicenseList.Remove( currentLicense );
            // Leaving the loop right after Remove avoids continuing to enumerate a list that has
            // just been modified.
            break;
          }
        }

        LicenseList.Add( newLicense );
      }
    }
  }
}
