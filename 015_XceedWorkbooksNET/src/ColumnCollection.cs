/*
 * Keeps a worksheet's columns in a dictionary keyed by zero-based column id and creates each one
 * lazily the first time it is indexed, by number or by letters. Enumeration yields only columns
 * created so far, sorted by id.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public class ColumnCollection : WorksheetElement, IEnumerable<Column>
  {
    private readonly Dictionary<int, Column> m_columns = new Dictionary<int, Column>();

    internal ColumnCollection( Worksheet worksheet ) : base( worksheet )
    {
    }

    public int Count => m_columns.Count;

    public Column this[ int columnId ]
    {
      get
      {
        if( ( columnId < 0 )
         || ( columnId >= Column.MaxColumnCount ) )
          throw new InvalidDataException( "Column Id must be between 0 and " + Column.MaxColumnCount.ToString() + "." );

        Column column;
        // Reading an index has a side effect: an unseen id gets a new Column, which is stored and
        // counted in Count from then on.
        if( !m_columns.TryGetValue( columnId, out column ) )
        {
          column = new Column( this.Worksheet, columnId );
          m_columns.Add( columnId, column );
        }

        return column;
      }
    }

    public Column this[ string columnId ]
    {
      get
      {
        if( !HelperFunctions.IsColumnIdValid( columnId ) )
          throw new InvalidDataException( "ColumnId is invalid." );

        // Letters become a zero-based id, so "A" gives 0 and "AB" gives 27, which is then checked
        // against the same range as the numeric indexer.
        int columnIndex = HelperFunctions.ConvertLetterToNumber( columnId );
        if( ( columnIndex < 0 )
         || ( columnIndex >= Column.MaxColumnCount ) )
          throw new InvalidDataException( "ColumnId is invalid." );

        return this[ columnIndex ];
      }
    }

    public IEnumerator<Column> GetEnumerator()
    {
      return m_columns.OrderBy( entry => entry.Key )
                      .Select( entry => entry.Value )
                      .GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
