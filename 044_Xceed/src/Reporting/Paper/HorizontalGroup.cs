/*
 * A Group whose constructors all select the horizontal layouter.
 */
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	[DefaultRenderer( typeof( GroupRenderer ) )]
	internal class HorizontalGroup : Group
	{
		public HorizontalGroup()
			: base( Layouters.HorizontalLayouter )
		{
		}

		public HorizontalGroup( params Element[] elements )
			: base( Layouters.HorizontalLayouter, elements )
		{
		}

		public HorizontalGroup( SpacingList spacing, params Element[] elements )
			: base( Layouters.HorizontalLayouter, spacing, elements )
		{
		}

		public HorizontalGroup( SpacingList spacing )
			: base( Layouters.HorizontalLayouter, spacing, null )
		{
		}

		public HorizontalGroup( ElementCollection elements )
			: base( elements )
		{
			// Group(ElementCollection) installs the vertical layouter, so this constructor
			// replaces it once the base constructor has returned.
			this.LayouterInternal = Layouters.HorizontalLayouter;
		}
	}
}
