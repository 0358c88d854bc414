/*
 * Base holder for one product's fixed settings: names, registry key, license class, help file,
 * topic map and web addresses. Subclasses assign the internal fields in their constructors and
 * implement key classification. The public properties only return those fields, so any field a
 * subclass leaves unset reads as null. One static DefaultSessionData instance is created when the
 * class is first used.
 */
using System;
using System.Collections.Generic;
using Xceed.Utils.Licensing;

namespace Xceed.Tools.ResourceCenter
{
  public abstract class ProductSessionData
  {
    #region Protected Constructor
    protected ProductSessionData()
    {
    }
    #endregion

    #region Internal thread safe constant properties

    /// <summary>
    /// Keys are HelpTopic values; HelpLauncher looks up topics in this map.
    /// </summary>
    internal Dictionary<Enum, HelpLauncher.HelpTopicLocation> HelpTopicLocations
    {
      get { return m_helpTopicLocations; }
    }
    /// <summary>
    /// This initializer runs before any subclass constructor, so DGPSessionData can append its
    /// fragment to the address.
    /// </summary>
    internal string m_xceedLatestDownloadUrl = @"https://vendor.example/datagrid-for-wpf/";

    #endregion

    #region Public constant properties

    public string LatestDownloadUrl
    {
      get { return m_xceedLatestDownloadUrl; }
    }

    public string MainHelpFile
    {
      get { return m_mainHelpFile; }
    }

    public string MsHelpUrl
    {
      get { return m_msHelpUrl; }
    }

    public string DocumentationUrl
    {
      get { return m_xceedProductDocUrl; }
    }

    #endregion

    #region Custom properties

    public Type XceedLicenseType
    {
      get { return m_licenseType; }
    }

    internal LicenseProduct Product
    {
      get { return m_product; }
    }

    public string ProductId
    {
      get { return m_productId; }
    }

    public string ProductRegistryLocation
    {
      get { return m_productRegistryLocation; }
    }

    public string ProductName
    {
      get { return m_productName; }
    }

    public string ProductForumUrl
    {
      get
      {
        return m_xceedProductForumUrl;
      }
    }

    public string WhatsNewUrl
    {
      get { return m_xceedProductWhatsNewUrl; }
    }

    public string FeatureListUrl
    {
      get { return m_xceedProductFeatureListUrl; }
    }

    public string PurchasingUrl
    {
      get { return m_xceedProductPurchasingUrl; }
    }

    public string DemoUrl
    {
      get { return m_xceedProductDemoUrl; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Implementations must handle keys of any length, because LicenseInspector passes the analysed
    /// key text unchanged.
    /// </summary>
    public abstract LicenseType GetLicenseType( string licenseKey );

    #endregion

    #region Fields

    internal string m_productRegistryLocation;

    internal string m_productName;
    internal LicenseProduct m_product;
    internal string m_productId;
    internal Type m_licenseType;

    // Help
    internal string m_mainHelpFile;
    internal string m_msHelpUrl;
    internal string m_xceedProductDocUrl;
    internal Dictionary<Enum, HelpLauncher.HelpTopicLocation> m_helpTopicLocations;
    internal string m_xceedProductForumUrl;
    internal string m_xceedProductWhatsNewUrl;
    internal string m_xceedProductFeatureListUrl;
    internal string m_xceedProductPurchasingUrl;
    internal string m_xceedProductDemoUrl;

    #endregion

    #region Singleton session management code

    /// <summary>
    /// The static initializer builds a DefaultSessionData, which runs the full DGPSessionData
    /// constructor.
    /// </summary>
    internal static DefaultSessionData DefaultSessionData = new DefaultSessionData();

    #endregion
  }
}
