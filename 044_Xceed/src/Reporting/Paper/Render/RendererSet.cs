/*
 * Set whose source list is its own renderer collection, created empty by both constructors. The
 * second constructor also passes a rendering list to the base.
 */
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
	internal class RendererSet : SetBase
	{
		#region ref Constructors
		public RendererSet()
		{
			this.Renderers = new RendererCollection();
		}

		public RendererSet( IList renderingRendererList )
			: base( renderingRendererList )
		{
			this.Renderers = new RendererCollection();
		}
		#endregion ref Constructors

		#region ref Properties
		public override System.Collections.IList SourceList
		{
			get 
			{
				return this.Renderers;
			}
		}
		#endregion ref Properties

		public RendererCollection Renderers;
	}
}
