/*
 * Event data that carries one tab index, set at construction and read-only afterwards.
 */
using System; 

namespace Xceed.Editors.Design
{
	internal class TabEventArgs : EventArgs
	{
		private int m_tabIndex = -1;

		public TabEventArgs( int tabIndex )
		{
			m_tabIndex = tabIndex;
		}

		public int TabIndex
		{
			get
			{
				return m_tabIndex;
			}
		}
	}
}
