/*
 * Carries one DataChanged notification: the kind of change and the affected row indices, with both
 * set to -1 when the whole list changed, as with Reset or FieldsChanged.
 */
using System;

namespace Xceed.Utils.Data
{
  internal class DataChangedEventArgs : EventArgs
  {
    /// <summary>
    /// DataBindingManager passes the same index twice for single-row changes; only Moved gets
    /// distinct old and new positions.
    /// </summary>
    public DataChangedEventArgs( DataChangeType dataChangeType, int oldIndex, int newIndex )
    {
      m_dataChangeType = dataChangeType;
      m_oldIndex = oldIndex;
      m_newIndex = newIndex;
    }
    // Properties
    public DataChangeType DataChangeType
    {
      get
      {
        return m_dataChangeType;
      }
    }

    public int OldIndex
    {
      get
      {
        return m_oldIndex;
      }
    }

    public int NewIndex
    {
      get
      {
        return m_newIndex;
      }
    }

    // Instance Fields
    private DataChangeType m_dataChangeType;
    private int m_oldIndex;
    private int m_newIndex;
  }
}
