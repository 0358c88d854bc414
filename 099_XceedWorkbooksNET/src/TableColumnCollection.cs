/*
 * Holds a table's columns both by name and by position: a dictionary keyed on names passed through
 * HelperFunctions.RemoveWhiteSpaces and compared ignoring case, plus a list of those keys in
 * insertion order for the int indexer. Add rejects duplicate keys, Clear empties both structures,
 * and Clone rebuilds every column against cloned cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  public class TableColumnCollection : WorksheetElement, IEnumerable<TableColumn>
  {
    private readonly Dictionary<string, TableColumn> m_columns = new Dictionary<string, TableColumn>( StringComparer.OrdinalIgnoreCase );
    private readonly List<string> m_columnPositions = new List<string>();

    internal TableColumnCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public int Count
    {
      get
      {
        return m_columns.Count;
      }
    }

    public TableColumn this[ int columnId ]
    {
      get
      {
        // The id goes through HelperFunctions.ValidateColumnID before it is used as a list
        // position.
        HelperFunctions.ValidateColumnID( columnId );
        string columnName = m_columnPositions[ columnId ];

        return this[ columnName ];
      }
    }

    public TableColumn this[ string columnName ]
    {
      get
      {
        // Lookups normalize the name the same way Add does, so they match stored keys; a miss
        // returns null.
        columnName = HelperFunctions.RemoveWhiteSpaces( columnName );

        TableColumn column;

        if( m_columns.TryGetValue( columnName, out column ) )
          return column;

        return null;
      }
    }

    internal TableColumn Add( Table parentTable, string columnName, Cell startCell, Cell endCell )
    {
      var tableColumn = new TableColumn( this.Worksheet, parentTable, columnName, startCell, endCell );
      this.Add( tableColumn );

      return tableColumn;
    }

    internal void Add( TableColumn tableColumn )
    {
      string columnName = HelperFunctions.RemoveWhiteSpaces( tableColumn.Name );

      // A name differing only in case or in what RemoveWhiteSpaces strips still counts as a
      // duplicate.
      if( m_columns.ContainsKey( columnName ) )
        throw new Exception( tableColumn.ParentTable.Name + " already contain a column " + tableColumn.Name + "." );

      m_columns.Add( columnName, tableColumn );
      m_columnPositions.Add( columnName );
    }

    internal void Clear()
    {
      m_columns.Clear();
      m_columnPositions.Clear();
    }

    internal TableColumnCollection Clone( Worksheet worksheet, Table parentTable )
    {
      var tableColumnCollection = new TableColumnCollection( this.Worksheet );

      foreach( var kvp in m_columns )
      {
        // Each column gets clones of its start and end cells for the target worksheet and is tied
        // to the new parent table.
        tableColumnCollection.Add( kvp.Value.Clone( parentTable, kvp.Value.StartCell.Clone( worksheet ), kvp.Value.EndCell.Clone( worksheet ) ) );
      }

      return tableColumnCollection;
    }

    public IEnumerator<TableColumn> GetEnumerator()
    {
      return ( m_columns.Values ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
