using System;
using System.ComponentModel;

using Xceed.Utils.Licensing;

namespace Xceed.Pdf
{
  /// <summary>
  /// Holds the licence key of Xceed.Pdf. A Document (and a layout Text) checks it when created.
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

        // The key is stored only after CreateLicense succeeds, so a rejected key leaves the
        // previous one in place.
        _license = PdfLicense.CreateLicense( value, typeof( Licenser ) );
        _licenseKey = value;
      }
    }

    internal static void VerifyLicense()
    {
      if( _license == null )
      {
        // With no key set, the empty key is checked, so the check happens on first use.
        _license = PdfLicense.CreateLicense( string.Empty, typeof( Licenser ) );
      }
    }

    private static string _licenseKey = string.Empty;
    private static XceedLicense _license;
  }

  /// <summary>
  /// The licence of this assembly, version 4.0.
  /// </summary>
  internal sealed class PdfLicense : XceedLicense
  {
    private PdfLicense()
    {
    }

    internal static PdfLicense CreateLicense( string licenseKey, Type licenserType )
    {
      PdfLicense license = new PdfLicense();

      license.Initialize( licenseKey, licenserType );
      return license;
    }

    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        return new ProductVersion[]
        {
          new ProductVersion( LicenseProduct.XceedPdfNET, new VersionNumber( 4, 0 ), new VersionNumber( 4, 0 ) )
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

    protected override void ThrowNoKeyInCodeAndRegistry()
    {
      throw new LicenseException( typeof( Licenser ), null, typeof( Licenser ).FullName + ".LicenseKey property must be set to a valid license key in the code of your application before using this product." );
    }

    protected override void ThrowKeyInvalid()
    {
      throw new LicenseException( typeof( Licenser ), null, "The license key used to license this Xceed product is invalid. " + typeof( Licenser ).FullName + ".LicenseKey must be set to a valid license key before using this product." );
    }

    protected override void ThrowKeyInvalidProductVersion()
    {
      throw new LicenseException( typeof( Licenser ), null, "The license key version does not qualify to unlock this version of the product." );
    }

    protected override void ThrowTrialKeyExpired()
    {
      throw new LicenseException( typeof( Licenser ), null, "The trial period has expired. " + typeof( Licenser ).FullName + ".LicenseKey must be set to a valid license key." );
    }
  }
}
