using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using Xceed.Workbooks.NET;

namespace Xceed.Workbooks.NET.Tests
{
  /// <summary>
  /// Tests begin behind the licence check through the library's own internal Unlock (internal
  /// access is given to this test assembly only).
  /// </summary>
  internal static class TestHelpers
  {
    internal static void Unlock()
    {
      Licenser.Unlock();
    }

    internal static string TempFile( string extension = ".xlsx" )
    {
      var folder = Path.Combine( Path.GetTempPath(), "wbtests_" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( folder );
      return Path.Combine( folder, "book" + extension );
    }

    /// <summary>
    /// Validates the file against the Office schemas with the Open XML SDK. The SDK wants the
    /// children of a font in one order where the spreadsheetML schema takes them in any order
    /// (xsd:choice), so that report is left out.
    /// </summary>
    internal static void AssertValidOpenXml( string path )
    {
      using( var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open( path, false ) )
      {
        var validator = new DocumentFormat.OpenXml.Validation.OpenXmlValidator( DocumentFormat.OpenXml.FileFormatVersions.Office2019 );
        var errors = validator.Validate( document )
          .Where( error => !( error.Path.XPath.EndsWith( "]/x:font[" + error.Path.XPath.Split( '[' ).Last() ) && error.Description.Contains( "unexpected child element" ) ) )
          .Select( error => error.Part.Uri + " " + error.Path.XPath + ": " + error.Description )
          .ToList();
        Assert.True( errors.Count == 0, string.Join( "\n", errors ) );
      }
    }

    /// <summary>
    /// The text of the first package part whose name starts with prefix; edit, when given, rewrites
    /// the part with what it returns.
    /// </summary>
    internal static string Part( string path, string prefix, Func<string, string> edit = null )
    {
      using( var zip = System.IO.Compression.ZipFile.Open( path, edit == null ? System.IO.Compression.ZipArchiveMode.Read : System.IO.Compression.ZipArchiveMode.Update ) )
      using( var stream = zip.Entries.First( entry => entry.FullName.StartsWith( prefix ) ).Open() )
      {
        var text = new StreamReader( stream ).ReadToEnd();
        if( edit == null )
          return text;
        stream.SetLength( 0 );
        using( var writer = new StreamWriter( stream ) )
          writer.Write( text = edit( text ) );
        return text;
      }
    }

    /// <summary>
    /// Runs a python3 script with openpyxl on path; returns its standard output.
    /// </summary>
    internal static string Openpyxl( string path, string script )
    {
      return Python( path, "wb = openpyxl.load_workbook(sys.argv[1])\n" + script );
    }

    /// <summary>
    /// Runs a python3 script (sys and openpyxl imported) with path as its argument.
    /// </summary>
    internal static string Python( string path, string script )
    {
      var scriptFile = Path.Combine( Path.GetDirectoryName( path ), "check.py" );
      File.WriteAllText( scriptFile, "import sys, openpyxl\n" + script );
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
          throw new Exception( "openpyxl failed: " + error );
        return output.Replace( "\r", "" ).Trim();
      }
    }
  }
}
