using System;
using System.ComponentModel;
using System.IO;
using Xceed.Document.NET;

namespace Examples
{
  /// <summary>
  /// Writes a .docx with a heading, a paragraph and a two-column table; with --html, the HTML
  /// file's headings, paragraphs, lists and tables instead.
  ///   Examples.exe docx output.docx [--html input.html] [--key LICENSEKEY]
  /// </summary>
  public static class DocxExample
  {
    public static int Run( string[] args )
    {
      string output = null, key = null, html = null;
      for( int i = 0; i < args.Length; i++ )
      {
        if( args[ i ] == "--key" && i + 1 < args.Length )
          key = args[ ++i ];
        else if( args[ i ] == "--html" && i + 1 < args.Length )
          html = args[ ++i ];
        else if( output == null )
          output = args[ i ];
      }

      if( output == null )
      {
        Console.Error.WriteLine( "usage: Examples.exe docx <output.docx> [--html input.html] [--key LICENSEKEY]" );
        return 2;
      }

      try
      {
        if( key != null )
          Licenser.LicenseKey = key;

        var document = Document.Create( output );
        if( html != null )
        {
          var added = document.InsertHtml( File.ReadAllText( html ) );
          document.Save();
          Console.WriteLine( "Wrote " + output + ": " + added.Count + " elements from " + html + "." );
          return 0;
        }
        WriteReport( document );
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

    /// <summary>A heading, a paragraph and a three-row table of sales by region (pdfcreator writes it too).</summary>
    internal static void WriteReport( Document document )
    {
      document.InsertParagraph( "Quarterly report" ).Heading( HeadingType.Heading1 );
      document.InsertParagraph( "Sales by region:" );
      var table = document.InsertTable( 3, 2 );
      string[,] cells = { { "Region", "Sales" }, { "North", "120" }, { "South", "95" } };
      for( int row = 0; row < 3; row++ )
        for( int column = 0; column < 2; column++ )
          table.Rows[ row ].Cells[ column ].Paragraphs[ 0 ].Append( cells[ row, column ] );
    }
  }
}
