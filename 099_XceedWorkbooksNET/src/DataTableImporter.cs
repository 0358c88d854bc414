/*
 * Copies a DataTable into a worksheet, one table row per worksheet row, with an optional header
 * row of column names first. When DataTableImportOptions lists column names, only those columns
 * are written, in the listed order, and each is looked up by name in every row. Otherwise every
 * column is written by index. Field values pass through GetDataToDisplay, so scalars keep their
 * type and other objects become text.
 */
using System;
using System.Data;

namespace Xceed.Workbooks.NET
{
  internal class DataTableImporter : BaseImporter
  {
    #region Members

    private System.Data.DataTable m_dataTable;

    #endregion Members

    #region Constructor

    internal DataTableImporter( System.Data.DataTable dataTable )
      : base( )
    {
      this.m_dataTable = dataTable;
    }

    #endregion Constructor

    #region Private methods

    internal override int Import( Worksheet worksheet, ImportOptions options )
    {
      var rowId = options.DestinationRowId;
      var columnId = options.DestinationColumnId;

      var dataTable = this.m_dataTable;
      var rows = dataTable.Rows;
      var columns = dataTable.Columns;

      var dtOptions = options as DataTableImportOptions;
      bool shouldFilterColumns = ( dtOptions != null ) && ( dtOptions.ColumnNames != null ) && ( dtOptions.ColumnNames.Length > 0 );
      var shouldShowColumnNames = ( dtOptions != null ) && dtOptions.IsColumnNamesShown;

      int nbRowSet = 0;

      // First, we set the initial column count in worksheet cells cache.
      worksheet.InitialColumnCount = shouldFilterColumns ? (ushort)dtOptions.ColumnNames.Length : (ushort)m_dataTable.Columns.Count;

      #region Handle the insertion of column names

      if( shouldShowColumnNames )
      {
        if( shouldFilterColumns )
        {
          foreach( var columnName in dtOptions.ColumnNames )
          {
            worksheet.Cells[ rowId, columnId ].Value = columnName;
            columnId++;
          }
        }
        else
        {
          foreach( DataColumn columnName in columns )
          {
            worksheet.Cells[ rowId, columnId ].Value = columnName.ColumnName;
            columnId++;
          }
        }

        // The header row is written even when the table has no rows.
        rowId++;
        columnId = options.DestinationColumnId;
      }

      #endregion Handle the insertion of column names

      // We loop in the DataTable rows to get the field value to set in cells.
      foreach( DataRow row in rows )
      {
        if( shouldFilterColumns )
        {
          foreach( var columnName in dtOptions.ColumnNames )
          {
            // Indexing a DataRow by a name the table lacks throws, so every entry in ColumnNames
            // must match a column of the table.
            worksheet.Cells[ rowId, columnId ].Value = GetDataToDisplay( row[ columnName ] );
            columnId++;
          }
        }
        else
        {
          for( var colId = 0; colId < columns.Count; colId++ )
          {
            worksheet.Cells[ rowId, columnId ].Value = GetDataToDisplay( row[ colId ] );
            columnId++;
          }
        }

        nbRowSet++;
        rowId++;
        columnId = options.DestinationColumnId;
      }

      // columnId is back at the destination column here, so the result comes from the row span.
      // With a header and 5 data rows, rowId is 6 past the start and 5 is returned; with a header
      // and no rows, 1 - 1 gives 0.
      var maxNbRows = Math.Max( rowId - options.DestinationRowId, columnId - options.DestinationColumnId );

      return shouldShowColumnNames ? ( maxNbRows - 1 ) : maxNbRows;
    }

    #endregion Private methods
  }
}
