using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Xceed.Workbooks.NET
{
    /// <summary> Represents a collection of <see cref="TableColumn"/>s.</summary>
    public class TableColumnCollection : IEnumerable<TableColumn>
    {
        /// <summary>
        /// Keys run 0..Count-1 in insertion order, since every Add uses the current Count as its
        /// key.
        /// </summary>
        private readonly Dictionary<int, TableColumn> m_columns = new Dictionary<int, TableColumn>();

        /// <summary>INTERNAL USE ONLY</summary>
        internal TableColumnCollection()
        {
            Licenser.VerifyLicense();
        }

        /// <summary> Gets the number of <see cref="TableColumn"/> in the <see cref="TableColumnCollection"/>.</summary>
        public int Count
        {
            get
            {
                return m_columns.Count;
            }
        }

        /// <summary> Gets the <see cref="TableColumn"/> corresponding to the specified TableColumn ID.</summary>
        /// <param name="columnId">The ID of the requested <see cref="TableColumn"/>.</param>
        /// <returns> The <see cref="TableColumn"/> corresponding to the specified TableColumn ID.</returns>
        public TableColumn this[ int columnId ]
        {
            get
            {
                // The id is checked against the sheet's column limit first, then against the ids
                // actually present; the two failures throw different exception types.
                if( columnId < 0 ||
                    columnId >= Column.MaxColumnCount )
                {
                    throw new InvalidDataException( "TableColumn Id must be between 0 and " + Column.MaxColumnCount + "." );
                }

                TableColumn tableColumn;
                if( m_columns.TryGetValue( columnId, out tableColumn ) )
                {
                    return tableColumn;
                }

                throw new IndexOutOfRangeException( "TableColumn Id is out of range." );
            }
        }


        /// <summary> Gets the <see cref="TableColumn"/> corresponding to the specified name.</summary>
        /// <param name="columnName">The name of the requested <see cref="TableColumn"/>.</param>
        public TableColumn this[ string columnName ]
        {
            get
            {
                // Names match with all whitespace removed, so "Unit Price" finds "UnitPrice"; the
                // match is case-sensitive, the first match wins, and null gives null. A column
                // whose Name is null makes Regex.Replace throw.
                return m_columns.Values.FirstOrDefault( tableColumn => Regex.Replace( tableColumn.Name, @"\s+", "" ) == Regex.Replace( columnName, @"\s+", "" ) );
            }
        }


        internal TableColumn Add( Table parentTable, Cell startCell, Cell endCell )
        {
            var newColumn = new TableColumn( parentTable, startCell, endCell );

            // Using Count as the key only holds while columns are never removed one at a time;
            // Clear is the only removal.
            m_columns.Add( this.Count, newColumn );

            return newColumn;
        }

        internal void Add( TableColumn tableColumn )
        {
            m_columns.Add( this.Count, tableColumn );
        }

        internal void Clear()
        {
            m_columns.Clear();
        }

        #region IEnumerable<TableColumn> Members

        /// <summary> Returns an enumerator that iterates through the <see cref="TableColumnCollection"/>.</summary>
        public IEnumerator<TableColumn> GetEnumerator()
        {
            return m_columns.Values.GetEnumerator();
        }

        #endregion IEnumerable<TableColumn> Members

        #region IEnumerable Members

        /// <summary> Returns an enumerator that iterates through the <see cref="TableColumnCollection"/>.</summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion IEnumerable Members
    }
}
