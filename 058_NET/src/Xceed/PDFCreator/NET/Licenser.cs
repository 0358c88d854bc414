/*
 * Keeps the PDF creator's license state in static fields and passes each key and unlock on to the
 * Xceed.Document.NET licenser. Setting LicenseKey builds a license from the key. The verify
 * methods return at once after Unlock; otherwise they build a license from an empty key when none
 * exists yet. The design-mode variants swallow any exception that verification throws.
 */
using System;
using Xceed.Document.NET;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.PDFCreator.NET
{
  public static class Licenser
  {
    public static string LicenseKey
    {
      get { return _licenseKey; }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );

        // If the current license was loaded from the registry, setting a key throws instead of
        // replacing it.
        if( _license != null )
        {
          if( _license.IsFromRegistry )
          {
            ThrowException.ThrowLicenseException( null,
                                                  null,
                                                  typeof( Licenser ).FullName + ".LicenseKey must be set to a valid license key in your code before the product is used.  Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
          }
        }

        // If CreateLicense throws, the stored key and the Document.NET key are left unchanged,
        // because both are assigned only after it returns.
        _license = PDFCreatorLicense.CreateLicense( value, typeof( Licenser ) );
        _licenseKey = value;
        Xceed.Document.NET.Licenser.LicenseKey = value;
      }
    }

    internal static void Unlock()
    {
      m_fullyUnlock = true;
      Xceed.Document.NET.Licenser.Unlock();
    }

    internal static void VerifyLicense()
    {
      if( m_fullyUnlock )
      {
        return;
      }

      if( _license == null )
      {
        _license = PDFCreatorLicense.CreateLicense( string.Empty, typeof( Licenser ) );
      }
    }

    /// <summary>
    /// featureId is never inspected, so this behaves the same as the parameterless overload.
    /// </summary>
    internal static void VerifyLicense( FeatureID featureId )
    {
      if( m_fullyUnlock )
      {
        return;
      }

      VerifyLicense();
    }

    /// <summary>
    /// Verification runs only when no license exists yet, unlike the featureID overload, which
    /// always calls through.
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
          // We catch exceptions from validation
          // as we don't want the use of the assembly
          // in design mode to be altered.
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
        // We catch exceptions from validation
        // as we don't want the use of the assembly
        // in design mode to be altered.
      }
    }

    internal static XceedLicense License
    {
      get { return _license; }
    }

    private static string _licenseKey = string.Empty;
    private static XceedLicense _license;
    private static bool m_fullyUnlock;
  }
}
