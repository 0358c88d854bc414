using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Xceed.SSH.Client;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.SSH.Client.Tests
{
  /// <summary>
  /// The servers of tests/Xceed.SSH.Tests/servers.sh (started here when they are not running): the sshd,
  /// its copy with a banner, the SOCKS5 and SOCKS4 proxies; the FTP tests' user, whose home is the SFTP
  /// folder. The tests of Xceed.SSH.Tests and Xceed.SSH.Client.Tests share it.
  /// </summary>
  internal static class SshTestServer
  {
    public const string Host = "127.0.0.1";
    public const int Port = 2223;
    public const int BannerPort = 2225;
    public const int ProxyPort = 1080;
    public const int Socks4ProxyPort = 1081;
    public const string User = "ftptest";
    public const string Password = "ftptest-pw";
    public const string ProxyUser = "sshproxy";
    public const string ProxyPassword = "sshproxy-pw";
    public const string KeyPassphrase = "xceed-key-pw";

    /// <summary>The servers' folder: host key, user keys (PuTTY files too), logs.</summary>
    public static readonly string Root = Environment.GetEnvironmentVariable( "XCEED_SSH_TEST_ROOT" ) ?? "/tmp/xceed-ssh-servers";

    public static readonly string Home = Path.Combine( Environment.GetEnvironmentVariable( "XCEED_FTP_TEST_ROOT" ) ?? "/tmp/xceed-ftp-servers", "a" );

    private static readonly object s_lock = new object();
    private static bool s_started;

    /// <summary>
    /// Starts the servers if needed and makes the client's licence check pass at design time.
    /// </summary>
    public static void EnsureStarted()
    {
      lock( s_lock )
      {
        if( !s_started )
        {
          if( !IsListening( Port ) || !IsListening( BannerPort ) || !IsListening( ProxyPort ) || !IsListening( Socks4ProxyPort ) )
            RunScript( "servers.sh" );

          s_started = true;
        }

        Xceed.Tests.DesignTimeLicence.Enter();
      }
    }

    /// <summary>A client connected and authenticated by password.</summary>
    public static SSHClient Connect()
    {
      EnsureStarted();

      SSHClient client = new SSHClient();
      client.Connect( Host, Port );
      client.Authenticate( User, Password );
      return client;
    }

    /// <summary>An empty folder in the user's home (writable by the server's user); its SFTP path is returned.</summary>
    public static string CreateServerFolder( string name )
    {
      string path = Path.Combine( Home, name );

      if( Directory.Exists( path ) )
        Directory.Delete( path, true );

      Directory.CreateDirectory( path );
      Chmod( path );
      return path;
    }

    /// <summary>Lets the server's user write what the tests made on disk.</summary>
    public static void Chmod( string path )
    {
      Run( "chmod", "-R 777 \"" + path + "\"" );
    }

    public static string CreateTempFolder()
    {
      string path = Path.Combine( Path.GetTempPath(), "xceed-ssh-tests-" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( path );
      return path;
    }

    private static void RunScript( string name )
    {
      // CodeBase, not Location: the test runner may run a shadow copy of the assembly.
      string script = Path.Combine( Path.GetDirectoryName( new Uri( typeof( SshTestServer ).Assembly.CodeBase ).LocalPath ), name );
      Run( "/bin/sh", "\"" + script + "\"" );
    }

    private static void Run( string program, string arguments )
    {
      using( Process process = Process.Start( new ProcessStartInfo( program, arguments ) { UseShellExecute = false } ) )
      {
        process.WaitForExit( 300000 );
      }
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
  }
}
