using System;
using System.ComponentModel;
using System.IO;
using Xceed.Workbooks.NET;

namespace Examples
{
  /// <summary>
  /// Writes an .xlsx from a CSV file: the CSV rows, then a last row whose cells sum each numeric
  /// column with a SUM formula.
  ///   Examples.exe workbooks input.csv output.xlsx [--key LICENSEKEY] [--separator ;]
  /// </summary>
  public static class WorkbooksExample
  {
    public static int Run( string[] args )
    {
      string input = null, output = null, key = null, separator = ",";
      for( int i = 0; i < args.Length; i++ )
      {
        if( args[ i ] == "--key" && i + 1 < args.Length )
          key = args[ ++i ];
        else if( args[ i ] == "--separator" && i + 1 < args.Length )
          separator = args[ ++i ];
        else if( input == null )
          input = args[ i ];
        else if( output == null )
          output = args[ i ];
      }

      if( input == null || output == null )
      {
        Console.Error.WriteLine( "usage: Examples.exe workbooks <input.csv> <output.xlsx> [--key LICENSEKEY] [--separator ;]" );
        return 2;
      }

      try
      {
        if( key != null )
          Licenser.LicenseKey = key;

        using( var workbook = Workbook.Create( output ) )
        {
          var worksheet = workbook.Worksheets[ 0 ];
          int rowCount = worksheet.ImportData( Path.GetFullPath( input ), new CSVImportOptions { Separator = separator } );

          // One SUM per column that holds a number, in the row after the data.
          int columnCount = File.ReadAllLines( input )[ 0 ].Split( new[] { separator }, StringSplitOptions.None ).Length;
          int sums = 0;
          for( int columnId = 0; columnId < columnCount; columnId++ )
          {
            bool hasNumber = false;
            for( int rowId = 0; rowId < rowCount; rowId++ )
              hasNumber |= worksheet.Cells[ rowId, columnId ].Value is double;

            if( !hasNumber )
              continue;

            string column = worksheet.Columns[ columnId ].IdName;
            worksheet.Cells[ rowCount, columnId ].Formula = "SUM(" + column + "1:" + column + rowCount + ")";
            sums++;
          }

          workbook.CalculateFormulas();
          workbook.Save();
          Console.WriteLine( "Wrote " + output + ": " + rowCount + " rows, " + sums + " SUM formulas." );
        }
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
