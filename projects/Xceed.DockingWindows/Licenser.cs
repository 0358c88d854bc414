/*
 * Keeps one static licence key and licence shared by all callers. A DockingWindowsLicense is built
 * from the key either when LicenseKey is set or lazily by VerifyLicense. VerifyLicense(featureId)
 * ensures a licence exists, then rejects features whose licence product does not match. After
 * Unlock, both checks return at once.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.DockingWindows
{
  /// <summary>
  /// Holds the licence key of the docking windows and checks it when a licensed feature is first
  /// used (in the form of the editors' Licenser). The licence base refuses every key.
  /// </summary>
  public static class Licenser
  {
    public static string LicenseKey
    {
      get
      {
        return s_licenseKey;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );

        // Once a licence read from the registry is held, setting a new key throws instead of
        // replacing it.
        if( ( s_license != null ) && s_license.IsFromRegistry )
          ThrowException.ThrowLicenseException( null, null, typeof( Licenser ).FullName + ".LicenseKey must be set to a valid trial or registered license key before InitializeComponent is called." );

        // The licence is created before the key is stored, so if CreateLicense throws, the
        // previous key stays in place.
        s_license = DockingWindowsLicense.CreateLicense( value, typeof( Licenser ) );
        s_licenseKey = value;
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public static void Unlock()
    {
      // Nothing clears this flag, so the checks stay off for the rest of the process.
      s_fullyUnlock = true;
    }

    /// <summary>
    /// Creates the licence from LicenseKey when none exists yet; skipped at design time.
    /// </summary>
    internal static void VerifyLicense()
    {
      if( s_fullyUnlock )
        return;

      if( s_license == null )
      {
        // In the designer, no licence is created, so s_license stays null and
        // VerifyLicense(featureId) skips its feature checks.
        if( ( LicenseManager.UsageMode == LicenseUsageMode.Designtime ) || ( Process.GetCurrentProcess().ProcessName == "devenv" ) )
          return;

        s_license = DockingWindowsLicense.CreateLicense( s_licenseKey, typeof( Licenser ) );
      }
    }

    internal static void VerifyLicense( FeatureID featureId )
    {
      if( s_fullyUnlock )
        return;

      VerifyLicense();

      // Design time: no licence, no feature check
      if( s_license == null )
        return;

      string error = null;

      if( ( ( featureId & FeatureID.TabbedMDI ) != 0 ) && ( s_license.Product != LicenseProduct.XceedDockingWindowsNET ) )
        error = "TabbedMdiManager component available in Xceed DockingWindows for WinForms";

      // When both feature bits are set, this message replaces the TabbedMDI one, so only one error
      // is reported.
      if( ( ( featureId & FeatureID.VS2005Style ) != 0 ) && ( s_license.Product != LicenseProduct.XceedDockingWindowsNET ) )
        error = "VS2005 style available in Xceed DockingWindows for WinForms";

      if( error != null )
        ThrowException.ThrowLicenseException( null, null, "You are using a v" + s_license.VersionMajor + "." + s_license.VersionMinor + " registered license key but are accessing the " + error + "." );
    }

    private static bool s_fullyUnlock;
    private static XceedLicense s_license;
    private static string s_licenseKey = string.Empty;
  }

  /// <summary>
  /// The docking windows' licence: the product versions it accepts.
  /// </summary>
  internal class DockingWindowsLicense : XceedLicense
  {
    public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      XceedLicense license = new DockingWindowsLicense();
      license.Initialize( licenseKey, licenserType );

      // A key that Initialize leaves null or empty gives no licence at all, so the caller's field
      // becomes null.
      if( string.IsNullOrEmpty( license.LicenseKey ) )
        return null;

      return license;
    }

    private DockingWindowsLicense()
    {
    }

    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        // The same version is given as both bounds, so only a licence of exactly BaseVersion is
        // accepted.
        VersionNumber version = new VersionNumber( _XceedVersionInfo.BaseVersion );

        return new XceedLicense.ProductVersion[]
        {
          new XceedLicense.ProductVersion( LicenseProduct.XceedDockingWindowsNET, version, version )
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
