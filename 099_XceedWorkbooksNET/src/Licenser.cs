/*
 * Holds the process-wide license state for the library: a license key set through LicenseKey, a
 * license object created from it or on demand, and a one-way unlock flag. The Verify methods
 * create a license when none exists unless unlocked, and the design-mode variants swallow any
 * exception those checks raise.
 */
using System;
using System.ComponentModel;

using Xceed.Utils.Exceptions;

namespace Xceed.Workbooks.NET
{
  public static class Licenser
  {
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible" )]
    private static Xceed.Utils.Licensing.XceedLicense _license;
    private static bool m_fullyUnlock;

    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }
      set
      {
        // The key is stored only after CreateLicense returns, so a failing key leaves the previous
        // key in place.
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );

        // Once the current license came from the registry, setting a key raises a license
        // exception.
        if( _license != null && _license.IsFromRegistry )
        {
          ThrowException.ThrowLicenseException( null, null, typeof( Licenser ).FullName + ".LicenseKey " +
            "must be set to a valid license key in your code before the product is used." +
            "  Please refer to the Licensing topic in the documentation for specific instructions " +
            "on how to avoid this exception." );
        }

        _license = WorkbooksLicense.CreateLicense( value, typeof( Licenser ) );

        _licenseKey = value;
      }
    }

    internal static void Unlock()
    {
      // If FullyUnlock is used, it cannot be undone.
      m_fullyUnlock = true;
    }

    internal static void VerifyLicense()
    {
      // With the unlock flag set no license object is ever created here, and License can stay
      // null.
      if( m_fullyUnlock )
      {
        return;
      }

      // The license is created lazily, once, on the first check.
      if( _license == null )
      {
        _license = WorkbooksLicense.CreateLicense( String.Empty, typeof( Licenser ) );
      }
    }

    internal static void VerifyLicense( FeatureID featureId )
    {
      if( m_fullyUnlock )
      {
        return;
      }
      VerifyLicense();
    }

    /// <summary>
    /// Only checks when no license exists yet, and ignores any failure so design-time use does not
    /// throw.
    /// </summary>
    internal static void VerifyLicenseDesignMode()
    {
      if( _license == null )
      {
        try
        {
          VerifyLicense();
        }
        catch
        {
        }
      }
    }

    internal static void VerifyLicenseDesignMode( FeatureID featureID )
    {
      try
      {
        VerifyLicense( featureID );
      }
      catch
      {
      }
    }

    internal static Xceed.Utils.Licensing.XceedLicense License
    {
      get
      {
        return _license;
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible" )]
    private static string _licenseKey = String.Empty;
  }
}
