using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{
    /// <summary>
    /// The cells of one column, by row id; each cell is also held by its row.
    /// </summary>
    public class ColumnCellCollection : WorksheetElement, IEnumerable<Cell>
    {
        private readonly Column m_parentColumn;
        private readonly Dictionary<int, Cell> m_cells = new Dictionary<int, Cell>();

        internal ColumnCellCollection(Worksheet worksheet, Column parentColumn)
            : base(worksheet)
        {
            m_parentColumn = parentColumn;
        }

        public int Count
        {
            get
            {
                return m_cells.Count;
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

        internal void Add(int rowId, Cell cell)
        {
            if(!m_cells.ContainsKey(rowId))
                m_cells.Add(rowId, cell);
        }

        internal void RemoveCell(int rowId)
        {
            m_cells.Remove(rowId);
        }

        internal void SetCellRowId(int oldRowId, int newRowId)
        {
            Cell cell;
            if(!m_cells.TryGetValue(oldRowId, out cell))
                return;

            m_cells.Remove(oldRowId);
            m_cells.Remove(newRowId);
            m_cells.Add(newRowId, cell);
        }

        internal IEnumerable<Cell> GetUnorderedCells()
        {
            return m_cells.Values;
        }

        /// <summary>
        /// Cells are released from their rows as well, like RowCellCollection.Clear.
        /// </summary>
        internal void Clear()
        {
            foreach(var cell in m_cells.Values.ToList())
            {
                if(this.Worksheet.Rows.Contains(cell.RowId))
                    this.Worksheet.Rows[cell.RowId].Cells.RemoveCell(m_parentColumn.Id);
                cell.Reset();
            }
            m_cells.Clear();
        }

        /// <summary>
        /// The columns of a worksheet are cloned before its rows, so the clone starts empty and
        /// receives the cells the rows clone (Row.Clone).
        /// </summary>
        internal ColumnCellCollection Clone(Worksheet worksheet, Column column)
        {
            return new ColumnCellCollection(worksheet, column);
        }

        /// <summary>
        /// Snapshot of the cells in row order.
        /// </summary>
        public IEnumerator<Cell> GetEnumerator()
        {
            return m_cells.OrderBy(entry => entry.Key).Select(entry => entry.Value).ToList().GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
