/*
 * Event data carrying the integer index of a removed group, fixed at construction.
 */
using System;

namespace Xceed.DockingWindows.TabbedMdi
{
  public class GroupRemovedEventArgs : EventArgs
  {
    private int m_index;

    public GroupRemovedEventArgs( int index )
    {
      m_index = index;
    }

    public int Index
    {
      get{ return m_index; }
    }
  }
}
