/*
 * Opens product help for a topic, preferring an installed Microsoft Help Viewer and falling back
 * to the online documentation. The static constructor checks once whether the local help file and
 * a viewer exist, and that result is kept for the rest of the run. Topic locations and URLs come
 * from the session of the application's main window, so LaunchHelp needs that window to be a
 * MainWindow.
 */
using System;
using System.IO;
using System.Windows;

namespace Xceed.Tools.ResourceCenter
{
  internal static class HelpLauncher
  {
    /// <summary>
    /// Pairs a Help Viewer topic id, used for local help, with a page name that is appended to the
    /// online documentation URL.
    /// </summary>
    internal class HelpTopicLocation
    {
      string m_onlineHelpPage;
      string m_localHelpTopicName;

      public HelpTopicLocation( string localHelpTopicName, string onlineHelpPage )
      {
        m_localHelpTopicName = localHelpTopicName;
        m_onlineHelpPage = onlineHelpPage;
      }
      public string LocalHelpTopicName
      {
        get
        {
          return m_localHelpTopicName;
        }
      }

      public string OnlineHelpPage
      {
        get
        {
          return m_onlineHelpPage;
        }
      }
    }

    /// <summary>
    /// Set only by the static constructor. When it is false, every request goes straight to online
    /// help.
    /// </summary>
    private static bool s_helpLocallyAccessible = false;

    public static ProductSessionData Session
    {
      get
      {
        return ( Application.Current.MainWindow as MainWindow ).LicenseInformation.Session;
      }
    }

    static HelpLauncher()
    {
      CheckLocalHelpAccessibility();
    }

    private static void CheckLocalHelpAccessibility()
    {
      try
      {
        // Finds the documentation folder through the static license information rather than
        // through the Session property. An empty folder means there is no local help.
        string documentationDir = MainWindow.LicenseInformationStatic.DocumentationDir;

        if( string.IsNullOrEmpty( documentationDir ) )
        {
          s_helpLocallyAccessible = false;
          return;
        }

        // From here on the variable holds the full path of the main help file, not a folder.
        documentationDir = System.IO.Path.Combine( documentationDir, Session.MainHelpFile );

        bool isHelpFileThere = File.Exists( documentationDir );
        // Local help needs the help file plus either the Help Viewer 1.0 library manager or any
        // 2.x viewer.
        bool isHelpLibbrary = File.Exists( @"C:\Program Files\Microsoft Help Viewer\v1.0\HelpLibManager.exe" )
                                  || ( !String.IsNullOrEmpty( GetLocalHelpViewerPathV2() ) );

        s_helpLocallyAccessible = isHelpFileThere && isHelpLibbrary;
      }
      catch( Exception )
      {
        // Any exception during the check, including a missing main window, disables local help
        // instead of breaking type initialization.
        s_helpLocallyAccessible = false;
      }
    }

    public static void LaunchHelp( Enum helpTopic )
    {
      HelpTopicLocation location;
      // Topics that the session does not map are ignored without any message.
      bool isValidHelpTopic = Session.HelpTopicLocations.TryGetValue( helpTopic, out location );
      if( !isValidHelpTopic )
        return;

      // Online help is tried only when local help is unavailable or throws on launch. The result
      // of the online attempt is discarded.
      if( !LaunchLocalHelp( location ) )
      {
        LaunchOnlineHelp( location );
      }
    }

    private static bool LaunchLocalHelp( HelpTopicLocation location )
    {
      if( !s_helpLocallyAccessible )
        return false;

      try
      {
        string helpViewerPath = GetLocalHelpViewerPathV2();
        // If a 2.x viewer exists, it is started directly with a catalog and a topic query.
        // Otherwise the ms-xhelp protocol handler opens the topic.
        if( helpViewerPath != "" )
        {
          System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
          psi.FileName = helpViewerPath;

          // The catalog is chosen from the path text: v2.2 gets VisualStudio14, v2.1 gets
          // VisualStudio12, and v2.0 falls through to VisualStudio11.
          if( helpViewerPath.Contains( "v2.2" ) )
          {
            psi.Arguments = @"/catalogName VisualStudio14 /launchingApp Microsoft,VisualStudio,14.0 /locale en-US " +
                 @"/helpquery ""method=page&id=" + location.LocalHelpTopicName + @"&topicversion=0&topiclocale=EN-US""";
          }
          else if( helpViewerPath.Contains( "v2.1" ) )
          {
            psi.Arguments = @"/catalogName VisualStudio12 /launchingApp Microsoft,VisualStudio,12.0 /locale en-US " +
                 @"/helpquery ""method=page&id=" + location.LocalHelpTopicName + @"&topicversion=0&topiclocale=EN-US""";
          }
          else
          {
            psi.Arguments = @"/catalogName VisualStudio11 /launchingApp Microsoft,VisualStudio,11.0 /locale en-US " +
                 @"/helpquery ""method=page&id=" + location.LocalHelpTopicName + @"&topicversion=0&topiclocale=EN-US""";
          }

          System.Diagnostics.Process.Start( psi );
        }
        else
        {
          System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo
          {
            FileName =
                 @"ms-xhelp:///?method=page&id=" + location.LocalHelpTopicName + @"&topicversion=0&topiclocale=EN-US"
                    + @"&SQM=1&product=VS&productVersion=100&locale=EN-US"
          } );
        }
      }
      catch
      {
        // A failed start returns false, so LaunchHelp falls back to the online page.
        return false;
      }

      return true;
    }

    private static bool LaunchOnlineHelp( HelpTopicLocation location )
    {

      try
      {
        // An empty page name, as for the Home topic, opens the documentation root.
        if( string.IsNullOrEmpty( location.OnlineHelpPage ) )
        {
          System.Diagnostics.Process.Start( Session.DocumentationUrl );
        }
        else
        {
          System.Diagnostics.Process.Start( Session.DocumentationUrl + location.OnlineHelpPage );
        }
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns the first 2.x viewer path that exists, or an empty string if none does. Paths are
    /// checked newest version first, and Program Files before Program Files (x86).
    /// </summary>
    private static string GetLocalHelpViewerPathV2()
    {
      string[] localHelpViewerPathsV2 = new string[]
      { 
        @"C:\Program Files\Microsoft Help Viewer\v2.2\HlpViewer.exe",
        @"C:\Program Files (x86)\Microsoft Help Viewer\v2.2\HlpViewer.exe",
        @"C:\Program Files\Microsoft Help Viewer\v2.1\HlpViewer.exe",
        @"C:\Program Files (x86)\Microsoft Help Viewer\v2.1\HlpViewer.exe",
        @"C:\Program Files\Microsoft Help Viewer\v2.0\HlpViewer.exe",
        @"C:\Program Files (x86)\Microsoft Help Viewer\v2.0\HlpViewer.exe" 
      };

      // The bound of 6 equals the array length, so adding a path also requires changing this
      // number.
      for( int i = 0; i < 6; ++i )
      {
        if( File.Exists( localHelpViewerPathsV2[ i ] ) )
          return localHelpViewerPathsV2[ i ];
      }

      return "";
    }

  }
}
