using System;
using System.Collections.Generic;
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
    /// The PDFs the CUPS "PDF" queue (cups-pdf, see printer.sh) has written so far: taken before a job is sent.
    /// </summary>
    internal static string[] PrintedPdfs()
    {
      string folder = "/var/spool/cups-pdf/" + System.Environment.UserName;
      return Directory.Exists( folder ) ? Directory.GetFiles( folder, "*.pdf" ) : new string[ 0 ];
    }

    /// <summary>
    /// The PDF the queue writes for a job sent after <paramref name="before"/> was taken: a new file, whole
    /// (its size no longer grows), that holds the given text; other tests and users print to the same queue.
    /// </summary>
    internal static string WaitForPrintedPdf( string[] before, string holding )
    {
      string folder = "/var/spool/cups-pdf/" + System.Environment.UserName;
      HashSet<string> others = new HashSet<string>( before );
      Dictionary<string, long> sizes = new Dictionary<string, long>();
      Dictionary<string, long> readAt = new Dictionary<string, long>();
      DateTime limit = DateTime.Now.AddSeconds( 60 );

      while( DateTime.Now < limit )
      {
        System.Threading.Thread.Sleep( 500 );

        foreach( string file in PrintedPdfs() )
        {
          long length = new FileInfo( file ).Length;
          long previous;
          bool growing = !sizes.TryGetValue( file, out previous ) || previous != length;
          sizes[ file ] = length;
          if( others.Contains( file ) || length == 0 || growing || ( readAt.TryGetValue( file, out previous ) && previous == length ) )
            continue;

          readAt[ file ] = length;

          ProcessStartInfo info = new ProcessStartInfo( "pdftotext", "-layout \"" + file + "\" -" );
          info.UseShellExecute = false;
          info.RedirectStandardOutput = true;
          info.RedirectStandardError = true;
          using( Process process = Process.Start( info ) )
          {
            string text = process.StandardOutput.ReadToEnd();
            process.StandardError.ReadToEnd();
            process.WaitForExit();
            if( process.ExitCode == 0 && text.Contains( holding ) )
              return file;
          }
        }
      }

      throw new TimeoutException( "No PDF holding \"" + holding + "\" came out of the CUPS PDF printer in " + folder + " (run printer.sh)." );
    }
  }
}
