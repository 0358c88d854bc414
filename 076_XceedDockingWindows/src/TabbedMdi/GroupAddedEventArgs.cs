/*
 * Event data reporting a tab group that was added and its index; the constructor rejects a null
 * group but stores the index unchecked.
 */
using System;
using System.Windows.Forms;

namespace Xceed.DockingWindows.TabbedMdi
{
	public class GroupAddedEventArgs : EventArgs
	{
		private TabbedMdiTabGroup m_tabGroup;
		private int m_index;

		public GroupAddedEventArgs(TabbedMdiTabGroup tabGroup, int index)
		{
			if ( tabGroup == null )
            {
				throw new ArgumentNullException("tabGroup");
			}

			m_tabGroup = tabGroup;
			m_index = index;
		}

		public TabbedMdiTabGroup TabGroup
		{
			get 
			{
				return m_tabGroup;
			}
		}

		public int Index
		{
			get 
			{
				return m_index;
			}
		}
	}
}
