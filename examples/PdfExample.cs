using System;
using System.ComponentModel;
using System.IO;

using Xceed.Drawing;
using Xceed.Pdf;
using Xceed.Pdf.Layout;
using Xceed.Pdf.Layout.Table;

namespace Examples
{
  /// <summary>
  /// pdf &lt;text file&gt; &lt;output.pdf&gt; [--license KEY]: writes a two-page PDF: the first
  /// page holds a title, the first half of the text, a table of the first lines (number, words,
  /// characters) and a picture; the second page the rest of the text.
  /// </summary>
  public static class PdfExample
  {
    public static int Run( string[] args )
    {
      string input = null;
      string output = null;
      string key = null;

      for( int i = 0; i < args.Length; i++ )
      {
        if( args[ i ] == "--license" && i + 1 < args.Length )
          key = args[ ++i ];
        else if( input == null )
          input = args[ i ];
        else if( output == null )
          output = args[ i ];
      }

      if( input == null || output == null )
      {
        Console.Error.WriteLine( "usage: Examples.exe pdf <text file> <output.pdf> [--license KEY]" );
        return 2;
      }

      try
      {
        if( key != null )
          Licenser.LicenseKey = key;

        Write( File.ReadAllLines( input ), output );
        Console.WriteLine( "Wrote " + output );
        return 0;
      }
      catch( LicenseException e )
      {
        Console.Error.WriteLine( "Licence refused: " + e.Message );
        return 1;
      }
    }

    public static void Write( string[] lines, string output )
    {
      Document document = new Document();

      document.Options = DocumentOption.Compress;
      document.Info.Title = "PDF example";
      document.Info.Creator = "Examples.exe pdf";

      Xceed.Drawing.Font titleFont = new Xceed.Drawing.Font( "DejaVu Sans", 18, FontStyle.Bold );
      Xceed.Drawing.Font bodyFont = new Xceed.Drawing.Font( "DejaVu Sans", 11 );
      Style bodyStyle = new Style( bodyFont, new SolidBrush( Color.Black ), null );
      int half = ( lines.Length + 1 ) / 2;

      // Page 1: title, first half of the text, a table and a picture.
      Page first = document.Pages.Add();
      Graphics g = first.Graphics;

      g.Font = titleFont;
      g.Brush = new SolidBrush( Color.Parse( 0, 51, 153 ) );
      g.DrawString( 50, 40, "PDF example" );

      float y = AddText( g, lines, 0, half, bodyStyle, 80 );

      Table table = new Table();
      table.Left = 50;
      table.Top = y + 10;
      table.Width = 400;
      table.Borders.Left = new Border( 1, Color.Black );
      table.Borders.Right = new Border( 1, Color.Black );
      table.Borders.Top = new Border( 1, Color.Black );
      table.Borders.Bottom = new Border( 1, Color.Black );
      AddRow( table, bodyStyle, "Line", "Words", "Characters" );
      for( int i = 0; i < Math.Min( 5, lines.Length ); i++ )
        AddRow( table, bodyStyle, ( i + 1 ).ToString(), lines[ i ].Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ).Length.ToString(), lines[ i ].Length.ToString() );
      table.Measure( g );
      table.Draw( g );

      using( Xceed.Drawing.Bitmap bitmap = new Xceed.Drawing.Bitmap( 120, 80 ) )
      {
        for( int py = 0; py < 80; py++ )
          for( int px = 0; px < 120; px++ )
            bitmap.SetPixel( px, py, Color.Parse( px * 2, py * 3, 160 ) );
        g.DrawImage( Xceed.Drawing.Image.FromBitmap( bitmap ), 50, table.Top + table.Height + 20, 120, 80 );
      }

      // Page 2: the rest of the text.
      Page second = document.Pages.Add();

      AddText( second.Graphics, lines, half, lines.Length, bodyStyle, 50 );
      document.Generate( output );
    }

    private static float AddText( Graphics g, string[] lines, int from, int to, Style style, float top )
    {
      Xceed.Pdf.Layout.Text.Text text = new Xceed.Pdf.Layout.Text.Text();

      text.Left = 50;
      text.Top = top;
      text.Width = 500;
      for( int i = from; i < to; i++ )
        text.AddContent( lines[ i ] + "\n", style );
      text.Measure( g );
      text.Draw( g );
      return text.Top + text.Height;
    }

    private static void AddRow( Table table, Style style, params string[] values )
    {
      Row row = table.AddRow();

      foreach( string value in values )
      {
        Cell cell = row.AddCell();

        cell.Width = 120;
        cell.WidthIsFixed = true;
        cell.Paddings.Left = 4;
        cell.Borders.Bottom = new Border( 0.5f, Color.Parse( 128, 128, 128 ) );
        cell.AddText().AddContent( value, style );
      }
    }
  }
}
