using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Xceed.Document.NET;

namespace Xceed.Document.NET.Tests
{
  /// <summary>
  /// Tests begin behind the licence check through the library's own internal Unlock (internal
  /// access is given to this test assembly only). Documents are read back with python-docx
  /// (Debian python3-docx) or by reading the package's XML parts.
  /// </summary>
  internal static class TestHelpers
  {
    internal static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

    internal static void Unlock()
    {
      Licenser.Unlock();
    }

    internal static string TempFile( string extension = ".docx" )
    {
      var folder = Path.Combine( Path.GetTempPath(), "doctests_" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( folder );
      return Path.Combine( folder, "document" + extension );
    }

    /// <summary>Runs a python3 script with python-docx's document of path as `doc`; returns its output.</summary>
    internal static string Docx( string path, string script )
    {
      var scriptFile = Path.Combine( Path.GetDirectoryName( path ), "check.py" );
      File.WriteAllText( scriptFile, "import sys, docx\ndoc = docx.Document(sys.argv[1])\n" + script );
      var info = new ProcessStartInfo( File.Exists( "/usr/bin/python3" ) ? "/usr/bin/python3" : "python3", "\"" + scriptFile + "\" \"" + path + "\"" )
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true
      };
      using( var process = Process.Start( info ) )
      {
        var output = process.StandardOutput.ReadToEnd();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if( process.ExitCode != 0 )
          throw new Exception( "python-docx failed: " + error );
        return output.Replace( "\r", "" ).Trim();
      }
    }

    /// <summary>A part of the saved package, such as word/comments.xml; null when absent.</summary>
    internal static XDocument Part( string path, string name )
    {
      using( var zip = ZipFile.OpenRead( path ) )
      {
        var entry = zip.Entries.FirstOrDefault( e => e.FullName == name );
        if( entry == null )
          return null;
        using( var stream = entry.Open() )
          return XDocument.Load( stream );
      }
    }
  }
}
