/*
 * The cells of one row, keyed by column id. Lookups by number, by letters or by parsed address all
 * go through GetCell, which creates and stores a cell on first access, so reading a cell adds it
 * to Count. GetCellOrNull looks up a cell without creating one. Enumeration yields cells in column
 * order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET
{
    public class RowCellCollection : WorksheetElement, IEnumerable<Cell>
    {
        private readonly Row m_parentRow;
        private readonly Dictionary<int, Cell> m_cells = new Dictionary<int, Cell>();

        internal RowCellCollection(Worksheet worksheet, Row parentRow)
            : base(worksheet)
        {
            m_parentRow = parentRow;
        }

        public int Count
        {
            get
            {
                return m_cells.Count;
            }
        }
        public Cell this[int columnId]
        {
            get
            {
                return GetCell(columnId);
            }
        }
        public Cell this[string columnId]
        {
            get
            {
                // The letters are checked twice: first their form, then that the computed id is
                // below MaxColumnCount.
                if(!HelperFunctions.IsColumnIdValid(columnId))
                    throw new InvalidDataException("ColumnId is invalid.");
                int columnIdInt = HelperFunctions.ConvertLetterToNumber(columnId);
                if(columnIdInt < 0 || columnIdInt >= Column.MaxColumnCount)
                    throw new InvalidDataException("ColumnId is invalid.");
                return this[columnIdInt];
            }
        }

        /// <summary>
        /// Reuses the address text from the parsed object, so a new cell keeps the address exactly
        /// as the caller spelled it instead of a rebuilt one.
        /// </summary>
        internal Cell this[CellAddressObject cellAddressObject]
        {
            get
            {
                return GetCell(cellAddressObject.ColumnId, cellAddressObject.Address);
            }
        }

        internal Cell GetCell(string cellAddress)
        {
            int columnId = HelperFunctions.GetColumnIdFromCellAddress(cellAddress);
            return GetCell(columnId, cellAddress);
        }

        /// <summary>
        /// Returns null both for missing cells and for stored cells with no value, no valid style
        /// and no formula, which is the same test Cell.Write uses.
        /// </summary>
        internal Cell GetCellOrNull(int columnId)
        {
            Cell cell;
            if(m_cells.TryGetValue(columnId, out cell))
            {
                if(cell.Value != null || cell.Style.IsValid() || cell.IsFormula())
                    return cell;
            }
            return null;
        }
        /// <summary>
        /// Throws for ids outside 0 to MaxColumnCount - 1. A new cell takes this row's id and, when
        /// no address is given, an address built from the row and column ids.
        /// </summary>
        private Cell GetCell(int columnId, string cellAddress = null)
        {
            if(columnId < 0 || columnId >= Column.MaxColumnCount)
                throw new InvalidDataException("Column Id must be between 0 and " + Column.MaxColumnCount + ".");

            Cell cell;
            if(!m_cells.TryGetValue(columnId, out cell))
            {
                if(string.IsNullOrEmpty(cellAddress))
                    cellAddress = HelperFunctions.CreateCellAddress(m_parentRow.Id, columnId);
                cell = new Cell(Worksheet, m_parentRow.Id, columnId, cellAddress);
                m_cells.Add(columnId, cell);
                var column = Worksheet.Columns[columnId];
            }
            return cell;
        }
        public IEnumerator<Cell> GetEnumerator()
        {
            // Sorted by column id on each enumeration, since a Dictionary does not guarantee any
            // order.
            return m_cells.OrderBy(entry => entry.Key).Select(entry => entry.Value).GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
