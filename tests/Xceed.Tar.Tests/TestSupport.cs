using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;

[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.Tar.Tests
{
  /// <summary>
  /// Begins a test behind Tar's licence check, from test code only: builds a TarLicense through its
  /// private constructor, fills the base licence's private fields and puts it in Licenser's private
  /// LicenseList (by reflection); Dispose takes it out again.
  /// </summary>
  internal sealed class TestLicense : IDisposable
  {
    public TestLicense()
      : this( "Xceed.Tar", "Xceed.Tar.TarLicense", 6, 7 )
    {
    }

    /// <summary>
    /// The same for another library (e.g. Xceed.Compression, which gzip data goes through).
    /// </summary>
    public TestLicense( string assemblyName, string licenseType, int major, int minor )
    {
      Assembly assembly = Assembly.Load( assemblyName );
      Type baseType = assembly.GetType( "Xceed.Utils.Licensing.XceedLicense", true );
      Type productType = assembly.GetType( "Xceed.Utils.Licensing.LicenseProduct", true );
      Type versionType = baseType.GetNestedType( "VersionNumber", BindingFlags.Public | BindingFlags.NonPublic );

      m_license = Activator.CreateInstance( assembly.GetType( licenseType, true ), true );
      baseType.GetField( "m_product", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( m_license, Enum.Parse( productType, "XceedZipNET" ) );
      baseType.GetField( "m_version", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( m_license, Activator.CreateInstance( versionType, major, minor ) );
      baseType.GetField( "m_licenseKey", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( m_license, "test" );

      m_list = ( IList )assembly.GetType( assemblyName + ".Licenser", true ).GetField( "LicenseList", BindingFlags.Static | BindingFlags.NonPublic ).GetValue( null );
      m_list.Add( m_license );
    }

    public void Dispose()
    {
      m_list.Remove( m_license );
    }

    private readonly object m_license;
    private readonly IList m_list;
  }

  internal sealed class TempDir : IDisposable
  {
    public TempDir()
    {
      this.Path = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "tartest-" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( this.Path );
    }

    public string Path { get; private set; }

    public string Combine( string relativePath )
    {
      return System.IO.Path.Combine( this.Path, relativePath );
    }

    public string Write( string relativePath, string content )
    {
      string path = this.Combine( relativePath );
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
    /// Runs Debian's tar (or another tool) in a folder; throws when it fails.
    /// </summary>
    public static string Run( string fileName, string arguments, string workingDirectory )
    {
      ProcessStartInfo info = new ProcessStartInfo( fileName, arguments );
      info.UseShellExecute = false;
      info.RedirectStandardOutput = true;
      info.RedirectStandardError = true;
      info.WorkingDirectory = workingDirectory;

      using( Process process = Process.Start( info ) )
      {
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();

        if( process.ExitCode != 0 )
          throw new InvalidOperationException( fileName + " " + arguments + " exited with " + process.ExitCode + ": " + output );

        return output;
      }
    }
  }
}
