/*
 * Creates a border group that shares another group's layoutable and renderer list but has its own
 * main renderer.
 */
namespace Xceed.Reporting.Paper.Render
{
	internal class BorderRootRenderer : BorderGroupRenderer
	{
	  public BorderRootRenderer( IRepeatWithRenderer mainElementRenderer, BorderGroupRenderer borderGroupRenderer )
			: base( mainElementRenderer, borderGroupRenderer.Layoutable, borderGroupRenderer.Renderers )
		{
		}
	}
}
