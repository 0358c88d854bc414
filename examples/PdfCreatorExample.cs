using System;
using System.ComponentModel;
using Xceed.Document.NET;
using Xceed.PDFCreator.NET;

namespace Examples
{
  /// <summary>
  /// Writes the docx example's report (a heading, a paragraph, a three-row table) and a paragraph with a bold run as PDF through DocPDF.
  ///   Examples.exe pdfcreator output.pdf [--license LICENSEKEY]
  /// </summary>
  public static class PdfCreatorExample
  {
    public static int Run( string[] args )
    {
      string output = null, key = null;
      for( int i = 0; i < args.Length; i++ )
      {
        if( args[ i ] == "--license" && i + 1 < args.Length )
          key = args[ ++i ];
        else if( output == null )
          output = args[ i ];
      }

      if( output == null )
      {
        Console.Error.WriteLine( "usage: Examples.exe pdfcreator <output.pdf> [--license LICENSEKEY]" );
        return 2;
      }

      try
      {
        if( key != null )
          Xceed.PDFCreator.NET.Licenser.LicenseKey = key;

        var document = DocPDF.Create( output );
        DocxExample.WriteReport( document );
        document.InsertParagraph( "Sales rose in the North, " ).Append( "held steady", new Formatting { Bold = true } ).Append( " in the South." );
        document.Save();
        Console.WriteLine( "Wrote " + output + ": " + document.Paragraphs.Count + " paragraphs, 1 table." );
        return 0;
      }
      catch( LicenseException exception )
      {
        Console.WriteLine( "Licence refused: " + exception.Message );
        return 1;
      }
    }
  }
}
