/*
 * Event data for a tab group about to be added at Index; because it derives from CancelEventArgs,
 * a handler can set Cancel to refuse it.
 */
using System;
using System.ComponentModel;

namespace Xceed.DockingWindows.TabbedMdi
{
	public class AddingGroupEventArgs : CancelEventArgs
	{
		private int m_index;
		private TabbedMdiTabGroup m_tabGroup;
		
		/// <summary>
		/// A null group throws ArgumentNullException; the index is stored unchecked.
		/// </summary>
		public AddingGroupEventArgs(TabbedMdiTabGroup tabGroup, int index)
		{
			if ( tabGroup == null )
            {
				throw new ArgumentNullException("tabGroup");
			}

			m_tabGroup = tabGroup;
			m_index = index;
		}

		public int Index
		{
			get 
			{
				return m_index;
			}
		}

		public TabbedMdiTabGroup TabGroup
		{
			get 
			{
				return m_tabGroup;
			}
		}
	}
}
