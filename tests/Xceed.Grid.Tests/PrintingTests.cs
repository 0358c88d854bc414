using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Xceed.Grid;
using Xunit;

namespace Xceed.Grid.Tests
{
  /// <summary>
  /// Printing the grid: GridControl.Print sends it to the CUPS "PDF" printer (cups-pdf, set up by
  /// tests/Xceed.Grid.Reporting.Tests/printer.sh), whose PDF pdftotext reads back; the print
  /// preview builds one page per band of rows and columns.
  /// </summary>
  public class PrintingTests
  {
    [Fact]
    public void PrintsTheGridToThePdfPrinter()
    {
      using( GridForm form = new GridForm() )
      {
        GridControl grid = form.Grid;
        System.Data.DataTable table = GridForm.CreateProducts();
        // Other jobs may print on the same queue: this one's PDF is known by a name of its own, in digits
        // (letters such as "ff" print as one ligature, which the PDF's text no longer holds).
        string marker = "Printed" + new Random().Next( 10000000, 100000000 );
        table.Rows.Add( 7, marker, "Produce", 1234.5m );
        grid.DataSource = table;
        grid.FixedHeaderRows.Add( new ColumnManagerRow() );
        grid.Columns[ "ProductName" ].Width = 250;
        grid.ReportSettings.PrinterName = "PDF";
        grid.ReportSettings.Title = "Products";
        form.DoEvents();

        string[] before = Xceed.Tests.PrintQueue.PrintedPdfs();
        grid.Print();

        string text = Run( "pdftotext", "-layout \"" + Xceed.Tests.PrintQueue.WaitForPrintedPdf( before, marker ) + "\" -" );
        Assert.Contains( "ProductName", text );
        // The right-aligned numbers print whole, in their columns.
        Assert.Matches( @"\b7 +" + marker + @" +Produce +1234\.5\b", text );
        Assert.Contains( "Chang", text );
        Assert.Contains( "Uncle Bob's Organic Dried Pears", text );
        Assert.Contains( "Produce", text );
      }
    }

    /// <summary>
    /// Rows that do not fit go to the next page; columns that do not fit across print on further
    /// pages with the same rows; a page range previews only its pages, numbered as in the whole.
    /// </summary>
    [Fact]
    public void PreviewBuildsAPagePerBandOfRowsAndColumns()
    {
      using( GridForm form = new GridForm() )
      {
        GridControl grid = form.Grid;
        grid.DataSource = GridForm.CreateNumbers( 100, 3 );
        form.DoEvents();

        GridPrintDocument document = new GridPrintDocument( grid );
        PaperSize paper = document.DefaultPageSettings.PaperSize;
        Margins margins = document.DefaultPageSettings.Margins;
        int bodyHeight = paper.Height - margins.Top - margins.Bottom;

        foreach( Row row in grid.FixedHeaderRows )
        {
          if( row.Visible )
            bodyHeight -= row.Height + row.Borders.Top + row.Borders.Bottom;
        }

        Row dataRow = grid.DataRows[ 0 ];
        int rowsPerPage = bodyHeight / ( dataRow.Height + dataRow.Borders.Top + dataRow.Borders.Bottom );
        int rowPages = ( 100 + rowsPerPage - 1 ) / rowsPerPage;
        Assert.True( rowPages > 1 );

        Assert.Equal( rowPages, Preview( document, null ) );

        // Each column wider than half the page: one page per column for each band of rows.
        foreach( Column column in grid.Columns )
          column.Width = paper.Width / 2 + 10;

        Assert.Equal( rowPages * 3, Preview( document, null ) );

        List<int> numbers = new List<int>();
        document.PrinterSettings.PrintRange = PrintRange.SomePages;
        document.PrinterSettings.FromPage = 2;
        document.PrinterSettings.ToPage = 3;
        Assert.Equal( 2, Preview( document, numbers ) );
        Assert.Equal( new int[] { 1, 2, 3 }, numbers.ToArray() );
      }
    }

    private static int Preview( GridPrintDocument document, List<int> pageNumbers )
    {
      PreviewPrintController controller = new PreviewPrintController();
      document.PrintController = controller;
      QueryPrintPageEventHandler handler = delegate( object sender, QueryPrintPageEventArgs e ) { pageNumbers.Add( e.PageNumber ); };

      if( pageNumbers != null )
        document.QueryPrintPage += handler;

      document.Print();
      document.QueryPrintPage -= handler;
      return controller.GetPreviewPageInfo().Length;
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
  }
}
