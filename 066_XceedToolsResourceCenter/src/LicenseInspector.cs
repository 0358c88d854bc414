/*
 * Wraps one license key for display and ranking. The constructor creates a license object of the
 * session's license type by reflection and analyses the key, and every property afterwards reads
 * from that object. If construction or analysis throws, the inspector is in an error state and
 * each property returns a fixed fallback value. CompareTo ranks inspectors by validity, version,
 * edition and site licensing, so an ascending sort puts the highest-ranked license last.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xceed.Utils.Licensing;

namespace Xceed.Tools.ResourceCenter
{
  public class LicenseInspector : IComparable, INotifyPropertyChanged
  {
    XceedLicense m_xcdLicense;
    ProductSessionData m_session;
    bool m_hasError = false;
    string m_errorMessage = string.Empty;
    string m_licenseKey = string.Empty;

    public LicenseInspector( ProductSessionData session, string licenseKey )
    {
      try
      {
        m_session = session;
        // Requires a public parameterless constructor on the license type. A null type, a missing
        // constructor or a failed cast leads to an exception that the catch below turns into the
        // error state.
        m_xcdLicense = session.XceedLicenseType.GetConstructor( Type.EmptyTypes ).Invoke( Type.EmptyTypes ) as XceedLicense;
        m_xcdLicense.Analyse( ref licenseKey, true );
      }
      catch
      {
        m_hasError = true;
      }
    }

    public bool IsTrial
    {
      get
      {
        // A key that failed analysis is reported as a trial. The numeric properties report -1 in
        // that case.
        if( m_hasError )
          return true;

        return m_xcdLicense.IsTrial;
      }
    }

    public bool IsSiteLicense
    {
      get
      {
        if( m_hasError )
          return false;

        return this.m_xcdLicense.IsSiteLicense;
      }
    }

    public LicenseType LicenseType
    {
      get
      {
        if( m_hasError )
          return LicenseType.Invalid;

        // The edition comes from the license's key text through the session's product-specific
        // rule.
        return m_session.GetLicenseType( m_xcdLicense.LicenseKey );
      }
    }

    public string LicenseTypeFull
    {
      get
      {
        LicenseType lt = this.LicenseType;
        // Example: Professional gives "Professional Edition", and the error state gives "Invalid
        // Edition".
        if( lt == LicenseType.Other )
          return string.Empty; // Do not display "Other Edition"

        return this.LicenseType.ToString() + " Edition";
      }
    }

    public int DaysLeft
    {
      get
      {
        if( m_hasError )
          return -1;

        return m_xcdLicense.DaysLeft;
      }
    }

    public double LicenseVersion
    {
      get
      {
        if( m_hasError )
          return -1;

        // Builds a "major.minor" string and parses it with invariant culture. For example, major 6
        // and minor 7 give 6.7.
        return System.Convert.ToDouble( m_xcdLicense.VersionMajor + "." + m_xcdLicense.VersionMinor, System.Globalization.CultureInfo.InvariantCulture );
      }
    }

    public int LicenseCount
    {
      get
      {
        if( m_hasError )
          return -1;

        return m_xcdLicense.NbLicenses;
      }
    }

    public string LicenseKey
    {
      get
      {
        if( m_hasError )
          return string.Empty;

        return this.FormatLicenseKey(m_xcdLicense.LicenseKey);
      }
    }

    public bool HasError
    {
      get
      {
        return m_hasError;
      }
    }

    /// <summary>
    /// If the key has no hyphen, one is inserted after every five characters, three times; a key
    /// that already contains a hyphen is returned unchanged. Example: "ABCDEFGHIJKLMNOPQRST"
    /// becomes "ABCDE-FGHIJ-KLMNO-PQRST". A key shorter than 15 characters makes Insert throw, and
    /// the original key is returned.
    /// </summary>
    private string FormatLicenseKey( string licenseKey)
    {
      try
      {
        if( licenseKey.Contains( "-" ) )
        {
          return licenseKey;
        }

        string newLicense = licenseKey;
        int offset = 5;
        for( int i = 0; i < 3; i++ )
        {
          newLicense = newLicense.Insert( offset, "-" );
          offset += 6;
        }

        return newLicense;
      }
      catch
      {
      }

      return licenseKey;
    }

    #region IComparable Members

    /// <summary>
    /// A null, non-inspector or invalid argument always ranks below this instance, even when this
    /// instance is also invalid. Otherwise the higher version wins, then the higher numeric
    /// LicenseType value, then a site license. Example: two valid 6.7 keys of the same type compare
    /// as 1 when only this one is a site license.
    /// </summary>
    public int CompareTo( object obj )
    {
      LicenseInspector inspector = obj as LicenseInspector;
      if( inspector == null || inspector.LicenseType == LicenseType.Invalid )
        return 1;

      if( this.LicenseType == LicenseType.Invalid )
        return -1;

      double thisVersion = this.LicenseVersion;
      double oVersion = inspector.LicenseVersion;

      if( thisVersion > oVersion )
        return 1;

      if( thisVersion < oVersion )
        return -1;

      if( thisVersion == oVersion )
      {
        int thisType = (int)this.LicenseType;
        int oType = (int)inspector.LicenseType;

        if( thisType > oType )
          return 1;

        if( thisType < oType )
          return -1;

        if( thisType == oType )
        {
          bool thisSiteLicense = this.IsSiteLicense;
          bool oSiteLicense = inspector.IsSiteLicense;

          if( thisSiteLicense && !oSiteLicense )
            return 1;

          if( !thisSiteLicense && oSiteLicense )
            return -1;
        }
      }

      return 0;
    }

    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;
    private void NotifyPropertyChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }
    #endregion
  }
}
