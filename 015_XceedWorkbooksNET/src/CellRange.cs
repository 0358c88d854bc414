/*
 * A rectangle of cells given by two corners in any order. Both constructors sort the corners so
 * Start is the top-left cell and End the bottom-right one.
 */
using System;

namespace Xceed.Workbooks.NET
{
    public class CellRange : WorksheetElement
    {
        public Cell End { get; internal set; }
        public Cell Start { get; internal set; }

        internal CellRange(Worksheet worksheet, string firstAddress, string secondAddress)
            : base(worksheet)
        {
            // Looking up the addresses through the indexer throws on an unparsable address. The
            // corners "C5" and "A2" give Start A2 and End C5.
            var firstCell = worksheet.Cells[firstAddress];
            var secondCell = worksheet.Cells[secondAddress];
            int firstRowId = Math.Min(firstCell.RowId, secondCell.RowId);
            int firstColumnId = Math.Min(firstCell.ColumnId, secondCell.ColumnId);
            int secondRowId = Math.Max(firstCell.RowId, secondCell.RowId);
            int secondColumnId = Math.Max(firstCell.ColumnId, secondCell.ColumnId);
            Start = worksheet.Cells[firstRowId, firstColumnId];
            End = worksheet.Cells[secondRowId, secondColumnId];
        }

        internal CellRange(Worksheet worksheet, int firstRowId, int firstColumnId, int secondRowId, int secondColumnId)
            : base(worksheet)
        {
            // Corners at (row 5, column 0) and (row 2, column 3) give Start (2, 0) and End (5, 3).
            int startRowId = Math.Min(firstRowId, secondRowId);
            int startColumnId = Math.Min(firstColumnId, secondColumnId);
            int endRowId = Math.Max(firstRowId, secondRowId);
            int endColumnId = Math.Max(firstColumnId, secondColumnId);
            Start = worksheet.Cells[startRowId, startColumnId];
            End = worksheet.Cells[endRowId, endColumnId];
        }
    }
}
