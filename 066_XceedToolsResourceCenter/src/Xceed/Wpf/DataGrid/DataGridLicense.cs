/*
 * License class for the WPF DataGrid, built on XceedLicense. It supplies the product versions a
 * key may unlock and the exception messages for the base class's failure cases. CreateLicense
 * constructs and initializes an instance, and returns null when no key results.
 */
using System;
using System.Linq;
using Xceed.Utils.Licensing;
using Xceed.Utils.Exceptions;

namespace Xceed.Wpf.DataGrid
{
  internal class DataGridLicense : XceedLicense
  {
    #region Static methods

    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new DataGridLicense();
      license.Initialize( licenseKey, licenserType );

      // A null or empty key after Initialize means there is no license, which is signalled by
      // returning null instead of throwing.
      if( license.LicenseKey == null || license.LicenseKey.Length == 0 )
        return null;

      return license;
    }

    protected override void ThrowNoKeyInCodeAndRegistry()
    {
      // Each Throw override passes the licensee type and a message naming its LicenseKey property.
      // LicenseeType is the runtime class, so a subclass would be named instead.
      ThrowException.ThrowLicenseException( LicenseeType, null,
        LicenseeType.FullName + ".LicenseKey property must be set to a valid license key in the code of your application before using this product. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override void ThrowKeyInvalid()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
       "The license key used to license this Xceed product is invalid. " + LicenseeType.FullName + ".LicenseKey must be set to a valid license key before using this product. Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
    }

    protected override void ThrowKeyInvalidProductVersion()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
       "License key version too old, it does not qualify to unlock this version of Xceed DataGrid for WPF. Please upgrade your license to benefit from the latest bug fixes and/or features." );
    }

    protected override void ThrowTrialKeyExpired()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
        "You did not unlock this control with a license key, therefore you have been using Xceed DataGrid for WPF in trial mode which has expired. You must now set the " + LicenseeType.FullName + ".LicenseKey property with a valid license key. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        // A new array is built on each access.
        return GetAllowedVersions();
      }
    }

    public static ProductVersion[] GetAllowedVersions()
    {
      // Each of the three products gets this 6.7 value for both version arguments. Supporting
      // another version means changing this one string.
      VersionNumber currentVersion = new VersionNumber( "6.7" );

      return new ProductVersion[] {
        new ProductVersion( LicenseProduct.XceedDataGridProWPFNET,      currentVersion, currentVersion ),
        new ProductVersion( LicenseProduct.Xceed3DViewsWPFNET,          currentVersion, currentVersion ),
        new ProductVersion( LicenseProduct.XceedDataGridFreeWPFNET,     currentVersion, currentVersion )
      };
    }//GetAllowedVersions

    protected override Type LicenseeType
    {
      get
      {
        // GetType returns the runtime type, which is DataGridLicense for instances created by
        // CreateLicense.
        return GetType();
      }
    }//LicenseeType

    #endregion
  }
}
