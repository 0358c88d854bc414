using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET
{
    /// <summary>
    /// Represents a collection of <see cref="Table"/>s.
    /// </summary>
    public class TableCollection : WorksheetElement, IEnumerable<Table>
    {
        /// <summary>
        /// Keys compare without regard to case, so "Sales" and "SALES" cannot both be stored; a
        /// second Add with either spelling throws from the dictionary.
        /// </summary>
        private readonly Dictionary<string, Table> m_tables = new Dictionary<string, Table>( StringComparer.OrdinalIgnoreCase );

        /// <summary>INTERNAL USE ONLY</summary>
        /// <param name="worksheet"></param>
        internal TableCollection( Worksheet worksheet )
            : base( worksheet )
        {
        }

        /// <summary>
        /// Gets the number of <see cref="Table"/> in this <see cref="TableCollection"/>.
        /// </summary>
        public int Count
        {
            get
            {
                return m_tables.Count;
            }
        }

        /// <summary> Gets the <see cref="Table"/> at the specified table index.</summary>
        /// <param name="tableId">
        /// The id of the <see cref="Table"/>.
        /// </param>
        /// <returns>
        ///   A <see cref="Table"/>.
        /// </returns>
        public Table this[ int tableId ]
        {
            get
            {
                // Position follows the dictionary's enumeration order, not a stored id; an index
                // at or past Count throws from ElementAt.
                return m_tables.Values.ElementAt( tableId );
            }
        }

        /// <summary> Gets the <see cref="Table"/> with the specified name.</summary>
        /// <param name="tableName">
        /// The name of the <see cref="Table"/>.
        /// </param>
        /// <returns>
        ///   A <see cref="Table"/>.
        /// </returns>
        public Table this[ string tableName ]
        {
            get
            {
                Table table;
                // Returns null rather than throwing when no table has this name; a null name
                // throws from the dictionary.
                if( m_tables.TryGetValue( tableName, out table ) )
                {
                    return table;
                }
                return null;
            }
        }

        /// <summary>
        /// Adds a new table to this <see cref="TableCollection"/>.
        /// </summary>
        /// <param name="startCellAddress">The start cell address</param>
        /// <param name="endCellAddress">The end cell address</param>
        /// <param name="tableStyle" />
        /// <param name="showHeaderRow" />
        public Table Add( string startCellAddress, string endCellAddress, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
        {
            // The generated name comes from the workbook-wide counter, so tables on different
            // worksheets do not reuse a generated name.
            return Add( CreateName(), startCellAddress, endCellAddress, tableStyle, showHeaderRow );
        }

        /// <summary> Adds a new <see cref="Table"/> to this <see cref="TableCollection"/>.</summary>
        /// <param name="tableName">The name of the table.</param>
        /// <param name="startCellAddress">The start cell address.</param>
        /// <param name="endCellAddress">The end cell address.</param>
        /// <param name="tableStyle"></param>
        /// <param name="showHeaderRow"></param>
        public Table Add( string tableName, string startCellAddress, string endCellAddress, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
        {
            // This overload does not call Contains first, so a duplicate name surfaces as the
            // dictionary's ArgumentException after the Table has already been constructed.
            var newTable = new Table( this.Worksheet, tableName, startCellAddress, endCellAddress, tableStyle, showHeaderRow );

            m_tables.Add( tableName, newTable );

            return newTable;
        }

        /// <summary> Adds a new <see cref="Table"/> to this <see cref="TableCollection"/>.</summary>
        /// <param name="startRowId">The Id of the starting row.</param>
        /// <param name="startColumnId">The Id of the starting column.</param>
        /// <param name="endRowId">The Id of the ending row.</param>
        /// <param name="endColumnId">The Id of the ending column.</param>
        /// <param name="tableStyle"></param>
        /// <param name="showHeaderRow"></param>
        public Table Add( int startRowId, int startColumnId, int endRowId, int endColumnId, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
        {
            return Add( CreateName(), startRowId, startColumnId, endRowId, endColumnId, tableStyle, showHeaderRow );
        }

        /// <summary> Adds a new <see cref="Table"/> to this <see cref="TableCollection"/>.</summary>
        /// <param name="tableName">The name of the table.</param>
        /// <param name="startRowId">The Id of the starting row.</param>
        /// <param name="startColumnId">The Id of the starting column.</param>
        /// <param name="endRowId">The Id of the ending row.</param>
        /// <param name="endColumnId">The Id of the ending column.</param>
        /// <param name="tableStyle"></param>
        /// <param name="showHeaderRow"></param>
        public Table Add( string tableName, int startRowId, int startColumnId, int endRowId, int endColumnId, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
        {
            // Checked before the Table is built so a duplicate name throws InvalidDataException
            // and no Table is created.
            if( this.Contains( tableName ) )
            {
                throw new InvalidDataException( "table name " + tableName + " already exists. Try a different one." );
            }
            var newTable = new Table( this.Worksheet, tableName, startRowId, startColumnId, endRowId, endColumnId, tableStyle, showHeaderRow );

            m_tables.Add( tableName, newTable );

            return newTable;
        }

        /// <summary> Verifies if the <see cref="TableCollection"/> contains a <see cref="Table"/> that has the specified name.</summary>
        /// <param name="tableName"></param>
        public bool Contains( string tableName )
        {
            // Matches names without regard to case, like the dictionary keys; a null tableName
            // throws on ToLower.
            return m_tables.Values.Any( table => table.Name.ToLower() == tableName.ToLower() );
        }

        /// <summary>INTERNAL USE ONLY</summary>
        internal Table Add()
        {
            // Builds a table with only a generated name, for the read path to fill in afterwards.
            var tableName = CreateName();
            var table = new Table( this.Worksheet, tableName );

            m_tables.Add( tableName, table );

            return table;
        }

        /// <summary>INTERNAL USE ONLY</summary>
        internal void UpdateDictionary( string oldName, string newName, Table newTable )
        {
            // Re-keys an entry after a rename; an unknown or null oldName leaves the dictionary
            // unchanged and newName is not added.
            if( oldName != null && m_tables.ContainsKey( oldName ) )
            {
                m_tables.Remove( oldName );
                // Remove runs before Add, so renaming to a name that differs only in case does not
                // collide with the old key.
                m_tables.Add( newName, newTable );
            }
        }

        /// <summary>
        /// Yields the first "Table" + counter name not already in use on this worksheet, advancing
        /// the workbook counter past taken ones.
        /// </summary>
        private string CreateName()
        {
            const string rootName = "Table";

            // Example: counter 3 with Table3 already present gives Table4 on the next pass. The
            // counter is not advanced when the first candidate is free.
            var tableName = rootName + this.Workbook.TableCounter;

            // This comparison is case-sensitive, unlike the dictionary, so an existing "table3"
            // does not stop "Table3" being returned, and the later Add then throws.
            while( m_tables.Values.Any( table => table.Name == tableName ) )
            {
                tableName = rootName + ++this.Workbook.TableCounter;
            }

            return tableName;
        }

        #region IEnumerable<Table> Members

        /// <summary> Returns an enumerator that iterates through the <see cref="TableCollection"/>.</summary>
        public IEnumerator<Table> GetEnumerator()
        {
            return m_tables.Values.GetEnumerator();
        }

        #endregion IEnumerable<Table> Members

        #region IEnumerable Members

        /// <summary> Returns an enumerator that iterates through the <see cref="TableCollection"/>.</summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion IEnumerable Members
    }
}
