using System;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Document.NET
{
  public static class Licenser
  {
    private static XceedLicense _license;
    private static bool m_fullyUnlock;
    private static string _licenseKey = string.Empty;

    public static string LicenseKey
    {
      get { return _licenseKey; }
      set
      {
        // Null is refused here, but an empty string goes on to CreateLicense.
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );
        // Once the licence came from the registry rather than from code, any later assignment of
        // the key throws instead of replacing it.
        if( _license != null && _license.IsFromRegistry )
        {
          ThrowException.ThrowLicenseException( null, null, typeof( Licenser ).FullName + ".LicenseKey must be set to a valid license key in your code before the product is used.  Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
        }
        // The key is stored only once the licence is created, so a refused key leaves the previous one.
        _license = DocumentNETLicense.CreateLicense( value, typeof( Licenser ) );
        _licenseKey = value;
      }
    }

    internal static void Unlock()
    {
      m_fullyUnlock = true;
    }

    /// <summary>
    /// When Unlock has been called, no licence is created or checked here.
    /// </summary>
    internal static void VerifyLicense()
    {
      if( m_fullyUnlock )
        return;
      // The licence is created once, with an empty key, and then reused. CreateLicense gives null
      // when no key results, so _license stays null and every later call creates a licence again.
      if( _license == null )
        _license = DocumentNETLicense.CreateLicense( string.Empty, typeof( Licenser ) );
    }
  }

  internal class DocumentNETLicense : XceedLicense
  {
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new DocumentNETLicense();
      license.Initialize( licenseKey, licenserType );
      // Null tells the caller that Initialize left no key. The caller then holds no licence.
      if( license.LicenseKey == null || license.LicenseKey.Length == 0 )
        return null;
      return license;
    }

    private DocumentNETLicense()
    {
    }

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
      ThrowException.ThrowLicenseException( this.LicenseeType, null, "License key version too old, it does not qualify to unlock this version of Xceed Words for .NET. Please upgrade your license to benefit from the latest bug fixes and/or features." );
    }

    protected override void ThrowTrialKeyExpired()
    {
      ThrowException.ThrowLicenseException( this.LicenseeType, null, "You did not unlock this control with a license key, therefore you have been using Xceed Words for .NET in trial mode which has expired. You must now set the " + this.LicenseeType.FullName + ".LicenseKey property with a valid license key. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        // The minimum and maximum versions are the same, so a key qualifies only for this exact
        // base version.
        var version = new VersionNumber( _XceedVersionInfo.BaseVersion );
        return new ProductVersion[] { new ProductVersion( LicenseProduct.XceedWordsNET, version, version ) };
      }
    }

    protected override Type LicenseeType
    {
      get { return typeof( Licenser ); }
    }
  }
}
