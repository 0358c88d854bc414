/*
 * Holds the cells of one row, keyed by column number. The indexers create missing cells and also
 * register them in the worksheet's column collection, so the row and column views stay in step.
 * GetCellOrNull reads without creating anything. Clone copies cells into another worksheet, and
 * enumeration returns cells in ascending column order.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public class RowCellCollection :
    WorksheetElement,
    IEnumerable<Cell>
  {
    private Dictionary<int, Cell> m_cells;
    private readonly Row m_parentRow;

    internal RowCellCollection( Worksheet worksheet, Row parentRow )
      : base( worksheet )
    {
      m_parentRow = parentRow;
      // The dictionary capacity is taken from the worksheet's initial column count.
      m_cells = new Dictionary<int, Cell>( (int)worksheet.InitialColumnCount );
    }

    public int Count
    {
      get
      {
        return m_cells.Count;
      }
    }

    public Cell this[ int columnId ]
    {
      get
      {
        return GetCell( columnId );
      }
    }

    public Cell this[ string columnId ]
    {
      get
      {
        if( !HelperFunctions.IsColumnIdValid( columnId ) )
          throw new InvalidDataException( "ColumnId " + columnId + " is invalid in row " + m_parentRow.Id.ToString() + "." );

        var columnIdValue = CellHelper.ConvertLetterToNumber( columnId );
        // After parsing the letters, the number must lie in [0, Column.MaxColumnCount), otherwise
        // an InvalidDataException is thrown.
        if( ( columnIdValue < 0 ) || ( columnIdValue >= Column.MaxColumnCount ) )
          throw new InvalidDataException( "ColumnIdValue " + columnIdValue.ToString() + " is invalid in row " + m_parentRow.Id.ToString() + "." );

        return this[ columnIdValue ];
      }
    }

    internal Cell this[ CellAddressObject cellAddressObject ]
    {
      get
      {
        return GetCell( cellAddressObject.ColumnId );
      }
    }

    internal Cell GetCell( string cellAddress )
    {
      var columnId = HelperFunctions.GetColumnIdFromCellAddress( cellAddress );
      return GetCell( columnId );
    }

    internal Cell GetCellOrNull( int columnId )
    {
      Cell cell = null;
      if( m_cells.TryGetValue( columnId, out cell ) )
      {
        // Getting a cell would cause it to be a part of the xml
        // SO do not return cell that are unsused (no value, no style, no annotation and no parent range)
        if( ( cell.Value != null ) || ( !cell.IsUsingDefaultStyle() || cell.IsFormula() )
          || ( cell.ParentRanges.Count > 0 ) || ( cell.HasAnnotation() ) )
          return cell;
      }
      return null;
    }

    internal RowCellCollection Clone( Worksheet worksheet, Row row )
    {
      var cloneCells = new RowCellCollection( worksheet, row );

      foreach( var keyValuePair in m_cells )
      {
        // Cloned cells go only into this row's map, through Add; the worksheet's column
        // collections are not touched.
        cloneCells.Add( keyValuePair.Key, keyValuePair.Value.Clone( worksheet ) );
      }
      return cloneCells;
    }

    internal void Clear()
    {
      foreach( var cell in this.m_cells.Values )
      {
        // Each cell leaves its column's collection before it is reset, then the row map is
        // emptied.
        this.Worksheet.Columns[cell.ColumnId].Cells.RemoveCell( m_parentRow.Id );
        cell.Reset();
      }
      this.m_cells.Clear();
    }

    internal void SetCellColumnId( int oldColumnId, int newColumnId )
    {
      // make the columnId update
      var cell = this[oldColumnId];
      m_cells.Remove( oldColumnId );
      cell.SetColumnId( newColumnId );

      // A cell already at the new column is dropped from this row's map and replaced. The column
      // collections are not updated here.
      if( m_cells.ContainsKey( newColumnId ) )
        m_cells.Remove( newColumnId );
      m_cells.Add( newColumnId, cell );
    }

    internal void RemoveCell( int columnId )
    {
      this.m_cells.Remove( columnId );
    }

    internal void Add( int columnId, Cell cell )
    {
      Cell otherCell;
      // An existing entry wins, so adding a second cell for the same column is ignored.
      if( !this.m_cells.TryGetValue( columnId, out otherCell ) )
      {
        this.m_cells.Add( columnId, cell );
      }
    }

    private Cell GetCell( int columnId )
    {
      HelperFunctions.ValidateColumnID( columnId );

      Cell cell;
      if( !m_cells.TryGetValue( columnId, out cell ) )
      {
        // A new cell is stored in both the row map and the column's map, keyed by row Id there.
        cell = new Cell( this.Worksheet, m_parentRow.Id, columnId );
        this.m_cells.Add( columnId, cell );
        this.Worksheet.Columns[columnId].Cells.Add( m_parentRow.Id, cell );
      }
      return cell;
    }

    public IEnumerator<Cell> GetEnumerator()
    {
      // Sorting by key gives column order; GetUnorderedCells skips the sort.
      return m_cells.OrderBy( entry => entry.Key ).Select( entry => entry.Value ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    internal IEnumerable<Cell> GetUnorderedCells()
    {
      return m_cells.Select( entry => entry.Value );
    }
  }
}
