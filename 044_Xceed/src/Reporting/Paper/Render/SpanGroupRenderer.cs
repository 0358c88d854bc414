/*
 * Group renderer for spanning content that keeps the renderer of the element it spans for.
 * PageRenderer reads that renderer's bounds and render result to place and show the group.
 */
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
	internal class SpanGroupRenderer : GenericGroupRenderer
	{
		#region ref Constructors

		public SpanGroupRenderer( ILayoutableRenderer mainElementRenderer )
		{
			this.Initialize( mainElementRenderer );
		}

		public SpanGroupRenderer( ILayoutableRenderer mainElementRenderer, params ILayoutableRenderer[] layoutableRenderers )
			: base( layoutableRenderers )
		{
			this.Initialize( mainElementRenderer );
		}

		protected SpanGroupRenderer( ILayoutableRenderer mainElementRenderer, ILayoutable layoutable, ICollection items )
			: base( layoutable, items )
		{
			this.Initialize( mainElementRenderer );
		}

		#endregion ref Constructors

		private void Initialize( ILayoutableRenderer mainElementRenderer )
		{
			this.MainElementRenderer = mainElementRenderer;

			// Every constructor stores the main renderer and clears SpanningLayer.
			this.SpanningLayer = false;
		}

		#region ref Members

		public ILayoutableRenderer MainElementRenderer;
		public bool SpanningLayer;

		#endregion ref Members

	}
}
