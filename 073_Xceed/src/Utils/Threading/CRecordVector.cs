/*
 * Thin list wrapper with an unsigned Size and indexers for both Int32 and UInt32. Back and
 * DeleteBack act on the last element and throw on an empty list. The UInt32 indexer casts to
 * Int32, so indices above Int32.MaxValue become negative and throw.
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
      this.m_list = new List<T>();
    }

    public void ClearAndFree()
    {
      this.m_list.Clear();
    }

    public uint Size()
    {
      return ( uint )this.m_list.Count;
    }

    public void Add( T item )
    {
      this.m_list.Add( item );
    }

    public T Back()
    {
      return this.m_list[ this.m_list.Count - 1 ];
    }

    public void DeleteBack()
    {
      this.m_list.RemoveAt( this.m_list.Count - 1 );
    }

    public T this[ Int32 index ]
    {
      get
      {
        return this.m_list[ index ];
      }
      set
      {
        this.m_list[ index ] = value;
      }
    }

    public T this[ UInt32 index ]
    {
      get
      {
        return this.m_list[ ( Int32 )index ];
      }
      set
      {
        this.m_list[ ( Int32 )index ] = value;
      }
    }
  }
}
