using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

// The default extra headers and the licence list are static: the tests run one at a time.
[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.Zip.Tests
{
  /// <summary>
  /// Begins the tests behind the licence checks, from test code only. Zip's own feature checks pass
  /// while its licence list is empty; the compression engines it forwards to require a licence in
  /// Xceed.Compression's Licenser: this helper builds one through the licence class's private
  /// constructor, fills the base licence's private fields and adds it to the private LicenseList,
  /// by reflection.
  /// </summary>
  internal static class TestLicense
  {
    private static readonly object s_lock = new object();
    private static bool s_done;

    public static void Register()
    {
      lock( s_lock )
      {
        if( s_done )
          return;

        Assembly compression = typeof( Xceed.Compression.CompressionMethod ).Assembly;
        Register( compression.GetType( "Xceed.Compression.CompressionLicense", true ), compression.GetType( "Xceed.Compression.Licenser", true ) );
        s_done = true;
      }
    }

    private static void Register( Type licenseType, Type licenserType )
    {
      Assembly assembly = licenseType.Assembly;
      Type baseType = assembly.GetType( "Xceed.Utils.Licensing.XceedLicense", true );
      Type productType = assembly.GetType( "Xceed.Utils.Licensing.LicenseProduct", true );
      Type versionType = baseType.GetNestedType( "VersionNumber", BindingFlags.Public | BindingFlags.NonPublic );

      object license = Activator.CreateInstance( licenseType, true );
      baseType.GetField( "m_product", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( license, Enum.Parse( productType, "XceedZipNET" ) );
      baseType.GetField( "m_version", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( license, Activator.CreateInstance( versionType, 7, 2 ) );
      baseType.GetField( "m_licenseKey", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( license, "test" );

      IList list = ( IList )licenserType.GetField( "LicenseList", BindingFlags.Static | BindingFlags.NonPublic ).GetValue( null );

      lock( list.SyncRoot )
        list.Add( license );
    }
  }

  /// <summary>
  /// A temporary folder deleted at the end of the test.
  /// </summary>
  internal sealed class TempDir : IDisposable
  {
    public TempDir()
    {
      this.Path = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "ziptest-" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( this.Path );
    }

    public string Path { get; private set; }

    public string Combine( params string[] parts )
    {
      string path = this.Path;

      foreach( string part in parts )
        path = System.IO.Path.Combine( path, part );

      return path;
    }

    public string Write( string relativePath, string content )
    {
      string path = this.Combine( relativePath.Split( '/' ) );
      Directory.CreateDirectory( System.IO.Path.GetDirectoryName( path ) );
      File.WriteAllText( path, content );
      return path;
    }

    public void Dispose()
    {
      try
      {
        Directory.Delete( this.Path, true );
      }
      catch
      {
      }
    }
  }

  internal static class Tool
  {
    /// <summary>
    /// Runs a program, returns its exit code and output (stdout and stderr).
    /// </summary>
    public static int Run( string fileName, string arguments, string workingDirectory, string input, out string output )
    {
      ProcessStartInfo info = new ProcessStartInfo( fileName, arguments );
      info.UseShellExecute = false;
      info.RedirectStandardInput = true;
      info.RedirectStandardOutput = true;
      info.RedirectStandardError = true;

      if( workingDirectory != null )
        info.WorkingDirectory = workingDirectory;

      using( Process process = Process.Start( info ) )
      {
        System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();

        if( input != null )
          process.StandardInput.Write( input );

        process.StandardInput.Close();
        string stdout = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        output = stdout + error.Result;
        return process.ExitCode;
      }
    }

    public static string Run( string fileName, string arguments, string workingDirectory = null, string input = null )
    {
      string output;
      int code = Run( fileName, arguments, workingDirectory, input, out output );

      if( code != 0 )
        throw new InvalidOperationException( fileName + " " + arguments + " exited with " + code + ": " + output );

      return output;
    }

    public static string Quote( string path )
    {
      return "\"" + path + "\"";
    }
  }

  internal static class TestText
  {
    public static string Make( int size, int seed )
    {
      StringBuilder text = new StringBuilder();
      Random random = new Random( seed );
      string[] words = { "alpha", "beta", "gamma", "delta", "zip", "archive", "folder", "\n", "0123456789" };

      while( text.Length < size )
        text.Append( words[ random.Next( words.Length ) ] ).Append( ' ' );

      return text.ToString( 0, size );
    }
  }
}
