using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Rows are created on first access and cached by 0-based Id, so Count counts only the rows that
  /// have been touched.
  /// </summary>
  public class RowCollection : WorksheetElement, IEnumerable<Row>
  {
    private readonly Dictionary<int, Row> m_rows = new Dictionary<int, Row>();

    internal RowCollection( Worksheet worksheet ) : base( worksheet )
    {
    }

    public int Count => m_rows.Count;

    public Row this[ int rowId ]
    {
      get
      {
        HelperFunctions.ValidateRowID( rowId );

        Row row;
        if( !m_rows.TryGetValue( rowId, out row ) )
        {
          row = new Row( this.Worksheet, rowId );
          m_rows.Add( rowId, row );
        }

        return row;
      }
    }

    public RowRange this[ int startRowId, int endRowId ]
    {
      get
      {
        HelperFunctions.ValidateRowID( startRowId );
        HelperFunctions.ValidateRowID( endRowId );
        return new RowRange( this.Worksheet, startRowId, endRowId );
      }
    }

    /// <summary>
    /// Enumerates in ascending row order whatever the insertion order.
    /// </summary>
    public IEnumerator<Row> GetEnumerator()
    {
      return m_rows.OrderBy( entry => entry.Key )
                   .Select( entry => entry.Value )
                   .GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    internal bool Contains( int rowId )
    {
      return m_rows.ContainsKey( rowId );
    }

    internal void Remove( int rowId )
    {
      m_rows.Remove( rowId );
    }

    internal void Clear()
    {
      foreach( var row in this.ToList() )
        row.Reset();
    }

    internal RowCollection Clone( Worksheet worksheet )
    {
      RowCollection rows = new RowCollection( worksheet );
      foreach( var row in m_rows )
        rows.m_rows.Add( row.Key, row.Value.Clone( worksheet, row.Key ) );

      return rows;
    }

    /// <summary>
    /// The id of the last row holding a cell, 0 when there is none.
    /// </summary>
    internal int GetLastActiveRowId()
    {
      var lastRow = m_rows.Where( entry => entry.Value.Cells.Count > 0 ).Select( entry => entry.Key ).DefaultIfEmpty( 0 ).Max();
      return lastRow;
    }

    /// <summary>
    /// Shifts rows at or after startRowId by increment: positive for insertion, negative for
    /// deletion of -increment rows.
    /// </summary>
    internal void UpdateRowIds( int startRowId, int increment )
    {
      if( increment == 0 )
        return;

      bool incrementUp = ( increment > 0 );

      // Before anything moves, merged areas, links, tables and notes touching the deleted rows
      // startRowId .. startRowId-increment-1 are updated while their cells still exist.
      if( !incrementUp )
      {
        Worksheet.Pictures.UpdatePicturesBoundsForRowDeletion( startRowId, increment );
        foreach( var rowEntry in m_rows.OrderBy( entry => entry.Key ).ToList() )
        {
          if( rowEntry.Key < startRowId )
            continue;
          if( rowEntry.Key >= startRowId - increment )
            break;

          var cells = rowEntry.Value.Cells.ToList();
          if( cells.Any( cell => cell.IsMergedCellBound() ) )
            this.Worksheet.MergedCells.UpdateRemovedCells( cells, startRowId, increment, 0, 0 );
          if( cells.Any( cell => cell.IsHyperlinkBound() ) )
            this.Worksheet.Hyperlinks.UpdateRemovedCells( cells, startRowId, increment, 0, 0 );
          if( cells.Any( cell => cell.IsTableBound() ) )
            this.Worksheet.Tables.UpdateRemovedCells( cells, startRowId, increment, 0, 0 );
          if( cells.Any( cell => cell.HasAnnotation() ) )
            this.Worksheet.Annotations.UpdateRemovedCells( cells );
        }
      }

      // Insertion walks from the highest key down so a moved row never lands on a key not yet
      // moved; deletion walks upward for the same reason.
      var rows = incrementUp ? m_rows.OrderByDescending( entry => entry.Key ).ToList() : m_rows.OrderBy( entry => entry.Key ).ToList();
      foreach( var rowEntry in rows )
      {
        Row row = rowEntry.Value;
        if( rowEntry.Key >= startRowId )
        {
          // Deleted rows, and rows pushed beyond the last row by insertion, are reset rather than
          // moved.
          if( ( !incrementUp && rowEntry.Key < ( startRowId - increment ) )
            || ( incrementUp && ( rowEntry.Key + increment ) >= Row.MaxRowCount ) )
          {
            row.Reset();
            continue;
          }

          m_rows.Remove( rowEntry.Key );
          row.SetId( rowEntry.Key + increment );
          m_rows.Add( row.Id, row );
        }
      }

      // Formulas of every row are updated, since their references may point into the shifted
      // area.
      foreach( var row in m_rows.Values.ToList() )
        this.UpdateFormulas( row.Cells, startRowId, increment );

      if( incrementUp )
        Worksheet.Pictures.UpdatePicturesBoundsForRowInsertion( startRowId, increment );

      foreach( var table in this.Worksheet.Tables.ToList() )
      {
        if( table.CellRange.StartingElement.RowId >= startRowId || table.CellRange.EndingElement.RowId >= startRowId + increment )
          table.Resize( table.CellRange.StartingElement.RowId, table.CellRange.StartingElement.ColumnId, table.CellRange.EndingElement.RowId, table.CellRange.EndingElement.ColumnId );
      }
    }

    /// <summary>
    /// Shifts only the cells in columns startColumnId..endColumnId up or down by the height of the
    /// row span: down on insertion, up on deletion.
    /// </summary>
    internal void UpdateCellIds( int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertingCells = false )
    {
      int increment = ( endRowId - startRowId + 1 );

      if( !isInsertingCells )
      {
        increment *= -1;
        Worksheet.Pictures.UpdatePicturesBoundsBeforeRowCellDeletion( startRowId, increment, startColumnId, endColumnId );
      }

      var indexes = isInsertingCells ? m_rows.OrderByDescending( entry => entry.Key ).ToList() : m_rows.OrderBy( entry => entry.Key ).ToList();

      foreach( var rowEntry in indexes )
      {
        Row row = rowEntry.Value;
        int newId = rowEntry.Key;
        if( ( !isInsertingCells && newId > endRowId ) || ( isInsertingCells && newId >= startRowId ) )
        {
          List<Cell> cells = row.Cells.GetUnorderedCells().Where( cell => ( cell.ColumnId >= startColumnId && cell.ColumnId <= endColumnId ) ).ToList();
          // The target id is clamped, so a cell pushed past the last row lands in the last row
          // instead of throwing.
          Row nextRow = Worksheet.Rows[ Row.GetRowId( newId + increment ) ];
          foreach( var cell in cells )
          {
            if( cell.IsInMergedCell() )
              this.Worksheet.MergedCells.RemoveWhenIntersecting( new CellRange( this.Worksheet, cell, cell ) );
            else if( cell.IsInHyperlink() )
              Worksheet.Hyperlinks.UpdateRemovedOrInsertedCellFromRows( cell, startRowId, endRowId, startColumnId, endColumnId, isInsertingCells );
            else if( cell.IsInTable() )
              Worksheet.Tables.UpdateRemovedOrInsertedCellFromRows( cell, startRowId, endRowId, startColumnId, endColumnId, isInsertingCells );

            if( cell.RowId >= 0 && cell.ColumnId >= 0 )
            {
              Worksheet.Columns[ cell.ColumnId ].Cells.SetCellRowId( cell.RowId, Row.GetRowId( cell.RowId + increment ) );
              cell.SetRowId( Row.GetRowId( cell.RowId + increment ) );
              nextRow.AddCell( cell );
              // resetCell is false because the column entry was already re-keyed to the new row.
              row.RemoveCell( cell, false );
            }
          }
        }
      }

      // References into the shifted band of columns follow the cells.
      foreach( var row in m_rows.Values.ToList() )
        this.UpdateFormulas( row.Cells, startRowId, increment, startColumnId, endColumnId );

      if( isInsertingCells )
        this.Worksheet.Pictures.UpdatePicturesBoundsAfterRowCellInsertion( startRowId, increment, startColumnId, endColumnId );
    }

    internal void CopyCellStylesFromPrecedingRow( int startingRowId, int endingRowId, int startingColumnId, int endingColumnId )
    {
      // Row 0 has no preceding row, so nothing is copied.
      if( startingRowId <= 0 )
        return;

      Row precedingRow;
      if( m_rows.TryGetValue( startingRowId - 1, out precedingRow ) )
      {
        for( int rowIndex = startingRowId; rowIndex <= endingRowId; ++rowIndex )
        {
          for( int columnIndex = startingColumnId; columnIndex <= endingColumnId; ++columnIndex )
          {
            var sourceCell = precedingRow.GetCellOrNull( columnIndex );
            if( ( sourceCell != null ) && !sourceCell.IsUsingDefaultStyle() )
              this[ rowIndex ].Cells[ columnIndex ].CopyStyleFrom( sourceCell );
          }
        }
      }
    }

    internal void CopyStyleFrom( int sourceRowId, int destinationRowId, int count )
    {
      if( count <= 0 )
        return;

      Row sourceRow;
      if( m_rows.TryGetValue( sourceRowId, out sourceRow ) )
      {
        if( sourceRow.IsUsingDefaultStyle() )
          return;

        for( int destinationRowIndex = destinationRowId; destinationRowIndex < destinationRowId + count; ++destinationRowIndex )
          this[ destinationRowIndex ].CopyStyleFrom( sourceRow );
      }
    }

    private void UpdateFormulas( IEnumerable<Cell> rowCells, int startRowId, int increment, int startColumnId = 0, int endColumnId = int.MaxValue )
    {
      foreach( var cell in rowCells.ToList() )
      {
        if( cell.IsFormula() )
        {
          UpdateFormulaInfoType type = ( increment < 0 ) ? UpdateFormulaInfoType.RowDeleted : UpdateFormulaInfoType.RowInserted;
          UpdateFormulaInfo updateFormulaInfo = new UpdateFormulaInfo( this.Worksheet?.Name, startRowId, type, startColumnId, endColumnId );
          cell.UpdateFormula( 0, increment, updateFormulaInfo );
        }
      }
    }
  }
}
