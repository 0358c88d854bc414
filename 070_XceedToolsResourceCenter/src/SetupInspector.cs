/*
 * Reads installed license keys from the registry and ranks them for a licensing view, which binds
 * through INotifyPropertyChanged. FetchLicenses must run first: it fills the license collection,
 * then SetLatestLicenses picks the newest registered and trial keys and the Pro and Standard keys
 * proposed for the base version. BestKey, LicenseLink and UpgradeAvailable are derived from those
 * picks on every read. Install paths come from HKLM at each access, while the online version is
 * parsed from the main window's news feed and cached once found.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using Xceed.Utils.Licensing;
using System.Xml;
using Microsoft.Win32;
using System.ComponentModel;

namespace Xceed.Tools.ResourceCenter
{
  public class SetupInspector : INotifyPropertyChanged
  {
    // Fields
    private bool m_hasError = false;
    /// <summary>
    /// Set only by SetError. Nothing in this class clears it, so after one failed fetch every
    /// license getter keeps returning null.
    /// </summary>
    private string m_errorMessage = string.Empty;

    /// <summary>
    /// Live collection handed out by ProductLicenses, so the Clear and Add calls in FetchLicenses
    /// reach bound views as collection changes.
    /// </summary>
    private ObservableCollection<LicenseInspector> m_xcdLicenses = new ObservableCollection<LicenseInspector>();

    /// <summary>
    /// These four are recomputed together by SetLatestLicenses and are null when no license
    /// qualifies.
    /// </summary>
    private LicenseInspector m_latestRegisteredLicense = null;
    private LicenseInspector m_latestTrialLicense = null;
    private LicenseInspector m_proposedStandardLicense = null;
    private LicenseInspector m_proposedProLicense = null;
    private ProductSessionData m_session;
    /// <summary>
    /// Stays null until the feed yields a parsable version, so a failed read is retried on the next
    /// get.
    /// </summary>
    private System.Version m_onlineVersion = null;

    // Called by ResourceCenter
    internal SetupInspector( ProductSessionData session )
    {
      // FetchLicenses later replaces this session with the one it is given.
      m_session = session;
    }

    #region Properties

    public ObservableCollection<LicenseInspector> ProductLicenses
    {
      get
      {
        // Returns null rather than a partial list once a fetch has failed.
        if( m_hasError == true)
          return null;

        return m_xcdLicenses;
      }
    }

    public LicenseInspector LatestRegisteredLicense
    {      
      get
      {
        if( m_hasError == true )
          return null;

        return m_latestRegisteredLicense;
      }
    }

    public LicenseInspector ProposedProLicense
    {
      get
      {
        if( m_hasError == true )
          return null;

        return m_proposedProLicense;
      }
    }

    public LicenseInspector ProposedStandardLicense
    {
      get
      {
        if (m_hasError == true)
          return null;

        return m_proposedStandardLicense;
      }
    }

    public LicenseInspector LatestTrialLicense
    {
      get
      {
        if( m_hasError == true )
          return null;

        return m_latestTrialLicense;
      }
    }

    public LicensingLink LicenseLink
    {
      get
      {
        // With both proposals present: both trials give StandardTrialKey when no registered key
        // exists (BestKey is then a trial), else TrialKeys. A Pro trial with a registered Standard
        // gives ProTrialKey. A registered Pro with a Standard trial gives StandardTrialKey. Both
        // registered, or either missing, gives LicensingInfo.
        if( ( ProposedProLicense != null )
         && ( ProposedStandardLicense != null ) )
        {
          // Trials
          if( ( ProposedProLicense.IsTrial == true )
            && ( ProposedStandardLicense.IsTrial == true ) )
          {
            if( BestKey.IsTrial == true )
            {
              return LicensingLink.StandardTrialKey;
            }

            return LicensingLink.TrialKeys;
          }
          // Pro only
          else if( ( ProposedProLicense.IsTrial == true )
                 && ( ProposedStandardLicense.IsTrial == false ) )
          {
            return LicensingLink.ProTrialKey;
          }
          // Standard - Pro
          else if( ( ProposedProLicense.IsTrial == false )
                && ( ProposedStandardLicense.IsTrial == true ) )
          {
            return LicensingLink.StandardTrialKey;
          }

          return LicensingLink.LicensingInfo;
        }

        return LicensingLink.LicensingInfo;
      }
    }

    public LicenseInspector BestKey
    {
      get
      {
        // A registered key outranks any trial key, whatever their versions.
        if( LatestRegisteredLicense != null )
          return LatestRegisteredLicense;

        return LatestTrialLicense;
      }
    }

    public UpgradeType UpgradeAvailable
    {
      get
      {
        try
        {
          if( BestKey != null )
          {
            // An undetermined or Standard key always offers the Professional upgrade before any
            // version check.
            if( ( BestKey.LicenseType == LicenseType.Undetermined )
             || ( BestKey.LicenseType == LicenseType.Standard ) )
              return UpgradeType.Professional;

            // Only registered keys get a version upgrade. A registered Pro key at version 2.0
            // compares below 3.0 and yields LatestVersion.
            if( ( BestKey.IsTrial == false )
             && ( BestKey.LicenseVersion < System.Convert.ToDouble( ProductBaseVersion, CultureInfo.InvariantCulture ) ) )
            {
              return UpgradeType.LatestVersion;
            }
          }

          return UpgradeType.NoUpgradeAvailable;
        }
        catch( Exception )
        {
          return UpgradeType.NoUpgradeAvailable;
        }
      }
    }

    public string ProductBuildNumber
    {
      get
      {
        return "19073";
      }
    }

    public string ProductBaseVersion
    {
      get
      {
        return "3.0";
      }
    }

    public string ProductVersion
    {
      get
      {
        return "3.0.19073.19590";
      }
    }

    public string ProductHomePage
    {
      get
      {
        if( m_hasError == true )
          return string.Empty;

        return "https://www.vendor.example/datagrid-for-wpf/";
      }
    }

    public string SamplesInstallDir
    {
      get
      {
        RegistryKey productKey = null;
        try
        {
          // The subkey name is the session's registry location with the base version "3.0"
          // appended. A missing value makes Path.Combine throw, and the catch turns that into
          // null.
          productKey = Registry.LocalMachine.OpenSubKey( m_session.ProductRegistryLocation + ProductBaseVersion.ToString() );
          if( productKey != null )
          {
            string samplesDir = productKey.GetValue( "SamplesInstallDir" ) as string;
            return Path.Combine( samplesDir, m_session.ProductName + " v" + ProductBaseVersion );
          }
        }
        catch
        {
        }
        finally
        {
          // Runs on the early return too, so the key is closed whether or not a path was produced.
          if( productKey != null )
            productKey.Close();
        }

        return null;
      }
    }

    public string InstallDir
    {
      get
      {
        RegistryKey productKey = null;
        try
        {
          productKey = Registry.LocalMachine.OpenSubKey( m_session.ProductRegistryLocation + ProductBaseVersion.ToString() );
          if( productKey != null )
          {
            string installDir = productKey.GetValue( "InstallDir" ) as string;
            return Path.Combine( installDir, m_session.ProductName + " v" + ProductBaseVersion );
          }
        }
        catch
        {
        }
        finally
        {
          if( productKey != null )
            productKey.Close();
        }

        return null;
      }
    }

    public string DocumentationDir
    {
      get
      {
        string productPath = InstallDir;
        if( string.IsNullOrEmpty( productPath ) == true )
          return null;

        // The trailing separator makes the result name a folder.
        return Path.Combine( productPath, "Documentation\\" );
      }
    }

    public bool NewVersionAvailableForDownload
    {
      get
      {
        Version onlineVer = OnlineVersion;
        if( onlineVer == null )
          return false;

        Version installedVer = new Version( ProductVersion );
        return( onlineVer > installedVer );
      }
    }

    public Version OnlineVersion
    {
      get
      {
        if( m_onlineVersion == null )
        {
          try
          {
            // FindResource throws when the key is missing, and the catch yields null. The null
            // test covers a resource that exists but is not an XmlDataProvider.
            MainWindow window = (MainWindow)Application.Current.MainWindow;
            XmlDataProvider newsFeed = window.FindResource( "newsFeed" ) as XmlDataProvider;
            if( newsFeed == null )
            {
              m_onlineVersion = null;
              return null;
            }

            // The xp prefix must be mapped before the XPath can match the namespaced latestVersion
            // element.
            XmlNamespaceManager xpNsMgr = new XmlNamespaceManager( newsFeed.Document.NameTable );
            xpNsMgr.AddNamespace( "xp", "http://xceed.com/xceedproduct-1.0.dtd" );

            XmlNode versionNode = newsFeed.Document.SelectSingleNode( "//rss/channel/xp:latestVersion/text()", xpNsMgr );
            // A missing node or malformed text throws here, and the catch leaves the cache null.
            m_onlineVersion = new Version( versionNode.Value.ToString() );
          }
          catch
          {
            m_onlineVersion = null;
          }
        }

        return m_onlineVersion;
      }
    }

    public void UpdateLicenseInformation()
    {
      // Only raises notifications; bindings then re-read OnlineVersion, which returns the cached
      // value if one was already found.
      NotifyPropertyChanged( "OnlineVersion" );
      NotifyPropertyChanged( "NewVersionAvailableForDownload" );
    }

    public ProductSessionData Session
    {
      get
      {
        return m_session;
      }
    }

    public bool HasError
    {
      get
      {
        return m_hasError;
      }
    }

    public string Error
    {
      get
      {
        return m_errorMessage;
      }
    }
    #endregion // Properties

    #region Methods for the View

    internal void FetchLicenses( ProductSessionData session )
    {
      m_session = session;
      RegistryKey LicensingKey = null;

      // Cleared before reading, so a failed fetch leaves only the keys added before the exception.
      m_xcdLicenses.Clear();
      try
      {
        // Use the ProductCode for each of the available licenses in the installation
        Type licenseTypes = ProductSessionData.DefaultSessionData.XceedLicenseType;
        // Calls the static GetAllowedVersions of the default session's license type by reflection,
        // with no arguments. The license type is taken from the default session, not from the
        // session passed in.
        XceedLicense.ProductVersion[] versions = (XceedLicense.ProductVersion[])licenseTypes.GetMethod( "GetAllowedVersions" ).Invoke( null, null );

        foreach( XceedLicense.ProductVersion allowedVersion in versions )
        {
          string productCode = XceedLicenseManager.GetProductCodeName( allowedVersion.Product );
          // Product codes without a licenses subkey are skipped.
          LicensingKey = Registry.ClassesRoot.OpenSubKey( @"Licenses\4507C5F2-9077-40DE-A621-64EC59BF6829\" + productCode );
          if( LicensingKey == null )
            continue;

          string[] licenseNames = LicensingKey.GetValueNames();
          int count = licenseNames.Length;
          for (int i = 0; i < count; ++i)
          {
            string name = licenseNames[i];
            string key = LicensingKey.GetValue( name ) as string;
            // Values that are empty or not strings are skipped. Identical keys stored under
            // several names or products are added once each.
            if( string.IsNullOrEmpty( key ) == true )
              continue;

            LicenseInspector xceedLicense = new LicenseInspector( m_session, key );
            m_xcdLicenses.Add( xceedLicense );
          }
        }

        // Ranking runs only on success, so a failed fetch raises no property notifications.
        SetLatestLicenses();
      }
      catch( Exception except )
      {
        // Marks the inspector as failed, which makes the license properties return null from now
        // on.
        SetError( except.Message );
      }
      finally
      {
        if( LicensingKey != null )
          LicensingKey.Close();
      }
    }

    #endregion // Methods for the View

    #region PropertyChanged Event Handling

    public event PropertyChangedEventHandler PropertyChanged;
    // Create the OnPropertyChanged method to raise the event
    private void NotifyPropertyChanged( string propertyName )
    {
      // The null check covers the case where no view has subscribed yet.
      if( PropertyChanged != null )
      {
        PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
      }
    }

    #endregion PropertyChanged Event Handling

    #region Private Methods

    private void SetLatestLicenses()
    {
      m_latestTrialLicense = null;
      m_latestRegisteredLicense = null;
      m_proposedProLicense = null;
      m_proposedStandardLicense = null;
      // "3.0" parses to 3.0 under the invariant culture. Proposals require LicenseVersion to equal
      // it exactly.
      double ProductVersionDouble = Convert.ToDouble(ProductBaseVersion, CultureInfo.InvariantCulture);

      foreach (LicenseInspector XceedLicense in m_xcdLicenses)
      {
        if( XceedLicense.IsTrial == true )
        {
          if( m_latestTrialLicense == null )
            m_latestTrialLicense = XceedLicense;
          else
          {
            // A strictly higher version is needed to replace the current pick, so on a tie the
            // first key enumerated stays.
            if(  m_latestTrialLicense.LicenseVersion < XceedLicense.LicenseVersion )
              m_latestTrialLicense = XceedLicense;
          }

          if( XceedLicense.LicenseVersion != ProductVersionDouble )
            continue;

          switch( XceedLicense.LicenseType )
          {
            case LicenseType.Professional:
              // A trial Pro fills the slot only if it is empty. It never displaces a registered
              // Pro or an earlier trial.
              if( m_proposedProLicense != null )
                continue;
              m_proposedProLicense = XceedLicense;
              break;

            case LicenseType.Standard:
              // A trial Standard is dropped when a Standard is already proposed or a registered
              // Pro exists.
              if( ( m_proposedStandardLicense != null )
               || ( ( m_proposedProLicense != null ) && ( m_proposedProLicense.IsTrial == false ) ) )
                continue;
              m_proposedStandardLicense = XceedLicense;
              break;
          }
        }
        else
        {
          if( m_latestRegisteredLicense == null )
            m_latestRegisteredLicense = XceedLicense;
          else
          {
            if( m_latestRegisteredLicense.LicenseVersion < XceedLicense.LicenseVersion )
              m_latestRegisteredLicense = XceedLicense;
          }

          if( XceedLicense.LicenseVersion == ProductVersionDouble )
          {
            switch (XceedLicense.LicenseType)
            {
              case LicenseType.Professional:
                // A registered Pro always wins and clears the Standard proposal. With keys [trial
                // Pro 3.0, registered Standard 3.0, trial Standard 3.0], the result is Pro =
                // trial, Standard = registered, and LicenseLink = ProTrialKey.
                m_proposedProLicense = XceedLicense;
                m_proposedStandardLicense = null;
                break;

              case LicenseType.Standard:
                // A registered Standard replaces a trial Standard, but only while no registered
                // Pro is proposed. Registered keys therefore win regardless of enumeration order.
                if( ( m_proposedProLicense == null ) 
                 || ( ( m_proposedProLicense != null ) && ( m_proposedProLicense.IsTrial == true ) ) )
                  m_proposedStandardLicense = XceedLicense;
                break;
            }
          }
        }
      }

      // We need to let the View know that these have changed...
      NotifyPropertyChanged( "BestKey" );
      NotifyPropertyChanged( "LatestRegisteredLicense" );
      NotifyPropertyChanged( "LatestTrialLicense" );
      NotifyPropertyChanged( "ProposedProLicense" );
      NotifyPropertyChanged( "ProposedStandardLicense" );
      // LicenseLink and BestKey have no fields of their own, so they are announced here as well,
      // letting bindings recompute them.
      NotifyPropertyChanged( "LicenseLink" );
    }

    private void SetError( string message )
    {
      // The message is exposed through Error for the view.
      m_hasError = true;
      m_errorMessage = message;
    }

    #endregion // Private Methods
  };
}
