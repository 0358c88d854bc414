/*
 * Groups border renderers around an element and keeps a reference to that element's main renderer.
 * A failed keep-together first runs the base handling. The failure is then passed on to the main
 * renderer, but only when it implements IBorderMainRenderer; other main renderers are not told.
 */
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
	internal class BorderGroupRenderer : RendererWrapper
	{
		public BorderGroupRenderer( IRepeatWithRenderer mainElementRenderer )
		{
			this.Initialize( mainElementRenderer );
		}

		public BorderGroupRenderer( IRepeatWithRenderer mainElementRenderer, params ILayoutableRenderer[] layoutableRenderers )
			: base( layoutableRenderers )
		{
			this.Initialize( mainElementRenderer );
		}

		protected BorderGroupRenderer( IRepeatWithRenderer mainElementRenderer, ILayoutable layoutable, ICollection items )
			: base( layoutable, items )
		{
			this.Initialize( mainElementRenderer );
		}

		private void Initialize( IRepeatWithRenderer mainElementRenderer )
		{
			this.MainElementRenderer = mainElementRenderer;
		}

		protected override void OnKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
		{
			base.OnKeepTogetherFailed( sender, eventArgs );

			IBorderMainRenderer mainRenderer = this.MainElementRenderer as IBorderMainRenderer;
			if( mainRenderer != null )
			{
				mainRenderer.OnBorderKeepTogetherFailed( sender, eventArgs );
			}
		}
		/// <summary>
		/// Set by every constructor through Initialize; it may be null, in which case keep-together
		/// failures stop at the base handling.
		/// </summary>
		public IRepeatWithRenderer MainElementRenderer;
	}
}
