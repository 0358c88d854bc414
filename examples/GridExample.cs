using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Xceed.Grid;

namespace Examples
{
  /// <summary>
  /// Shows a Northwind-like Products table bound to a grid in a form, with column headers, sorted
  /// by category, grouped by category with summary rows.
  ///   Examples.exe grid [--key KEY] [--seconds N] [--save file.png] [--print PRINTER] [--export file.xml]
  /// --key sets Xceed.Grid.Licenser.LicenseKey first; --seconds closes the form after N seconds;
  /// --save also writes the grid drawn to a bitmap; --print prints the grid on the printer (e.g.
  /// the CUPS "PDF" queue); --export writes it as an XML spreadsheet. Without an accepted licence the grid refuses
  /// to start, and the example prints what it answers.
  /// </summary>
  public static class GridExample
  {
    public static int Run( string[] args )
    {
      string key = null;
      int seconds = 0;
      string save = null;
      string printer = null;
      string export = null;

      for( int i = 0; i < args.Length; i++ )
      {
        if( args[ i ] == "--key" && i + 1 < args.Length )
          key = args[ ++i ];
        else if( args[ i ] == "--seconds" && i + 1 < args.Length )
          seconds = int.Parse( args[ ++i ] );
        else if( args[ i ] == "--save" && i + 1 < args.Length )
          save = args[ ++i ];
        else if( args[ i ] == "--print" && i + 1 < args.Length )
          printer = args[ ++i ];
        else if( args[ i ] == "--export" && i + 1 < args.Length )
          export = args[ ++i ];
        else
        {
          Console.Error.WriteLine( "usage: Examples.exe grid [--key KEY] [--seconds N] [--save file.png] [--print PRINTER] [--export file.xml]" );
          return 2;
        }
      }

      if( key != null )
      {
        try
        {
          Licenser.LicenseKey = key;
          Console.WriteLine( "Licence key accepted." );
        }
        catch( LicenseException exception )
        {
          Console.WriteLine( "Licence key refused: " + exception.Message );
        }
      }

      GridControl grid;

      try
      {
        grid = new GridControl();
      }
      catch( LicenseException exception )
      {
        Console.WriteLine( "The grid refuses to start: " + exception.Message );
        return 1;
      }

      Form form = new Form();
      form.Text = "Xceed Grid: Products";
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 0, 0 );
      form.ClientSize = new Size( 640, 420 );

      grid.Dock = DockStyle.Fill;
      form.Controls.Add( grid );

      grid.FixedHeaderRows.Add( new GroupByRow() );
      grid.FixedHeaderRows.Add( new ColumnManagerRow() );
      grid.DataSource = GridExample.CreateProducts();
      grid.Columns[ "ProductName" ].Width = 220;
      grid.SortedColumns.Add( grid.Columns[ "UnitPrice" ], SortDirection.Descending );

      Group byCategory = new Group( "Category" );
      grid.GroupTemplates.Add( byCategory );
      GroupManagerRow groupHeader = new GroupManagerRow();
      byCategory.HeaderRows.Add( groupHeader );
      SummaryRow categoryTotals = new SummaryRow();
      byCategory.FooterRows.Add( categoryTotals );
      ( ( SummaryCell )categoryTotals.Cells[ "ProductID" ] ).StatFunction = StatFunction.Count;
      ( ( SummaryCell )categoryTotals.Cells[ "UnitPrice" ] ).StatFunction = StatFunction.Sum;
      grid.UpdateGrouping();

      Console.WriteLine( "{0} products in {1} categories.", grid.DataRows.Count, grid.Groups.Count );

      form.Shown += delegate
      {
        if( save != null )
        {
          using( Bitmap bitmap = new Bitmap( grid.Width, grid.Height ) )
          {
            grid.DrawToBitmap( bitmap, new Rectangle( 0, 0, bitmap.Width, bitmap.Height ) );
            bitmap.Save( save, ImageFormat.Png );
          }

          Console.WriteLine( "Saved " + save );
        }

        if( export != null )
        {
          new Xceed.Grid.Exporting.ExcelExporter().Export( grid, export );
          Console.WriteLine( "Exported " + export );
        }

        if( printer != null )
        {
          grid.ReportSettings.PrinterName = printer;
          grid.ReportSettings.Title = form.Text;
          grid.Print();
          Console.WriteLine( "Printed on " + printer );
        }

        if( seconds > 0 )
        {
          Timer timer = new Timer();
          timer.Interval = seconds * 1000;
          timer.Tick += delegate
          {
            timer.Stop();
            form.Close();
          };
          timer.Start();
        }
      };

      Application.Run( form );
      return 0;
    }

    private static DataTable CreateProducts()
    {
      DataTable table = new DataTable( "Products" );
      table.Columns.Add( "ProductID", typeof( int ) );
      table.Columns.Add( "ProductName", typeof( string ) );
      table.Columns.Add( "Category", typeof( string ) );
      table.Columns.Add( "QuantityPerUnit", typeof( string ) );
      table.Columns.Add( "UnitPrice", typeof( decimal ) );
      table.Columns.Add( "UnitsInStock", typeof( short ) );
      table.Columns.Add( "Discontinued", typeof( bool ) );

      table.Rows.Add( 1, "Chai", "Beverages", "10 boxes x 20 bags", 18m, ( short )39, false );
      table.Rows.Add( 2, "Chang", "Beverages", "24 - 12 oz bottles", 19m, ( short )17, false );
      table.Rows.Add( 3, "Aniseed Syrup", "Condiments", "12 - 550 ml bottles", 10m, ( short )13, false );
      table.Rows.Add( 4, "Chef Anton's Cajun Seasoning", "Condiments", "48 - 6 oz jars", 22m, ( short )53, false );
      table.Rows.Add( 5, "Chef Anton's Gumbo Mix", "Condiments", "36 boxes", 21.35m, ( short )0, true );
      table.Rows.Add( 6, "Grandma's Boysenberry Spread", "Condiments", "12 - 8 oz jars", 25m, ( short )120, false );
      table.Rows.Add( 7, "Uncle Bob's Organic Dried Pears", "Produce", "12 - 1 lb pkgs.", 30m, ( short )15, false );
      table.Rows.Add( 8, "Northwoods Cranberry Sauce", "Condiments", "12 - 12 oz jars", 40m, ( short )6, false );
      table.Rows.Add( 9, "Mishi Kobe Niku", "Meat/Poultry", "18 - 500 g pkgs.", 97m, ( short )29, true );
      table.Rows.Add( 10, "Ikura", "Seafood", "12 - 200 ml jars", 31m, ( short )31, false );
      table.Rows.Add( 11, "Queso Cabrales", "Dairy Products", "1 kg pkg.", 21m, ( short )22, false );
      table.Rows.Add( 12, "Queso Manchego La Pastora", "Dairy Products", "10 - 500 g pkgs.", 38m, ( short )86, false );
      table.Rows.Add( 13, "Konbu", "Seafood", "2 kg box", 6m, ( short )24, false );
      table.Rows.Add( 14, "Tofu", "Produce", "40 - 100 g pkgs.", 23.25m, ( short )35, false );
      table.Rows.Add( 15, "Genen Shouyu", "Condiments", "24 - 250 ml bottles", 15.5m, ( short )39, false );
      return table;
    }
  }
}
