/*
 * Abstract base for a group of child renderers. It moves each child through lists that follow the
 * render stages: RendererList holds every child ever set up, SetupRendererList those whose setup
 * succeeded, ActiveRendererList those still live after reset, RenderingRendererList those prepared
 * on this pass, and RenderedRendererList those that declined preparation or finished rendering
 * this pass. Each IRenderer method forwards to Engine for the children in the right list and
 * reports whether any remain. Subclasses supply SourceList, and the Advance methods let callers
 * add children while rendering is under way.
 */
using System.Collections;
using System;

namespace Xceed.Reporting.Paper.Render
{
  abstract internal class SetBase : IRenderer
  {
    public IRenderer Owner;

    public SetBase()
    {
      this.Initialize( new RendererCollection(), new RendererCollection(), new RendererCollection(), new RendererCollection(), new RendererCollection() );
    }

    /// <summary>
    /// The caller's list becomes RenderingRendererList, so this set fills and clears that same list
    /// object.
    /// </summary>
    public SetBase( IList renderingRendererList )
    {
      this.Initialize( new RendererCollection(), new RendererCollection(), new RendererCollection(), renderingRendererList, new RendererCollection() );
    }

    private void Initialize( RendererCollection rendererList,
      RendererCollection setupRendererList,
      RendererCollection activeRendererList,
      IList renderingRendererList,
      RendererCollection renderedRendererList )
    {
      m_renderers = rendererList;
      m_setupRenderers = setupRendererList;
      m_activeRenderers = activeRendererList;
      m_renderingRenderers = renderingRendererList;
      m_renderedRenderers = renderedRendererList;

      // Owner defaults to the set itself; it is pushed onto environment.ParentList while children
      // end their render.
      this.Owner = this;
    }

    #region IRenderer Members

    /// <summary>
    /// Returns true when at least one child set up successfully.
    /// </summary>
    public virtual bool SetupRender( Environment environment )
    {
      IList sourceList = this.SourceList;
      IList setupRendererList = this.SetupRendererList;

      foreach( IRenderer child in sourceList )
      {
        this.SetupRenderCore( environment, child );
      }

      return setupRendererList.Count > 0;
    }

    /// <summary>
    /// The child goes into RendererList even when setup fails, so CleanupRender still reaches it.
    /// </summary>
    protected virtual bool SetupRenderCore( Environment environment, IRenderer renderer )
    {
      IList rendererList = this.RendererList;
      IList setupRendererList = this.SetupRendererList;

      bool setuped = Engine.SetupRender( environment, renderer );
      if( setuped )
        setupRendererList.Add( renderer );

      rendererList.Add( renderer );

      return setuped;
    }

    /// <summary>
    /// Rebuilds the active list from the children that set up successfully.
    /// </summary>
    public virtual void ResetRender( Environment environment )
    {
      RendererCollection setupRendererList = this.SetupRendererList;
      this.ActiveRendererList.Clear();

      foreach( IRenderer renderer in setupRendererList )
      {
        this.ResetRenderCore( environment, renderer );
      }
    }

    protected virtual void ResetRenderCore( Environment environment, IRenderer renderer )
    {
      RendererCollection activeRendererList = this.ActiveRendererList;

      Engine.ResetRender( environment, renderer );

      activeRendererList.Add( renderer );
    }

    /// <summary>
    /// Both per-pass lists are cleared first, then each active child is sorted into rendering or
    /// rendered by its PrepareRender result.
    /// </summary>
    public virtual bool PrepareRender( Environment environment )
    {
      RendererCollection activeRendererList = this.ActiveRendererList;
      IList renderingRendererList = this.RenderingRendererList;
      RendererCollection renderedRendererList = this.RenderedRendererList;

      renderingRendererList.Clear();
      ( (IList)renderedRendererList ).Clear();

      foreach( IRenderer child in activeRendererList )
      {
        this.PrepareRenderCore( environment, child );
      }

      return renderingRendererList.Count > 0;
    }

    protected virtual bool PrepareRenderCore( Environment environment, IRenderer renderer )
    {
      RendererCollection renderedRendererList = this.RenderedRendererList;
      IList renderingRendererList = this.RenderingRendererList;

      bool prepared = Engine.PrepareRender( environment, renderer );
      if( prepared )
        renderingRendererList.Add( renderer );
      else
        renderedRendererList.Add( renderer );

      return prepared;
    }

    public virtual bool Render( Environment environment )
    {
      IList rendererList = this.RenderingRendererList;
      RendererCollection end = this.RenderedRendererList;

      int i = 0;
      int count = rendererList.Count;

      // Finished children are removed without advancing i, so the next child slides into slot i.
      // For example, with [A, B, C], if B returns false it is removed and C is checked at index 1.
      // Cancelling stops the loop and makes the result false.
      while( ( !environment.Cancel ) && ( i < count ) )
      {
        IRenderer renderer = (IRenderer)rendererList[ i ];
        if( !Engine.Render( environment, renderer ) )
        {
          rendererList.RemoveAt( i );
          end.Add( renderer );

          count = rendererList.Count;
        }
        else
          ++i;

        // Yields the rest of the thread's time slice after each child.
        System.Threading.Thread.Sleep( 0 );
      }

      return ( !environment.Cancel ) && ( rendererList.Count > 0 );
    }

    public virtual bool Export( Exporter exporter, Environment environment )
    {
      IList rendererList = this.RenderingRendererList;
      RendererCollection end = this.RenderedRendererList;

      int i = 0;
      int count = rendererList.Count;

      while( ( !environment.Cancel ) && ( i < count ) )
      {
        IRenderer renderer = (IRenderer)rendererList[ i ];
        if( !Engine.Export( exporter, environment, renderer ) )
        {
          rendererList.RemoveAt( i );
          end.Add( renderer );

          count = rendererList.Count;
        }
        else
          ++i;

        System.Threading.Thread.Sleep( 0 );
      }

      return ( !environment.Cancel ) && ( rendererList.Count > 0 );
    }

    public virtual bool EndRender( Environment environment, ref bool inconclusive )
    {
      bool end;

      IList activeRendererList = this.ActiveRendererList;
      IList rendererList = this.RenderingRendererList;
      IList endRendererList = this.RenderedRendererList;

      end = false;
      int inconclusiveRendererCount = 0;
      bool itemInconclusive;

      // Owner is placed at the front of ParentList for the duration of the children's EndRender
      // and removed afterwards.
      environment.ParentList.Insert( 0, this.Owner );

      // Evaluate the rendering list
      foreach( IRenderer renderer in rendererList )
      {
        itemInconclusive = false;
        bool ended = this.EndRenderCore( environment, renderer, ref itemInconclusive );
        inconclusiveRendererCount += ( itemInconclusive ) ? 1 : 0;
        inconclusive |= itemInconclusive;
      }

      // Evaluate the end list
      foreach( IRenderer renderer in endRendererList )
      {
        itemInconclusive = false;
        bool ended = this.EndRenderCore( environment, renderer, ref itemInconclusive );
        inconclusiveRendererCount += ( itemInconclusive ) ? 1 : 0;
        inconclusive |= itemInconclusive;
      }

      // Both per-pass lists are emptied so the next PrepareRender rebuilds them.
      rendererList.Clear();
      endRendererList.Clear();

      environment.ParentList.RemoveAt( 0 );

      // Active children that are not inconclusive keep the set going. For example, 3 still active
      // with 1 inconclusive gives 2, which is greater than 0. With 1 active and 1 inconclusive,
      // the environment's inconclusive entries whose effective master is this Owner are dropped.
      // The set stays inconclusive only if the count is still positive after that.
      if( ( end = ( activeRendererList.Count ) - inconclusiveRendererCount > 0 ) )
      {
        inconclusive = false; // When there is no more ActiveRenderer, there is also no more Inconclusive.
      }
      else if( inconclusiveRendererCount > 0 )
      {
        RendererCollection inconclusiveList = environment.InconclusiveRenderers;
        for( int i = inconclusiveList.Count - 1; i >= 0; i-- )
        {
          IRepeatWithRenderer renderer = inconclusiveList[ i ] as IRepeatWithRenderer;
          if( Engine.GetEffectiveMaster( renderer ) == this.Owner )
          {
            inconclusiveRendererCount--;
            inconclusiveList.RemoveAt( i );
          }
        }

        inconclusive = inconclusiveRendererCount > 0;
      }

      return end;
    }

    protected virtual bool EndRenderCore( Environment environment, IRenderer renderer,
      ref bool inconclusive )
    {
      IList activeRendererList = this.ActiveRendererList;

      bool ended = Engine.EndRender( environment, renderer, ref inconclusive );
      // A child leaves the active list only when it has ended and is not inconclusive;
      // inconclusive children stay active.
      if( ( !ended ) && ( !inconclusive ) )
        activeRendererList.Remove( renderer );

      return ended;
    }

    /// <summary>
    /// Cleans up every child ever set up, including those whose setup failed, then empties all
    /// lists.
    /// </summary>
    public virtual void CleanupRender( Environment environment )
    {
      IList rendererList = this.RendererList;

      IList setupRendererList = this.SetupRendererList;
      IList activeRendererList = this.ActiveRendererList;
      IList renderingList = this.RenderingRendererList;
      IList renderedList = this.RenderedRendererList;

      foreach( IRenderer renderer in rendererList )
      {
        Engine.CleanupRender( environment, renderer );
      }

      renderedList.Clear();
      renderingList.Clear();
      activeRendererList.Clear();
      setupRendererList.Clear();

      rendererList.Clear();
    }

    #endregion

    #region Advance Up To Render Stage

    public void AddReadyMadeUpToPrepareRenderStage( Environment environment, IRenderer renderer )
    {
      this.AddReadyMadeUpToPrepareRenderStage( environment, renderer, true );
    }

    /// <summary>
    /// Skips Engine setup and reset, so the renderer enters the set as if it had already been
    /// through them. addToTail chooses between appending and inserting at the front of all four
    /// lists.
    /// </summary>
    public void AddReadyMadeUpToPrepareRenderStage( Environment environment, IRenderer renderer,
      bool addToTail )
    {
      IList rendererList = this.RendererList;
      IList setupRendererList = SetupRendererList;
      IList activeRendererList = ActiveRendererList;

      if( addToTail )
      {
        this.SourceList.Add( renderer );
        setupRendererList.Add( renderer );
        rendererList.Add( renderer );
        activeRendererList.Add( renderer );
      }
      else
      {
        this.SourceList.Insert( 0, renderer );
        setupRendererList.Insert( 0, renderer );
        rendererList.Insert( 0, renderer );
        activeRendererList.Insert( 0, renderer );
      }
    }

    public void AddReadyMadeUpToPrepareRenderStage( Environment environment,
      IEnumerable rendererList )
    {
      IList rendererList1 = RendererList;
      IList setupRendererList = SetupRendererList;
      IList activeRendererList = ActiveRendererList;

      foreach( IRenderer renderer in rendererList )
      {
        this.SourceList.Add( renderer );
        setupRendererList.Add( renderer );
        rendererList1.Add( renderer );
        activeRendererList.Add( renderer );
      }
    }

    /// <summary>
    /// Runs the setup and reset stages for a single new child; it is added to SourceList and
    /// RendererList whether or not setup succeeds.
    /// </summary>
    public bool AddUpToPrepareRenderStage( IRenderer renderer, Environment environment )
    {
      this.SourceList.Add( renderer );
      bool prepared = this.SetupRenderCore( environment, renderer );
      if( prepared )
        this.ResetRenderCore( environment, renderer );

      return prepared;
    }

    /// <summary>
    /// Copies every source item into the set-up, full and active lists without calling Engine.
    /// </summary>
    public void AdvanceSourceRenderersUpToPrepareRenderStage( Environment environment )
    {
      IList source = this.SourceList;

      IList setupRendererList = SetupRendererList;
      IList rendererList = RendererList;
      IList activeRendererList = ActiveRendererList;

      foreach( IRenderer renderer in source )
      {
        rendererList.Add( renderer );
        setupRendererList.Add( renderer );
        activeRendererList.Add( renderer );
      }
    }

    /// <summary>
    /// Returns true only when both setup and preparation succeed. A child that sets up but declines
    /// preparation ends up in RenderedRendererList.
    /// </summary>
    public bool AddUpToRenderStage( IRenderer renderer, Environment environment )
    {
      this.SourceList.Add( renderer );
      bool end;

      if( end = this.SetupRenderCore( environment, renderer ) )
      {
        this.ResetRenderCore( environment, renderer );
        end = this.PrepareRenderCore( environment, renderer );
      }

      return end;
    }

    #endregion

    abstract public IList SourceList
    {
      get;
    }

    public bool IsEmpty()
    {
      return ( this.SourceList.Count <= 0 );
    }

    public RendererCollection RendererList
    {
      get { return m_renderers; }
    }

    public RendererCollection SetupRendererList
    {
      get { return m_setupRenderers; }
      set { m_setupRenderers = value; }
    }

    public RendererCollection ActiveRendererList
    {
      get { return m_activeRenderers; }
    }

    public IList RenderingRendererList
    {
      get { return m_renderingRenderers; }
      set { m_renderingRenderers = value; }
    }

    public RendererCollection RenderedRendererList
    {
      get { return m_renderedRenderers; }
    }

    protected RendererCollection m_renderers;
    protected RendererCollection m_setupRenderers;
    protected RendererCollection m_activeRenderers;
    protected IList m_renderingRenderers;
    protected RendererCollection m_renderedRenderers;
  }
}
