using System;
using System.Data;
using System.Drawing;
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
  }
}
