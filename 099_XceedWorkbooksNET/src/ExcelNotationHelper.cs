namespace Xceed.Workbooks.NET
{
  internal class ExcelNotationHelper
  {
    /// <summary>
    /// Converts an Excel Range notation (ie. "A1:C3" or "A1")
    /// To 2 CellAddressObject (which contain info like: column Id, column Letter, row number ...)
    /// </summary>
    /// <param name="range">The range to convert. Must be of format "A1:C3" or "A15"</param>
    /// <param name="start">The output parameter that will contain an object representing the start (top left) cell</param>
    /// <param name="end">The output parameter that will contain an object representing the end (bottom right) cell</param>
    internal static void RangeNotationToCellAdresses( string range, out CellAddressObject start, out CellAddressObject end, char delimiter = ':' )
    {
      // remove $ if existing in address - CellAdressObject does not support it
      string[] cells = range.Split( delimiter );
      // A single cell has no end, so end comes back null. A null start is left for the caller to
      // check.
      if( cells.Length < 2 )
      {
        cells[0] = cells[0].Replace( "$", "" );
        start = CellAddressObject.Create( cells[0] );
        end = null;
        return;
      }

      cells[0] = cells[0].Replace( "$", "" );
      cells[1] = cells[1].Replace( "$", "" );

      start = CellAddressObject.Create( cells[0] );
      end = CellAddressObject.Create( cells[1] );

      if( ( start == null ) || ( end == null ) )
        throw new DataValidationException( "Invalid notation: " + range + "    -  Usage: 'A1' or 'B1:C2'" );

      // A range such as "A1:A1" collapses to the single cell.
      if( start.Equals( end ) )
      {
        end = null;
        return;
      }

      // Reversed corners are normalised. For example, "C3:A1" becomes start A1 and end C3, and
      // "A3:C1" becomes A1:C3.
      if( ( end.ColumnId < start.ColumnId ) || ( end.RowId < start.RowId ) )
        RecreateRange( ref start, ref end );
    }

    private static void RecreateRange( ref CellAddressObject start, ref CellAddressObject end )
    {
      // excell is reading range from the begining - so we need to invert the notation to find if range is existing
      var startCol = ( end.ColumnId < start.ColumnId ) ? end.ColumnId : start.ColumnId;
      var startRow = ( end.RowId < start.RowId ) ? end.RowId : start.RowId;
      var endCol = ( end.ColumnId > start.ColumnId ) ? end.ColumnId : start.ColumnId;
      var endRow = ( end.RowId > start.RowId ) ? end.RowId : start.RowId;

      // RowId is zero based, so 1 is added to rebuild the one-based address text.
      start = CellAddressObject.Create( CellHelper.ConvertNumberToLetter( startCol ) + ( ( startRow ) + 1 ).ToString() );
      end = CellAddressObject.Create( CellHelper.ConvertNumberToLetter( endCol ) + ( ( endRow ) + 1 ).ToString() );
    }
  }
}
