/*
 * Group renderer that PageRenderer fills with a page's root element renderer and wraps in border
 * renderers. Every constructor simply forwards to the generic group base.
 */
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
	internal class PageBordersRenderer : GenericGroupRenderer
	{
		#region ref Constructors

		public PageBordersRenderer()
		{
		}

		/// <summary>
		/// The layoutable-only form passes an empty renderer array, so the group starts with no
		/// children.
		/// </summary>
		public PageBordersRenderer( ILayoutable layoutable )
			: base( layoutable, new ILayoutableRenderer[ 0 ] )
		{
		}

		public PageBordersRenderer( params ILayoutableRenderer[] items )
			: base( items )
		{
		}

		public PageBordersRenderer( ILayoutable layoutable, params ILayoutableRenderer[] items )
			: base( layoutable, items )
		{
		}

		public PageBordersRenderer( IList renderingRendererList )
			: base( renderingRendererList )
		{
		}

		public PageBordersRenderer( ILayoutable layoutable, ICollection items )
			: base( layoutable, items )
		{
		}
		#endregion ref Constructors

	}
}
