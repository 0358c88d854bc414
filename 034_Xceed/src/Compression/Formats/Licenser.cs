/*
 * Keeps the process-wide license key and the list of licenses registered through it for this
 * assembly. Setting LicenseKey builds a license for the key and replaces any registered license
 * with the same product and version. It then stores the key and also passes it to the core
 * compression licenser. VerifyLicense(FeatureID) and AllowXceedCompressedStreamEncryption consult
 * that list, and an empty list makes both checks pass.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Compression.Formats
{
  public static class Licenser
  {
    #region public static string LicenseKey

    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }

      // The key is stored only after CreateLicense returns, so a key that fails to initialize
      // leaves the previous key in place.
      set
      {
        if( value == null )
          throw new System.ArgumentNullException( "LicenseKey" );

        // Try to initialize a license (throws a licensing exception if the license fails).
        CreateLicense( value );

        // The license successfully initialized, store it locally.
        _licenseKey = value;

        // Let the Compression LicenseKey hold the Licenser's license key too.
        Xceed.Compression.Licenser.LicenseKey = _licenseKey;
      }
    }

    #endregion

    #region internal static void VerifyLicense()

    internal static void VerifyLicense()
    {
    }

    /// <summary>
    /// Only the encryption feature is checked; every other FeatureID returns at once. The error
    /// text names the version of the most recently added license.
    /// </summary>
    internal static void VerifyLicense( FeatureID featureId )
    {
      VerifyLicense();

      if( LicenseList.Count == 0 )
        return;

      string unlicensedFeature = null;

      switch( featureId )
      {
        case FeatureID.XceedCompressedStreamEncryption:
          {
            if( !AllowXceedCompressedStreamEncryption )
              unlicensedFeature = "XceedCompressedStream encryption feature available in Xceed Zip for .NET v3.5 or higher";

            break;
          }

        default:
          {
            return;
          }
      }

      if( unlicensedFeature != null )
      {
        XceedLicense lastRegisteredLicense = LicenseList[ LicenseList.Count - 1 ];
        ThrowException.ThrowLicenseException( null, null,
          "You are using a v" + lastRegisteredLicense.VersionMajor + "." + lastRegisteredLicense.VersionMinor
          + " registered license key but are accessing the " + unlicensedFeature + "." );
      }
    }

    #endregion

    #region private static void CreateLicense( string licenseKey )

    private static void CreateLicense( string licenseKey )
    {
      var newLicense = CompressionFormatsLicense.CreateLicense( licenseKey, typeof( Xceed.Compression.Formats.Licenser ) );

      // Locking on the list's SyncRoot serializes concurrent registrations against each other.
      lock( ( ( ICollection )LicenseList ).SyncRoot )
      {
        // Remove any licenses of the same product name and version numbers.
        foreach( CompressionFormatsLicense existingLicense in LicenseList )
        {
          // At most one match is removed. The break also ends the foreach before the modified list
          // is enumerated again, which List<T> would reject with InvalidOperationException.
          if( ( existingLicense.Product == newLicense.Product ) &&
              ( existingLicense.VersionMajor == newLicense.VersionMajor ) &&
              ( existingLicense.VersionMinor == newLicense.VersionMinor ) )
          {
            LicenseList.Remove( existingLicense );
            break;
          }
        }

        LicenseList.Add( newLicense );
      }
    }

    #endregion

    #region internal static bool AllowXceedCompressedStreamEncryption

    /// <summary>
    /// Returns true as soon as any license qualifies. In the first product group the version must
    /// be at least 3.5: 3.4 fails, while 3.5 and 4.0 pass. In the second group any major version of
    /// 1 or more qualifies. Products in neither group never qualify, and with no licenses at all
    /// the result is true.
    /// </summary>
    internal static bool AllowXceedCompressedStreamEncryption
    {
      get
      {
        // Check the licenses list to see if the encryption property can be used.
        foreach( XceedLicense license in LicenseList )
        {
          switch( license.Product )
          {
            case LicenseProduct.XceedZipNET:
            case LicenseProduct.XceedZipNETCF:
            case LicenseProduct.XceedFtpNET:
            case LicenseProduct.XceedZipNETSfx:

            case LicenseProduct.XceedZipXamarin:
            case LicenseProduct.XceedFtpXamarin:
              {
                if( ( license.VersionMajor > 3 ) || ( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 5 ) ) )
                  return true;

                break;
              }

            case LicenseProduct.XceedRealTimeZipNET:
            case LicenseProduct.XceedRealTimeZipNETCF:
            case LicenseProduct.XceedRealTimeZipSilverlight:
            case LicenseProduct.XceedRealTimeZipPhone:

            case LicenseProduct.XceedRealTimeZipXamarin:
              {
                if( license.VersionMajor >= 1 )
                  return true;

                break;
              }
          }
        }

        return LicenseList.Count == 0;
      }
    }

    #endregion

    #region Private static fields

    private static List<XceedLicense> LicenseList = new List<XceedLicense>();

    private static string _licenseKey = String.Empty;

    #endregion
  }
}
