/*
 * Group renderer that, after a successful base prepare, sets its horizontal and vertical weights
 * to the sums of its rendering children's weights. For example, children with horizontal weights 1
 * and 2 give the wrapper 3. The public constructors build a GenericReportingGroupLayoutable over
 * GroupAreaResultsNonCopying.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
	internal class RendererWrapper : GenericGroupRenderer
	{
		#region ref Constructors
		public RendererWrapper()
			: base( new GenericReportingGroupLayoutable( new GroupAreaResultsNonCopying() ), new ILayoutableRenderer[ 0 ] )
		{
		}

		public RendererWrapper( params ILayoutableRenderer[] layoutableRenderers )
			: base( new GenericReportingGroupLayoutable( new GroupAreaResultsNonCopying() ), layoutableRenderers )
		{
		}

		protected RendererWrapper( ILayoutable layoutable, ICollection items )
			: base( layoutable, items )
		{
		}
		#endregion ref Constructors

		#region ref Methods
		public override bool PrepareRender( Environment environment )
		{
			bool success = base.PrepareRender( environment );
			// When the base prepare fails, the weights are left as they were.
			if( success )
			{
				Area groupArea;
				double hWeight = 0;
				double vWeight = 0;

				foreach( ILayoutable child in this.RenderingRendererList )
				{
					groupArea = child.Area;
					hWeight += groupArea.HorizontalWeight;
					vWeight += groupArea.VerticalWeight;
				}

				groupArea = this.Area;
				groupArea.HorizontalWeight = hWeight;
				groupArea.VerticalWeight = vWeight;
			}

			return success;
		}
		#endregion

		#region ref Properties
		/// <summary>
		/// The cast throws if the layoutable passed to the protected constructor is not a
		/// GenericGroupLayoutable.
		/// </summary>
		public GenericGroupLayoutable GenericGroupLayoutable
		{
			get
			{
				return ( GenericGroupLayoutable ) this.LayoutableInternal;
			}
		}
		#endregion ref Properties
	}
}
