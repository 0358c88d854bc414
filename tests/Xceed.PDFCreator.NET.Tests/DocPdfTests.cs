using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Xceed.PDFCreator.NET.Tests
{
  /// <summary>
  /// Tests begin behind the licence checks: PDFCreator's own Unlock (which unlocks Document.NET),
  /// and Xceed.Pdf's licence set from test code, as its own tests do.
  /// </summary>
  public class DocPdfTests
  {
    public DocPdfTests()
    {
      Licenser.Unlock();
      var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
      var pdfLicenser = typeof( Xceed.Pdf.Licenser );
      pdfLicenser.GetField( "_license", flags ).SetValue( null, Activator.CreateInstance( pdfLicenser.Assembly.GetType( "Xceed.Pdf.PdfLicense", true ), true ) );
    }

    private static string Run( string program, string arguments, out int exitCode )
    {
      var info = new ProcessStartInfo( program, arguments ) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
      using( var process = Process.Start( info ) )
      {
        var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        exitCode = process.ExitCode;
        return output;
      }
    }

    [Fact]
    public void ParagraphsAndTable_AreWrittenAsPdf()
    {
      var folder = Path.Combine( Path.GetTempPath(), "pdfcreatortests_" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( folder );
      var path = Path.Combine( folder, "report.pdf" );

      Assert.Equal( 0, Examples.PdfCreatorExample.Run( new[] { path } ) );

      int exitCode;
      var check = Run( "qpdf", "--check \"" + path + "\"", out exitCode );
      Assert.True( exitCode == 0 && !check.Contains( "WARNING" ), check );
      var text = Run( "pdftotext", "-layout \"" + path + "\" -", out exitCode );
      Assert.Equal( 0, exitCode );
      var lines = text.Split( new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries );
      Assert.Contains( "Quarterly report", lines[ 0 ] );
      Assert.Contains( "Sales rose in the North, held steady in the South.", text );
      Assert.Matches( @"Region\s+Sales", text );
      Assert.Matches( @"North\s+120", text );
      Assert.Matches( @"South\s+95", text );
      Assert.True( text.IndexOf( "Sales by region:" ) < text.IndexOf( "Region" ) );
    }

    [Fact]
    public void Copy_IsAPdfDocumentOfItsOwn()
    {
      var document = DocPDF.Create( Path.Combine( Path.GetTempPath(), "pdfcreatortests_copy.pdf" ) );
      document.InsertParagraph( "Original" );

      var copy = document.Copy();
      copy.InsertParagraph( "Only in the copy" );

      Assert.IsType<DocPDF>( copy );
      Assert.Single( document.Paragraphs );
      Assert.Equal( 2, copy.Paragraphs.Count );
    }

    [Fact]
    public void PdfLicenceRefused_LeavesNoFile()
    {
      typeof( Xceed.Pdf.Licenser ).GetField( "_license", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).SetValue( null, null );
      var path = Path.Combine( Path.GetTempPath(), "pdfcreatortests_" + Guid.NewGuid().ToString( "N" ) + ".pdf" );

      Assert.Equal( 1, Examples.PdfCreatorExample.Run( new[] { path } ) );
      Assert.False( File.Exists( path ) );
    }
  }
}
