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

    /// <summary>
    /// The PDF the CUPS "PDF" queue (cups-pdf, see printer.sh) writes for the next job.
    /// </summary>
    internal static string WaitForPrintedPdf( DateTime printedAfter )
    {
      string folder = "/var/spool/cups-pdf/" + System.Environment.UserName;
      DateTime limit = DateTime.Now.AddSeconds( 60 );

      while( DateTime.Now < limit )
      {
        if( Directory.Exists( folder ) )
        {
          foreach( string file in Directory.GetFiles( folder, "*.pdf" ) )
          {
            FileInfo info = new FileInfo( file );
            if( info.LastWriteTime >= printedAfter.AddSeconds( -1 ) && info.Length > 0 )
            {
              System.Threading.Thread.Sleep( 1000 );
              return file;
            }
          }
        }

        System.Threading.Thread.Sleep( 500 );
      }

      throw new TimeoutException( "No PDF came out of the CUPS PDF printer in " + folder + " (run printer.sh)." );
    }
  }
}
