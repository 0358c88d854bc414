using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Xceed.Tests
{
  /// <summary>
  /// The CUPS "PDF" queue the printing tests print to (linked into the grid's and the grid samples' tests too).
  /// </summary>
  internal static class PrintQueue
  {
    /// <summary>
    /// The PDFs the CUPS "PDF" queue (cups-pdf, see tests/Xceed.Grid.Reporting.Tests/printer.sh) has written so far: taken before a job is sent.
    /// </summary>
    public static string[] PrintedPdfs()
    {
      string folder = "/var/spool/cups-pdf/" + System.Environment.UserName;
      return Directory.Exists( folder ) ? Directory.GetFiles( folder, "*.pdf" ) : new string[ 0 ];
    }

    /// <summary>
    /// The PDF the queue writes for a job sent after <paramref name="before"/> was taken: a new file, whole
    /// (its size no longer grows), that holds the given text; other tests and users print to the same queue.
    /// </summary>
    public static string WaitForPrintedPdf( string[] before, string holding )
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
