/*
 * Carries the paddle's horizontal center so the game can keep an unlaunched ball above it.
 */
using System;

namespace Xceed.Grid.Samples
{
	public class PaddleEventArgs : EventArgs
	{
		private int m_centerX;

		public PaddleEventArgs( int centerX )
		{
			m_centerX = centerX;
		}

		#region Properties (all public)
		public int CenterX
		{
			get
			{
				return m_centerX;
			}
		}
		#endregion
	}
}
