/*
 * Reads a CSV source, either a file path or a stream, into a list of lines when the importer is
 * constructed, and writes those lines into a worksheet later. Each line is split on the separator
 * from CSVImportOptions, or on a comma when other options are passed. Each piece is converted by
 * HelperFunctions.ConvertStringToValueType and placed in the next column. Every occurrence of the
 * separator starts a new cell, whether or not it sits inside quotes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.Workbooks.NET
{
  internal class CSVImporter : BaseImporter
  {
    #region Members

    private List<string> m_csvLines = new List<string>();

    #endregion Members

    #region Constructors

    internal CSVImporter( string path )
      : base( )
    {
      // The extension check ignores case, so "DATA.CSV" is accepted; any other extension, or none,
      // throws before the file is opened.
      if( String.Compare( Path.GetExtension( path ), ".csv", StringComparison.OrdinalIgnoreCase) != 0)
        throw new ArgumentException( "Only path of CSV files are supported for Data Import." );

      using( var streamReader = new StreamReader( path ) )
      {
        this.ReadStreamLines( streamReader );
      }
    }

    internal CSVImporter( Stream stream )
      : base( )
    {
      // Rewinds the stream so reading starts at its beginning even if the caller already read from
      // it, which needs a seekable stream. Disposing the reader also closes the stream that was
      // passed in.
      stream.Position = 0;
      using( var streamReader = new StreamReader( stream ) )
      {
        this.ReadStreamLines( streamReader );
      }
    }

    #endregion Constructors

    #region Private methods

    internal override int Import( Worksheet worksheet, ImportOptions options )
    {
      var rowId = options.DestinationRowId;
      var columnId = options.DestinationColumnId;

      var csvOptions = options as CSVImportOptions;
      var separator = ( csvOptions != null ) ? csvOptions.Separator : ",";

      var nbRowSet = 0;

      if( this.m_csvLines.Count > 0 )
      {
        var cols = this.m_csvLines[ 0 ].Split( new string[ ] { separator }, StringSplitOptions.None );
        // The initial column count comes from the first line only; later lines with more or fewer
        // pieces still write all of them.
        worksheet.InitialColumnCount = (ushort)cols.Length;
      }

      foreach( var line in this.m_csvLines )
      {
        // StringSplitOptions.None keeps empty pieces, so two adjacent separators still move one
        // column each.
        string[ ] cells = line.Split( new string[ ] { separator }, StringSplitOptions.None );
        foreach( string cell in cells )
        {
          // We try to convert the string to ValueType and set it in cell.
          worksheet.Cells[ rowId, columnId ].Value = HelperFunctions.ConvertStringToValueType( cell );

          columnId++;
        }

        nbRowSet++;
        rowId++;
        // Each line starts again at the destination column, so the third line of the file lands
        // two rows below the destination row; the returned count includes empty lines.
        columnId = options.DestinationColumnId;
      }

      return nbRowSet;
    }
    
    private void ReadStreamLines( StreamReader streamReader )
    {
      while( !streamReader.EndOfStream )
      {
        this.m_csvLines.Add(streamReader.ReadLine());
      }
    }

    #endregion Private methods
  }
}
