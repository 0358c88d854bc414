/*
 * Renders a Group element through an ElementSet that builds and drives renderers for the group's
 * elements. SetupRender fills the set from Elements and reports whether the group has content.
 * PrepareRender prepares the set, then copies the group's layout options onto the GroupArea and
 * connects the area to the set's rendering list. Render, Export and EndRender mostly defer to the
 * set, and CleanupRender releases the set. Elements can be replaced by an elements expression
 * evaluated at its schedule and stored as an override in the property table.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
  internal class GroupRenderer : ElementContainerRenderer
  {
    #region Constructors

    public GroupRenderer( Group group )
      : base( group )
    {
      // Instantiate element set
      this.m_set = new ElementSet();

      // Reset list position
      this.ElementContainerListPositionInternal = null;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// If the base setup fails, the set is neither filled nor set up and false is returned.
    /// </summary>
    public override bool SetupRender( Environment environment )
    {
      bool hasChildren;
      if( hasChildren = base.SetupRender( environment ) )
      {
        // Assign element list, add elements to setup list
        this.m_set.Owner = this;
        this.m_set.PaperElements.AddRange( this.Elements );

        hasChildren = this.m_set.SetupRender( environment );

        // Ignore children, if RenderEvenWhenEmpty is set
        if( this.RenderEvenWhenEmpty == true )
          hasChildren = true;

        // With no children, a group whose elements expression runs after the Prepare stage still
        // counts as having children, since its elements are not known yet. The expression's own
        // schedule is used when it is greater than Unknown, otherwise the group's
        // ElementsExpressionSchedule; with the expression Unknown and the group scheduled after
        // Prepare, the result becomes true.
        if( hasChildren == false )
        {
          ExpressionSchedule schedule;
          Expression expression = this.Group.ElementsExpression;
          if( expression != null )
          {
            if( expression.EvaluationSchedule > ExpressionSchedule.Unknown )
              schedule = expression.EvaluationSchedule;
            else
              schedule = this.Group.ElementsExpressionSchedule;

            if( schedule > ExpressionSchedule.Prepare )
              hasChildren = true;
          }
        }
      }

      return ( hasChildren );
    }

    /// <summary>
    /// Spacing is copied onto the area before the set and the base are reset.
    /// </summary>
    public override void ResetRender( Environment environment )
    {
      GroupArea area = this.GroupArea;

      area.HorizontalSpacing = this.HorizontalSpacing;
      area.VerticalSpacing = this.VerticalSpacing;

      this.m_set.ResetRender( environment );

      base.ResetRender( environment );
    }

    public override bool PrepareRender( Environment environment )
    {
      bool hasChildren;
      GroupArea area = this.Area;

      if( hasChildren = base.PrepareRender( environment ) )
      {
        ExpressionSchedule schedule;
        Expression expression = this.Group.ElementsExpression;
        if( expression != null )
        {
          if( expression.EvaluationSchedule > ExpressionSchedule.Unknown )
            schedule = expression.EvaluationSchedule;
          else
            schedule = this.Group.ElementsExpressionSchedule;

          // Schedule resolution is the same as in SetupRender.
          if( schedule > ExpressionSchedule.Prepare )
          {
            foreach( Element element in this.Elements )
            {
              // Prepare elements that will be prepared, even though the set
              // may not reach the prepare stage
              this.m_set.AddUpToPrepareRenderStage( element, environment );
            }
          }
        }

        // The set's answer replaces the base result; unlike SetupRender, a later elements
        // expression does not keep an empty group alive here, only RenderEvenWhenEmpty does.
        hasChildren = this.m_set.PrepareRender( environment );

        // Ignore children, if RenderEvenWhenEmpty is set
        if( this.RenderEvenWhenEmpty == true )
          hasChildren = true;

        // Layout options are copied onto the area only when there is content; the area's
        // Layoutables are assigned last, after all options are in place.
        if( hasChildren )
        {
          // Assign inputs to GroupArea
          area.HorizontalSizeLimitsInterpretation = this.HorizontalSizeLimitsInterpretation;
          area.VerticalSizeLimitsInterpretation = this.VerticalSizeLimitsInterpretation;
          area.KeepTogether = this.KeepTogether;
          area.MinMaxIsBox = this.MinMaxIsBox;
          area.ZeroMinMaxIsBox = this.ZeroMinMaxIsBox;
          area.RightToLeft = this.RightToLeft;
          area.BottomToTop = this.BottomToTop;
          area.UseRemovedChildrenSizeLimits = this.UseRemovedChildrenSizeLimits;
          area.MaxPrimaryAxisItems = this.MaxElementsOnPrimaryAxis;
          area.MaxSecondaryAxisItems = this.MaxElementsOnSecondaryAxis;

          // Prepared: Assign rendering renderer collection
          area.Layoutables = this.m_set.RenderingRendererList;
        }
      }

      // Return result of verification
      return ( hasChildren );
    }

    /// <summary>
    /// The base result is ignored; the set's result is returned.
    /// </summary>
    public override bool Render( Environment environment )
    {
      // Render element
      base.Render( environment );

      // Render set
      return ( this.m_set.Render( environment ) );
    }

    /// <summary>
    /// The base result is ignored; the set's result is returned.
    /// </summary>
    public override bool Export( Exporter exporter, Environment environment )
    {
      base.Export( exporter, environment );

      // Render set
      return ( this.m_set.Export( exporter, environment ) );
    }

    /// <summary>
    /// When visible, the set's result replaces the base result and the set gets the same
    /// inconclusive reference, so it may overwrite what the base wrote. MaxPrimaryAxisItemsPosition
    /// is copied from results back to the area whether or not the group is visible.
    /// </summary>
    public override bool EndRender( Environment environment, ref bool inconclusive )
    {
      bool expand = base.EndRender( environment, ref inconclusive );

      if( this.Visible == true )
      {
        // Render set
        expand = this.m_set.EndRender( environment, ref inconclusive );
      }

      // Record MaxItemsPosition
      this.GroupArea.MaxPrimaryAxisItemsPosition = this.GroupAreaResults.MaxPrimaryAxisItemsPosition;

      return ( expand );
    }

    /// <summary>
    /// The set is cleaned up while its owner is still assigned, and the owner is cleared before
    /// base cleanup.
    /// </summary>
    public override void CleanupRender( Environment environment )
    {
      // Perform clean-up rendering of set
      this.m_set.CleanupRender( environment );

      // Release owner of set
      this.m_set.Owner = null;

      base.CleanupRender( environment );
    }

    /// <summary>
    /// Returns the set's element renderers, not the Elements collection.
    /// </summary>
    public override IList Items
    {
      // Property: Items
      get
      {
        return ( this.ElementRenderers );
      }
    }

    #endregion

    #region ILayoutable Members

    #region AreaResults.ICutOff Members

    /// <summary>
    /// The base handling runs first, then each renderer in the set's rendering list gets cut-off
    /// through the same reused eventArgs, with Layoutable set to that child before its trigger.
    /// </summary>
    protected override void OnCutOff( AreaResults sender, LayoutEventArgs eventArgs )
    {
      base.OnCutOff( sender, eventArgs );

      foreach( ILayoutableRenderer renderer in this.m_set.RenderingRendererList )
      {
        AreaResults areaResults = renderer.Results;
        eventArgs.Layoutable = renderer;

        areaResults.TriggerCutOff( eventArgs );
      }
    }

    #endregion

    #endregion

    #region Renderer: Creation

    /// <summary>
    /// Supplies the GroupArea that the Area and GroupArea casts rely on.
    /// </summary>
    public override Area CreateArea( Environment environment )
    {
      // Create GroupArea
      return ( new GroupArea() );
    }

    /// <summary>
    /// Supplies the GroupAreaResults that the Results and GroupAreaResults casts rely on.
    /// </summary>
    public override AreaResults CreateAreaResults( Area area, Environment environment )
    {
      // Create GroupAreaResults
      return ( new GroupAreaResultsNonCopying() );
    }

    #endregion

    #region Renderer: State

    /// <summary>
    /// The schedule is resolved as for the brush in FillRenderer, using the expression's schedule
    /// unless it is Unknown. Elements are replaced only when that schedule equals currentTime.
    /// </summary>
    public override void EvaluateExpressions( ExpressionSchedule currentTime, Environment environment )
    {
      ExpressionSchedule schedule;
      Group element = this.Group;

      base.EvaluateExpressions( currentTime, environment );

      // Evaluate expressions, set reference to current active element list
      ElementCollectionExpression expression = element.ElementsExpression;
      if( expression != null )
      {
        schedule = expression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Unknown )
          schedule = element.ElementsExpressionSchedule;

        if( schedule == currentTime )
        {
          ElementCollection elements = expression.EvaluateElementCollection( this, environment );
          this.Elements = elements;
        }
      }
    }

    #endregion

    #region Properties

    private static readonly object ElementsPropertyKey = new object();

    /// <summary>
    /// The getter uses Contains, so a stored override, even null, hides the group's own Elements.
    /// </summary>
    [BindToElementExpression( "ElementsExpression", "ElementsExpressionSchedule" )]
    public ElementCollection Elements
    {
      // Property: Elements
      get
      {
        // Element property override specified? return value, else, return default
        if( this.PropertyTable.Contains( GroupRenderer.ElementsPropertyKey ) )
          return ( (ElementCollection) this.PropertyTable[ GroupRenderer.ElementsPropertyKey ] );

        return ( this.Group.Elements );
      }

      set
      {
        // Element property overriden by renderer
        this.PropertyTable[ GroupRenderer.ElementsPropertyKey ] = value;
      }
    }

    public Group Group
    {
      // Property: Group
      get
      {
        return ( (Group) this.ElementInternal );
      }
    }

    /// <summary>
    /// Hides the base Area with a direct cast, which throws if the area is not a GroupArea; it
    /// returns the same object as GroupArea.
    /// </summary>
    public new GroupArea Area
    {
      // Property: Area
      get
      {
        return ( (GroupArea) this.AreaInternal );
      }
    }

    public new GroupAreaResults Results
    {
      // Property: Results
      get
      {
        return ( (GroupAreaResults) this.ResultsInternal );
      }
    }

    public GroupArea GroupArea
    {
      // GroupArea property
      get
      {
        return ( (GroupArea) this.AreaInternal );
      }
    }

    public GroupAreaResults GroupAreaResults
    {
      // GroupAreaResults property
      get
      {
        return ( (GroupAreaResults) this.ResultsInternal );
      }
    }

    /// <summary>
    /// Backed by the set, so it reflects whatever the set currently holds.
    /// </summary>
    public ElementRendererCollection ElementRenderers
    {
      // Property: ElementRenderers
      get
      {
        return ( this.m_set.Elements );
      }
    }

    #endregion

    #region Private Fields

    // Reference to current renderer set
    protected ElementSet m_set;

    #endregion
  }
}
