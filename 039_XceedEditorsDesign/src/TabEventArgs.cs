/*
 * Event data carrying one tab index; the constructor always overwrites the -1 initializer.
 */
using System;

namespace Xceed.Editors.Design
{
	internal class TabEventArgs : EventArgs
	{
		public TabEventArgs( int tabIndex )
			: base()
		{
			this.m_tabIndex = tabIndex;
		}

		public int TabIndex
		{
			get
			{
				return this.m_tabIndex;
			}
		}

		private int m_tabIndex = -1;
	}
}
