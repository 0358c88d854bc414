/*
 * Keeps a sparse, id-keyed set of Column objects for one worksheet. The indexers create a column
 * the first time an id is read, and enumeration always walks the columns in ascending id order.
 * Inserting or deleting columns or cell blocks re-keys columns and cells and moves them. It also
 * asks the worksheet's merged cells, hyperlinks, tables, annotations and pictures to adjust, and
 * rewrites formulas. Column.Reset calls back into Remove, so resetting a column takes it out of
 * this collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public class ColumnCollection : WorksheetElement, IEnumerable<Column>
  {
    /// <summary>
    /// Holds only columns that have been touched, keyed by zero-based column id.
    /// </summary>
    private readonly Dictionary<int, Column> m_columns = new Dictionary<int, Column>( 10 );

    internal ColumnCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public int Count
    {
      get
      {
        return m_columns.Count;
      }
    }

    public Column this[ int columnId ]
    {
      get
      {
        // Reading any valid id creates and stores an empty Column if none exists yet, so lookups
        // add entries.
        HelperFunctions.ValidateColumnID( columnId );
        Column cell;
        if( !m_columns.TryGetValue( columnId, out cell ) )
        {
          cell = new Column( this.Worksheet, columnId );
          m_columns.Add( columnId, cell );
        }
        return cell;
      }
    }

    public ColumnRange this[ int startColumnId, int endColumnId ]
    {
      get
      {
        HelperFunctions.ValidateColumnID( startColumnId );
        HelperFunctions.ValidateColumnID( endColumnId );
        return new ColumnRange( this.Worksheet, startColumnId, endColumnId );
      }
    }

    public Column this[ string columnId ]
    {
      get
      {
        if( !HelperFunctions.IsColumnIdValid( columnId ) )
          throw new InvalidDataException( "ColumnId " + columnId + " is invalid." );

        // The letter name is validated before it is converted to a numeric id and passed to the
        // numeric indexer.
        int columnIdValue = CellHelper.ConvertLetterToNumber( columnId );
        return this[ columnIdValue ];
      }
    }

    public ColumnRange this[ string startColumnId, string endColumnId ]
    {
      get
      {
        if( !HelperFunctions.IsColumnIdValid( startColumnId ) )
          throw new InvalidDataException( "ColumnId " + startColumnId + " is invalid." );

        if( !HelperFunctions.IsColumnIdValid( endColumnId ) )
          throw new InvalidDataException( "ColumnId " + endColumnId + " is invalid." );

        int startColumnIdValue = CellHelper.ConvertLetterToNumber( startColumnId );
        int endColumnIdValue = CellHelper.ConvertLetterToNumber( endColumnId );
        // A ColumnRange is built from the converted ids; no Column objects are created here.
        return this[ startColumnIdValue, endColumnIdValue ];
      }
    }

    public void AutoFit( double minimumWidth = 0, double maximumWidth = 255, int startRowId = 0, int endRowId = 1048575 )
    {
      // AutoFit runs over the columns that currently exist, in ascending id order.
      foreach( var column in this )
        column.AutoFit( minimumWidth, maximumWidth, startRowId, endRowId );
    }

    internal ColumnCollection Clone( Worksheet worksheet )
    {
      ColumnCollection columns = new ColumnCollection( worksheet );
      foreach( var column in m_columns )
        columns.Add( column.Key, column.Value.Clone( worksheet, column.Key ) );

      return columns;
    }

    internal int GetLastActiveColumnId()
    {
      // Takes the last entry of Worksheet.Cells and returns 0 when the sheet has no cells.
      var cell = this.Worksheet.Cells.LastOrDefault();

      if( cell == null )
        return 0;

      return cell.ColumnId;
    }

    internal void UpdateColumnIds( int startColumnId, int increment )
    {
      if( increment == 0 )
        return;

      // A negative increment deletes -increment columns starting at startColumnId; a positive one
      // inserts that many. Inserts run in descending key order so that moving column k to
      // k+increment never collides with a key that has not moved yet. OrderBy buffers a snapshot
      // when enumeration starts, so removing and adding keys inside the loops is allowed.
      bool incrementUp = ( increment > 0 );
      var columns = from entry in m_columns orderby entry.Key ascending select entry;
      if( incrementUp )
        columns = from entry in m_columns orderby entry.Key descending select entry;

      if( !incrementUp )
      {
        Worksheet.Pictures.UpdatePicturesBoundsForColumnDeletion( startColumnId, increment );
        foreach( var columnEntry in columns )
        {
          Column column = columnEntry.Value;
          if( columnEntry.Key >= startColumnId )
          {
            // In ascending order the deleted ids are startColumnId..startColumnId-increment-1. For
            // example, start 2 and increment -3 deletes 2, 3 and 4, so the scan stops at key 5.
            if( columnEntry.Key >= startColumnId - increment )
              break;

            var cells = column.Cells;
            if( cells.Any( cell => cell.IsMergedCellBound() ) )
              this.Worksheet.MergedCells.UpdateRemovedCells( cells, 0, 0, startColumnId, increment );
            if( cells.Any( cell => cell.IsHyperlinkBound() ) )
              this.Worksheet.Hyperlinks.UpdateRemovedCells( cells, 0, 0, startColumnId, increment );
            if( cells.Any( cell => cell.IsTableBound() ) )
              this.Worksheet.Tables.UpdateRemovedCells( cells, 0, 0, startColumnId, increment );
            if( cells.Any( cell => cell.HasAnnotation() ) )
              this.Worksheet.Annotations.UpdateRemovedCells( cells );
          }
        }
        columns = from entry in m_columns orderby entry.Key ascending select entry;
      }

      foreach( var columnEntry in columns )
      {
        Column column = columnEntry.Value;
        var cells = column.Cells;
        if( columnEntry.Key >= startColumnId )
        {
          // Deleted columns are reset, as are inserted-over columns pushed past the last valid id.
          // For example, inserting 2 at id 16383 gives 16385, which is at least 16384, so that
          // column is reset.
          if( ( !incrementUp && columnEntry.Key < ( startColumnId - increment ) )
            || ( incrementUp && ( columnEntry.Key + increment ) >= Column.MaxColumnCount ) )
          {
            column.Reset();
            column = null;
            continue;
          }

          m_columns.Remove( columnEntry.Key );
          column.SetId( columnEntry.Key + increment );
          m_columns.Add( column.Id, column );
        }

        // Formulas are updated in every column, including those before startColumnId. Reset
        // columns skip this step because of the continue above.
        this.UpdateFormulas( cells, startColumnId, increment );
      }
      if( incrementUp )
        Worksheet.Pictures.UpdatePicturesBoundsForColumnInsertion( startColumnId, increment );

      foreach( var table in this.Worksheet.Tables )
      {
        // Tables that start at or after the change point, or that end at or after
        // startColumnId+increment, are resized to their current corner cells.
        if( table.CellRange.StartingElement.ColumnId >= startColumnId || table.CellRange.EndingElement.ColumnId >= startColumnId + increment )
          table.Resize( table.CellRange.StartingElement.RowId, table.CellRange.StartingElement.ColumnId, table.CellRange.EndingElement.RowId, table.CellRange.EndingElement.ColumnId );
      }
    }

    internal void UpdateCellIds( int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertingCells = false )
    {
      // The block width becomes the shift; for deletion it is negated. For example, start 2 and
      // end 4 gives 3, so on deletion columns after 4 move left by 3.
      int increment = ( endColumnId - startColumnId + 1 );

      if( !isInsertingCells )
      {
        increment *= -1;
        Worksheet.Pictures.UpdatePicturesBoundsForColumnCellDeletion( startRowId, endRowId, startColumnId, increment );
      }

      // Inserting moves cells in descending id order so a destination column is filled only after
      // its own cells have moved on.
      var indexes = ( isInsertingCells ? from entry in m_columns orderby entry.Key descending select entry : from entry in m_columns orderby entry.Key ascending select entry );

      foreach( var columnEntry in indexes )
      {
        Column column = columnEntry.Value;
        int newId = columnEntry.Key;
        if( ( !isInsertingCells && newId > endColumnId ) || ( isInsertingCells && newId >= startColumnId ) )
        {
          // The cells in the row band are copied into a list first, because moving them mutates
          // the column's cell collection.
          List<Cell> cells = column.Cells.GetUnorderedCells().Where( cell => ( cell.RowId >= startRowId && cell.RowId <= endRowId ) ).ToList();
          // The destination column is fetched through the indexer, which creates it if needed; its
          // id is clamped into the valid range.
          Column nextColumn = Worksheet.Columns[ Column.GetColumnId( newId + increment ) ];
          foreach( var cell in cells )
          {
            if( cell.IsInMergedCell() )
              Worksheet.MergedCells.UpdateRemovedOrInsertedCellFromColumns( cell, startRowId, endRowId, startColumnId, endColumnId, isInsertingCells );
            else if( cell.IsInHyperlink() )
              Worksheet.Hyperlinks.UpdateRemovedOrInsertedCellFromColumns( cell, startRowId, endRowId, startColumnId, endColumnId, isInsertingCells );
            else if( cell.IsInTable() )
              Worksheet.Tables.UpdateRemovedOrInsertedCellFromColumns( cell, startRowId, endRowId, startColumnId, endColumnId, isInsertingCells );

            //let the below method remove empty cells - Cell empty are not affected by ranges
            if( cell.RowId >= 0 && cell.ColumnId >= 0 )
            {
              // The row collection is re-keyed first; RemoveCell then runs with resetCell false so
              // the row keeps the moved cell.
              Worksheet.Rows[ cell.RowId ].Cells.SetCellColumnId( cell.ColumnId, Column.GetColumnId( cell.ColumnId + increment ) );
              nextColumn.AddCell( cell );
              column.RemoveCell( cell, false );
            }
          }
          this.UpdateFormulas( nextColumn.Cells, startColumnId, increment );
        }
      }

      if( isInsertingCells )
        this.Worksheet.Pictures.UpdatePicturesBoundsAfterColumnCellInsertion( startRowId, endRowId, startColumnId, increment );
    }

    internal void CopyCellStylesFromPrecedingColumn( int startingRowId, int endingRowId, int startingColumnId, int endingColumnId )
    {
      // Column 0 has no preceding column to copy styles from.
      if( startingColumnId <= 0 )
        return;

      int precedingColumnId = startingColumnId - 1;

      if( this.Contains( precedingColumnId ) )
      {
        Column precedingColumn;
        m_columns.TryGetValue( precedingColumnId, out precedingColumn );

        for( int columnIndex = startingColumnId; columnIndex <= endingColumnId; ++columnIndex )
        {
          // Destination columns and cells are obtained through indexers, so the rectangle's
          // columns are created in the collection.
          Column column = this[ columnIndex ];

          for( int rowIndex = startingRowId; rowIndex <= endingRowId; ++rowIndex )
          {
            var sourceCell = precedingColumn.Cells[ rowIndex ];
            if( !sourceCell.IsUsingDefaultStyle() )
              column.Cells[ rowIndex ].CopyStyleFrom( sourceCell );
          }
        }
      }
    }

    internal void CopyStyleFrom( int sourceColumnId, int destinationColumnId, int count )
    {
      if( count <= 0 )
        return;

      if( this.Contains( sourceColumnId ) )
      {
        Column sourceColumn;
        m_columns.TryGetValue( sourceColumnId, out sourceColumn );
        // Nothing is copied when the source column uses the default style.
        if( sourceColumn.IsUsingDefaultStyle() )
          return;

        // The loop iterates destination column ids from destinationColumnId to
        // destinationColumnId+count-1.
        for( int destinationRowIndex = destinationColumnId; destinationRowIndex < destinationColumnId + count; ++destinationRowIndex )
          this[ destinationRowIndex ].CopyStyleFrom( sourceColumn );
      }
    }

    internal void Remove( int columnId )
    {
      m_columns.Remove( columnId );
    }

    internal void Clear()
    {
      // Each Reset removes the column from m_columns. The enumerator works over the ordered
      // snapshot, so this does not disturb the loop.
      foreach( var column in this )
        column.Reset();
    }

    internal bool Contains( int columnId )
    {
      Column retVal;
      if( m_columns.TryGetValue( columnId, out retVal ) )
        return true;
      return false;
    }

    private void Add( int columnId, Column column )
    {
      Column retVal;
      // When the id is already present, the existing column is kept and the new one is ignored.
      if( !m_columns.TryGetValue( columnId, out retVal ) )
        m_columns.Add( columnId, column );
    }

    private void UpdateFormulas( IEnumerable<Cell> columnCells, int startColumnId, int increment )
    {
      foreach( var cell in columnCells )
      {
        if( cell.IsFormula() )
        {
          // The update type follows the sign of the increment. Formulas are shifted by increment
          // columns and 0 rows.
          UpdateFormulaInfoType type = ( increment < 0 ) ? UpdateFormulaInfoType.ColumnDeleted : UpdateFormulaInfoType.ColumnInserted;
          UpdateFormulaInfo updateFormulaInfo = new UpdateFormulaInfo( this.Worksheet?.Name, startColumnId, type );
          cell.UpdateFormula( increment, 0, updateFormulaInfo );
        }
      }
    }

    #region IEnumerable implementation

    public IEnumerator<Column> GetEnumerator()
    {
      // Yields the columns sorted by id from a buffered snapshot, not in dictionary order.
      return ( from entry in m_columns orderby entry.Key select entry.Value ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion
  }
}
