/*
 * Fills the shared session fields declared by ProductSessionData with the settings for the WPF
 * DataGrid product, and classifies a license key by its third character. The settings include a
 * map from each help topic to a local Help Viewer topic id and an online page name. HelpLauncher
 * reads this map and the documentation URL from the session held by the main window, so a topic
 * added here can be launched without other changes.
 */
using System;
using System.Collections.Generic;
using Xceed.Utils.Licensing;

namespace Xceed.Tools.ResourceCenter
{
  internal class DGPSessionData : ProductSessionData
  {
    public DGPSessionData()
    {
      // Resolves the DataGridLicense class compiled into this assembly. LicenseInspector later
      // creates its license objects from this type by reflection.
      m_licenseType = Type.GetType( "Xceed.Wpf.DataGrid.DataGridLicense" );

      m_productRegistryLocation = "SOFTWARE\\Xceed Software\\Xceed DataGrid for WPF\\";

      m_productName = "Xceed DataGrid for WPF";
      m_product = LicenseProduct.XceedDataGridProWPFNET;
      m_productId = "DGP";

      // Help
      m_mainHelpFile = "helpcontentsetup.msha";
      m_msHelpUrl = "ms-help://" + @"Xceed.Wpf.DataGrid";
      m_xceedProductDocUrl = @"http://doc.vendor.example/products/WpfDataGrid/";

      m_helpTopicLocations = new Dictionary<Enum, HelpLauncher.HelpTopicLocation>();
      // Appends a fragment to the base download address. The field initializer in
      // ProductSessionData runs before this constructor body, so that address is already set.
      m_xceedLatestDownloadUrl += "#LatestDataGridPackage";

      // Home has an empty online page name, so LaunchOnlineHelp opens the documentation root URL
      // on its own.
      m_helpTopicLocations.Add( HelpTopic.Home, new HelpLauncher.HelpTopicLocation( "{8F8C4327-6823-4C64-AB71-47C19F82094C}", string.Empty ) );
      m_helpTopicLocations.Add( HelpTopic.ProvidingData, new HelpLauncher.HelpTopicLocation( "{B898E018-3D7D-4A44-BBAF-476B9EA900AB}", @"Providing_Data.html" ) );
      m_helpTopicLocations.Add( HelpTopic.ObjectModelOverview, new HelpLauncher.HelpTopicLocation( "{FFD59319-E50F-4836-84C0-A7FA70F2075F}", @"Object_Model_Overview.html" ) );
      m_helpTopicLocations.Add( HelpTopic.InstallationInstructions, new HelpLauncher.HelpTopicLocation( "{1543A20D-7D8E-43A7-B028-1401A6896383}", @"Creating_your_first_DataGrid_Project.html" ) );
      m_helpTopicLocations.Add( HelpTopic.Licensing, new HelpLauncher.HelpTopicLocation( "{CD08A2A0-B64A-4436-AD1D-A360CA880A4B}", @"Licensing.html" ) );
      m_helpTopicLocations.Add( HelpTopic.Samples, new HelpLauncher.HelpTopicLocation( "{0C341284-D236-4C35-9127-DD74CB32265D}", @"Sample_applications.html" ) );
      m_helpTopicLocations.Add( HelpTopic.Editors, new HelpLauncher.HelpTopicLocation( "{3EBBB424-0329-4610-B2D8-B5382B2E838C}", @"Welcome_EditorsWPF.html" ) );
      m_helpTopicLocations.Add( HelpTopic.Views3D, new HelpLauncher.HelpTopicLocation( "{3147E2D2-BE5F-4393-A044-B13ACBCC5E8B}", @"Welcome_3DViews.html" ) );
    }

    public override LicenseType GetLicenseType( string licenseKey )
    {
      // Keys shorter than three characters have no type letter, so they are rejected before any
      // indexing.
      if( licenseKey.Length < 3 )
        return LicenseType.Invalid;

      // Example: a key whose third character is 'p' becomes 'P' after upper-casing and maps to
      // Professional. 'F' and 'S' both map to Standard.
      char productTypeChar = char.ToUpper( licenseKey[ 2 ] );
      switch( productTypeChar )
      {
        case 'F': return LicenseType.Standard;
        case 'S': return LicenseType.Standard;
        case 'P': return LicenseType.Professional;
        case 'V': return LicenseType.Other;
      }
      return LicenseType.Invalid;
    }
  }
}
