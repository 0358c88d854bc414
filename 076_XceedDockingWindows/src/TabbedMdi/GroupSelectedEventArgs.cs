/*
 * Event data carrying the tab group that was selected.
 */
using System;

namespace Xceed.DockingWindows.TabbedMdi
{
  public class GroupSelectedEventArgs : EventArgs
  {
    private TabbedMdiTabGroup m_tabGroup;

    public GroupSelectedEventArgs( TabbedMdiTabGroup tabGroup )
    {
      // A null group is rejected here, so TabGroup never returns null.
      if( tabGroup == null )
        throw new ArgumentNullException( "tabGroup" );
      m_tabGroup = tabGroup;
    }

    public TabbedMdiTabGroup TabGroup
    {
      get{ return m_tabGroup; }
    }
  }
}
