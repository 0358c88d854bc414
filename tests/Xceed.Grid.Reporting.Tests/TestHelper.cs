using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Xceed.Grid.Reporting.Tests
{
  /// <summary>
  /// Temp files, outside checkers (pdftotext, ImageMagick identify) and the Xceed.Pdf licence for
  /// PDF export, given from test code only: a PdfLicense made through its private constructor is
  /// set as Xceed.Pdf.Licenser's licence by reflection.
  /// </summary>
  internal static class TestHelper
  {
    internal static string TempFile( string name )
    {
      string folder = Path.Combine( Path.GetTempPath(), "XceedGridReportingTests", Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( folder );
      return Path.Combine( folder, name );
    }

    internal static void BeginBehindPdfLicenceCheck()
    {
      var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
      Type licenseType = typeof( Xceed.Pdf.Licenser ).Assembly.GetType( "Xceed.Pdf.PdfLicense", true );
      typeof( Xceed.Pdf.Licenser ).GetField( "_license", flags ).SetValue( null, Activator.CreateInstance( licenseType, true ) );
    }

    internal static string Run( string program, string arguments )
    {
      ProcessStartInfo info = new ProcessStartInfo( program, arguments );
      info.UseShellExecute = false;
      info.RedirectStandardOutput = true;
      info.RedirectStandardError = true;

      using( Process process = Process.Start( info ) )
      {
        string output = process.StandardOutput.ReadToEnd();
        string error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        Assert.True( process.ExitCode == 0, program + " " + arguments + " failed:\n" + error );
        return output;
      }
    }

    internal static string PdfText( string file )
    {
      return Run( "pdftotext", "-layout \"" + file + "\" -" );
    }
  }
}
