/*
 * Represents one slot of a VirtualPage, holding its offset within the page and a replaceable data
 * value. Locking and global position are delegated to the owning page.
 */
using System;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class VirtualPageEntry
  {
    #region Private Fields

    private readonly VirtualPage m_owner;
    private readonly int m_index;
    private VirtualizedItemInfo m_data;

    #endregion

    #region Internal Constructors

    internal VirtualPageEntry( VirtualPage owner, int index )
    {
      if( owner == null )
        throw new ArgumentNullException( "owner" );

      m_owner = owner;
      m_index = index;
    }

    #endregion

    #region Internal Properties

    internal VirtualPage Owner
    {
      get
      {
        return m_owner;
      }
    }

    internal int Index
    {
      get
      {
        return m_index;
      }
    }

    internal VirtualizedItemInfo Data
    {
      get
      {
        return m_data;
      }

      set
      {
        m_data = value;
      }
    }

    #endregion

    #region Internal Methods

    internal IDisposable AcquireLock()
    {
      // Locks the whole owning page, not just this slot.
      return m_owner.AcquireLock();
    }

    internal int GetGlobalIndex()
    {
      var index = m_owner.GetGlobalIndex();

      // A negative page index is passed through unchanged rather than offset.
      if( index < 0 )
        return index;

      // For example, a page at global index 100 and an entry offset of 3 give 103.
      return index + m_index;
    }

    #endregion
  }
}
