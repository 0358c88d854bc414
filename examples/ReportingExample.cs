using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Reporting;

namespace Examples
{
  /// <summary>
  /// A report of a grid of products with a stock report style sheet (page header and footer):
  /// exported to PDF, HTML, JPEG or TIFF (by the file's extension) or printed.
  ///   Examples.exe reporting [--key KEY] [--style "Corporate Lined"] [--export file.pdf|.html|.jpg|.tif] [--print PRINTER]
  /// --key sets Xceed.Grid.Licenser.LicenseKey first (Xceed.Grid.Reporting has no licence of its
  /// own: the report runs on the grid's). Without an accepted licence the grid refuses to start,
  /// and the example prints what it answers.
  /// </summary>
  public static class ReportingExample
  {
    public static int Run( string[] args )
    {
      string key = null;
      string style = "Default";
      string export = null;
      string printer = null;

      for( int i = 0; i < args.Length; i++ )
      {
        if( args[ i ] == "--key" && i + 1 < args.Length )
          key = args[ ++i ];
        else if( args[ i ] == "--style" && i + 1 < args.Length )
          style = args[ ++i ];
        else if( args[ i ] == "--export" && i + 1 < args.Length )
          export = args[ ++i ];
        else if( args[ i ] == "--print" && i + 1 < args.Length )
          printer = args[ ++i ];
      }

      ReportStyleSheet styleSheet = ( style == "Default" ) ? ReportStyleSheet.Default : null;
      foreach( ReportStyleSheet stock in ReportStyleSheet.StockStyleSheets )
      {
        if( stock.Name == style )
          styleSheet = stock;
      }

      if( styleSheet == null )
      {
        Console.Error.WriteLine( "unknown style sheet \"" + style + "\"; stock sheets: Default, " + string.Join( ", ", Array.ConvertAll( ReportStyleSheet.StockStyleSheets, s => s.Name ) ) );
        return 2;
      }

      try
      {
        if( key != null )
          Xceed.Grid.Licenser.LicenseKey = key;

        DataTable table = new DataTable( "Products" );
        table.Columns.Add( "ProductName", typeof( string ) );
        table.Columns.Add( "UnitPrice", typeof( decimal ) );
        table.Columns.Add( "UnitsInStock", typeof( short ) );
        for( int i = 1; i <= 60; i++ )
          table.Rows.Add( "Product " + i, 2.5m * i, ( short )( i * 7 % 120 ) );

        using( Form form = new Form() )
        {
          GridControl grid = new GridControl();
          grid.Dock = DockStyle.Fill;
          form.Controls.Add( grid );
          form.Show();
          grid.DataSource = table;
          grid.FixedHeaderRows.Add( new ColumnManagerRow() );
          grid.ReportSettings.Title = "Products";
          Application.DoEvents();

          Report report = new Report( grid, styleSheet );

          if( export != null )
          {
            string extension = System.IO.Path.GetExtension( export ).ToLowerInvariant();
            ExportFormat format = extension == ".html" || extension == ".htm" ? ExportFormat.Html
              : extension == ".jpg" || extension == ".jpeg" ? ExportFormat.Jpeg
              : extension == ".tif" || extension == ".tiff" ? ExportFormat.Tiff
              : ExportFormat.Pdf;
            report.Export( export, format, true, false );
            Console.WriteLine( "exported the report (" + styleSheet.Name + ") as " + format + " to " + export );
          }

          if( printer != null )
          {
            System.Drawing.Printing.PrinterSettings settings = new System.Drawing.Printing.PrinterSettings();
            settings.PrinterName = printer;
            report.Print( settings, false );
            Console.WriteLine( "printed the report (" + styleSheet.Name + ") on " + printer );
          }
        }

        return 0;
      }
      catch( LicenseException exception )
      {
        Console.WriteLine( "Xceed.Grid refused: " + exception.Message );
        return 1;
      }
    }
  }
}
