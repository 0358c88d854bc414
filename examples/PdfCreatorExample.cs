using System;
using System.ComponentModel;
using Xceed.Document.NET;
using Xceed.PDFCreator.NET;

namespace Examples
{
  /// <summary>
  /// Writes a PDF with a heading, two paragraphs and a three-row table through DocPDF.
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
        document.InsertParagraph( "Quarterly report" ).Heading( HeadingType.Heading1 );
        document.InsertParagraph( "Sales rose in the North, " ).Append( "held steady", new Formatting { Bold = true } ).Append( " in the South." );
        document.InsertParagraph( "Sales by region:" );
        var table = document.InsertTable( 3, 2 );
        string[,] cells = { { "Region", "Sales" }, { "North", "120" }, { "South", "95" } };
        for( int row = 0; row < 3; row++ )
          for( int column = 0; column < 2; column++ )
            table.Rows[ row ].Cells[ column ].Paragraphs[ 0 ].Append( cells[ row, column ] );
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
