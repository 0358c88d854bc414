using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Rows are created on first access and cached by 0-based Id, so Count counts only the rows that
  /// have been touched.
  /// </summary>
  public class RowCollection : WorksheetElement, IEnumerable<Row>
  {
    private readonly Dictionary<int, Row> m_rows = new Dictionary<int, Row>();

    internal RowCollection( Worksheet worksheet ) : base( worksheet )
    {
    }

    public int Count => m_rows.Count;

    public Row this[ int rowId ]
    {
      get
      {
        if( ( rowId < 0 )
         || ( rowId >= Row.MaxRowCount ) )
          throw new InvalidDataException( "Row Id must be between 0 and " + Row.MaxRowCount.ToString() + "." );

        Row row;
        if( !m_rows.TryGetValue( rowId, out row ) )
        {
          row = new Row( this.Worksheet, rowId );
          m_rows.Add( rowId, row );
        }

        return row;
      }
    }

    /// <summary>
    /// Enumerates in ascending row order whatever the insertion order.
    /// </summary>
    public IEnumerator<Row> GetEnumerator()
    {
      return m_rows.OrderBy( entry => entry.Key )
                   .Select( entry => entry.Value )
                   .GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
