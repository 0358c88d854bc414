/*
 * Holds the process-wide licence state. Setting LicenseKey builds and stores a ToolkitLicense from
 * the key. VerifyLicense builds one from the stored key only while none is held, unless Unlock has
 * set the flag. CreateLicense initializes a ToolkitLicense with the key and the Licenser type. Its
 * overrides supply the licensee type, the allowed product version and the message thrown when no
 * key is found.
 */
using System;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Licence state of the Toolkit, static and shared by the whole process. Every control checks it
  /// (VerifyLicense) when it is created or loaded; only a designer (Unlock) passes without a key.
  /// </summary>
  public static class Licenser
  {
    /// <summary>
    /// Starts empty rather than null, so VerifyLicense can pass it to CreateLicense before any key
    /// has been set.
    /// </summary>
    private static string _licenseKey = string.Empty;
    private static XceedLicense _license;
    private static bool m_fullyUnlock = false;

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

        // The license is built before the key is stored. If CreateLicense throws, the previous key
        // and license both stay.
        _license = ToolkitLicense.CreateLicense( value, typeof( Licenser ) );
        _licenseKey = value;
      }
    }

    internal static void Unlock()
    {
      m_fullyUnlock = true;
    }

    internal static void VerifyLicense()
    {
      if( m_fullyUnlock )
        return;

      // Checked at each call until a key has been accepted.
      if( _license == null )
        _license = ToolkitLicense.CreateLicense( _licenseKey, typeof( Licenser ) );
    }
  }

  internal class ToolkitLicense : XceedLicense
  {
    private ToolkitLicense()
    {
    }

    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new ToolkitLicense();
      license.Initialize( licenseKey, licenserType );

      // An empty key gives null instead of a license, so VerifyLicense tries again at its next
      // call.
      if( license.LicenseKey == null || license.LicenseKey.Length == 0 )
        return null;

      return license;
    }

    protected override void ThrowNoKeyInCodeAndRegistry()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null, "Xceed.Wpf.Toolkit.Licenser.LicenseKey must be set to a valid license key in the code of your application before using this product. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        var version = new XceedLicense.VersionNumber( 5, 2 );
        return new XceedLicense.ProductVersion[] { new XceedLicense.ProductVersion( LicenseProduct.XceedToolkitWPF, version, version ) };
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
