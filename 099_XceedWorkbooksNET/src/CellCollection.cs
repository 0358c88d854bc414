/*
 * Gives worksheet-wide access to cells by passing each request on to the worksheet's rows. The
 * single-cell indexers pick a row and then a cell, the range indexers build CellRange objects, and
 * Count and enumeration walk every row. String addresses are parsed with CellAddressObject.Create,
 * and an address it cannot parse raises InvalidDataException.
 */
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  public class CellCollection : WorksheetElement, IEnumerable<Cell>
  {
    internal CellCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    /// <summary>
    /// Recomputed row by row on every read, so its cost grows with the number of rows.
    /// </summary>
    public long Count
    {
      get
      {
        long result = 0;

        foreach( Row row in this.Worksheet.Rows )
        {
          result += row.Cells.Count;
        }

        return result;
      }
    }

    public Cell this[int rowId, int columnId]
    {
      get { return this.Worksheet.Rows[ rowId ].Cells[ columnId ]; }
    }

    /// <summary>
    /// The ids are validated before the range is built. CellRange puts its corners in order itself,
    /// so reversed corners still give the same range.
    /// </summary>
    public CellRange this[int topLeftRowId, int topLeftColumnId, int bottomRightRowId, int bottomRightColumnId]
    {
      get
      {
        HelperFunctions.ValidateRowID( topLeftRowId );
        HelperFunctions.ValidateRowID( bottomRightRowId );
        HelperFunctions.ValidateColumnID( topLeftColumnId );
        HelperFunctions.ValidateColumnID( bottomRightColumnId );

        return new CellRange( this.Worksheet, topLeftRowId, topLeftColumnId, bottomRightRowId, bottomRightColumnId );
      }
    }

    public Cell this[string cellAddress]
    {
      get
      {
        CellAddressObject address = CellAddressObject.Create( cellAddress );

        if( address == null )
          throw new System.IO.InvalidDataException( "Can't create a cell with address " + cellAddress );

        // RowId picks the row, and the parsed address object itself is the key into that row's
        // cells.
        return this.Worksheet.Rows[ address.RowId ].Cells[ address ];
      }
    }

    public CellRange this[string topLeftCellAddress, string bottomRightCellAddress]
    {
      get
      {
        CellAddressObject address1 = CellAddressObject.Create( topLeftCellAddress );
        CellAddressObject address2 = CellAddressObject.Create( bottomRightCellAddress );

        if( ( address1 == null ) || ( address2 == null ) )
        {
          // When both addresses are invalid, only the top-left one is named in the message.
          throw new System.IO.InvalidDataException( "Can't create a cell with address " +
                                                   ( ( address1 == null ) ? topLeftCellAddress : bottomRightCellAddress ) );
        }

        return new CellRange( this.Worksheet, address1.RowId, address1.ColumnId, address2.RowId, address2.ColumnId );
      }
    }

    #region IEnumerable Members

    /// <summary>
    /// Copies every row's cells into a new list first, so the enumeration walks the cells that were
    /// present when it was called.
    /// </summary>
    public IEnumerator<Cell> GetEnumerator()
    {
      var cells = new List<Cell>();

      foreach( Row row in this.Worksheet.Rows )
      {
        cells.AddRange( row.Cells );
      }

      return cells.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion
  }
}
