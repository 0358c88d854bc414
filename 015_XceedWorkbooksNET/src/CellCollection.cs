/*
 * All the cells of a worksheet, reached through its rows. Addresses and ids are checked here and
 * then handed to the row's cell collection.
 */
using System.Collections.Generic;
using System.IO;

namespace Xceed.Workbooks.NET
{
    public class CellCollection : WorksheetElement, IEnumerable<Cell>
    {
        internal CellCollection(Worksheet worksheet)
            : base(worksheet)
        {
        }

        /// <summary>
        /// Adds up each row's cell count, which includes cells that were created only by being
        /// looked up.
        /// </summary>
        public long Count
        {
            get
            {
                long allCellCount = 0;
                foreach(Row row in this.Worksheet.Rows)
                    allCellCount += row.Cells.Count;
                return allCellCount;
            }
        }
        public Cell this[int rowId, int columnId]
        {
            get
            {
                // Row ids run from 0 to MaxRowCount - 1; the column id is checked only after the
                // row has been fetched.
                if(rowId < 0 || rowId >= Row.MaxRowCount)
                    throw new InvalidDataException("Row Id must be between 0 and " + Row.MaxRowCount + ".");

                Row row = Worksheet.Rows[rowId];
                if(columnId < 0 || columnId >= Column.MaxColumnCount)
                    throw new InvalidDataException("Column Id must be between 0 and " + Column.MaxColumnCount + ".");

                return row.Cells[columnId];
            }
        }
        public Cell this[string cellAddress]
        {
            get
            {
                var cellAddressObject = CellAddressObject.Create(cellAddress);
                // A null parse result, for example for "A0" or an empty string, becomes an
                // InvalidDataException that names the address.
                if(cellAddressObject == null)
                    throw new InvalidDataException("Can't create a cell with address " + cellAddress);
                Row row = Worksheet.Rows[cellAddressObject.RowId];
                return row.Cells[cellAddressObject];
            }
        }
        public IEnumerator<Cell> GetEnumerator()
        {
            // Takes a snapshot: rows in the order Rows enumerates them, each row's cells in column
            // order. Changing cells while iterating does not affect the loop.
            var cellList = new List<Cell>();
            foreach(Row row in this.Worksheet.Rows)
                cellList.AddRange(row.Cells);
            return cellList.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
