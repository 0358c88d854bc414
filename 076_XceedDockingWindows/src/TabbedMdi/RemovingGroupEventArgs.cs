/*
 * Cancelable event data carrying the index of a group that is about to be removed.
 */
using System;
using System.ComponentModel;

namespace Xceed.DockingWindows.TabbedMdi
{
  public class RemovingGroupEventArgs : CancelEventArgs
  {
    private int m_index;

    public RemovingGroupEventArgs( int index )
    {
      m_index = index;
    }

    public int Index
    {
      get{ return m_index; }
    }
  }
}
