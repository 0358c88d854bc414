namespace Xceed.Reporting.Paper.Render
{
  /// <summary>
  /// Groups the renderers used to draw borders for an element that spans pages.
  /// </summary>
  internal class SpanningBorderRendererGroup
  {
    public ILayoutableRenderer OriginalBorderRootRenderer; // the one in the dataset
    public BorderRootRenderer BorderRootRenderer; // the one used when spanning, which uses a different BorderImplConfig.
    public RendererWrapper MainRenderers;
    public SpanningBorderRendererGroup()
    {
    }
  }
}
