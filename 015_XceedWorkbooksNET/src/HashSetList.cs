/*
 * Presents a list that refuses duplicates. An ordered List supplies indexing, order and
 * enumeration, while a HashSet of the same items answers membership tests and gates every
 * insertion. Each mutating method updates both collections. Adding or inserting an item that is
 * already present is silently ignored rather than reported.
 */
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  //
  // This class allows the list to have unique entries only. It is based off List and HashSet.
  //
  internal class HashSetList<T> : IList<T>
  {
    private List<T> m_list;
    private HashSet<T> m_hashSet;

    internal HashSetList()
    {
      m_list = new List<T>();
      m_hashSet = new HashSet<T>();
    }

    public int Count
    {
      get
      {
        return m_list.Count;
      }
    }

    public T this[int index]
    {
      get
      {
        return m_list[index];
      }
      set
      {
        // Writing a value that is already present anywhere, including the one at this index,
        // leaves the list unchanged; for [a, b], setting index 1 to a does nothing.
        T oldValue = m_list[index];
        // HashSet Add also checks to see if an element is present and if is returns false.
        if( m_hashSet.Add( value ) )
        {
          m_hashSet.Remove( oldValue );
          m_list[index] = value;
        }
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    public void Add( T item )
    {
      if( m_hashSet.Add( item ) )
        m_list.Add( item );
    }

    public void Clear()
    {
      m_list.Clear();
      m_hashSet.Clear();
    }

    public bool Contains( T item )
    {
      return m_hashSet.Contains( item );
    }

    public void CopyTo( T[] array, int arrayIndex )
    {
      m_list.CopyTo( array, arrayIndex );
    }

    public IEnumerator<T> GetEnumerator()
    {
      return m_list.GetEnumerator();
    }

    public int IndexOf( T item )
    {
      return m_list.IndexOf( item );
    }

    public void Insert( int index, T item )
    {
      if( m_hashSet.Add( item ) )
        m_list.Insert( index, item );
    }

    public bool Remove( T item )
    {
      m_hashSet.Remove( item );
      return m_list.Remove( item );
    }

    public void RemoveAt( int index )
    {
      // Reading the list first means an out-of-range index throws before the set is touched.
      m_hashSet.Remove( m_list[index] );
      m_list.RemoveAt( index );
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return m_list.GetEnumerator();
    }
  }
}
