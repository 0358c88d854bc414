/*
 * Keeps a worksheet's tables in a case-insensitive name dictionary plus a list of names in
 * insertion order, which the integer indexer uses to turn a position into a name. m_tables and
 * m_tablePositions are changed only by the private Add, RemoveCore and Rename, which keep them in
 * step. The public Add overloads reject ranges that overlap an existing table, and the overloads
 * without a name get a workbook-wide unique one from CreateName. Removal detaches the table's cell
 * range from its cells and deletes the table's package part. The Update methods react to row or
 * column removal or insertion: they shrink, drop or refuse changes to the affected tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public class TableCollection : WorksheetElement, IEnumerable<Table>
  {
    /// <summary>
    /// Keys compare ignoring case, so "Table1" and "TABLE1" are the same table; Contains and
    /// CreateName inherit this.
    /// </summary>
    private readonly Dictionary<string, Table> m_tables = new Dictionary<string, Table>( StringComparer.OrdinalIgnoreCase );
    /// <summary>
    /// Names in insertion order, read by the int indexer, so removing a table shifts every later
    /// position down by one.
    /// </summary>
    private readonly List<string> m_tablePositions = new List<string>();

    internal TableCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public int Count
    {
      get
      {
        return m_tables.Count;
      }
    }

    /// <summary>
    /// tableId is a position in m_tablePositions; an out-of-range value throws from the List
    /// indexer rather than returning null.
    /// </summary>
    public Table this[ int tableId ]
    {
      get
      {
        string tableName = m_tablePositions[ tableId ];

        return this[ tableName ];
      }
    }

    /// <summary>
    /// Returns null instead of throwing when no table has that name.
    /// </summary>
    public Table this[ string tableName ]
    {
      get
      {
        Table table;

        if( m_tables.TryGetValue( tableName, out table ) )
          return table;

        return null;
      }
    }

    /// <summary>
    /// Uses a generated name from CreateName, then runs the same checks as the named overload.
    /// </summary>
    public Table Add( string startCellAddress, string endCellAddress, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
    {
      return Add( CreateName(), startCellAddress, endCellAddress, tableStyle, showHeaderRow );
    }

    public Table Add( string tableName, string startCellAddress, string endCellAddress, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
    {
      // The overlap test comes first, so an overlapping range throws before ValidateCanModify runs
      // or any Table is built.
      if( TableIntersectsWithExistingTable( startCellAddress, endCellAddress ) )
        throw new InvalidOperationException( "Table " + tableName + " from " + startCellAddress + " to " + endCellAddress + " can't be added because it intersects with another existing table." );

      this.ValidateCanModify( null );

      Table tableToAdd = new Table( this.Worksheet, tableName, startCellAddress, endCellAddress, tableStyle, showHeaderRow );

      this.Add( tableName, tableToAdd );

      return tableToAdd;
    }

    public Table Add( int startRowId, int startColumnId, int endRowId, int endColumnId, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
    {
      return Add( CreateName(), startRowId, startColumnId, endRowId, endColumnId, tableStyle, showHeaderRow );
    }

    public Table Add( string tableName, int startRowId, int startColumnId, int endRowId, int endColumnId, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
    {
      // Overlap is checked before the duplicate-name check, so a duplicate name over an
      // overlapping range reports the overlap.
      if( TableIntersectsWithExistingTable( startRowId, startColumnId, endRowId, endColumnId ) )
        throw new InvalidOperationException( "Table " + tableName + " from (" + startRowId + ", " + startColumnId + ") to (" + endRowId + ", " + endColumnId + ") can't be added because it intersects with another existing table." );

      this.ValidateCanModify( null );

      // Contains ignores case, so "sales" is rejected when "Sales" exists.
      if( this.Contains( tableName ) )
        throw new InvalidDataException( "Table named " + tableName + " already exists. Try a different one." );

      Table tableToAdd = new Table( this.Worksheet, tableName, startRowId, startColumnId, endRowId, endColumnId, tableStyle, showHeaderRow );

      this.Add( tableName, tableToAdd );

      return tableToAdd;
    }

    public bool Contains( string tableName )
    {
      Table table;
      return m_tables.TryGetValue( tableName, out table );
    }

    public void RemoveAt(int tableIndex)
    {
      this.ValidateCanModify(null);

      // Valid indexes are 0 to Count - 1; ValidateCanModify runs first, so its failure is reported
      // before a bad index.
      if((tableIndex < 0) || (tableIndex >= this.Count))
          throw new InvalidDataException("Can't remove Table at index" + tableIndex + ". The TableCollection contains " + this.Count + " Tables.");

      // Goes through the name because RemoveCore works on names and removes the entry from both
      // structures.
      this.RemoveCore(this[tableIndex].Name);
    }

    public void Remove( string tableName )
    {
      this.ValidateCanModify( null );

      // The existence check keeps RemoveCore's dictionary indexer from meeting an absent name.
      if( this.Contains( tableName ) )
      {
        this.RemoveCore( tableName );
        return;
      }

      throw new InvalidDataException( "Can't find Table with name" + tableName + "'" );
    }

    public void Remove( Table table )
    {
      this.ValidateCanModify( null );

      if( table == null )
        throw new ArgumentNullException( "Can't remove a null table." );

      // Removal is by name, so whatever table is registered under table.Name is removed.
      this.Remove( table.Name );
    }

    /// <summary>
    /// The table is built from the URI string under a generated name; no overlap or duplicate-name
    /// check is done here.
    /// </summary>
    internal Table Add( string tableUriString )
    {
      string tableName = CreateName();
      var tableToAdd = new Table( this.Worksheet, tableName, tableUriString );

      this.Add( tableName, tableToAdd );

      return tableToAdd;
    }

    internal Table Add( Table table )
    {
      // Overwrites the incoming table's name, so tables copied by Clone get names that don't clash
      // with tables already in the workbook.
      table.Name = CreateName();
      this.Add( table.Name, table );
      return table;
    }

    internal void UpdateDictionary( string oldName, string newName, Table newTable )
    {
      Table tableToUpdate;

      // Does nothing when oldName is null or not registered; otherwise the old entry is detached
      // and newTable is registered under newName.
      if( ( oldName != null ) && m_tables.TryGetValue( oldName, out tableToUpdate ) )
        this.Rename( oldName, newName, newTable );
    }

    internal TableCollection Clone( Worksheet worksheet )
    {
      // The copy is bound to the target worksheet; each cloned table goes through Add(Table) and
      // so gets a new generated name rather than its source name.
      var tableCollection = new TableCollection( worksheet );

      foreach( var kvp in m_tables )
      {
        tableCollection.Add( kvp.Value.Clone( worksheet ) );
      }

      return tableCollection;
    }

    internal void UpdateRemovedCells( IEnumerable<Cell> cells, int startRowId, int rowIncrement, int startColumnId, int columnIncrement )
    {
      // Only removals are handled: if neither increment is negative, nothing changes.
      if( ( rowIncrement >= 0 ) && ( columnIncrement >= 0 ) )
        return;

      bool isRemovingRow = rowIncrement < 0;

      foreach( var cell in cells )
      {
        // Only the first table range for which the cell is a bound element is considered; cells
        // with no such range are skipped.
        var cellRange = cell.ParentRanges.FirstOrDefault( range => ( ( range.ParentWorksheetElement is Table ) && range.IsBoundElement( cell ) ) );
        if( cellRange != null )
        {
          Table cellTable = cellRange.ParentWorksheetElement as Table;
          CellRange tableAutoFilterRange = cellTable.AutoFilter?.CellRange;

          // Example: startRowId 4 and rowIncrement -3 remove rows 4 to 6 (RowId < 7); a table
          // spanning rows 4 to 6 lies wholly inside and is dropped, keeping its cell values. The
          // column test works the same way with columnIncrement.
          if( ( ( cellRange.StartingElement.RowId >= startRowId ) && ( cellRange.EndingElement.RowId < startRowId - rowIncrement ) )
           || ( ( cellRange.StartingElement.ColumnId >= startColumnId ) && ( cellRange.EndingElement.ColumnId < startColumnId - columnIncrement ) ) )
          {
            // Detaching also removes the range from each cell's ParentRanges, so later cells of
            // the same table no longer match in this loop.
            this.RemoveCore( cellTable.Name, false );
          }
          else
          {
            // The cell is the table's starting corner: removing rows over it is refused, while
            // removing columns moves the start past the removed block, e.g. startColumnId 3 and
            // columnIncrement -2 give column 5.
            if( cellRange.StartingElement.Address == cell.Address )
            {
              if( isRemovingRow )
                throw new InvalidOperationException( "Can't delete a row where a Table is defined. Row " + cellRange.StartingElement.RowId + " actually defines Table " + cellTable.Name );

              cellRange.StartingElement = this.Worksheet.Cells[ cellRange.StartingElement.RowId, Column.GetColumnId( startColumnId - columnIncrement ) ];

              // The AutoFilter, when present, takes the same start cell so both ranges stay
              // aligned.
              if( tableAutoFilterRange != null )
              {
                tableAutoFilterRange.StartingElement = cellRange.StartingElement;
              }
            }
            else
            {
              if( isRemovingRow )
              {
                // The end moves to the row just above the removed block, e.g. startRowId 6 gives
                // row 5; Math.Max keeps the result from going below 0.
                int rowIdToMoveEndingElementTo = Math.Max( 0, startRowId - 1 );

                // Reaching the table's starting row means no rows beyond it would remain, so the
                // removal is refused.
                if( ( rowIdToMoveEndingElementTo ) == cellRange.StartingElement.RowId )
                  throw new InvalidOperationException( "Can't delete all rows of table " + ( cellRange.ParentWorksheetElement as Table ).Name + "." );
                else
                  cellRange.EndingElement = this.Worksheet.Cells[ rowIdToMoveEndingElementTo, cellRange.EndingElement.ColumnId ];
              }
              else
                cellRange.EndingElement = this.Worksheet.Cells[ cellRange.EndingElement.RowId, Column.GetColumnId( startColumnId - 1 ) ];


              // The AutoFilter end follows the new table end.
              if( tableAutoFilterRange != null )
              {
                tableAutoFilterRange.EndingElement = cellRange.EndingElement;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Refuses a row-wise shift that would move only part of a table: if the cell lies in a table
    /// and would move (below endRowId when removing, at or after startRowId when inserting), the
    /// table's columns must fall wholly within startColumnId to endColumnId. Example: inserting
    /// across columns 2 to 4 with a table on columns 1 to 3 throws, since column 1 would stay put.
    /// </summary>
    internal void UpdateRemovedOrInsertedCellFromRows( Cell cell, int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertingCell )
    {
      if( cell == null )
        return;

      var cellRange = cell.ParentRanges.FirstOrDefault( range => ( ( range.ParentWorksheetElement is Table ) && range.Elements.Contains( cell ) ) );
      if( cellRange != null )
      {
        if( ( !isInsertingCell && ( cell.RowId > endRowId ) )
          || ( isInsertingCell && ( cell.RowId >= startRowId ) )
           )
        {
          if( ( ( cellRange.StartingElement.ColumnId >= startColumnId ) && ( cellRange.EndingElement.ColumnId <= endColumnId ) ) == false )
            throw new InvalidOperationException( "This won't work because it would move cells in a table on your worksheet." );
        }
      }
    }

    /// <summary>
    /// Column-wise mirror of the row method: a moved cell's table must span only rows within
    /// startRowId to endRowId.
    /// </summary>
    internal void UpdateRemovedOrInsertedCellFromColumns( Cell cell, int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertingCell )
    {
      if( cell == null )
        return;

      var cellRange = cell.ParentRanges.FirstOrDefault( range => ( ( range.ParentWorksheetElement is Table ) && range.Elements.Contains( cell ) ) );
      if( cellRange != null )
      {
        if( ( !isInsertingCell && ( cell.ColumnId > endColumnId ) )
          || ( isInsertingCell && ( cell.ColumnId >= startColumnId ) )
           )
        {
          if( ( ( cellRange.StartingElement.RowId >= startRowId ) && ( cellRange.EndingElement.RowId <= endRowId ) ) == false )
            throw new InvalidOperationException( "This won't work because it would move cells in a table on your worksheet." );
        }
      }
    }

    internal void Remove( CellRange cellRange )
    {
      if( cellRange == null )
        return;

      this.ValidateCanModify( null );

      // ToList takes a snapshot because Remove changes m_tables, which can't be modified while the
      // Where query enumerates it. Only tables wholly inside the range are removed, and their cell
      // values are cleared.
      foreach( var table in this.GetTablesWithinCellRange( cellRange.StartingElement, cellRange.EndingElement ).ToList() )
      {
        this.Remove( table );
      }
    }

    private void Add( string tableName, Table table )
    {
      // Dictionary.Add throws on a name already present, ignoring case, before the position list
      // is touched, so both stay in step.
      m_tables.Add( tableName, table );
      m_tablePositions.Add( tableName );
    }

    private void RemoveCore( string tableName, bool clearCellValue = true )
    {
      // The indexer throws when the name is absent, so callers check Contains or take the name
      // from a registered table first.
      var tableToRemove = m_tables[ tableName ];

      if( tableToRemove != null )
      {
        if( tableToRemove.CellRange != null )
        {
          // Detaching the range from the table and from each cell's ParentRanges stops the Update
          // methods' ParentRanges lookups from finding this table again.
          tableToRemove.CellRange.ParentWorksheetElement = null;

          foreach( var cell in tableToRemove.CellRange.Elements )
          {
            cell.ParentRanges.Remove( tableToRemove.CellRange );
            // clearCellValue is false when the table is dropped because its rows or columns are
            // being removed.
            if( clearCellValue )
              cell.SetValueInternal( null );
          }
        }

        // A table with a URI string also loses its package part; tables without one have nothing
        // to delete.
        if( !String.IsNullOrEmpty( tableToRemove.UriString ) )
          this.Workbook.Package.DeletePart( new Uri( tableToRemove.UriString, UriKind.Relative ) );

        m_tables.Remove( tableName );
        m_tablePositions.Remove( tableName );
      }
    }

    private void Rename( string oldTableName, string newName, Table newTable )
    {
      // Same detach as RemoveCore, but cell values are kept and no package part is deleted; a null
      // newName only unregisters the old entry.
      var oldTable = m_tables[ oldTableName ];

      if( oldTable.CellRange != null )
      {
        oldTable.CellRange.ParentWorksheetElement = null;

        foreach( var cell in oldTable.CellRange.Elements )
        {
          cell.ParentRanges.Remove( oldTable.CellRange );
        }
      }
      m_tables.Remove( oldTableName );
      m_tablePositions.Remove( oldTableName );
      if( newName != null )
        this.Add( newName, newTable );
    }

    private string CreateName()
    {
      string baseName = "Table";
      // Candidates are "Table" plus the workbook-wide TableCounter, checked against this
      // collection and every worksheet's tables, ignoring case. Example: counter 3 with Table3 on
      // another sheet moves the counter to 4 and returns Table4; a free first candidate leaves the
      // counter unchanged.
      string tableName = baseName + this.Workbook.TableCounter;

      while( this.Contains( tableName ) || this.Workbook.Worksheets.Any( worksheet => worksheet.Tables.Contains( tableName ) ) )
        tableName = baseName + ++this.Workbook.TableCounter;

      return tableName;
    }

    /// <summary>
    /// Bounds are inclusive on both axes, so sharing a single edge cell counts: rows 5 to 8 meet a
    /// table on rows 2 to 5 when the columns also meet.
    /// </summary>
    private bool TableIntersectsWithExistingTable( int startRowId, int startColumnId, int endRowId, int endColumnId )
    {
      // Returns True if inserting a table using the specified bounds would intersect with another existing table.

      return m_tables.Any( table =>
                           ( startRowId <= table.Value.CellRange.EndingElement.RowId ) && ( endRowId >= table.Value.CellRange.StartingElement.RowId )
                        && ( startColumnId <= table.Value.CellRange.EndingElement.ColumnId ) && ( endColumnId >= table.Value.CellRange.StartingElement.ColumnId )
                     );
    }

    private bool TableIntersectsWithExistingTable( string startCellAddress, string endCellAddress )
    {
      // Returns True if inserting a table using the specified bounds would intersect with another existing table.

      Cell startingCell = this.Worksheet.Cells[ startCellAddress ];
      Cell endingCell = this.Worksheet.Cells[ endCellAddress ];

      // Addresses are turned into row and column ids through the worksheet's cell lookup, then the
      // numeric test applies.
      return this.TableIntersectsWithExistingTable( startingCell.RowId, startingCell.ColumnId, endingCell.RowId, endingCell.ColumnId );
    }

    /// <summary>
    /// Containment is inclusive: a table whose edges coincide with the range's edges is included.
    /// </summary>
    private IEnumerable<Table> GetTablesWithinCellRange( Cell startingCell, Cell endingCell )
    {
      // Returns all the tables that are contained between the specified cell range.

      return this.m_tables.Where( table =>
                                  ( ( table.Value.CellRange.StartingElement.RowId >= startingCell.RowId ) && ( table.Value.CellRange.StartingElement.ColumnId >= startingCell.ColumnId ) && ( table.Value.CellRange.EndingElement.RowId <= endingCell.RowId ) && ( table.Value.CellRange.EndingElement.ColumnId <= endingCell.ColumnId ) )
                                ).Select( keyValuePair => keyValuePair.Value );
    }

    public IEnumerator<Table> GetEnumerator()
    {
      // Enumerates the dictionary values, not the order kept in m_tablePositions.
      return ( m_tables.Values ).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
