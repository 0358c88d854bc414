/*
 * Defines UI state types built from integer flags; the selection state reads two bits, Active and
 * Inactive, from the flags passed to the base class.
 */
using System.Collections.Specialized;

namespace Xceed.UI
{
	public class GroupByRowState : UIState
	{
		static GroupByRowState()
		{
		}

		public GroupByRowState( int uiStateFlags )
			: base( uiStateFlags )
		{
		}
	}

	public class SelectionUIState : UIState
	{
		static SelectionUIState()
		{
			Active = BitVector32.CreateMask();
			// Active gets mask 1 and Inactive the next bit, 2, so the two flags never overlap.
			Inactive = BitVector32.CreateMask( Active );
		}

		public SelectionUIState( int uiStateFlags )
			: base( uiStateFlags )
		{
		}

		public bool IsActive
		{
			get
			{
				return m_state[ SelectionUIState.Active ];
			}
		}

		public bool IsInactive
		{
			get
			{
				return m_state[ SelectionUIState.Inactive ];
			}
		}

		public bool NotSelected
		{
			get
			{
				// True only when neither bit is set, as with flags 0.
				return ( !this.IsActive ) && ( !this.IsInactive );
			}
		}

		public static readonly int Active;
		public static readonly int Inactive;
	}
}
