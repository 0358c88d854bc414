/*
 * Describes one tab stop by alignment, position value, leader character and an IsClear flag; each
 * copy of the struct is independent.
 */
using Xceed.Drawing;
using Xceed.Pdf.Utils;


namespace Xceed.Pdf.Layout
{
	public struct TabPosition
	{
		public HorizontalAlignment Alignment
		{
			get;
			set;
		}

		public float Value
		{
			get;
			set;
		}

		public LeaderCharacter Leader
		{
			get;
			set;
		}

		public bool IsClear
		{
			get;
			set;
		}
	}
}
