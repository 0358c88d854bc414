using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.Ftp.Tests
{
  /// <summary>
  /// The servers of servers.sh (started here when they are not running) and the licence state the
  /// tests begin behind.
  /// </summary>
  internal static class FtpTestServer
  {
    public const string Host = "127.0.0.1";
    public const int Port = 2121;
    public const int SecondPort = 2122;
    public const int ImplicitPort = 2990;
    public const int ProxyPort = 8888;
    public const string User = "ftptest";
    public const string Password = "ftptest-pw";

    public static readonly string Root = Environment.GetEnvironmentVariable( "XCEED_FTP_TEST_ROOT" ) ?? "/tmp/xceed-ftp-servers";

    /// <summary>
    /// Server folder of server A (and of the implicit FTPS server).
    /// </summary>
    public static string FolderA
    {
      get
      {
        return Path.Combine( Root, "a" );
      }
    }

    public static string FolderB
    {
      get
      {
        return Path.Combine( Root, "b" );
      }
    }

    /// <summary>
    /// Starts the servers if needed and makes the engine's licence check pass at design time (no
    /// feature allowed).
    /// </summary>
    public static void EnsureStarted()
    {
      lock( s_lock )
      {
        if( !s_started )
        {
          if( !IsListening( Port ) || !IsListening( SecondPort ) || !IsListening( ImplicitPort ) || !IsListening( ProxyPort ) )
          {
            // CodeBase, not Location: the test runner may run a shadow copy of the assembly.
            string script = Path.Combine( Path.GetDirectoryName( new Uri( typeof( FtpTestServer ).Assembly.CodeBase ).LocalPath ), "servers.sh" );
            ProcessStartInfo info = new ProcessStartInfo( "/bin/sh", "\"" + script + "\"" );
            info.UseShellExecute = false;

            using( Process process = Process.Start( info ) )
            {
              process.WaitForExit( 300000 );
            }
          }

          s_started = true;
        }

        Xceed.Tests.DesignTimeLicence.Enter();
      }
    }

    /// <summary>
    /// Registers, through internal access and reflection, a licence of the product (v7.1) in the
    /// Licenser's private list (built through the licence class's private constructor), so that
    /// feature checks (SSL, FileSystem, ModeZ, Async, Proxies, QuickFtp) pass.
    /// </summary>
    public static void RegisterFeatureLicense()
    {
      lock( s_lock )
      {
        ArrayList list = ( ArrayList )typeof( Licenser ).GetField( "LicenseList", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null );

        if( list.Count > 0 )
          return;

        Type licenseType = typeof( Licenser ).Assembly.GetType( "Xceed.Ftp.FtpLicense" );
        object license = Activator.CreateInstance( licenseType, true );
        Type baseType = licenseType.BaseType;
        Type productType = baseType.Assembly.GetType( "Xceed.Utils.Licensing.LicenseProduct" );
        Type versionType = baseType.GetNestedType( "VersionNumber", BindingFlags.NonPublic | BindingFlags.Public );

        baseType.GetField( "m_product", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( license, Enum.Parse( productType, "XceedFtpNET" ) );
        baseType.GetField( "m_version", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( license, Activator.CreateInstance( versionType, 7, 1 ) );
        baseType.GetField( "m_licenseKey", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( license, "test-only licence" );

        list.Add( license );

        // MODE Z runs the compression engine, whose own Licenser requires a licence: one is
        // registered there the same way.
        Type compressionLicenser = Type.GetType( "Xceed.Compression.Licenser, Xceed.Compression", true );
        Type compressionLicenseType = compressionLicenser.Assembly.GetType( "Xceed.Compression.CompressionLicense", true );
        Type compressionBase = compressionLicenseType.BaseType;
        object compressionLicense = Activator.CreateInstance( compressionLicenseType, true );
        compressionBase.GetField( "m_product", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( compressionLicense, Enum.Parse( compressionBase.Assembly.GetType( "Xceed.Utils.Licensing.LicenseProduct" ), "XceedFtpNET" ) );
        compressionBase.GetField( "m_version", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( compressionLicense, Activator.CreateInstance( compressionBase.GetNestedType( "VersionNumber", BindingFlags.NonPublic | BindingFlags.Public ), 7, 1 ) );
        compressionBase.GetField( "m_licenseKey", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( compressionLicense, "test-only licence" );
        IList compressionList = ( IList )compressionLicenser.GetField( "LicenseList", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null );

        lock( compressionList.SyncRoot )
        {
          if( compressionList.Count == 0 )
            compressionList.Add( compressionLicense );
        }
      }
    }

    /// <summary>
    /// Removes the licence registered by RegisterFeatureLicense.
    /// </summary>
    public static void ClearFeatureLicense()
    {
      lock( s_lock )
      {
        ArrayList list = ( ArrayList )typeof( Licenser ).GetField( "LicenseList", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null );
        list.Clear();
      }
    }

    /// <summary>
    /// A new connected and logged-in client on server A, in the given folder (created empty when
    /// missing).
    /// </summary>
    public static FtpClient Connect( string folder )
    {
      EnsureStarted();

      if( ( folder != null ) && !Directory.Exists( Path.Combine( FolderA, folder ) ) )
        CreateServerFolder( FolderA, folder );

      FtpClient client = new FtpClient();
      client.Timeout = 20;
      client.Connect( Host, Port );
      client.Login( User, Password );

      if( folder != null )
        client.ChangeCurrentFolder( "/" + folder );

      return client;
    }

    /// <summary>
    /// An empty folder of the server, created on disk (writable by the server's user).
    /// </summary>
    public static string CreateServerFolder( string serverRoot, string folder )
    {
      string path = Path.Combine( serverRoot, folder );

      if( Directory.Exists( path ) )
        Directory.Delete( path, true );

      Directory.CreateDirectory( path );
      Chmod( path );
      return path;
    }

    public static void Chmod( string path )
    {
      using( Process process = Process.Start( new ProcessStartInfo( "chmod", "-R 777 \"" + path + "\"" ) { UseShellExecute = false } ) )
      {
        process.WaitForExit();
      }
    }

    public static string CreateTempFolder()
    {
      string path = Path.Combine( Path.GetTempPath(), "xceed-ftp-tests-" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( path );
      return path;
    }

    private static bool IsListening( int port )
    {
      try
      {
        using( TcpClient client = new TcpClient() )
        {
          client.Connect( Host, port );
          return true;
        }
      }
      catch( SocketException )
      {
        return false;
      }
    }

    private static object s_lock = new object();
    private static bool s_started;
  }
}
