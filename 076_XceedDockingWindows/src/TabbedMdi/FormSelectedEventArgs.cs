/*
 * Event data naming the selected form and the tab group it belongs to; neither constructor
 * argument is checked for null.
 */
using System;
using System.Windows.Forms;

namespace Xceed.DockingWindows.TabbedMdi
{
	public class FormSelectedEventArgs : EventArgs
	{
		private Form m_form;
		private TabbedMdiTabGroup m_tabGroup;

		public FormSelectedEventArgs(TabbedMdiTabGroup tabGroup, Form selectedForm)
		{
			m_tabGroup = tabGroup;
			m_form = selectedForm;
		}

		public Form Form
		{
			get 
			{
				return m_form;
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
