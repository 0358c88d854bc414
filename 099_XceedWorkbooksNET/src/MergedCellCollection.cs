using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The merged cell ranges of a worksheet (the mergeCells element). Each range is a CellRange
  /// whose ParentWorksheetElement is this collection; merged ranges may not overlap.
  /// </summary>
  public class MergedCellCollection : WorksheetElement, IEnumerable<CellRange>
  {
    private readonly List<CellRange> m_mergedCells = new List<CellRange>();

    internal MergedCellCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public int Count
    {
      get
      {
        return m_mergedCells.Count;
      }
    }

    public CellRange this[ int index ]
    {
      get
      {
        return m_mergedCells[ index ];
      }
    }

    #region Internal methods

    /// <summary>
    /// With isAcross, each row of the area is merged on its own.
    /// </summary>
    internal void Add( int startRowId, int startColumnId, int endRowId, int endColumnId, bool isCenter, bool isAcross )
    {
      if( !isAcross )
      {
        this.Add( new CellRange( this.Worksheet, startRowId, startColumnId, endRowId, endColumnId ), isCenter );
        return;
      }

      // Min and Max let the rows be given in either order. A single-column area produces one-cell
      // ranges, which the other Add ignores.
      for( int rowId = Math.Min( startRowId, endRowId ); rowId <= Math.Max( startRowId, endRowId ); rowId++ )
      {
        this.Add( new CellRange( this.Worksheet, rowId, startColumnId, rowId, endColumnId ), isCenter );
      }
    }

    internal void Add( CellRange range, bool isCenter )
    {
      if( range == null )
        throw new ArgumentNullException( "range" );

      // A single cell is not merged.
      if( range.StartingElement == range.EndingElement )
        return;

      // The check runs before anything changes, so a rejected range leaves the collection
      // untouched. Intersects counts bounds inclusively, so ranges that share even one cell
      // overlap.
      if( m_mergedCells.Any( mergedRange => MergedCellCollection.Intersects( mergedRange, range ) ) )
        throw new InvalidDataException( "The range " + range.ToString() + " overlaps a merged range of Worksheet " + this.Worksheet.Name + "." );

      // The collection keeps its own range, bound to its cells.
      var mergedCellRange = new CellRange( this.Worksheet, range.StartingElement, range.EndingElement );
      // The parent is what marks this range as a merge. UpdateRemovedCells and
      // UpdateRemovedOrInsertedCellFromColumns find a cell's merge through it.
      mergedCellRange.ParentWorksheetElement = this;
      HelperFunctions.BindToCells( mergedCellRange );
      m_mergedCells.Add( mergedCellRange );

      if( isCenter )
      {
        // Only the top-left cell's style is centered.
        mergedCellRange.StartingElement.Style.Alignment.Horizontal = HorizontalAlignment.Center;
      }
    }

    /// <summary>
    /// Unmerges every merged range that lies inside range.
    /// </summary>
    internal void Remove( CellRange range )
    {
      if( range == null )
        return;

      // ToList takes a snapshot because RemoveCore changes m_mergedCells. Enumerating the Where
      // query directly would throw InvalidOperationException.
      foreach( var mergedRange in m_mergedCells.Where( mergedRange => MergedCellCollection.Contains( range, mergedRange ) ).ToList() )
      {
        this.RemoveCore( mergedRange );
      }
    }

    internal void RemoveWhenIntersecting( CellRange range )
    {
      if( range == null )
        return;

      // ToList takes a snapshot for the same reason as in Remove.
      foreach( var mergedRange in m_mergedCells.Where( mergedRange => MergedCellCollection.Intersects( mergedRange, range ) ).ToList() )
      {
        this.RemoveCore( mergedRange );
      }
    }

    /// <summary>
    /// Called while rows or columns are deleted (a negative increment): a merged range inside the
    /// deleted ones is removed, one that starts in them is unmerged, one that ends in them is cut
    /// back to end just before them.
    /// </summary>
    internal void UpdateRemovedCells( IEnumerable<Cell> cells, int startRowId, int rowIncrement, int startColumnId, int columnIncrement )
    {
      // Only deletions are handled here.
      if( ( rowIncrement >= 0 ) && ( columnIncrement >= 0 ) )
        return;

      bool areRowsRemoved = ( rowIncrement < 0 );

      foreach( Cell cell in cells.ToList() )
      {
        CellRange mergedRange = cell.ParentRanges.FirstOrDefault( range => ( range.ParentWorksheetElement is MergedCellCollection ) && range.IsBoundElement( cell ) );
        // This skips a range already removed through another of its cells earlier in this loop, or
        // a range held by another collection.
        if( ( mergedRange == null ) || !m_mergedCells.Contains( mergedRange ) )
          continue;

        // The deleted rows run from startRowId to startRowId - rowIncrement - 1. Example: with
        // startRowId 5 and rowIncrement -3, rows 5 to 7 are deleted. A merge over rows 5 to 7 is
        // removed, one over 6 to 9 is unmerged, and one over 3 to 6 becomes 3 to 4.
        if( areRowsRemoved
            ? ( mergedRange.StartingElement.RowId >= startRowId && mergedRange.EndingElement.RowId < startRowId - rowIncrement )
            : ( mergedRange.StartingElement.ColumnId >= startColumnId && mergedRange.EndingElement.ColumnId < startColumnId - columnIncrement ) )
        {
          this.RemoveCore( mergedRange );
        }
        else if( areRowsRemoved ? ( mergedRange.StartingElement.RowId >= startRowId ) : ( mergedRange.StartingElement.ColumnId >= startColumnId ) )
        {
          this.RemoveCore( mergedRange );
        }
        else if( areRowsRemoved )
        {
          mergedRange.EndingElement = this.Worksheet.Cells[ Row.GetRowId( startRowId - 1 ), mergedRange.EndingElement.ColumnId ];
        }
        else
        {
          mergedRange.EndingElement = this.Worksheet.Cells[ mergedRange.EndingElement.RowId, Column.GetColumnId( startColumnId - 1 ) ];
        }
      }
    }

    /// <summary>
    /// Cells of the rows startRowId to endRowId are shifted sideways: a merged range reaching out
    /// of those rows can't follow them and is unmerged.
    /// </summary>
    internal void UpdateRemovedOrInsertedCellFromColumns( Cell cell, int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertingCell )
    {
      if( cell == null )
        return;

      CellRange mergedRange = cell.ParentRanges.FirstOrDefault( range => ( range.ParentWorksheetElement is MergedCellCollection ) && range.Elements.Contains( cell ) );
      if( mergedRange == null )
        return;

      // Deleting moves the cells right of endColumnId, and inserting moves those at or after
      // startColumnId. Other cells keep their place.
      if( ( ( !isInsertingCell ) && ( cell.ColumnId > endColumnId ) ) || ( ( isInsertingCell ) && ( cell.ColumnId >= startColumnId ) ) )
      {
        if( ( mergedRange.StartingElement.RowId < startRowId ) || ( mergedRange.EndingElement.RowId > endRowId ) )
        {
          this.RemoveCore( mergedRange );
        }
      }
    }

    internal void Read( XmlReader xmlReader )
    {
      // A self-closing mergeCells element has no children. Reading on would consume the elements
      // that follow it.
      if( xmlReader.IsEmptyElement )
        return;

      while( xmlReader.Read() )
      {
        if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.LocalName == "mergeCell" ) )
        {
          var reference = xmlReader.GetAttribute( "ref" );
          if( !string.IsNullOrEmpty( reference ) )
          {
            // A ref holding a single address gives a one-cell range. Ranges read here skip the
            // overlap and single-cell checks of Add.
            var addresses = reference.Split( ':' );
            var range = new CellRange( this.Worksheet, addresses[ 0 ], ( addresses.Length > 1 ) ? addresses[ 1 ] : addresses[ 0 ] );
            range.ParentWorksheetElement = this;
            HelperFunctions.BindToCells( range );
            m_mergedCells.Add( range );
          }
        }

        // The loop stops with the reader on the closing mergeCells tag.
        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.LocalName == "mergeCells" ) )
          break;
      }
    }

    /// <summary>
    /// Writes one mergeCell per range; the caller writes the enclosing mergeCells element.
    /// </summary>
    internal void Write( XmlWriter xmlWriter )
    {
      foreach( var range in m_mergedCells )
      {
        xmlWriter.WriteStartElement( "mergeCell" );
        xmlWriter.WriteAttributeString( "ref", range.StartingElement.Address + ":" + range.EndingElement.Address );
        xmlWriter.WriteEndElement();
      }
    }

    internal MergedCellCollection Clone( Worksheet worksheet )
    {
      var clone = new MergedCellCollection( worksheet );
      foreach( var range in m_mergedCells )
      {
        // Ranges are rebuilt by address on the new worksheet, so the clone binds to that
        // worksheet's cells, not to these.
        var cloneRange = new CellRange( worksheet, range.StartingElement.Address, range.EndingElement.Address );
        cloneRange.ParentWorksheetElement = clone;
        HelperFunctions.BindToCells( cloneRange );
        clone.m_mergedCells.Add( cloneRange );
      }
      return clone;
    }

    #endregion

    #region Private methods

    private void RemoveCore( CellRange mergedRange )
    {
      // Only a range still in the list is unbound, so removing it twice does nothing.
      if( m_mergedCells.Remove( mergedRange ) )
      {
        mergedRange.ParentWorksheetElement = null;
        foreach( Cell cell in mergedRange.Elements )
        {
          // ReferenceEquals removes this exact instance, even from a cell that holds an equal
          // range from elsewhere.
          cell.ParentRanges.RemoveAll( range => object.ReferenceEquals( range, mergedRange ) );
        }
      }
    }

    private static bool Intersects( CellRange first, CellRange second )
    {
      // Both ranges must have start not after end on each axis. Example: A1:B2 and B2:C3 intersect
      // at B2.
      return ( first.StartingElement.RowId <= second.EndingElement.RowId ) && ( second.StartingElement.RowId <= first.EndingElement.RowId )
          && ( first.StartingElement.ColumnId <= second.EndingElement.ColumnId ) && ( second.StartingElement.ColumnId <= first.EndingElement.ColumnId );
    }

    private static bool Contains( CellRange outer, CellRange inner )
    {
      return ( outer.StartingElement.RowId <= inner.StartingElement.RowId ) && ( inner.EndingElement.RowId <= outer.EndingElement.RowId )
          && ( outer.StartingElement.ColumnId <= inner.StartingElement.ColumnId ) && ( inner.EndingElement.ColumnId <= outer.EndingElement.ColumnId );
    }

    #endregion

    #region IEnumerable implementation

    public IEnumerator<CellRange> GetEnumerator()
    {
      return m_mergedCells.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion
  }
}
