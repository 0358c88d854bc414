using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
    /// <summary>
    /// Read-only view of one column across all rows; it holds no cells itself.
    /// </summary>
    public class ColumnCellCollection : WorksheetElement, IEnumerable<Cell>
    {
        private readonly Column m_parentColumn;
        internal ColumnCellCollection(Worksheet worksheet, Column parentColumn)
            : base(worksheet)
        {
            m_parentColumn = parentColumn;
        }

        /// <summary>
        /// Unlike the row collection, counts only cells with a value, valid style or formula.
        /// </summary>
        public int Count
        {
            get
            {
                RowCollection rows = Worksheet.Rows;
                int count = 0;
                foreach(Row row in rows)
                {
                    if(row.GetCellOrNull(m_parentColumn.Id) != null)
                        count += 1;
                }
                return count;
            }
        }
        /// <summary>
        /// Creates the cell if absent, with the same range checks as the sheet indexer.
        /// </summary>
        public Cell this[int rowId]
        {
            get
            {
                return Worksheet.Cells[rowId, m_parentColumn.Id];
            }
        }
        /// <summary>
        /// Snapshot of the non-empty cells in row order.
        /// </summary>
        public IEnumerator<Cell> GetEnumerator()
        {
            var cellList = new List<Cell>();
            RowCollection rows = Worksheet.Rows;
            foreach(Row row in rows)
            {
                Cell cell = row.GetCellOrNull(m_parentColumn.Id);
                if(cell != null)
                    cellList.Add(cell);
            }
            return cellList.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
