/*
 * Wraps one license key for display and ranking. The constructor builds a license object of the
 * session's license type through its parameterless constructor and analyses the key. If anything
 * throws, m_hasError is set, and the license-reading getters return fixed fallbacks instead of
 * touching the license object: trial true, site license false, Invalid type, -1 counts and
 * version, empty key. CompareTo ranks higher versions greater, then higher license-type values,
 * then site licenses.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Xceed.Tools.ResourceCenter;
using Xceed.Utils.Licensing;

namespace Xceed.Tools.ResourceCenter
{
  public class LicenseInspector : IComparable, INotifyPropertyChanged
  {
    private string m_errorMessage = string.Empty;
    private string m_licenseKey = string.Empty;
    private XceedLicense m_xcdLicense;
    private ProductSessionData m_session;
    private bool m_hasError;

    //  Application code
    public LicenseInspector( ProductSessionData session, string licenseKey )
    {
      try
      {
        m_session = session;
        m_xcdLicense = (XceedLicense)session.XceedLicenseType.GetConstructor( Type.EmptyTypes ).Invoke( new object[] { } );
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

        return m_xcdLicense.IsSiteLicense;
      }
    }

    public LicenseType LicenseType
    {
      get
      {
        if( m_hasError )
          return LicenseType.Invalid;

        return m_session.GetLicenseType( m_xcdLicense.LicenseKey );
      }
    }

    public String LicenseTypeFull
    {
      get
      {
        LicenseType type = this.LicenseType;
        if (type == LicenseType.Other)
          return string.Empty;
        // After a failed analysis the type is Invalid, which yields "Invalid Edition"; only the
        // Other type gives an empty string.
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
          return -1.0d;

        // Joins the major and minor parts as text and parses them with the invariant culture, so
        // the dot is read as the decimal separator in any locale. For example, major 3 and minor 5
        // give 3.5.
        return Convert.ToDouble( m_xcdLicense.VersionMajor + "." + m_xcdLicense.VersionMinor, CultureInfo.InvariantCulture );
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

    public String LicenseKey
    {
      get
      {
        if( m_hasError )
          return string.Empty;

        return FormatLicenseKey( m_xcdLicense.LicenseKey );
      }
    }

    private String FormatLicenseKey( String licenseKey )
    {
      try
      {
        //Calculating if the key has already been formatted.
        if( licenseKey.Contains( "-" ) )
          return licenseKey;

        string newKey = licenseKey;
        // Inserts a dash at indexes 5, 11 and 17, giving groups of five: ABCDEFGHIJKLMNOPQRST
        // becomes ABCDE-FGHIJ-KLMNO-PQRST. A key shorter than 15 characters makes Insert throw,
        // and the catch returns it unformatted.
        int i = 5;
        int counter;
        for( counter = 0; counter < 3; counter++ )
        {
          newKey = newKey.Insert( i, "-" );
          i = i + 6;
        }
        return newKey;
      }
      catch
      {
      }
      return licenseKey;
    }

    public bool HasError
    {
      get
      {
        return m_hasError;
      }
    }

    #region IComparable

    /// <summary>
    /// A null, non-inspector or Invalid argument ranks below this instance; otherwise an Invalid
    /// instance ranks below the argument. Equal versions fall back to the integer value of
    /// LicenseType, then a site license ranks above a regular one. Instances equal on all three
    /// return 0.
    /// </summary>
    public int CompareTo( Object obj )
    {
      LicenseInspector objectToCompare = obj as LicenseInspector;
      if( objectToCompare == null || objectToCompare.LicenseType == LicenseType.Invalid )
        return 1;

      if( this.LicenseType == LicenseType.Invalid )
        return -1;

      var thisVersion = LicenseVersion;
      var objectVersion = objectToCompare.LicenseVersion;

      //Comparing version first.
      if( thisVersion > objectVersion )
        return 1;
      else if( thisVersion < objectVersion )
        return -1;
      else if( thisVersion == objectVersion )
      {
        var thisType = (int)this.LicenseType;
        var objectType = (int)objectToCompare.LicenseType;

        //Compairing type, only if the version are exactly the same.
        if( thisType > objectType )
          return 1;
        else if( thisType < objectType )
          return -1;
        else if( thisType == objectType )
        {
          var thisSiteLicense = this.IsSiteLicense;
          var objectSiteLicense = objectToCompare.IsSiteLicense;

          //Only compare to choose the non-siteLicense if everything else is identical to keep compatibility with earlier suites.
          if( thisSiteLicense == true && objectSiteLicense == false )
            return 1;
          else if( thisSiteLicense == false && objectSiteLicense == true )
            return -1;
        }
      }

      return 0;
    }

    #endregion IComparable

    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged( String propertyName )
    {
      if( PropertyChanged != null )
        PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }
    #endregion INotifyPropertyChanged

  }
}
