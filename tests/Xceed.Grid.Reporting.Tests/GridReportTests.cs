using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Xceed.Grid;
using Xunit;

namespace Xceed.Grid.Reporting.Tests
{
  /// <summary>
  /// A report built from a grid (the grid report API over the engine), exported to PDF: pdftotext
  /// reads the grid's values back. Runs under xvfb-run (the grid is a WinForms control); the grid
  /// is begun behind its licence check through its own Unlock.
  /// </summary>
  public class GridReportTests
  {
    [Fact]
    public void ExportsAReportOfAGridToPdf()
    {
      Xceed.Grid.Licenser.Unlock();
      TestHelper.BeginBehindPdfLicenceCheck();

      DataTable table = new DataTable( "Products" );
      table.Columns.Add( "ProductName", typeof( string ) );
      table.Columns.Add( "UnitPrice", typeof( decimal ) );
      table.Rows.Add( "Chai", 18m );
      table.Rows.Add( "Aniseed Syrup", 10m );
      table.Rows.Add( "Uncle Pears", 30m );

      using( Form form = new Form() )
      {
        GridControl grid = new GridControl();
        grid.Dock = DockStyle.Fill;
        form.Controls.Add( grid );
        form.Show();
        grid.DataSource = table;
        grid.FixedHeaderRows.Add( new ColumnManagerRow() );
        grid.ReportSettings.Title = "Product list";
        Application.DoEvents();

        string pdf = TestHelper.TempFile( "grid.pdf" );
        new Report( grid ).Export( pdf, ExportFormat.Pdf, true, false );

        string text = TestHelper.PdfText( pdf );
        Assert.Contains( "ProductName", text );
        Assert.Contains( "Chai", text );
        Assert.Contains( "Aniseed Syrup", text );
        Assert.Contains( "Uncle Pears", text );
      }
    }

    /// <summary>
    /// A grid of 150 products on a form, its report title set.
    /// </summary>
    private static GridControl CreateProductGrid( Form form )
    {
      DataTable table = new DataTable( "Products" );
      table.Columns.Add( "ProductName", typeof( string ) );
      table.Columns.Add( "UnitPrice", typeof( decimal ) );
      for( int i = 0; i < 150; i++ )
        table.Rows.Add( "Product " + i, 10m + i );

      GridControl grid = new GridControl();
      grid.Dock = DockStyle.Fill;
      form.Controls.Add( grid );
      form.Show();
      grid.DataSource = table;
      grid.FixedHeaderRows.Add( new ColumnManagerRow() );
      grid.ReportSettings.Title = "Product list";
      Application.DoEvents();
      return grid;
    }

    /// <summary>
    /// The 9 stock style sheets ship with the assembly and load; a report with one of them and its
    /// page header/footer is previewed page by page and printed to the CUPS "PDF" queue (printer.sh),
    /// whose PDF holds the header, the footer's page variables and the grid's values.
    /// </summary>
    [Fact]
    public void PreviewsAndPrintsAGridReportWithAStockStyleSheet()
    {
      Xceed.Grid.Licenser.Unlock();

      Assert.Equal( "Default", ReportStyleSheet.Default.Name );
      Assert.Equal( 8, ReportStyleSheet.StockStyleSheets.Length );
      foreach( ReportStyleSheet stock in ReportStyleSheet.StockStyleSheets )
        Assert.True( stock.PageFooter.IsRightElementDefined, stock.Name );

      using( Form form = new Form() )
      {
        GridControl grid = CreateProductGrid( form );

        // "Corporate Aerated": header "%TITLE%", footer "Page %PAGE% of %TOTALPAGES%".
        Report report = new Report( grid, ReportStyleSheet.CorporateAerated );

        PrintDocument preview = report.CreatePrintDocument();
        PreviewPrintController controller = new PreviewPrintController();
        preview.PrintController = controller;
        preview.Print();
        int pageCount = controller.GetPreviewPageInfo().Length;
        Assert.True( pageCount > 1, pageCount + " page(s)" );

        string[] before = Xceed.Tests.PrintQueue.PrintedPdfs();
        report.Print( new PrinterSettings(), false );

        string pdf = Xceed.Tests.PrintQueue.WaitForPrintedPdf( before, "Product 149" );
        string text = TestHelper.PdfText( pdf );
        Assert.Equal( pageCount, text.Split( '\f' ).Length - 1 );
        Assert.Contains( "Product list", text );
        Assert.Contains( "Page 1 of " + pageCount, text );
        Assert.Contains( "Page " + pageCount + " of " + pageCount, text );
        Assert.Contains( "Product 0", text );
        Assert.Contains( "Product 149", text );
      }
    }

    /// <summary>
    /// The report exported to HTML holds the grid's values; to JPEG (one file a page) and TIFF (one
    /// frame a page) it gives images that ImageMagick decodes, the JPEG pages inked.
    /// </summary>
    [Fact]
    public void ExportsAGridReportToHtmlAndImages()
    {
      Xceed.Grid.Licenser.Unlock();

      using( Form form = new Form() )
      {
        GridControl grid = CreateProductGrid( form );
        Report report = new Report( grid, ReportStyleSheet.Typewriter );

        string html = TestHelper.TempFile( "products.html" );
        report.Export( html, ExportFormat.Html, true, false );
        string markup = File.ReadAllText( html );
        Assert.Contains( "Product list", markup );
        Assert.Contains( "Product 0", markup );
        Assert.Contains( "Product 149", markup );
        Assert.Contains( "159", markup );

        string tiff = TestHelper.TempFile( "products.tif" );
        report.Export( tiff, ExportFormat.Tiff, true, false );
        string[] frames = TestHelper.Run( "identify", "\"" + tiff + "\"" ).Trim().Split( '\n' );
        Assert.True( frames.Length > 1, frames.Length + " frame(s)" );

        string jpeg = TestHelper.TempFile( "products.jpg" );
        report.Export( jpeg, ExportFormat.Jpeg, true, false );
        string[] pages = Directory.GetFiles( Path.GetDirectoryName( jpeg ), "products_*.jpg" );
        Assert.Equal( frames.Length, pages.Length );
        foreach( string page in pages )
        {
          // A page is white with the report's text on it: neither blank (all black or all white).
          double mean = double.Parse( TestHelper.Run( "identify", "-format %[fx:mean] \"" + page + "\"" ), System.Globalization.CultureInfo.InvariantCulture );
          Assert.InRange( mean, 0.5, 0.999 );
        }
      }
    }
  }
}
