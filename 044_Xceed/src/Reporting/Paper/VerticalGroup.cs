/*
 * Describes a group that always lays out its elements with the vertical layouter. The
 * ElementCollection constructor sets the layouter after the base call, while the other
 * constructors pass it directly. The spacing-only constructor passes null as the element list.
 */
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	[ 
	  DefaultRenderer( typeof( GroupRenderer ) ),
	]
	internal class VerticalGroup : Group
	{
		#region Constructors -----------------------------------------------
		public VerticalGroup()
			: base( Layouters.VerticalLayouter )
		{
		}

		public VerticalGroup( params Element[] elements )
			: base( Layouters.VerticalLayouter, elements )
		{
		}

		public VerticalGroup( SpacingList spacing, params Element[] elements )
			: base( Layouters.VerticalLayouter, spacing, elements )
		{
		}

		public VerticalGroup( SpacingList spacing )
			: base( Layouters.VerticalLayouter, spacing, null )
		{
		}

		public VerticalGroup( ElementCollection elements )
			: base( elements )
		{
			this.LayouterInternal = Layouters.VerticalLayouter;
		}
		#endregion
	}
}
