/*
 * Supplies the license object for this library. It initializes a key against a given licenser type
 * and rejects keys that come back empty. Each failure case is turned into a license exception with
 * its own message. The accepted version entry and the licensee type are fixed by the overridden
 * properties.
 */
using System;
using System.Linq;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Workbooks.NET
{
  class WorkbooksLicense : XceedLicense
  {
    /// <summary>
    /// Returns null instead of a license when initialization leaves LicenseKey null or empty, so
    /// callers must check the result.
    /// </summary>
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new WorkbooksLicense();

      license.Initialize( licenseKey, licenserType );

      if( license.LicenseKey == null || license.LicenseKey.Length == 0 )
        return null;

      return license;

    }

    /// <summary>
    /// Private, so instances come only from CreateLicense.
    /// </summary>
    private WorkbooksLicense()
    {
    }

    /// <summary>
    /// Each Throw override only chooses the message, and ThrowException raises the exception for
    /// LicenseeType.
    /// </summary>
    protected override void ThrowNoKeyInCodeAndRegistry()
    {
      ThrowException.ThrowLicenseException( this.LicenseeType, null, this.LicenseeType.FullName + ".LicenseKey property must be set to a valid license key in the code of your application before using this product. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override void ThrowKeyInvalid()
    {
      ThrowException.ThrowLicenseException( this.LicenseeType, null, "The license key used to license this Xceed product is invalid. " + this.LicenseeType.FullName + ".LicenseKey must be set to a valid license key before using this product. Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
    }

    protected override void ThrowKeyInvalidProductVersion()
    {
      ThrowException.ThrowLicenseException( this.LicenseeType, null, "License key version too old, it does not qualify to unlock this version of Xceed Workbooks for .NET. Please upgrade your license to benefit from the latest bug fixes and/or features." );
    }

    protected override void ThrowTrialKeyExpired()
    {
      ThrowException.ThrowLicenseException( this.LicenseeType, null, "You did not unlock this control with a license key, therefore you have been using Xceed Workbooks for .NET in trial mode which has expired. You must now set the " + this.LicenseeType.FullName + ".LicenseKey property with a valid license key. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        // The same 1.0 number is passed for both version arguments of the single allowed product
        // entry.
        var baseVersion1 = new VersionNumber( "1.0" );
        var baseVersion2 = baseVersion1;

        return new ProductVersion[]{ new ProductVersion( LicenseProduct.XceedWorkbooksNET, baseVersion1, baseVersion2 ) };
      }
    }

    /// <summary>
    /// The exception messages build their property path from this type's full name.
    /// </summary>
    protected override Type LicenseeType
    {
      get
      {
        return typeof( Licenser );
      }
    }
  }
}
