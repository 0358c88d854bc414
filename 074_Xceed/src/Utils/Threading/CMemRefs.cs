/*
 * Keeps block lists in key order, keyed by an unsigned 64-bit number, and all of them share one
 * multithreaded block manager. Disposing returns every list's blocks to that manager and clears
 * the map. Later calls do nothing, and Manager and Refs then return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Utils.Threading
{
  internal class CMemRefs : IDisposable
  {
    private CMemBlockManagerMt m_manager;
    private SortedList<ulong, CMemBlocks2> m_refs;

    public CMemRefs(CMemBlockManagerMt manager)
    {
      m_manager = manager;
      m_refs = new SortedList<ulong, CMemBlocks2>();
    }

    #region IDisposable Members

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (m_manager != null)
      {
        if (disposing)
        {
          foreach (CMemBlocks2 blocks in m_refs.Values)
          {
            blocks.FreeOpt(m_manager);
          }
          m_refs.Clear();
        }
        m_manager = null;
        m_refs = null;
      }
    }

    #endregion

    #region public properties

    public CMemBlockManagerMt Manager
    {
      get { return m_manager; }
    }

    public IDictionary<UInt64, CMemBlocks2> Refs
    {
      get { return m_refs; }
    }

    /// <summary>
    /// Keys and Values are live views in ascending key order, so index i of both refers to the same
    /// entry.
    /// </summary>
    public IList<UInt64> RefsIndexes
    {
      get { return m_refs.Keys; }
    }

    public IList<CMemBlocks2> RefsList
    {
      get { return m_refs.Values; }
    }

    #endregion
  }
}
