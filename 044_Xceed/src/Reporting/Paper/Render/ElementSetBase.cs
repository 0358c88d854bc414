/*
 * Abstract element-set layer whose constructors forward an optional renderer collection to
 * SetBase.
 */
namespace Xceed.Reporting.Paper.Render
{
  internal abstract class ElementSetBase : SetBase
  {
    //--- Constructors.

    public ElementSetBase()
    {
    }

    public ElementSetBase(RendererCollection renderingRendererList)
      : base(renderingRendererList)
    {
    }
  }
}
