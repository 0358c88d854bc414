/*
 * Packs a sorted column header's UI, text alignment, sorting and position sub-states into one
 * integer and unpacks it again. Each enum uses its own bit range: UI 0x000F, alignment 0x0030,
 * sorting 0x00C0 and position 0x0F00. The State property ORs the current fields together on every
 * read, and the static StateToSub* methods recover each part by ANDing with the matching mask.
 */
namespace Xceed.UI
{
	public class SortedColumnHeaderState
	{
		public SubStateTextAlignment Alignment
		{
			get
			{
				return m_alignment;
			}
			set
			{
				if( m_alignment != value )
				{
					m_alignment = value;
				}
			}
		}

		public SubStateUI UI
		{
			get
			{
				return m_UI;
			}
			set
			{
				if( m_UI != value )
				{
					m_UI = value;
				}
			}
		}

		public SubStateSorting Sorting
		{
			get
			{
				return m_sorting;
			}
			set
			{
				if( m_sorting != value )
				{
					m_sorting = value;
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
				return SortedColumnHeaderState.SubStatesToState( m_UI, m_alignment, m_sorting, m_position );
			}
		}

		public static int SubStatesToState( SubStateUI stateUI, SubStateTextAlignment stateTextAlignment, SubStateSorting stateSorting, SubStatePosition statePosition )
		{
			// For example, Over|Right|Descending|Last = 4|0x20|0x80|0x200 = 0x2A4.
			return ( int )stateUI | ( int )stateTextAlignment | ( int )stateSorting | ( int )statePosition;
		}

		public static void StateToSubStates( int state, out SubStateUI stateUI, out SubStateTextAlignment stateTextAlignment, out SubStateSorting stateSorting, out SubStatePosition statePosition )
		{
			stateUI = SortedColumnHeaderState.StateToSubStateUI( state );
			stateTextAlignment = SortedColumnHeaderState.StateToSubStateTextAlignment( state );
			stateSorting = SortedColumnHeaderState.StateToSubStateSorting( state );
			statePosition = SortedColumnHeaderState.StateToSubStatePosition( state );
		}

		public static SubStateUI StateToSubStateUI( int state )
		{
			return ( SubStateUI )( state & SortedColumnHeaderState.UI_FILTER );
		}

		public static SubStateTextAlignment StateToSubStateTextAlignment( int state )
		{
			// For example, 0x2A4 & 0x30 = 0x20 gives Right; if both alignment bits are set, the
			// result 0x30 is an unnamed enum value.
			return ( SubStateTextAlignment )( state & SortedColumnHeaderState.ALIGNMENT_FILTER );
		}

		public static SubStateSorting StateToSubStateSorting( int state )
		{
			// For example, 0x2A4 & 0xC0 = 0x80 gives Descending.
			return ( SubStateSorting )( state & SortedColumnHeaderState.SORTING_FILTER );
		}

		public static SubStatePosition StateToSubStatePosition( int state )
		{
			// For example, 0x2A4 & 0xF00 = 0x200 gives Last.
			return ( SubStatePosition )( state & SortedColumnHeaderState.POSITION_FILTER );
		}

		public enum SubStateUI
		{
			Unspecified = 0,
			Disabled = 1,
			Idle = 2,
			Over = 4,
			Down = 8
		}

		public enum SubStateTextAlignment
		{
			Unspecified = 0,
			/// <summary>
			/// Centered equals Unspecified, as do Unsortered and Middle below, so none of these can
			/// be told apart from "not set" once packed.
			/// </summary>
			Centered = 0x00000000,
			Left = 0x00000010,
			Right = 0x00000020
		}

		public enum SubStateSorting
		{
			Unspecified = 0,
			Unsortered = 0x00000000,
			Ascending = 0x00000040,
			Descending = 0x00000080
		}

		public enum SubStatePosition
		{
			Unspecified = 0,
			Middle = 0x00000000,
			First = 0x00000100,
			Last = 0x00000200,
			Alone = 0x00000400,
			LastAlone = 0x00000800
		}

		private const int UI_FILTER = 0x000F;
		private const int ALIGNMENT_FILTER = 0x0030;
		private const int SORTING_FILTER = 0x00C0;
		/// <summary>
		/// The four position bits are 0x100 to 0x800, which is exactly this mask.
		/// </summary>
		private const int POSITION_FILTER = 0x0F00;

		/// <summary>
		/// All fields default to 0, so a new instance reports State 0, which reads back as
		/// Centered, Unsortered and Middle.
		/// </summary>
		private SubStateTextAlignment m_alignment;
		private SubStateUI m_UI;
		private SubStateSorting m_sorting;
		private SubStatePosition m_position;
	}
}
