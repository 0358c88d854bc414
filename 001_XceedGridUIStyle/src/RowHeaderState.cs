/*
 * Holds a row header's UI, selection and position sub-states and packs them into one integer.
 * State is recomputed from the three fields on every read, and the static StateToSub* methods
 * reverse the packing by masking each sub-state's bit range back out. The packed form and the
 * enums can be converted in either direction without an instance.
 */
namespace Xceed.UI
{
	public class RowHeaderState
	{
		public SubStateUI UI
		{
			get
			{
				return m_UI;
			}
			set
			{
				// Setters have no side effect beyond storing the value, so the equality check does
				// not change behaviour.
				if( m_UI != value )
				{
					m_UI = value;
				}
			}
		}

		public SubStateSelection Selection
		{
			get
			{
				return m_selection;
			}
			set
			{
				if( m_selection != value )
				{
					m_selection = value;
				}
			}
		}

		public SubStatePosition Position
		{
			get
			{
				return m_position;
			}
			set
			{
				if( m_position != value )
				{
					m_position = value;
				}
			}
		}

		public int State
		{
			get
			{
				return RowHeaderState.SubStatesToState( m_UI, m_selection, m_position );
			}
		}

		/// <summary>
		/// The sub-states occupy disjoint bit ranges (UI 0x000F, selection 0x0070, position
		/// 0x1F80), so OR-ing them loses nothing; e.g. Over|Current|First = 4|0x20|0x80 = 0xA4.
		/// </summary>
		public static int SubStatesToState( SubStateUI stateUI, SubStateSelection stateSelection, SubStatePosition statePosition )
		{
			return ( int )stateUI | ( int )stateSelection | ( int )statePosition;
		}

		public static void StateToSubStates( int state, out SubStateUI stateUI, out SubStateSelection stateSelection, out SubStatePosition statePosition )
		{
			stateUI = RowHeaderState.StateToSubStateUI( state );
			stateSelection = RowHeaderState.StateToSubStateSelection( state );
			statePosition = RowHeaderState.StateToSubStatePosition( state );
		}

		public static SubStateUI StateToSubStateUI( int state )
		{
			// For example, 0xA4 & 0x000F = 4 gives Over; a value with several UI bits set, such as
			// 6, is cast without validation into an unnamed enum value.
			return ( SubStateUI )( state & RowHeaderState.UI_FILTER );
		}

		public static SubStateSelection StateToSubStateSelection( int state )
		{
			// For example, 0xA4 & 0x0070 = 0x20 gives Current.
			return ( SubStateSelection )( state & RowHeaderState.SELECTION_FILTER );
		}

		public static SubStatePosition StateToSubStatePosition( int state )
		{
			return ( SubStatePosition )( state & RowHeaderState.POSITION_FILTER );
		}

		public enum SubStateUI
		{
			Unspecified = 0,
			Disabled = 1,
			Idle = 2,
			Over = 4,
			Down = 8
		}

		public enum SubStateSelection
		{
			Unspecified = 0,
			/// <summary>
			/// Idle shares 0 with Unspecified, so an unpacked state cannot tell them apart.
			/// </summary>
			Idle = 0,
			Edit = 0x00000010,
			Current = 0x00000020,
			Insert = 0x00000040
		}

		public enum SubStatePosition
		{
			Unspecified = 0,
			/// <summary>
			/// Middle is also 0, so it is indistinguishable from Unspecified after packing.
			/// </summary>
			Middle = 0x00000000,
			First = 0x00000080,
			Last = 0x00000100,
			Alone = 0x00000200,
			LastAlone = 0x00000400,
			LastAloneOver = 0x00000800,
			LastAloneDown = 0x00001000
		}

		private const int UI_FILTER = 0x000F;
		private const int SELECTION_FILTER = 0x0070;
		/// <summary>
		/// This mask covers 0x0080 to 0x1000, so every position value, LastAloneDown (0x1000)
		/// included, is kept when unpacking.
		/// </summary>
		private const int POSITION_FILTER = 0x1F80;

		/// <summary>
		/// Fields start at 0, so a new instance reports Unspecified for each sub-state and State is
		/// 0.
		/// </summary>
		private SubStateUI m_UI;
		private SubStateSelection m_selection;
		private SubStatePosition m_position;
	}
}
