using System;
using System.ComponentModel;

namespace Xceed.Utils.Licensing
{
  /// <summary>
  /// The products a licence key can be issued for.
  /// </summary>
  internal enum LicenseProduct
  {
    XceedZipNET,
    XceedZipNETCF,
    XceedZipNETSfx,
    XceedZipXamarin,
    XceedFtpNET,
    XceedFtpNETCF,
    XceedFtpXamarin,
    XceedSFtpNET,
    XceedSFtpXamarin,
    XceedRealTimeZipNET,
    XceedRealTimeZipNETCF,
    XceedRealTimeZipSilverlight,
    XceedRealTimeZipPhone,
    XceedRealTimeZipXamarin,
    XceedWorkflowActivitiesNET,
    XceedCompressNET,
    XceedGridNET,
    XceedEditorsNET,
    XceedWorkbooksNET,
    XceedToolkitWPF,
    XceedProThemesForWPF,
    XceedDataGridProWPFNET,
    XceedDataGridFreeWPFNET,
    Xceed3DViewsWPFNET,
    XceedPdfNET,
    XceedWordsNET,
    XceedPDFCreatorNET,
    XceedDockingWindowsNET
  }

  /// <summary>
  /// Base of every assembly's licence. A subclass names the product versions it accepts and the
  /// Licenser type that holds its key; Initialize checks a key against them.
  /// No key format is part of this code base, so Initialize accepts no key, the empty one
  /// included: it refuses each with a LicenseException and leaves the licence without a key.
  /// </summary>
  internal abstract class XceedLicense
  {
    protected XceedLicense()
    {
    }

    /// <summary>
    /// Only ever a refusal: a key that does not decode to one of the allowed versions.
    /// </summary>
    public static readonly string SampleApplicationKey = string.Empty;

    public string LicenseKey
    {
      get { return m_licenseKey; }
    }

    public LicenseProduct Product
    {
      get { return m_product; }
    }

    public int VersionMajor
    {
      get { return m_version.Major; }
    }

    public int VersionMinor
    {
      get { return m_version.Minor; }
    }

    public bool IsTrial
    {
      get { return m_isTrial; }
    }

    /// <summary>
    /// True for a licence whose key was read from the registry rather than set in code.
    /// </summary>
    public bool IsFromRegistry
    {
      get { return m_isFromRegistry; }
    }

    public int DaysLeft
    {
      get { return 0; }
    }

    public bool IsSiteLicense
    {
      get { return m_isSiteLicense; }
    }

    public int NbLicenses
    {
      get { return m_nbLicenses; }
    }

    /// <summary>
    /// Tells (in the trace output) that a feature needs a newer licence than this one; the caller
    /// then throws a LicenseException.
    /// </summary>
    public void DisplayFeatureRequireUpgrade( int versionMajor, int versionMinor, LicenseProduct product, string feature )
    {
      System.Diagnostics.Trace.WriteLine( "The " + product.ToString() + " " + versionMajor.ToString() + "." + versionMinor.ToString() + " license does not cover the " + feature + "." );
    }

    protected abstract ProductVersion[] AllowedVersions { get; }

    protected abstract Type LicenseeType { get; }

    /// <summary>
    /// Checks the key against AllowedVersions for the given Licenser type. An invalid key throws a
    /// LicenseException before anything of the licence changes.
    /// </summary>
    public void Initialize( string licenseKey, Type licenserType )
    {
      this.Analyse( ref licenseKey, false );
    }

    public void Analyse( ref string licenseKey )
    {
      this.Analyse( ref licenseKey, false );
    }

    public void Analyse( ref string licenseKey, bool ignoreVersion )
    {
      if( string.IsNullOrEmpty( licenseKey ) )
        this.ThrowNoKeyInCodeAndRegistry();

      ProductVersion version;

      if( !this.TryDecode( licenseKey, ignoreVersion, out version ) )
        this.ThrowKeyInvalid();

      if( version == null )
        this.ThrowKeyInvalidProductVersion();

      // An override of the Throw methods that returns must not let the key pass.
      throw new LicenseException( this.LicenseeType, null, "The license key is invalid." );
    }

    /// <summary>
    /// Decodes a key into the product version it was issued for. The key format is not part of
    /// this code base: no key decodes.
    /// </summary>
    private bool TryDecode( string licenseKey, bool ignoreVersion, out ProductVersion version )
    {
      version = null;
      return false;
    }

    protected virtual void ThrowNoKeyInCodeAndRegistry()
    {
      throw new LicenseException( this.LicenseeType, null, this.LicenseeType.FullName + ".LicenseKey property must be set to a valid license key in the code of your application before using this product." );
    }

    protected virtual void ThrowKeyInvalid()
    {
      throw new LicenseException( this.LicenseeType, null, "The license key used to license this Xceed product is invalid. " + this.LicenseeType.FullName + ".LicenseKey must be set to a valid license key before using this product." );
    }

    protected virtual void ThrowKeyInvalidProductVersion()
    {
      throw new LicenseException( this.LicenseeType, null, "The license key version does not qualify to unlock this version of the product." );
    }

    protected virtual void ThrowTrialKeyExpired()
    {
      throw new LicenseException( this.LicenseeType, null, "The trial period has expired. " + this.LicenseeType.FullName + ".LicenseKey must be set to a valid license key." );
    }

    private string m_licenseKey; // = null
    private LicenseProduct m_product; // = XceedZipNET
    private VersionNumber m_version = new VersionNumber( 0, 0 );
    private bool m_isTrial; // = false
    private bool m_isFromRegistry; // = false
    private bool m_isSiteLicense; // = false
    private int m_nbLicenses; // = 0

    /// <summary>
    /// A major.minor version, from "7.1", from bytes { 7, 1 } or from two numbers.
    /// </summary>
    internal class VersionNumber : IComparable
    {
      public VersionNumber( int major, int minor )
      {
        m_major = major;
        m_minor = minor;
      }

      public VersionNumber( byte[] version )
        : this( version[ 0 ], ( version.Length > 1 ) ? version[ 1 ] : 0 )
      {
      }

      public VersionNumber( string version )
      {
        string[] parts = version.Split( '.' );
        m_major = int.Parse( parts[ 0 ] );
        m_minor = ( parts.Length > 1 ) ? int.Parse( parts[ 1 ] ) : 0;
      }

      public int Major
      {
        get { return m_major; }
      }

      public int Minor
      {
        get { return m_minor; }
      }

      public int CompareTo( object obj )
      {
        VersionNumber other = ( VersionNumber )obj;

        if( m_major != other.m_major )
          return m_major.CompareTo( other.m_major );

        return m_minor.CompareTo( other.m_minor );
      }

      public override string ToString()
      {
        return m_major.ToString() + "." + m_minor.ToString();
      }

      private int m_major;
      private int m_minor;
    }

    /// <summary>
    /// A product with the range of versions whose keys a licence accepts.
    /// </summary>
    internal class ProductVersion
    {
      public ProductVersion( LicenseProduct product, VersionNumber minVersion, VersionNumber maxVersion )
        : this( product, minVersion, maxVersion, true )
      {
      }

      public ProductVersion( LicenseProduct product, VersionNumber minVersion, VersionNumber maxVersion, bool acceptsTrial )
      {
        m_product = product;
        m_minVersion = minVersion;
        m_maxVersion = maxVersion;
        m_acceptsTrial = acceptsTrial;
      }

      public LicenseProduct Product
      {
        get { return m_product; }
      }

      public VersionNumber MinVersion
      {
        get { return m_minVersion; }
      }

      public VersionNumber MaxVersion
      {
        get { return m_maxVersion; }
      }

      public int Major
      {
        get { return m_maxVersion.Major; }
      }

      public int Minor
      {
        get { return m_maxVersion.Minor; }
      }

      public bool AcceptsTrial
      {
        get { return m_acceptsTrial; }
      }

      private LicenseProduct m_product;
      private VersionNumber m_minVersion;
      private VersionNumber m_maxVersion;
      private bool m_acceptsTrial;
    }
  }
}
