/*
 * Keeps paper elements alongside the renderers built from them. SetupRender asks the environment's
 * renderer factory for a renderer for each stored element and adds every non-null one to
 * SourceList before calling the base setup. CleanupRender runs the base cleanup and then empties
 * the renderers but keeps the elements. The AddUpTo methods record an element and pass its
 * renderer to the matching base stage.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
  internal class ElementSet : ElementSetBase
  {
    //--- Constructors.

    public ElementSet()
    {
      m_paperElements = new ElementCollection();
      m_elements = new ElementRendererCollection();
    }

    public ElementSet(RendererCollection renderingRendererList)
      : base(renderingRendererList)
    {
      m_paperElements = new ElementCollection();
      m_elements = new ElementRendererCollection();
    }

    public override bool SetupRender(Environment environment)
    {
      IList container = this.SourceList;
      RendererFactory factory = environment.RendererFactory;

      // An element for which the factory returns null is skipped, so there can be fewer renderers
      // than elements.
      foreach (Element element in m_paperElements)
      {
        ILayoutableRenderer renderer = factory.CreateElementRenderer(element);
        
        if (renderer != null)
          container.Add(renderer);
      }

      return base.SetupRender(environment);
    }

    public override void CleanupRender(Environment environment)
    {
      base.CleanupRender(environment);

      // Only the renderers are cleared, so a later SetupRender can rebuild them from the elements
      // that remain.
      m_elements.Clear();
    }

    //--- Overridable method.

    override public IList SourceList
    {
      get
      {
        return m_elements;
      }
    }

    //--- Special set method.

    public bool AddUpToPrepareRenderStage(Element element, Environment environment)
    {
      // Register PaperElement.
      m_paperElements.Add(element);
      // Create and register ILayoutableRenderer.

      IRenderer renderer = environment.RendererFactory.CreateElementRenderer(element);
      // The element is recorded even if the factory returns null. In that case the result is false
      // and, through short-circuiting, the base stage is never called.
      bool result = (renderer != null) && base.AddUpToPrepareRenderStage(renderer, environment);

      return result;
    }

    public bool AddUpToRenderStage(Element element, Environment environment)
    {
      // Register PaperElement.
      m_paperElements.Add(element);
      // Create and register ILayoutableRenderer.

      IRenderer renderer = environment.RendererFactory.CreateElementRenderer(element);
      // As above, a null renderer still leaves the element registered and returns false.
      bool result = ( renderer != null ) && base.AddUpToRenderStage(renderer, environment);

      return result;
    }

    //--- Properties.

    public ElementCollection PaperElements
    {
      get
      {
        return m_paperElements;
      }
      set
      {
        m_paperElements = value;
      }
    }

    public ElementRendererCollection Elements
    {
      get
      {
        return m_elements;
      }
      set
      {
        // SourceList reads this same field, so assigning here also changes the list that
        // SetupRender fills.
        m_elements = value;
      }
    }

    //--- Fields.

    protected ElementCollection m_paperElements;
    protected ElementRendererCollection m_elements;
  }
}
