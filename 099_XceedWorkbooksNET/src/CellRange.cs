/*
 * Represents a rectangular block of cells on one worksheet, held as an ordered top-left and
 * bottom-right corner cell. SetElements is where the corners are set: it orders them, registers
 * the range in each covered cell's ParentRanges, and raises PropertyChanged when a corner moves.
 * GetElements lists the block row by row, and that order drives copying, clearing, replacing and
 * styling. Most modifying operations call ValidateCanModify first, then act on the cells or on the
 * worksheet's merged cells, tables and data validations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public class CellRange : StyledRange<Cell>
  {
    internal CellRange( Worksheet worksheet, string startAddress, string endAddress )
      : base( worksheet, startAddress, endAddress )
    {
    }

    internal CellRange( Worksheet worksheet, Cell startWorksheetElement, Cell endWorksheetElement )
      : base( worksheet, startWorksheetElement, endWorksheetElement )
    {
    }

    /// <summary>
    /// A one-cell range: both corners are the same cell.
    /// </summary>
    internal CellRange( Worksheet worksheet, int startingWorksheetRowId, int startingWorksheetColumnId )
      : base( worksheet )
    {
      Cell worksheetElement = this.Worksheet.Cells[ startingWorksheetRowId, startingWorksheetColumnId ];
      SetElements( worksheetElement, worksheetElement );
    }

    internal CellRange( Worksheet worksheet, int startingWorksheetRowId, int startingWorksheetColumnId, int endingWorksheetRowId, int endingWorksheetColumnId )
      : base( worksheet )
    {
      SetElements(
          this.Worksheet.Cells[ startingWorksheetRowId, startingWorksheetColumnId ],
          this.Worksheet.Cells[ endingWorksheetRowId, endingWorksheetColumnId ] );
    }

    /// <summary>
    /// Computed from the corner ids alone. For example, B2:D5 spans RowIds 1 to 4 and three
    /// columns, so the count is 4 × 3 = 12.
    /// </summary>
    public override int Count
    {
      get
      {
        return ( ( this.EndingElement.RowId - this.StartingElement.RowId ) + 1 ) * ( ( this.EndingElement.ColumnId - this.StartingElement.ColumnId ) + 1 );
      }
    }

    /// <summary>
    /// Write-only. Null removes the validations on this range's address text; any other value is
    /// attached to this range.
    /// </summary>
    public DataValidation DataValidation
    {
      set
      {
        if( value == null )
        {
          this.Worksheet.DataValidations.RemoveValidationsOnRange( this.ToString() );
        }
        else
        {
          this.Worksheet.DataValidations.AddFromRange( value, this );
        }
      }
    }

    public override string ToString()
    {
      return this.StartingElement.Address + ":" + this.EndingElement.Address;
    }

    public override int ReplaceContent( object searchValue, object newValue )
    {
      this.ValidateCanModify( null );

      return HelperFunctions.ReplaceContent( searchValue, newValue, this.GetElements() );
    }

    public override int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues )
    {
      this.ValidateCanModify( null );

      return HelperFunctions.ReplaceContents( searchValues, newValues, this.GetElements() );
    }

    /// <summary>
    /// Merged areas that touch the range, and tables on it, are dropped before the cell contents
    /// are cleared.
    /// </summary>
    public override void Clear( ClearOptions clearOptions = ClearOptions.All )
    {
      this.ValidateCanModify( null );

      this.Worksheet.MergedCells.RemoveWhenIntersecting( this );
      this.Worksheet.Tables.Remove( this );

      // When a range is cleared, if a cell is empty, we want it to disappear.
      var removableElements = new List<Cell>();

      foreach( var element in this.Elements )
      {
        element.Clear( clearOptions );

        if( element.CanRemove() )
        {
          removableElements.Add( element );
        }
      }

      // Removal happens in a second pass so that no cell leaves its row while Elements is still
      // being walked.
      foreach( var element in removableElements )
      {
        element.Worksheet.Rows[ element.RowId ].RemoveCell( element, true );
      }
    }

    public List<Cell> GetValidationResults()
    {
      var resultsCells = new List<Cell>();

      foreach( var element in this.Elements )
      {
        if( !element.GetValidationResult() )
        {
          resultsCells.Add( element );
        }
      }

      // Returns null, not an empty list, when every cell passes validation, so callers must check
      // for null.
      return ( resultsCells.Count > 0 ) ? resultsCells : null;
    }

    public override bool Equals( object obj )
    {
      CellRange range = obj as CellRange;

      if( range == null )
        return false;

      // Count is compared first as a cheap mismatch test; two ranges are equal only when all four
      // corner ids match.
      if( this.Count != range.Count )
        return false;

      return ( this.m_startingElement.RowId.Equals( range.StartingElement.RowId ) )
          && ( this.m_startingElement.ColumnId.Equals( range.StartingElement.ColumnId ) )
          && ( this.m_endingElement.RowId.Equals( range.EndingElement.RowId ) )
          && ( this.m_endingElement.ColumnId.Equals( range.EndingElement.ColumnId ) );
    }

    public override int GetHashCode()
    {
      // XORs the count with the four corner ids, so ranges that Equals treats as equal get the
      // same hash.
      return this.Count.GetHashCode() ^ this.m_startingElement.RowId.GetHashCode() ^ this.m_startingElement.ColumnId.GetHashCode() ^ this.m_endingElement.RowId.GetHashCode() ^ this.m_endingElement.ColumnId.GetHashCode();
    }

    public void MergeCells( bool isCenter = true, bool isAcross = false )
    {
      this.ValidateCanModify( null );

      if( isAcross )
      {
        // Merging across passes the four corner ids and a true flag instead of the range object.
        this.Worksheet.MergedCells.Add( this.StartingElement.RowId, this.StartingElement.ColumnId, this.EndingElement.RowId, this.EndingElement.ColumnId, isCenter, true );

        return;
      }

      this.Worksheet.MergedCells.Add( this, isCenter );
    }

    public void UnmergeCells()
    {
      this.ValidateCanModify( null );

      // Remove any merge range that is in this range.
      this.Worksheet.MergedCells.Remove( this );
    }

    public void CutAndPasteTo( string cellAddress, PasteOptions pasteOptions = PasteOptions.All, Worksheet otherWorksheet = null )
    {
      this.CopyAndPasteTo( cellAddress, pasteOptions, otherWorksheet, CopyOptions.Cut );
    }

    public void CutAndPasteTo( int rowId, int columnId, PasteOptions pasteOptions = PasteOptions.All, Worksheet otherWorksheet = null )
    {
      this.CopyAndPasteTo( rowId, columnId, pasteOptions, otherWorksheet, CopyOptions.Cut );
    }

    /// <summary>
    /// The address goes through CellAddressObject.Create, so `$` markers are ignored and text it
    /// cannot parse raises InvalidDataException.
    /// </summary>
    public void CopyAndPasteTo( string cellAddress, PasteOptions pasteOptions = PasteOptions.All, Worksheet otherWorksheet = null, CopyOptions copyOption = CopyOptions.Copy )
    {
      var address = CellAddressObject.Create( cellAddress );

      if( address == null )
        throw new System.IO.InvalidDataException( "Invalid Cell Address." );

      this.CopyAndPasteTo( address.RowId, address.ColumnId, pasteOptions, otherWorksheet, copyOption );
    }

    /// <summary>
    /// The destination is the new top-left corner. Each cell keeps its offset from the source
    /// top-left unless Transpose swaps the offsets. When otherWorksheet is null, the paste stays on
    /// this worksheet.
    /// </summary>
    public void CopyAndPasteTo( int rowId, int columnId, PasteOptions pasteOptions = PasteOptions.All, Worksheet otherWorksheet = null, CopyOptions copyOption = CopyOptions.Copy )
    {
      HelperFunctions.ValidateColumnID( columnId );
      HelperFunctions.ValidateRowID( rowId );

      Worksheet newWorksheet = otherWorksheet ?? this.Worksheet;

      // Cells are listed first; a plain paste orders them so that an overlapping destination cannot
      // overwrite source cells before they are read.
      var copiedCells = this.CopyCells();

      // These are the offsets from the source top-left to the destination. For example, moving
      // B2:D5 to C4 gives a rowIncrement of 2 and a columnIncrement of 1.
      int rowIncrement = rowId - this.StartingElement.RowId;
      int columnIncrement = columnId - this.StartingElement.ColumnId;

      if( pasteOptions.HasFlag( PasteOptions.Transpose ) )
      {
        foreach( var element in copiedCells )
        {
          // Transposing swaps each cell's row and column offsets from the range's top-left corner, so
          // in B2:D5, C2 maps to row rowId+1, column columnId.
          this.Worksheet.Cells[ element.RowId, element.ColumnId ].CopyAndPasteTo( newWorksheet.Cells[ rowId + ( element.ColumnId - this.StartingElement.ColumnId ), columnId + ( element.RowId - this.StartingElement.RowId ) ], pasteOptions, copyOption );
        }
      }
      else
      {
        // Pasting down or right in the same worksheet starts from the last cell.
        if( ( newWorksheet == this.Worksheet ) && ( ( rowIncrement > 0 ) || ( ( rowIncrement == 0 ) && ( columnIncrement > 0 ) ) ) )
          copiedCells.Reverse();

        // Example of the reversed order: A1:A3 pasted to A2 copies A3 to A4, then A2 to A3, then
        // A1 to A2, so each source cell is read before it is overwritten.
        foreach( var element in copiedCells )
        {
          // The clones only supply coordinates; each paste reads the live source cell on this
          // worksheet.
          this.Worksheet.Cells[ element.RowId, element.ColumnId ].CopyAndPasteTo( newWorksheet.Cells[ element.RowId + rowIncrement, element.ColumnId + columnIncrement ], pasteOptions, copyOption );
        }
      }
    }

    protected internal override Cell GetWorksheetElement( string address )
    {
      return this.Worksheet.Cells[ address ];
    }

    /// <summary>
    /// Called by the constructors and whenever the corners change. The old range is cloned only
    /// when both corners already exist and PropertyChanged has a subscriber, because the clone
    /// serves only as an event argument.
    /// </summary>
    protected internal override void SetElements( Cell first, Cell second )
    {
      CellRange oldRange = null;

      if( ( this.StartingElement != null ) && ( this.EndingElement != null ) && ( this.PropertyChanged != null ) )
      {
        oldRange = this.Clone( this.Worksheet );
      }

      // The corners are put in order, so passing D5 and B2 produces B2:D5.
      int rowStart = Math.Min( first.RowId, second.RowId );
      int columnStart = Math.Min( first.ColumnId, second.ColumnId );
      int rowEnd = Math.Max( first.RowId, second.RowId );
      int columnEnd = Math.Max( first.ColumnId, second.ColumnId );

      this.m_startingElement = this.Worksheet.Cells[ rowStart, columnStart ];
      this.m_endingElement = this.Worksheet.Cells[ rowEnd, columnEnd ];

      foreach( Cell e in this.Elements )
      {
        // The Contains check keeps the range from being listed twice when SetElements runs again
        // over the same cells.
        if( !e.ParentRanges.Contains( this ) )
        {
          e.ParentRanges.Add( this );
        }
      }

      // Raise property changed event
      if( oldRange != null )
      {
        // Takes the temporary clone out of the old cells' ParentRanges, so it survives only as an
        // event argument.
        foreach( Cell element in oldRange.Elements )
        {
          element.ParentRanges.Remove( oldRange );
        }

        // Each changed corner raises its own event and marks the range dirty; when both corners
        // stay the same, no event fires.
        if( oldRange.StartingElement != this.StartingElement )
        {
          this.OnPropertyChanged( "StartingElement", oldRange, this );
          this.m_isDirty = true;
        }

        if( oldRange.EndingElement != this.EndingElement )
        {
          this.OnPropertyChanged( "EndingElement", oldRange, this );
          this.m_isDirty = true;
        }
      }

      this.m_elements = null;
    }

    /// <summary>
    /// Row-major order, with the top row listed left to right first. CopyCells and the reversed
    /// paste in CopyAndPasteTo depend on this order.
    /// </summary>
    protected internal override List<Cell> GetElements()
    {
      List<Cell> cellList = new List<Cell>();

      for( int i = this.StartingElement.RowId; i <= this.EndingElement.RowId; i++ )
      {
        for( int j = this.StartingElement.ColumnId; j <= this.EndingElement.ColumnId; j++ )
        {
          cellList.Add( this.Worksheet.Cells[ i, j ] );
        }
      }

      return cellList;
    }

    /// <summary>
    /// Matches by row and column ids, not by reference, so any cell at the same coordinates
    /// matches; null never counts as a bound.
    /// </summary>
    protected internal override bool IsEndingBoundElement( Cell element )
    {
      if( element == null )
        return false;

      return ( ( this.EndingElement.RowId == element.RowId )
          && ( this.EndingElement.ColumnId == element.ColumnId ) );
    }

    protected internal override bool IsStartingBoundElement( Cell element )
    {
      if( element == null )
        return false;

      return ( ( this.StartingElement.RowId == element.RowId )
          && ( this.StartingElement.ColumnId == element.ColumnId ) );
    }

    /// <summary>
    /// Non-border properties go to every cell. Border properties are passed with the corner
    /// coordinates as points, where X is the column id and Y is the row id.
    /// </summary>
    protected internal override void UpdateChildrenStyleProperty( string propertyName, object newPropertyValue )
    {
      // If this is not a border change
      if( BorderCollection.GetBorderProperty( propertyName ) == null )
      {
        // Change all cells and existing borders
        HelperFunctions.UpdateCellsStyleProperty( this.Elements, propertyName, newPropertyValue );
      }
      else
      {
        // Change the four ranges borders
        HelperFunctions.UpdateCellsStyleBorderProperty( this.Elements,
                                                            new Xceed.Drawing.Point( this.StartingElement.ColumnId, this.StartingElement.RowId ),
                                                            new Xceed.Drawing.Point( this.EndingElement.ColumnId, this.EndingElement.RowId ),
                                                            propertyName, newPropertyValue );
      }
    }

    #region Internal methods

    /// <summary>
    /// Builds a range with the same corner ids over another worksheet's cells.
    /// </summary>
    internal CellRange Clone( Worksheet newWorksheet )
    {
      return new CellRange( newWorksheet,
                           newWorksheet.Cells[ this.StartingElement.RowId, this.StartingElement.ColumnId ],
                           newWorksheet.Cells[ this.EndingElement.RowId, this.EndingElement.ColumnId ] );
    }

    /// <summary>
    /// The range is dirty when its own flag is set or when either corner cell is dirty; inner cells
    /// are not checked.
    /// </summary>
    internal bool IsDirty()
    {
      return this.m_isDirty
          || ( ( this.StartingElement != null ) && ( this.StartingElement.IsDirty() ) )
          || ( ( this.EndingElement != null ) && ( this.EndingElement.IsDirty() ) );
    }

    /// <summary>
    /// Passes the value only to the two corner cells, matching what IsDirty reads.
    /// </summary>
    internal virtual void SetIsDirty( bool newValue )
    {
      this.m_isDirty = newValue;

      if( this.StartingElement != null )
        this.StartingElement.SetIsDirty( newValue );

      if( this.EndingElement != null )
        this.EndingElement.SetIsDirty( newValue );
    }

    #endregion Internal methods

    /// <summary>
    /// The clones are made on this worksheet, and the paste loops use them only for their
    /// coordinates.
    /// </summary>
    private List<Cell> CopyCells()
    {
      var list = new List<Cell>();

      foreach( var e in this.Elements )
      {
        list.Add( e.Clone( this.Worksheet ) );
      }

      return list;
    }

    /// <summary>
    /// Raised only from SetElements, with the old and new ranges, once for each changed corner.
    /// </summary>
    internal event OldNewValuesPropertyChangedEventHandler PropertyChanged;

    #region Protected methods

    protected void OnPropertyChanged( string propertyName, CellRange oldCellRange, CellRange newCellRange )
    {
      if( this.PropertyChanged != null )
      {
        this.PropertyChanged( this, new OldNewValuesPropertyChangedEventArgs( propertyName, oldCellRange, newCellRange ) );
      }
    }

    #endregion Protected methods

    #region Private members

    private bool m_isDirty = false;

    #endregion Private members
  }
}
