using System.Collections.Generic;
namespace Xceed.Utils.Threading
{
  /// <summary>
  /// Wrapper over List&lt;T&gt; with unsigned indexing; checked casts throw rather than wrap for
  /// indexes above int.MaxValue.
  /// </summary>
  internal class CRecordVector<T>
  {
    List<T> m_list;

    public CRecordVector()
    {
      this.m_list = new List<T>();
    }

    /// <summary>
    /// Clears and Free space of the CRecordVector
    /// </summary>
    public void ClearAndFree()
    {
      m_list.Clear();
    }

    // get the size
    public uint Size()
    {
      return checked( (uint)m_list.Count );
    }

    // Add the value
    public void Add( T item )
    {
      this.m_list.Add( item );
    }

    // Gets the element at the end of the list
    public T Back()
    {
      // Throws on an empty list.
      return m_list[checked( this.m_list.Count - 1 )];
    }

    /// <summary>
    /// Deletes the item at the end of the list
    /// </summary>
    public void DeleteBack()
    {
      m_list.RemoveAt( checked( this.m_list.Count - 1 ) );
    }

    // Gets an element in the list
    public T this[ int index ]
    {
      get
      {
        return m_list[ index ];
      }
      set
      {
        m_list[ index ] = value;
      }
    }

    // Gets an element in the list
    public T this[ uint index ]
    {
      get
      {
        return m_list[ checked( (int)index ) ];
      }
      set
      {
        m_list[ checked( (int)index ) ] = value;
      }
    }
  }
}
