/*
 * Renders a group of child renderers laid out through a layoutable whose Area must be a GroupArea.
 * Initialize connects that area's Layoutables to this set's RenderingRendererList, so the
 * renderers kept in that list are the ones the area lays out. Layout queries go to the layoutable.
 * Layout events from area results come in through explicit interface methods, which pass them to
 * protected virtual handlers that forward them to Engine; the cut-off handler also passes the
 * event on to each rendering child. Setup and preparation can go ahead for an empty group when
 * ProceedOnEmptyChildList is set, and Visible gates preparation. Border data is kept in a property
 * table keyed by private static objects.
 */
using System;
using System.Collections;
using Xceed.Utils.Collections;

namespace Xceed.Reporting.Paper.Render
{
  internal class GenericGroupRenderer : RendererSet, IGroup, ILayoutable, IRendererResults, IRepeatWithRenderer, ILayoutableRenderer, IRenderer, IBorderMainRenderer, AreaResults.IInadequateSizeLimitsPosted, AreaResults.ICutOff, GroupAreaResults.IKeepTogetherFailed, GroupAreaResults.IPartialChildrenSizeLimitsPosted, GroupAreaResults.IAllChildrenCutOff
  {
    #region Constructors

    /// <summary>
    /// Constructors that take no layoutable wrap a new GroupAreaResultsNonCopying in a
    /// GenericReportingGroupLayoutable.
    /// </summary>
    public GenericGroupRenderer()
    {
      // Specify layoutable
      this.Initialize( new GenericReportingGroupLayoutable( new GroupAreaResultsNonCopying() ), null );
    }

    public GenericGroupRenderer( params ILayoutableRenderer[] items )
    {
      // Specify layoutable, items
      this.Initialize( new GenericReportingGroupLayoutable( new GroupAreaResultsNonCopying() ), items );
    }

    public GenericGroupRenderer( ILayoutable layoutable, params ILayoutableRenderer[] items )
    {
      // Specify layoutable, items
      this.Initialize( layoutable, items );
    }

    /// <summary>
    /// The rendering list goes to the base class first, so Initialize connects that list to the
    /// group area.
    /// </summary>
    public GenericGroupRenderer( IList renderingRendererList )
      : base( renderingRendererList )
    {
      // Specify rendering renderer list
      this.Initialize( new GenericReportingGroupLayoutable( new GroupAreaResultsNonCopying() ), null );
    }

    public GenericGroupRenderer( ILayoutable layoutable, ICollection items )
    {
      // Specify layoutable, items
      this.Initialize( layoutable, items );
    }

    public GenericGroupRenderer( ILayoutable layoutable, IList renderingRendererList )
      : base( renderingRendererList )
    {
      // Specify layoutable, rendering renderer list
      this.Initialize( layoutable, null );
    }

    /// <summary>
    /// Throws ArgumentNullException for a null layoutable and ArgumentException when its Area is
    /// not a GroupArea; the property table is created before that second check.
    /// </summary>
    private void Initialize( ILayoutable layoutable, ICollection items )
    {
      // Ensure reference to GroupArea
      if( layoutable == null )
        throw new ArgumentNullException();

      this.PropertyTable = new LightHashtable();

      GroupArea groupArea = layoutable.Area as GroupArea;
      if( groupArea == null )
        throw new ArgumentException();

      // Associate rendering renderer list with group area
      groupArea.Layoutables = this.RenderingRendererList;

      // Set layoutable
      this.LayoutableInternal = layoutable;

      // Add items, if specified
      if( items != null )
        this.Renderers.AddRange( items );

      // Default property settings
      this.Name = null;
      // By default an empty group still proceeds and the group is visible.
      this.ProceedOnEmptyChildList = true;
      this.Visible = true;
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// A false base result is turned into ProceedOnEmptyChildList only when RendererList is empty.
    /// With 0 renderers, a false base result and the flag true, the method returns true; with 2
    /// renderers and a false base result it stays false.
    /// </summary>
    public override bool SetupRender( Environment environment )
    {
      // Perform default setup rendering
      bool result = base.SetupRender( environment );

      // Proceed on empty renderer list, if allowed
      if( ( result == false ) && ( ( this.RendererList.Count <= 0 ) ) )
        result = this.ProceedOnEmptyChildList;

      return ( result );
    }

    /// <summary>
    /// An invisible group returns false without calling the base. After base preparation the empty
    /// test uses RenderingRendererList rather than RendererList. Visible is read again at the end,
    /// so if it became false during base preparation the result is false.
    /// </summary>
    public override bool PrepareRender( Environment environment )
    {
      bool result;
      if( result = this.Visible )
      {
        result = base.PrepareRender( environment );

        if( ( result == false ) && ( this.RenderingRendererList.Count <= 0 ) )
          result = this.ProceedOnEmptyChildList;

        if( ( result == true ) && ( this.Visible == false ) )
          result = false;
      }

      return ( result );
    }

    #endregion

    #region ILayoutable Members

    /// <summary>
    /// Sizing is computed entirely by the layoutable supplied at construction.
    /// </summary>
    public void GetMinMax( MinMax minmax, MinMax constraints, LayoutableCollection parentList, object context )
    {
      // Forward request to layoutable component
      this.LayoutableInternal.GetMinMax( minmax, constraints, parentList, context );
    }

    public Area Area
    {
      get
      {
        return ( this.LayoutableInternal.Area );
      }
    }

    public AreaResults Results
    {
      get
      {
        return ( this.LayoutableInternal.Results );
      }
    }

    #endregion

    #region IRendererResults Members

    /// <summary>
    /// The stage-result properties below are plain storage; this class never sets them itself, so
    /// their values come from whoever drives the rendering stages.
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
    /// Plain storage with no validation.
    /// </summary>
    public IRepeatWithRenderer RepeatWith
    {
      get
      {
        return ( this.m_repeatWith );
      }

      set
      {
        this.m_repeatWith = value;
      }
    }

    #endregion

    #region IBorderRenderer Members

    private static readonly object BorderElementRenderersPropertyKey = new object();

    /// <summary>
    /// The list is created on first read and stored, so this getter never returns null and every
    /// later read returns that same list.
    /// </summary>
    public IList BorderElementRenderers
    {
      get
      {
        IList list = (IList) this.PropertyTable[ GenericGroupRenderer.BorderElementRenderersPropertyKey ];

        if( list == null )
        {
          list = new ArrayList();
          this.PropertyTable[ GenericGroupRenderer.BorderElementRenderersPropertyKey ] = list;
        }

        return ( list );
      }
    }

    private static readonly object BorderRootRendererPropertyKey = new object();

    /// <summary>
    /// Stored in the shared property table under its own private key.
    /// </summary>
    public BorderRootRenderer BorderRootRenderer
    {
      get
      {
        return ( (BorderRootRenderer) this.PropertyTable[ GenericGroupRenderer.BorderRootRendererPropertyKey ] );
      }

      set
      {
        this.PropertyTable[ GenericGroupRenderer.BorderRootRendererPropertyKey ] = value;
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

    #region IGroup Members

    /// <summary>
    /// Exposes Renderers, not RenderingRendererList, as the group's items.
    /// </summary>
    IList IGroup.Items
    {
      get
      {
        return ( this.Renderers );
      }
    }

    #endregion

    #region AreaResults.IInadequateSizeLimitsPosted Members

    /// <summary>
    /// Each explicit interface method only calls the matching protected virtual method, so derived
    /// classes change handling by overriding that method.
    /// </summary>
    void AreaResults.IInadequateSizeLimitsPosted.OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
    {
      this.OnInadequateSizeLimitsPosted( sender, eventArgs );
    }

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
    /// The engine is told about the group first. The same eventArgs object is then reused for each
    /// child, with Layoutable set to that child before its results trigger cut-off, so after the
    /// loop Layoutable refers to the last child.
    /// </summary>
    protected virtual void OnCutOff( AreaResults sender, LayoutEventArgs eventArgs )
    {
      Engine.OnCutOffFromPage( this, sender, eventArgs );

      foreach( ILayoutableRenderer renderer in this.RenderingRendererList )
      {
        AreaResults areaResults = renderer.Results;
        eventArgs.Layoutable = renderer;

        areaResults.TriggerCutOff( eventArgs );
      }
    }

    #endregion

    #region GroupAreaResults.IPartialChildrenSizeLimitsPosted Members

    void GroupAreaResults.IPartialChildrenSizeLimitsPosted.OnPartialChildrenSizeLimitsPosted( GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs )
    {
      this.OnPartialChildrenSizeLimitsPosted( sender, eventArgs );
    }

    /// <summary>
    /// Forwarded to the engine with this group as the renderer.
    /// </summary>
    protected virtual void OnPartialChildrenSizeLimitsPosted( GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs )
    {
      // Event simply forwarded to layout engine
      Engine.OnPartialChildrenSizeLimitsPosted( this, sender, eventArgs );
    }

    #endregion

    #region GroupAreaResults.IKeepTogetherFailed Members

    void GroupAreaResults.IKeepTogetherFailed.OnKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      this.OnKeepTogetherFailed( sender, eventArgs );
    }

    /// <summary>
    /// Forwarded to the engine with this group as the renderer.
    /// </summary>
    protected virtual void OnKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      Engine.OnKeepTogetherFailed( this, sender, eventArgs );
    }

    #endregion

    #region GroupAreaResults.IAllChildrenCutOff Members

    void GroupAreaResults.IAllChildrenCutOff.OnAllChildrenCutOff( GroupAreaResults sender, LayoutEventArgs eventArgs )
    {
      this.OnAllChildrenCutOff( sender, eventArgs );
    }

    /// <summary>
    /// Forwarded to the engine with this group as the renderer.
    /// </summary>
    protected virtual void OnAllChildrenCutOff( GroupAreaResults sender, LayoutEventArgs eventArgs )
    {
      Engine.OnAllChildrenCutOff( this, sender, eventArgs );
    }

    #endregion

    #region Properties

    /// <summary>
    /// Uses as, so this returns null if LayoutableInternal is ever replaced by one whose Area is
    /// not a GroupArea.
    /// </summary>
    public GroupArea GroupArea
    {
      // GroupArea property
      get
      {
        return ( this.LayoutableInternal.Area as GroupArea );
      }
    }

    /// <summary>
    /// Uses as, so this returns null when the results are not GroupAreaResults.
    /// </summary>
    public GroupAreaResults GroupAreaResults
    {
      // GroupAreaResults property
      get
      {
        return ( this.LayoutableInternal.Results as GroupAreaResults );
      }
    }

    public ILayoutable Layoutable
    {
      get
      {
        return ( this.LayoutableInternal );
      }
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
    protected IRepeatWithRenderer m_repeatWith;

    #endregion

    #region Public Fields

    // State variables
    public bool ProceedOnEmptyChildList;
    /// <summary>
    /// Read both before and after base preparation in PrepareRender.
    /// </summary>
    public bool Visible;

    // Property variables
    public string Name;

    #endregion

    #region Protected Variables

    // Laying out reference
    protected ILayoutable LayoutableInternal;

    // Property table
    protected IDictionary PropertyTable;

    #endregion
  }
}
