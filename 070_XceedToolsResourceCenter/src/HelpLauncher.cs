/*
 * Opens help topics keyed by an enum, trying a locally installed help viewer first and the online
 * documentation second. The static constructor decides once whether local help is usable and
 * caches the answer in s_helpLocallyAccessible. LaunchHelp looks the key up in the session's topic
 * map, which it reads through the main window. It passes the resulting HelpTopicLocation to
 * LaunchLocalHelp, then to LaunchOnlineHelp if the local attempt returns false. Both launchers
 * catch exceptions and report success as a bool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Xceed.Tools.ResourceCenter
{
  internal static class HelpLauncher
  {
    public static ProductSessionData Session
    {
      get
      {
        return ( Application.Current.MainWindow as MainWindow ).LicenseInformation.Session;
      }
    }

    /// <summary>
    /// Runs once before the class is first used, and the flag is set nowhere else. Help installed
    /// after that point goes unseen until the process restarts.
    /// </summary>
    static HelpLauncher()
    {
      CheckLocalHelpAccessibility();
    }

    static void CheckLocalHelpAccessibility()
    {
      try
      {
        string localHelpDir = MainWindow.LicenseInformationStatic.DocumentationDir;

        if( string.IsNullOrEmpty( localHelpDir ) )
        {
          s_helpLocallyAccessible = false;
          return;
        }

        localHelpDir = Path.Combine( localHelpDir, HelpLauncher.Session.MainHelpFile );

        // Local help needs the main help file on disk plus either the version 1 manager at its
        // fixed path or a version 2 viewer. Any exception in the probe, including one thrown while
        // reading the session, marks local help unavailable.
        s_helpLocallyAccessible = File.Exists( localHelpDir )
          && ( File.Exists( HelpViewerPathV1 ) || GetLocalHelpViewerPathV2() != "" );
      }
      catch( Exception )
      {
        s_helpLocallyAccessible = false;
        return;
      }
    }

    public static void LaunchHelp( Enum helpTopic )
    {
      HelpTopicLocation location;
      bool locationExists = HelpLauncher.Session.HelpTopicLocations.TryGetValue( helpTopic, out location );

      // A key with no entry in the map opens nothing, locally or online.
      if( !locationExists )
        return;

      // A help topic may not be accessible locally. We must fallback to the online help in this case.
      if( !LaunchLocalHelp( location ) )
        LaunchOnlineHelp( location );
    }

    static bool LaunchLocalHelp( HelpTopicLocation location )
    {
      if( !s_helpLocallyAccessible )
        return false;

      try
      {

        string helpViewerPath = GetLocalHelpViewerPathV2();

        if( helpViewerPath != "" )
        {

          ProcessStartInfo psi = new ProcessStartInfo();
          psi.FileName = helpViewerPath;

          // Paths in the v2.2 and v2.1 folders get their own catalog and launching-application
          // arguments. Anything else, in practice a v2.0 path, gets the oldest set.
          if( helpViewerPath.Contains( "v2.2" ) )
          {
            psi.Arguments = "/catalogName VisualStudio14 " +
              "/launchingApp Microsoft,VisualStudio,14.0 " +
              "/locale en-US " +
              "/helpquery \"method=page&id=" + location.LocalHelpTopicName + "&topicversion=0&topiclocale=EN-US\"";
          }
          else if( helpViewerPath.Contains( "v2.1" ) )
          {
            psi.Arguments = "/catalogName VisualStudio12 " +
              "/launchingApp Microsoft,VisualStudio,12.0 " +
              "/locale en-US " +
              "/helpquery \"method=page&id=" + location.LocalHelpTopicName + "&topicversion=0&topiclocale=EN-US\"";
          }
          else
          {
            psi.Arguments = "/catalogName VisualStudio11 " +
              "/launchingApp Microsoft,VisualStudio,11.0 " +
              "/locale en-US " +
              "/helpquery \"method=page&id=" + location.LocalHelpTopicName + "&topicversion=0&topiclocale=EN-US\"";
          }

          Process.Start( psi );
        }
        else
        {
          // Without a version 2 viewer, the topic is opened by giving an ms-xhelp URI as the file
          // name. Disposing the Process object does not end the launched program.
          using( Process p = new Process() ) //new Process contains a ProcessStartInfo
          {
            p.StartInfo.FileName =
              "ms-xhelp:///?method=page&id="
              + location.LocalHelpTopicName
              + "&topicversion=0&topiclocale=EN-US&SQM=1&product=VS&productVersion=100&locale=EN-US";
            p.Start();
          }
        }
      }
      catch
      {
        return false;
      }
      return true;
    }

    static bool LaunchOnlineHelp( HelpTopicLocation location )
    {
      try
      {
        // The page suffix is appended directly to the base URL, so it must already carry any
        // separator the base lacks.
        if( string.IsNullOrEmpty( location.OnlineHelpPage ) )
          Process.Start( HelpLauncher.Session.DocumentationUrl );
        else
          Process.Start( HelpLauncher.Session.DocumentationUrl + location.OnlineHelpPage );
      }
      catch
      {
        return false;
      }
      return true;
    }

    static string GetLocalHelpViewerPathV2()
    {
      // Ordered newest version first, and within a version the 64-bit Program Files folder before
      // the x86 one. The first existing file wins, and an empty string means none was found.
      string[] helpPaths = {
        @"C:\Program Files\Microsoft Help Viewer\v2.2\HlpViewer.exe",
        @"C:\Program Files (x86)\Microsoft Help Viewer\v2.2\HlpViewer.exe",
        @"C:\Program Files\Microsoft Help Viewer\v2.1\HlpViewer.exe",
        @"C:\Program Files (x86)\Microsoft Help Viewer\v2.1\HlpViewer.exe",
        @"C:\Program Files\Microsoft Help Viewer\v2.0\HlpViewer.exe",
        @"C:\Program Files (x86)\Microsoft Help Viewer\v2.0\HlpViewer.exe"
      };

      for( int i = 0; i < 6; i++ )
      {
        if( File.Exists( helpPaths[ i ] ) )
        {
          return helpPaths[ i ];
        }
      }

      return "";
    }

    /// <summary>
    /// Immutable pair of a local help topic id and the suffix appended to the online documentation
    /// URL.
    /// </summary>
    internal class HelpTopicLocation
    {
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

      string m_localHelpTopicName;
      string m_onlineHelpPage;
    }

    const string HelpViewerPathV1 = @"C:\Program Files\Microsoft Help Viewer\v1.0\HelpLibManager.exe";

    static bool s_helpLocallyAccessible;
  }
}
