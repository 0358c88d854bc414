/*
 * Holds per-product settings: display name, registry path, help file and help addresses, a license
 * class, and a table from help-topic enum values to help locations. The abstract base exposes
 * internal fields through read-only properties, and derived constructors fill those fields.
 * License-key evaluation is left to GetLicenseType. XPTSessionData supplies one product's values
 * and reports every key as invalid. DefaultSessionData inherits it unchanged, and a single shared
 * instance of it is kept in a static field of the base class.
 */
using System;
using System.Collections.Generic;
using Xceed.Utils.Licensing;


namespace Xceed.Tools.ResourceCenter
{
    public abstract class ProductSessionData
    {
        public abstract LicenseType GetLicenseType( string licenseKey );

        /// <summary>
        /// Keyed by Enum so that values of any enum type can be keys. It stays null unless a
        /// derived constructor creates it.
        /// </summary>
        internal Dictionary<Enum, HelpLauncher.HelpTopicLocation> HelpTopicLocations
        {
            get
            {
                return m_helpTopicLocations;
            }
        }

        public string LatestDownloadUrl
        {
            get
            {
                return m_xceedLatestDownloadUrl;
            }
        }

        public string MainHelpFile
        {
            get
            {
                return m_mainHelpFile;
            }
        }

        public string MsHelpUrl
        {
            get
            {
                return m_msHelpUrl;
            }
        }

        public string DocumentationUrl
        {
            get
            {
                return m_xceedProductDocUrl;
            }
        }

        public Type XceedLicenseType
        {
            get
            {
                return m_licenseType;
            }
        }

        internal LicenseProduct Product
        {
            get
            {
                return m_product;
            }
        }

    

        public string ProductId
        {
            get
            {
                return m_productId;
            }
        }

        public string ProductRegistryLocation
        {
            get
            {
                return m_productRegistryLocation;
            }
        }

        public string ProductName
        {
            get
            {
                return m_productName;
            }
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
            get
            {
                return m_xceedProductWhatsNewUrl;
            }
        }

        public string FeatureListUrl
        {
            get
            {
                return m_xceedProductFeatureListUrl;
            }
        }

        public string PurchasingUrl
        {
            get
            {
                return m_xceedProductPurchasingUrl;
            }
        }

        public string DemoUrl
        {
            get
            {
                return m_xceedProductDemoUrl;
            }
        }

        /// <summary>
        /// Given a starting value here so that derived constructors, which run after field
        /// initializers, can append a fragment to it.
        /// </summary>
        internal string m_xceedLatestDownloadUrl = "https://vendor.example/datagrid-for-wpf/";
        internal string m_productRegistryLocation;
        internal string m_productName;
        internal LicenseProduct m_product;
        internal string m_productId;
        internal Type m_licenseType;
        internal string m_mainHelpFile;
        internal string m_msHelpUrl;
        internal string m_xceedProductDocUrl;
        internal string m_xceedProductForumUrl;
        internal string m_xceedProductWhatsNewUrl;
        internal string m_xceedProductFeatureListUrl;
        internal string m_xceedProductPurchasingUrl;
        internal string m_xceedProductDemoUrl;
        internal Dictionary<Enum, HelpLauncher.HelpTopicLocation> m_helpTopicLocations;


    
        /// <summary>
        /// Shared instance created through the static field initializer and reached through the
        /// base class.
        /// </summary>
        internal static DefaultSessionData DefaultSessionData = new DefaultSessionData();
    }

    internal class XPTSessionData : ProductSessionData
    {
        public XPTSessionData()
        {
            m_productName = "Xceed Professional Themes for WPF";
            // Type.GetType with a name that has no assembly qualifier resolves only from the
            // calling assembly or the core library, and yields null otherwise.
            m_licenseType = Type.GetType( "Xceed.Wpf.Themes.ThemesLicense" );
            m_productRegistryLocation = @"SOFTWARE\Xceed Software\Xceed Pro Themes for WPF\";
            m_product = LicenseProduct.XceedProThemesForWPF;
            m_productId = "XPT";
            m_mainHelpFile = "helpcontentsetup.msha";
            m_msHelpUrl = "ms-help://Xceed.Wpf.Themes";
            m_xceedProductDocUrl = "http://doc.vendor.example/products/Themes/";
            // Created before the topic entries below are added.
            m_helpTopicLocations = new Dictionary<Enum, HelpLauncher.HelpTopicLocation>();
            
			// Appends a fragment to the address set by the base field initializer.
			m_xceedLatestDownloadUrl += "#LatestThemesPackage";

            // Dictionary.Add throws on a duplicate key, so each topic must appear once. Each entry
            // pairs an identifier string with a page name, and the home entry's page name is
            // empty.
            this.m_helpTopicLocations.Add( HelpTopic.Home, new HelpLauncher.HelpTopicLocation( "{A88F8DE4-5C87-44AF-AE69-19ADAEAD7296}", "" ) );
            this.m_helpTopicLocations.Add( HelpTopic.Licensing, new HelpLauncher.HelpTopicLocation( "{B0893C8E-10D8-434E-87C5-C6902A78B9B9}", "Licensing.html" ) );
            this.m_helpTopicLocations.Add( HelpTopic.AddingThemes, new HelpLauncher.HelpTopicLocation( "{AD07BEDC-B723-4202-9223-CABE37508930}", "Adding_Xceeds_Themes_to_Your_Project.html" ) );
        }


        /// <summary>
        /// Every key, including null, is reported as Invalid.
        /// </summary>
        public override LicenseType GetLicenseType( string licenseKey )
        {
            return LicenseType.Invalid;
        }
    }


    /// <summary>
    /// Adds nothing to the base class; it exists as the type of the shared static instance.
    /// </summary>
    internal class DefaultSessionData : XPTSessionData
    {
        public DefaultSessionData() 
        {
        }
    }
}
