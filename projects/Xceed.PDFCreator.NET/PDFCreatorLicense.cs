using System;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

// The tests begin behind the licence check through Licenser.Unlock.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.PDFCreator.NET.Tests" )]

namespace Xceed.PDFCreator.NET
{
  /// <summary>The licence of Xceed.PDFCreator.NET, of its base version.</summary>
  internal class PDFCreatorLicense : XceedLicense
  {
    /// <summary>
    /// The constructor is private, so every instance comes from here, already initialized with the
    /// key.
    /// </summary>
    internal static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new PDFCreatorLicense();
      license.Initialize( licenseKey, licenserType );
      return license;
    }

    private PDFCreatorLicense()
    {
    }

    protected override void ThrowNoKeyInCodeAndRegistry()
    {
      // The messages name the Licenser type, whose LicenseKey the application sets.
      ThrowException.ThrowLicenseException( this.LicenseeType, null, this.LicenseeType.FullName + ".LicenseKey property must be set to a valid license key in the code of your application before using this product." );
    }

    protected override void ThrowKeyInvalid()
    {
      ThrowException.ThrowLicenseException( this.LicenseeType, null, "The license key used to license this Xceed product is invalid. " + this.LicenseeType.FullName + ".LicenseKey must be set to a valid license key before using this product." );
    }

    protected override void ThrowKeyInvalidProductVersion()
    {
      ThrowException.ThrowLicenseException( this.LicenseeType, null, "The license key version does not qualify to unlock this version of the product." );
    }

    protected override void ThrowTrialKeyExpired()
    {
      ThrowException.ThrowLicenseException( this.LicenseeType, null, "The trial period has expired. " + this.LicenseeType.FullName + ".LicenseKey must be set to a valid license key." );
    }

    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        // Both bounds are the base version, so only keys for exactly that version qualify.
        var version = new VersionNumber( _XceedVersionInfo.BaseVersion );
        return new ProductVersion[] { new ProductVersion( LicenseProduct.XceedPDFCreatorNET, version, version ) };
      }
    }

    protected override Type LicenseeType
    {
      get { return typeof( Licenser ); }
    }
  }
}
