/*
 * Wraps a List<T> with UInt32 size and indexing. Back and DeleteBack act on the last item and
 * throw from List when it is empty, and ClearAndFree only clears the list.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Utils.Threading
{
  internal class CRecordVector<T>
  {
    private List<T> m_list;

    public CRecordVector()
    {
      m_list = new List<T>();
    }

    public void ClearAndFree()
    {
      m_list.Clear();
    }

    public UInt32 Size()
    {
      return ( UInt32 )m_list.Count;
    }

    public void Add( T item )
    {
      m_list.Add( item );
    }

    public T Back()
    {
      return m_list[m_list.Count - 1];
    }

    public void DeleteBack()
    {
      m_list.RemoveAt(m_list.Count-1);
    }

    public T this[int index]
    {
      get
      {
        return m_list[index];
      }
      set
      {
        m_list[index] = value;
      }
    }

    /// <summary>
    /// Casts the index to int, so values above int.MaxValue become negative and List rejects them.
    /// </summary>
    public T this[UInt32 index]
    {
      get
      {
        return m_list[( int )index];
      }
      set
      {
        m_list[( int )index] = value;
      }
    }
  }
}
