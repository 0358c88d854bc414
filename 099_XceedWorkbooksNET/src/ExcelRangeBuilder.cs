/*
 * Keeps a set of notations such as "A1" or "B1:C2" and, when asked, a dictionary of single cells
 * expanded from them. CellAddresses builds that dictionary on first read. After that, the add and
 * remove methods keep it in step; before then, only the notation set changes. GetNotations turns
 * the remaining cells back into compact rectangles through GetRangesObjects. CheckIfEmpty raises
 * OnRangeEmptyEvent when nothing is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{

  public class ExcelRangeBuilder
  {
    private Dictionary<String, CellAddressObject> m_cells;

    internal event EventHandler<EventArgs> OnRangeEmptyEvent;
    internal Dictionary<String, CellAddressObject> CellAddresses
    {
      get
      {
        if( m_cells == null )
        {
          // The dictionary is assigned before the loop because AddCell ignores cells while m_cells
          // is null.
          m_cells = new Dictionary<string, CellAddressObject>();
          foreach( var notation in Notations )
            ExtractCells( notation );
        }
        return m_cells;
      }
    }
    internal HashSet<String> Notations { get; private set; } = new HashSet<string>();

    public List<String> ExtractCellAdressesFromNotations()
    {
      return CellAddresses.Keys.ToList();
    }

    public void Add( string notation )
    {
      if (string.IsNullOrEmpty(notation))
        return;

      CellAddressObject start, end;
      // The helper strips "$", swaps reversed corners and collapses equal ones. So "$C$3:A1" is
      // stored as "A1:C3" and "B2:B2" as "B2", and the set drops duplicates.
      ExcelNotationHelper.RangeNotationToCellAdresses( notation, out start, out end );

      if (start == null)
        throw new DataValidationException("Invalid notation: " + notation + "    - is not a valid excel notations. Usage: 'A1' or 'B1:C2'");

      if (end == null)
        Notations.Add(start.Address);
      else
        Notations.Add(start.Address + ":" + end.Address);

      // Extract Cells if needed
      if (m_cells != null)
        ExtractCells(end == null ? start.Address : start.Address + ":" + end.Address);
    }

    public List<string> GetNotations()
    {
      // return all notations
      if( ( m_cells == null ) || ( m_cells.Count == 0 ) )
        return Notations.ToList();

      // create unused range objects from notation
      var ranges = GetRangesObjects();

      // convert range objects from new notations
      var notations = new List<string>();
      foreach( var range in ranges )
      {
        // A single-cell pair holds the same object at both ends, so this reference check writes it
        // as "A1" rather than "A1:A1".
        if( range.Item1 == range.Item2 )
          notations.Add( range.Item1.Address );
        else
          notations.Add( range.Item1.Address + ":" + range.Item2.Address );
      }

      return notations;
    }

    internal void Add( IEnumerable<string> notations )
    {
      if( notations == null )
        return;

      foreach( var notation in notations )
        Add( notation );
    }

    internal void AddCell( string cell )
    {
      var cellAdress = CellAddressObject.Create( cell );
      // The cell is skipped when its address does not parse, when the cells have not been expanded
      // yet, or when the exact key is already present.
      if( ( cellAdress == null ) || ( m_cells == null ) || m_cells.ContainsKey( cell ) )
        return;

      m_cells[cell] = cellAdress;
    }

    internal void AddRange( string range )
    {
      CellAddressObject start, end;
      ExcelNotationHelper.RangeNotationToCellAdresses( range, out start, out end );

      // A single cell or equal corners leaves end null, so nothing is expanded here.
      if( ( start == null ) || ( end == null ) )
        return;

      if( ( start.RowId > end.RowId ) || ( start.ColumnId > end.ColumnId ) )
        return;

      for( int i = start.RowId; i <= end.RowId; i++ )
      {
        for( int j = start.ColumnId; j <= end.ColumnId; j++ )
        {
          // RowId is zero-based, hence the +1 when the address text is rebuilt.
          AddCell( CellHelper.ConvertNumberToLetter( j ) + ( ( i ) + 1 ).ToString() );
        }
      }
    }

    internal void CheckIfEmpty()
    {
      // The event also fires when notations remain but every expanded cell has been removed.
      if( ( this.Notations.Count == 0 )
        || ( ( m_cells != null ) && ( m_cells.Count == 0 ) )
        )
      {
        if( OnRangeEmptyEvent != null )
          OnRangeEmptyEvent( this, EventArgs.Empty );
      }
    }

    internal void ExtractCells( string notation )
    {
      if( notation.Contains( ':' ) )
        AddRange( notation );
      else
        AddCell( notation );
    }

    internal List<CellAddressPair> GetRangesObjects()
    {
      if( m_cells.Count == 0 )
        return new List<CellAddressPair>();

      var newNotations = new List<CellAddressPair>();
      // Sorting by column and then by row puts each column's cells next to each other, so vertical
      // runs can grow.
      var cellsAddresses = m_cells.Values.OrderBy( cell => cell.ColumnId ).ThenBy( cell => cell.RowId ).ToList();

      // Create start cell
      var start = cellsAddresses[0];
      var end = cellsAddresses[0];

      // The extra pass at i == Count flushes the last run. For example, A1, A2, B1, B2 first give
      // A1:A2. The B1:B2 run starts one column to the right with the same top and bottom rows, so
      // the last pair is widened to A1:B2.
      for( int i = 0; i < cellsAddresses.Count + 1; i++ )
      {
        // Same column AND 1 row below
        if( ( i < cellsAddresses.Count ) && ( cellsAddresses[i].RowId <= ( end.RowId + 1 ) )
          && ( end.ColumnId == cellsAddresses[i].ColumnId ) )
        {
          end = cellsAddresses[i];
        }
        else
        {
          // Get previous value
          var previous = newNotations.LastOrDefault();
          if( ( previous != null ) && ( previous.Item1 != null ) &&
            ( ( start.ColumnId == previous.Item2.ColumnId + 1 ) && ( start.RowId == previous.Item1.RowId ) )
            &&
            ( end.RowId == previous.Item2.RowId ) )
          {
            newNotations[newNotations.Count - 1] = new CellAddressPair( previous.Item1, end );
          }
          else
          {
            // Add Range
            newNotations.Add( new CellAddressPair( start, end ) );
          }

          // Finished
          if( i == cellsAddresses.Count )
            break;

          start = cellsAddresses[i];
          end = cellsAddresses[i];
        }
      }

      return newNotations;
    }

    internal bool RemoveCell( string cell, bool remove = true )
    {
      bool effect = false;
      // Returns true if the address left the expanded cells, the stored single-cell notations, or
      // both. A range notation that contains the cell stays stored.
      if( ( m_cells != null ) && ( m_cells.ContainsKey( cell ) ) )
      {
        m_cells.Remove( cell );
        effect = true;
      }

      if( Notations.Contains( cell ) )
      {
        Notations.Remove( cell );
        effect = true;
      }

      if( remove )
        CheckIfEmpty();
      return effect;
    }

    internal bool RemoveRange( string range )
    {
      bool effect = false;
      // Start
      for( int i = 0; i < Notations.Count; i++ )
      {
        // Only an exact copy of the stored string is removed, so "C3:A1" does not match a stored
        // "A1:C3".
        if( Notations.Contains( range ) )
        {
          Notations.Remove( range );
          effect = true;
          break;
        }
      }

      if( m_cells == null )
        return effect;

      // extract start and end
      CellAddressObject start, end;
      ExcelNotationHelper.RangeNotationToCellAdresses( range, out start, out end );

      if( ( start == null ) || ( end == null ) )
        return effect;

      if( ( start.RowId > end.RowId ) || ( start.ColumnId > end.ColumnId ) )
        return effect;

      // RemoveCell gets false, so no empty check runs, either per cell or for the whole range.
      for( int i = start.RowId; i <= end.RowId; i++ )
      {
        for( int j = start.ColumnId; j <= end.ColumnId; j++ )
        {
          // The result tells whether any cell of the range was removed.
          effect = RemoveCell( CellHelper.ConvertNumberToLetter( j ) + ( ( i ) + 1 ).ToString(), false ) || effect;
        }
      }
      return effect;
    }
  }

  /// <summary>
  /// Top-left and bottom-right corners of one rectangle built by GetRangesObjects.
  /// </summary>
  internal class CellAddressPair
  {
    public CellAddressObject Item1 { get; set; }

    public CellAddressObject Item2 { get; set; }

    public CellAddressPair( CellAddressObject item1, CellAddressObject item2 )
    {
      this.Item1 = item1;
      this.Item2 = item2;
    }
  }
}
