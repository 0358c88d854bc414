/*
 * Cancelable event data carrying the context menu for a tab, which handlers can inspect before it
 * shows.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.DockingWindows.TabbedMdi
{
  public class ShowingMenuEventArgs : CancelEventArgs
  {
    private ContextMenuStrip m_tabMenu;

    public ShowingMenuEventArgs( ContextMenuStrip tabMenu )
    {
      // Null is rejected, so TabMenu never returns null.
      if( tabMenu == null )
        throw new ArgumentNullException("tabMenu");

      m_tabMenu = tabMenu;
    }

    public ContextMenuStrip TabMenu
    {
      get{ return this.m_tabMenu; }
    }
  }
}
