using System.Collections;
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// A list whose IndexOf finds an equal item through a dictionary, for the shared strings and
  /// style pools that are searched on every cell write.
  /// </summary>
  internal class DictionaryList<T> : IEnumerable<T>
  {
    private readonly List<T> m_items = new List<T>();
    private readonly Dictionary<T, int> m_indexes = new Dictionary<T, int>();

    public int Count
    {
      get { return m_items.Count; }
    }

    public T this[ int index ]
    {
      get { return m_items[ index ]; }
    }

    public void Add( T item )
    {
      m_items.Add( item );
      // The first of equal items keeps its index.
      if( item != null && !m_indexes.ContainsKey( item ) )
        m_indexes.Add( item, m_items.Count - 1 );
    }

    public int IndexOf( T item )
    {
      int index;
      // Items changed after they were added are no longer found through their old hash; the
      // stored index is only returned while the item there is still equal.
      if( item != null && m_indexes.TryGetValue( item, out index ) && object.Equals( m_items[ index ], item ) )
        return index;

      return -1;
    }

    public void Clear()
    {
      m_items.Clear();
      m_indexes.Clear();
    }

    public IEnumerator<T> GetEnumerator()
    {
      return m_items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
