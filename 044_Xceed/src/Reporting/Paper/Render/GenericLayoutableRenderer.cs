/*
 * Gives a single layoutable area the full renderer lifecycle with default behaviour that derived
 * classes override. SetupRender succeeds only when both the area and the results exist, and
 * PrepareRender always succeeds. Render and EndRender report false, and Export only passes the
 * result bounds to the exporter. It handles layout events and border data the same way as the
 * group renderer, except that cut-off goes only to the engine because there are no children.
 */
using System;
using System.Collections;
using Xceed.Utils.Collections;

namespace Xceed.Reporting.Paper.Render
{
  internal class GenericLayoutableRenderer : GenericLayoutable, IRepeatWithRenderer, ILayoutableRenderer, IRenderer, ILayoutable, IRendererResults, IBorderMainRenderer, AreaResults.IInadequateSizeLimitsPosted, AreaResults.ICutOff
  {
    #region Constructors

    /// <summary>
    /// Every constructor calls Initialize, so PropertyTable is never null after construction.
    /// </summary>
    public GenericLayoutableRenderer()
    {
      // Create property table
      this.Initialize();
    }

    public GenericLayoutableRenderer( Area area, AreaResults areaResults )
      : base( area, areaResults )
    {
      // Create property table
      this.Initialize();
    }

    public GenericLayoutableRenderer( AreaResults areaResults )
      : base( areaResults )
    {
      // Create property table
      this.Initialize();
    }

    private void Initialize()
    {
      // Create property table
      this.PropertyTable = new LightHashtable();

      // Set default property values
      this.Name = null;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns false when either AreaInternal or ResultsInternal is null, so a renderer lacking an
    /// area or results does not pass setup.
    /// </summary>
    public virtual bool SetupRender( Environment environment )
    {
      // Perform pre-rendering preparation
      return ( ( this.AreaInternal != null ) && ( this.ResultsInternal != null ) );
    }

    public virtual void ResetRender( Environment environment )
    {
      // Reset renderer to default state from previous rendering
    }

    /// <summary>
    /// Always true; derived classes add conditions.
    /// </summary>
    public virtual bool PrepareRender( Environment environment )
    {
      return ( true );
    }

    /// <summary>
    /// Draws nothing and returns false.
    /// </summary>
    public virtual bool Render( Environment environment )
    {
      // Render renderer
      return ( false );
    }

    /// <summary>
    /// Reads ResultsInternal.Bounds without a null check, so results must exist before export; the
    /// return value is always false here.
    /// </summary>
    public virtual bool Export( Exporter exporter, Environment environment )
    {
      // Render renderer to specified exporter
      exporter.Bounds = this.ResultsInternal.Bounds;

      // Return expand states
      return ( false );
    }

    /// <summary>
    /// Leaves inconclusive unchanged and returns false.
    /// </summary>
    public virtual bool EndRender( Environment environment, ref bool inconclusive )
    {
      // Perform post-rendering cleanup tasks
      return ( false );
    }

    /// <summary>
    /// Does nothing here.
    /// </summary>
    public virtual void CleanupRender( Environment environment )
    {
      // Perform after rendering has ended
    }

    #endregion

    #region IRendererResults Members

    /// <summary>
    /// The stage-result properties are plain storage, written and read by whatever drives the
    /// rendering stages.
    /// </summary>
    public BooleanObject SetupRenderResult
    {
      get
      {
        return ( this.m_setupRenderResult );
      }

      set
      {
        this.m_setupRenderResult = value;
      }
    }

    public BooleanObject PrepareRenderResult
    {
      get
      {
        return ( this.m_prepareRenderResult );
      }

      set
      {
        this.m_prepareRenderResult = value;
      }
    }

    public BooleanObject RenderResult
    {
      get
      {
        return ( this.m_renderResult );
      }

      set
      {
        this.m_renderResult = value;
      }
    }

    public bool ExportResult
    {
      get
      {
        return ( this.m_exportResult );
      }

      set
      {
        this.m_exportResult = value;
      }
    }

    public BooleanObject EndRenderResult
    {
      get
      {
        return ( this.m_endRenderResult );
      }

      set
      {
        this.m_endRenderResult = value;
      }
    }

    public bool EndRenderResultInconclusive
    {
      get
      {
        return ( this.m_endRenderResultInconclusive );
      }

      set
      {
        this.m_endRenderResultInconclusive = value;
      }
    }

    #endregion

    #region IRepeatWithRenderer Members

    /// <summary>
    /// Backed by RepeatWithRenderInternal, with no checks.
    /// </summary>
    public IRepeatWithRenderer RepeatWith
    {
      get
      {
        return ( this.RepeatWithRenderInternal );
      }

      set
      {
        this.RepeatWithRenderInternal = value;
      }
    }

    #endregion

    #region IBorderMainRenderer Members

    private static readonly object BorderElementRenderersPropertyKey = new object();

    /// <summary>
    /// Created lazily and stored on first read; later reads return the same list, never null.
    /// </summary>
    public IList BorderElementRenderers
    {
      get
      {
        IList list = (IList) this.PropertyTable[ GenericLayoutableRenderer.BorderElementRenderersPropertyKey ];

        if( list == null )
        {
          list = new ArrayList();
          this.PropertyTable[ GenericLayoutableRenderer.BorderElementRenderersPropertyKey ] = list;
        }

        return ( list );
      }
    }

    private static readonly object BorderRootRendererPropertyKey = new object();

    /// <summary>
    /// Stored in the property table under its own private static key.
    /// </summary>
    public BorderRootRenderer BorderRootRenderer
    {
      get
      {
        return ( (BorderRootRenderer) this.PropertyTable[ GenericLayoutableRenderer.BorderRootRendererPropertyKey ] );
      }

      set
      {
        this.PropertyTable[ GenericLayoutableRenderer.BorderRootRendererPropertyKey ] = value;
      }
    }

    /// <summary>
    /// Does nothing here; derived classes override it.
    /// </summary>
    public virtual void OnBorderKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      // Base method does nothing
      // This can be overriden in a derived class to implement
      // special processing.
    }

    #endregion

    #region AreaResults.IInadequateSizeLimitsPosted Members

    /// <summary>
    /// Forwards to the overridable handler.
    /// </summary>
    void AreaResults.IInadequateSizeLimitsPosted.OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
    {
      this.OnInadequateSizeLimitsPosted( sender, eventArgs );
    }

    /// <summary>
    /// Forwarded unchanged to the engine with this renderer.
    /// </summary>
    protected virtual void OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
    {
      // Event simply forwarded to layout engine
      Engine.OnInadequateSizeLimitsPosted( this, sender, eventArgs );
    }

    #endregion

    #region AreaResults.ICutOff Members

    void AreaResults.ICutOff.OnCutOff( AreaResults sender, LayoutEventArgs eventArgs )
    {
      this.OnCutOff( sender, eventArgs );
    }

    /// <summary>
    /// Only the engine is notified, because this renderer has no children to pass cut-off to.
    /// </summary>
    protected virtual void OnCutOff( AreaResults sender, LayoutEventArgs eventArgs )
    {
      Engine.OnCutOffFromPage( this, sender, eventArgs );
    }

    #endregion

    #region Protected Fields

    // IRendererResults interface fields
    protected BooleanObject m_setupRenderResult;
    protected BooleanObject m_prepareRenderResult;
    protected BooleanObject m_renderResult;
    protected bool m_exportResult;
    protected BooleanObject m_endRenderResult;
    protected bool m_endRenderResultInconclusive;

    // IRepeatWithRenderer interface fields
    protected IRepeatWithRenderer RepeatWithRenderInternal;

    #endregion

    #region Public Fields

    // Property variables
    public string Name;

    #endregion

    #region Protected Fields

    /// <summary>
    /// Holds the border list and border root; created by Initialize in every constructor.
    /// </summary>
    protected IDictionary PropertyTable;

    #endregion
  }
}
