namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// What a formula update is for: a copy (type None, every relative reference moves) or the
  /// insertion/deletion of rows or columns from Id on in the worksheet WorksheetName.
  /// </summary>
  internal class UpdateFormulaInfo
  {
    internal UpdateFormulaInfo()
      : this( null, -1, UpdateFormulaInfoType.None )
    {
    }

    internal UpdateFormulaInfo( string worksheetName, int id, UpdateFormulaInfoType type )
      : this( worksheetName, id, type, 0, int.MaxValue )
    {
    }

    /// <summary>
    /// For cells shifted in a band only: the ids of the other axis (columns for a row type) from
    /// startBoundId to endBoundId.
    /// </summary>
    internal UpdateFormulaInfo( string worksheetName, int id, UpdateFormulaInfoType type, int startBoundId, int endBoundId )
    {
      this.WorksheetName = worksheetName;
      this.Id = id;
      this.Type = type;
      this.StartBoundId = startBoundId;
      this.EndBoundId = endBoundId;
    }

    internal int StartBoundId
    {
      get;
      private set;
    }

    internal int EndBoundId
    {
      get;
      private set;
    }

    internal string WorksheetName
    {
      get;
      private set;
    }

    internal int Id
    {
      get;
      private set;
    }

    internal UpdateFormulaInfoType Type
    {
      get;
      private set;
    }

    /// <summary>
    /// A reference moves when it lies at or after the inserted/deleted id. The start of a range
    /// inside a deletion stays, so it becomes the first element after the deleted ones.
    /// </summary>
    internal bool IsCellUpdatable( CellAddressObject cellAddress, bool isRangeEnd )
    {
      if( cellAddress == null )
        return false;

      if( !this.IsInBounds( cellAddress ) )
        return false;

      var elementId = this.GetElementId( cellAddress );
      switch( this.Type )
      {
        case UpdateFormulaInfoType.None:
          return true;
        case UpdateFormulaInfoType.RowInserted:
        case UpdateFormulaInfoType.ColumnInserted:
          return elementId >= this.Id;
        default:
          return isRangeEnd ? ( elementId >= this.Id ) : ( elementId > this.Id );
      }
    }

    /// <summary>
    /// A single reference into deleted elements (Id to Id - increment - 1) becomes invalid.
    /// </summary>
    internal bool IsCellValueValid( CellAddressObject cellAddress, int increment )
    {
      if( cellAddress == null )
        return false;

      if( ( this.Type != UpdateFormulaInfoType.RowDeleted ) && ( this.Type != UpdateFormulaInfoType.ColumnDeleted ) )
        return true;

      if( !this.IsInBounds( cellAddress ) )
        return true;

      var elementId = this.GetElementId( cellAddress );
      return !( ( elementId >= this.Id ) && ( elementId < this.Id - increment ) );
    }

    private bool IsInBounds( CellAddressObject cellAddress )
    {
      if( this.Type == UpdateFormulaInfoType.None )
        return true;

      var otherId = ( ( this.Type == UpdateFormulaInfoType.RowInserted ) || ( this.Type == UpdateFormulaInfoType.RowDeleted ) )
                    ? cellAddress.ColumnId
                    : cellAddress.RowId;
      return ( otherId >= this.StartBoundId ) && ( otherId <= this.EndBoundId );
    }

    private int GetElementId( CellAddressObject cellAddress )
    {
      return ( ( this.Type == UpdateFormulaInfoType.RowInserted ) || ( this.Type == UpdateFormulaInfoType.RowDeleted ) )
             ? cellAddress.RowId
             : cellAddress.ColumnId;
    }
  }
}
