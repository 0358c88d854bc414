/*
 * Renders a report element container by keeping per-render overrides of the container's layout
 * settings (size limits, spacing, keep-together, element list, per-axis item limits) in the
 * property table, and falling back to the template ElementContainer when no override is stored.
 * EvaluateExpressions fills those overrides from the template's expressions at their scheduled
 * times. Group layout events arrive through explicit interface methods, which forward to
 * overridable methods that default to the Engine. When layout posts an intermediate group, a new
 * IntermediateGroupRenderer is configured from the next container in the element container list
 * and collected into a lazily built intermediate set. Each render stage first picks the main or
 * intermediate set as the effective set, and then calls the base stage.
 */
using System;
using System.Windows;
using System.Collections;
using Xceed.Reporting.Paper;

namespace Xceed.Reporting.Paper.Render
{
  /// <summary>
  /// Abstract base for container renderers; derived classes supply Items and the main renderer set,
  /// and may override the protected On* hooks to act on layout events before the Engine sees them.
  /// </summary>
  internal abstract class ElementContainerRenderer : ElementRenderer, IGroup,
    GroupAreaResults.IKeepTogetherFailed, GroupAreaResults.IPartialChildrenSizeLimitsPosted,
    GroupAreaResults.IAllChildrenCutOff, GroupAreaResults.INewIntermediateLayoutablePosted
  {
    /// <summary>
    /// Group renderer for a layoutable that layout creates partway through; its children are the
    /// renderer list given at construction, and they are copied into the setup and active lists
    /// once, when layout first completes.
    /// </summary>
    public class IntermediateGroupRenderer : GenericGroupRenderer, AreaResults.ILayoutCompleted
    {
      /// <summary>
      /// True once the rendering list has been copied into the setup and active lists; it keeps a
      /// repeated layout-completed event from adding the same renderers twice.
      /// </summary>
      protected bool Sourced;

      public IntermediateGroupRenderer( ILayoutable layoutable, IList renderingRendererList ) :
        base( layoutable, renderingRendererList )
      {
        this.Sourced = false;
      }

      /// <summary>
      /// Runs on every layout completion, but only the first call does any copying.
      /// </summary>
      public void OnLayoutCompleted( AreaResults sender, LayoutResultsEventArgs eventArgs )
      {
        if( !this.Sourced )
        {
          IList setupList = this.SetupRendererList;
          IList activeList = this.ActiveRendererList;

          // Each renderer is appended to both lists in the same order, so the setup list and the
          // active list match.
          foreach( ILayoutableRenderer renderer in this.RenderingRendererList )
          {
            setupList.Add( renderer );
            activeList.Add( renderer );
          }

          this.Sourced = true;
        }
      }

      /// <summary>
      /// Drops a shortfall that lies only along the layouter's own axis and stops the event there;
      /// any other shortfall goes on to the base handler unchanged. Example: with a horizontal
      /// layouter, NeededSpace of width 12 and height 0 becomes width 0 and is not forwarded, while
      /// width 12 and height 5 is forwarded as is.
      /// </summary>
      protected override void OnPartialChildrenSizeLimitsPosted( GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs )
      {
        bool baseOnPartialChildrenSizeLimitsPosted = false;

        // The layouter's axis decides which dimension of NeededSpace may be absorbed here.
        Axis layouterDimension = this.LayoutableInternal.Area.Layouter.ToAxis();

        // Forwarding is the default; only the two absorbed cases below clear it, so any other axis
        // value is also forwarded.
        baseOnPartialChildrenSizeLimitsPosted = true;

        if( layouterDimension == Axis.Horizontal )
        {
          if( (eventArgs.NeededSpace.Width > 0.0) && (eventArgs.NeededSpace.Height <= 0.0) )
          {
            eventArgs.NeededSpace.Width = 0.0;

            // A cut-off point is not always present; when there is one, its results' size-limits
            // failure count is reset along with the cleared shortfall.
            if( eventArgs.CutOffPoint != null )
              eventArgs.CutOffPoint.Results.ResetSizeLimitsFailureCount();

            baseOnPartialChildrenSizeLimitsPosted = false;
          }
        }
        else if( layouterDimension == Axis.Vertical )
        {
          if( (eventArgs.NeededSpace.Height > 0.0) && (eventArgs.NeededSpace.Width <= 0.0) )
          {
            eventArgs.NeededSpace.Height = 0.0;

            if( eventArgs.CutOffPoint != null )
              eventArgs.CutOffPoint.Results.ResetSizeLimitsFailureCount();

            baseOnPartialChildrenSizeLimitsPosted = false;
          }
        }

        if( baseOnPartialChildrenSizeLimitsPosted )
          base.OnPartialChildrenSizeLimitsPosted( sender, eventArgs );
      }
    }

    #region PROTECTED FIELDS

    /// <summary>
    /// Position in ElementContainerList of the container last used to configure an intermediate
    /// renderer, and the point where the next lookup starts; the constructor and the
    /// ElementContainerList setter set it to null.
    /// </summary>
    protected IListPosition ElementContainerListPositionInternal;

    #endregion

    #region PRIVATE MEMBERS

    /// <summary>
    /// Identity-only keys into PropertyTable; a property counts as overridden exactly when its key
    /// is present.
    /// </summary>
    static private readonly object SizeLimitsPropertyKey = new object();
    static private readonly object HorizontalSpacingPropertyKey = new object();
    static private readonly object VerticalSpacingPropertyKey = new object();
    static private readonly object KeepTogetherPropertyKey = new object();
    static private readonly object ElementContainerListPropertyKey = new object();
    static private readonly object MaxElementsOnPrimaryAxisPropertyKey = new object();
    static private readonly object MaxElementsOnSecondaryAxisPropertyKey = new object();

    /// <summary>
    /// Set chosen as the effective set in setup, reset and prepare, and in later stages whenever no
    /// intermediate set exists.
    /// </summary>
    protected SetBase MainSetOfRenderers;
    /// <summary>
    /// Built on the first intermediate layoutable posted during layout; SetupRender and
    /// CleanupRender set it back to null.
    /// </summary>
    protected RendererSet IntermediateSetOfRenderers;

    /// <summary>
    /// Assigned at the start of each render stage, before the base call, so EffectiveSetOfRenderers
    /// reports the set chosen for that stage.
    /// </summary>
    SetBase m_effectiveSetOfRenderers;

    #endregion

    #region CONSTRUCTORS

    protected ElementContainerRenderer( ElementContainer elementContainer ) : base( elementContainer )
    {
      this.ElementContainerListPositionInternal = null;

      this.MainSetOfRenderers = null;
      this.IntermediateSetOfRenderers = null;
    }

    #endregion

    #region IRENDERER IMPLEMENTATIONS

    /// <summary>
    /// Starts a pass from the main set and drops any intermediate set, so intermediate renderers
    /// from an earlier pass are not reused.
    /// </summary>
    public override bool SetupRender( Environment environment )
    {
      this.m_effectiveSetOfRenderers = this.MainSetOfRenderers;

      this.IntermediateSetOfRenderers = null;

      return base.SetupRender( environment );
    }

    public override void ResetRender( Environment environment )
    {
      this.m_effectiveSetOfRenderers = this.MainSetOfRenderers;

      base.ResetRender( environment );
    }

    public override bool PrepareRender( Environment environment )
    {
      this.m_effectiveSetOfRenderers = this.MainSetOfRenderers;

      return base.PrepareRender( environment );
    }

    /// <summary>
    /// Render, Export and EndRender prefer the intermediate set whenever layout has produced one,
    /// and otherwise use the main set.
    /// </summary>
    public override bool Render( Environment environment )
    {
      if( this.IntermediateSetOfRenderers != null )
      {
        this.m_effectiveSetOfRenderers = this.IntermediateSetOfRenderers;
      }
      else
      {
        this.m_effectiveSetOfRenderers = this.MainSetOfRenderers;
      }

      return base.Render( environment );
    }

    public override bool Export( Exporter exporter, Environment environment )
    {
      if( this.IntermediateSetOfRenderers != null )
      {
        this.m_effectiveSetOfRenderers = this.IntermediateSetOfRenderers;
      }
      else
      {
        this.m_effectiveSetOfRenderers = this.MainSetOfRenderers;
      }

      return base.Export( exporter, environment );
    }

    public override bool EndRender( Environment environment, ref bool inconclusive )
    {
      if( this.IntermediateSetOfRenderers != null )
      {
        this.m_effectiveSetOfRenderers = this.IntermediateSetOfRenderers;
      }
      else
      {
        this.m_effectiveSetOfRenderers = this.MainSetOfRenderers;
      }

      return base.EndRender( environment, ref inconclusive );
    }

    /// <summary>
    /// The intermediate set is cleaned up before the base cleanup and then released; the effective
    /// set is left as it was.
    /// </summary>
    public override void CleanupRender( Environment environment )
    {
      if( this.IntermediateSetOfRenderers != null )
      {
        this.IntermediateSetOfRenderers.CleanupRender( environment );
        this.IntermediateSetOfRenderers = null;
      }

      base.CleanupRender( environment );
    }

    #endregion

    #region ILayoutableRenderer Members

    /// <summary>
    /// Contributes only this container's size limits. They are read through the property, so a
    /// value set by a size-limits expression is used instead of the template's value.
    /// </summary>
    public override void GetMinMax( MinMax minmax, MinMax constraints, LayoutableCollection parentList, Object context )
    {
      SizeLimits sizeLimits = this.SizeLimits; //to account for layout expressions.

      minmax.Add( (MinMax)sizeLimits );
    }

    #endregion

    #region AreaResults Event Method Members

    /// <summary>
    /// Handles only GroupAreaResults senders; any other sender is ignored without reaching the
    /// base. A keep-together group that has layoutables swallows the event.
    /// </summary>
    protected override void OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
    {
      GroupAreaResults groupResults = sender as GroupAreaResults;

      if( groupResults != null )
      {
        if( (groupResults.Layoutables != null) && groupResults.KeepTogether )
          return;

        base.OnInadequateSizeLimitsPosted( sender, eventArgs );
      }
    }

    #endregion

    #region GroupAreaResults.IPartialChildrenSizeLimitsPosted Event Method Member

    /* START GroupAreaResults.IPartialChildrenSizeLimitsPosted Event Method Member Summary

         IPartialChildrenSizeLimitsPosted Event Method Member:
              This renderer passes the incoming event onto OnPartialChildrenSizeLimitsPosted,
              this allows derived renderers to do basic operations with the event prior to 
              someone else seeing it.

      END GroupAreaResults.IPartialChildrenSizeLimitsPosted Event Method Member Summary */

    void GroupAreaResults.IPartialChildrenSizeLimitsPosted.OnPartialChildrenSizeLimitsPosted( GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs )
    {
      // Forwards to the virtual hook so derived renderers can intercept.
      this.OnPartialChildrenSizeLimitsPosted( sender, eventArgs );
    }

    /// <summary>
    /// Default handling passes the event to the Engine; overrides may change eventArgs before
    /// calling this.
    /// </summary>
    protected virtual void OnPartialChildrenSizeLimitsPosted( GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs )
    {
      Engine.OnPartialChildrenSizeLimitsPosted( this, sender, eventArgs );
    }

    #endregion

    #region GroupAreaResults.IKeepTogetherFailed Event Method Member

    /* START GroupAreaResults.IKeepTogetherFailed Event Method Member Summary

         IKeepTogetherFailed Event Method Member:
              This renderer passes the incoming event onto OnKeepTogetherFailed,
              this allows derived renderers to do basic operations with the event prior to 
              someone else seeing it.

      END GroupAreaResults.IKeepTogetherFailed Event Method Member Summary */

    void GroupAreaResults.IKeepTogetherFailed.OnKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      // Forwards to the virtual hook so derived renderers can intercept.
      this.OnKeepTogetherFailed( sender, eventArgs );
    }

    /// <summary>
    /// Default handling passes the failed keep-together event to the Engine.
    /// </summary>
    protected virtual void OnKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      Engine.OnKeepTogetherFailed( this, sender, eventArgs );
    }

    #endregion

    #region GroupAreaResults.IAllChildrenCutOff Event Method Member

    /* START GroupAreaResults.IAllChildrenCutOff Event Method Member Summary

         IAllChildrenCutOff Event Method Member:
            This renderer passes the incoming event onto OnAllChildrenCutOff,
            this allows derived renderers to do basic operations with the event prior to 
            someone else seeing it.
      END GroupAreaResults.IAllChildrenCutOff Event Method Member Summary */
    void GroupAreaResults.IAllChildrenCutOff.OnAllChildrenCutOff( GroupAreaResults sender, LayoutEventArgs eventArgs )
    {
      // Forwards to the virtual hook so derived renderers can intercept.
      this.OnAllChildrenCutOff( sender, eventArgs );
    }

    /// <summary>
    /// Default handling passes the all-children-cut-off event to the Engine.
    /// </summary>
    protected virtual void OnAllChildrenCutOff( GroupAreaResults sender, LayoutEventArgs eventArgs )
    {
      Engine.OnAllChildrenCutOff( this, sender, eventArgs );
    }

    #endregion

    #region GroupAreaResults.INewIntermediateLayoutablePosted Event Method Member

    /* START GroupAreaResults.INewIntermediateLayoutablePosted Event Method Member Summary
      INewIntermediateLayoutablePosted Event Method Member:
      This renderer overrides GroupAreaResults.INewIntermediateLayoutablePosted
      such that an IntermediateGroup type renderer is instantiated of the renderers
      being laid out on the horizontal axis as opposed to the default behaviour.
       END GroupAreaResults.INewIntermediateLayoutablePosted Event Method Member Summary */
    void GroupAreaResults.INewIntermediateLayoutablePosted.OnNewIntermediateLayoutablePosted( GroupAreaResults sender, IntermediateLayoutableEventArgs eventArgs )
    {
      // Forwards to the virtual hook so derived renderers can intercept.
      this.OnNewIntermediateLayoutablePosted( sender, eventArgs );
    }

    /// <summary>
    /// Builds the renderer for a newly posted intermediate group. It copies settings from the next
    /// container in the element container list, wraps the renderer in borders when that container
    /// has any, adds the result to the intermediate set, and returns it through eventArgs.
    /// </summary>
    protected virtual void OnNewIntermediateLayoutablePosted( GroupAreaResults sender, IntermediateLayoutableEventArgs eventArgs )
    {

      // The stored position is read before it is updated below, so the lookup starts where the
      // previous intermediate group left off.
      IListPosition listPosition = this.ElementContainerListPositionInternal;

      // Created only once per pass; the ContainingList of later events is not used to rebuild it.
      if( this.IntermediateSetOfRenderers == null )
      {
        this.IntermediateSetOfRenderers = new RendererSet( eventArgs.ContainingList );
      }

      ElementContainerList elementContainerList;
      GenericGroupLayoutable intermediateLayoutableInternal = eventArgs.IntermediateGroupLayoutable;
      // The group area's layoutables become the intermediate renderer's rendering list, which it
      // copies into its own lists on first layout completion.
      IList renderingRendererList = intermediateLayoutableInternal.GroupArea.Layoutables;
      IntermediateGroupRenderer intermediateRenderer = new IntermediateGroupRenderer( intermediateLayoutableInternal, renderingRendererList );

      // The intermediate renderer goes on even when its child list is empty.
      intermediateRenderer.ProceedOnEmptyChildList = true;

      ILayoutableRenderer returnValue = (ILayoutableRenderer)intermediateRenderer;

      // Set here so that eventArgs carries the bare renderer even if no container is found below.
      eventArgs.IntermediateLayoutable = returnValue;

      // The event context must be an Environment; the cast throws otherwise.
      Environment environment = (Environment)eventArgs.Context;

      // With no list, or no further element at the stored position, the renderer keeps its
      // defaults and the position does not move.
      if( ( elementContainerList = this.ElementContainerList ) != null )
      {
        IPositionedEnumerator enumerator = elementContainerList.GetEnumerator( listPosition );
        if( enumerator.MoveNext() )
        {
          // Each item in the list must be an ElementContainer, or this cast throws.
          ElementContainer elementContainer = (ElementContainer)enumerator.Current;
          intermediateRenderer.Visible = elementContainer.Visible;

          GroupArea groupArea = intermediateRenderer.GroupArea;
          groupArea.Weight = elementContainer.Weight;
          groupArea.SizeLimitOverrides = elementContainer.SizeLimitOverrides;
          groupArea.FixedBounds = elementContainer.FixedBounds;
          groupArea.RelativeBounds = elementContainer.RelativeBounds;
          groupArea.UseDefaultWidth = elementContainer.UseDefaultWidth;
          groupArea.UseDefaultHeight = elementContainer.UseDefaultHeight;
          groupArea.HorizontalStepRules = elementContainer.HorizontalStepRules;
          groupArea.VerticalStepRules = elementContainer.VerticalStepRules;
          // Interpretation is fixed to Content here rather than copied from the container.
          groupArea.SizeLimitsInterpretation = SizeLimitsInterpretation.Content;
          groupArea.KeepTogether = elementContainer.KeepTogether;
          groupArea.MinMaxIsBox = elementContainer.MinMaxIsBox;
          groupArea.ZeroMinMaxIsBox = elementContainer.ZeroMinMaxIsBox;
          groupArea.RightToLeft = elementContainer.RightToLeft;
          groupArea.BottomToTop = elementContainer.BottomToTop;
          groupArea.UseRemovedChildrenSizeLimits = elementContainer.UseRemovedChildrenSizeLimits;
          groupArea.MaxPrimaryAxisItems = elementContainer.MaxElementsOnPrimaryAxis;
          groupArea.MaxSecondaryAxisItems = elementContainer.MaxElementsOnSecondaryAxis;
          groupArea.HorizontalSpacing = elementContainer.HorizontalSpacing;
          groupArea.VerticalSpacing = elementContainer.VerticalSpacing;

          RendererFactory rendererFactory = environment.RendererFactory;

          BorderCollection borders = elementContainer.Borders;
          // When borders exist, the border renderer wrapping the intermediate renderer replaces it
          // as the value added to the set and returned.
          if( ( borders != null ) && ( borders.Count > 0 ) )
          {
            returnValue = rendererFactory.CreateBorderRenderers( borders, intermediateRenderer );
          }

          // Saves the new position so that the next intermediate group is configured from the
          // container that follows this one.
          this.ElementContainerListPositionInternal = enumerator.GetCurrentPosition();
        }
      }
      // The returned renderer, which may be a border wrapper, is added to the intermediate set and
      // brought up to the render stage with this environment.
      this.IntermediateSetOfRenderers.AddUpToRenderStage( returnValue, environment );

      // Assigned again because border wrapping may have replaced the value set earlier.
      eventArgs.IntermediateLayoutable = returnValue;
    }

    #endregion

    #region IExpressionEvaluator Implementation

    /// <summary>
    /// Evaluate the renderer size limits according to underlying template definition.
    /// </summary>
    public override void EvaluateExpressions( ExpressionSchedule currentTime, Environment environment )
    {
      // For each bindable property, the expression's own schedule is used unless it is Default, in
      // which case the template's schedule for that property applies. The expression is evaluated
      // only when that schedule equals currentTime. Example: a keep-together expression with a
      // Default schedule and a template schedule S is evaluated only on the call where currentTime
      // is S.
      ExpressionSchedule schedule;
      ElementContainer template = this.ElementContainer;

      // Base expressions are evaluated first, so the container properties below are applied after
      // them.
      base.EvaluateExpressions( currentTime, environment );

      SizeLimitsExpression sizeLimitsExpression = template.SizeLimitsExpression;

      if( sizeLimitsExpression != null )
      {
        schedule = sizeLimitsExpression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Default )
        {
          schedule = template.SizeLimitsExpressionSchedule;
        }

        if( schedule == currentTime )
        {
          SizeLimits sizeLimits = sizeLimitsExpression.EvaluateSizeLimits( this, environment );

          // Stored as an override, which GetMinMax then reads through the SizeLimits property.
          this.SizeLimits = sizeLimits;
        }
      }

      SpacingListExpression spacingListExpression = template.HorizontalSpacingExpression;

      if( spacingListExpression != null )
      {
        schedule = spacingListExpression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Default )
        {
          schedule = template.HorizontalSpacingExpressionSchedule;
        }

        if( schedule == currentTime )
        {

          SpacingList spacingList = spacingListExpression.EvaluateSpacingList( this, environment );

          this.HorizontalSpacing = spacingList;
        }
      }

      spacingListExpression = template.VerticalSpacingExpression;

      if( spacingListExpression != null )
      {
        schedule = spacingListExpression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Default )
        {
          schedule = template.VerticalSpacingExpressionSchedule;
        }

        if( schedule == currentTime )
        {

          SpacingList spacingList = spacingListExpression.EvaluateSpacingList( this, environment );

          this.VerticalSpacing = spacingList;
        }
      }

      // Evaluated after the horizontal and vertical expressions, so when all three run at the same
      // time, Spacing overwrites both.
      spacingListExpression = template.SpacingExpression;

      if( spacingListExpression != null )
      {
        schedule = spacingListExpression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Default )
        {
          schedule = template.SpacingExpressionSchedule;
        }

        if( schedule == currentTime )
        {
          SpacingList spacingList = spacingListExpression.EvaluateSpacingList( this, environment );

          this.Spacing = spacingList;
        }
      }

      BooleanExpression keepTogetherExpression = template.KeepTogetherExpression;

      if( keepTogetherExpression != null )
      {
        schedule = keepTogetherExpression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Default )
        {
          schedule = template.KeepTogetherExpressionSchedule;
        }

        if( schedule == currentTime )
        {
          Boolean keepTogether = keepTogetherExpression.EvaluateBoolean( this, environment );

          this.KeepTogether = keepTogether;
        }
      }

      ElementContainerListExpression elementCollectionExpression = template.ElementContainerListExpression;

      if( elementCollectionExpression != null )
      {
        schedule = elementCollectionExpression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Default )
        {
          schedule = template.ElementContainerListExpressionSchedule;
        }

        if( schedule == currentTime )
        {
          // Assigning the list through the property also resets the stored list position, so
          // intermediate groups use the new list from its start.
          ElementContainerList elementContainerList = elementCollectionExpression.EvaluateElementContainerList( this, environment );

          this.ElementContainerList = elementContainerList;
        }
      }

      Int32Expression maxElementsOnPrimaryAxisExpression = template.MaxElementsOnPrimaryAxisExpression;

      if( maxElementsOnPrimaryAxisExpression != null )
      {
        schedule = maxElementsOnPrimaryAxisExpression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Default )
        {
          schedule = template.MaxElementsOnPrimaryAxisExpressionSchedule;
        }

        if( schedule == currentTime )
        {
          Int32 maxElementsOnPrimaryAxis = maxElementsOnPrimaryAxisExpression.EvaluateInt32( this, environment );

          this.MaxElementsOnPrimaryAxis = maxElementsOnPrimaryAxis;
        }
      }

      // The same variable is reused for the secondary-axis expression.
      maxElementsOnPrimaryAxisExpression = template.MaxElementsOnSecondaryAxisExpression;

      if( maxElementsOnPrimaryAxisExpression != null )
      {
        schedule = maxElementsOnPrimaryAxisExpression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Default )
        {
          schedule = template.MaxElementsOnSecondaryAxisExpressionSchedule;
        }

        if( schedule == currentTime )
        {
          Int32 maxElementsOnSecondaryAxis = maxElementsOnPrimaryAxisExpression.EvaluateInt32( this, environment );

          this.MaxElementsOnSecondaryAxis = maxElementsOnSecondaryAxis;
        }
      }
    }


    #endregion

    #region Renderer Expression Binding Properties

    /// <summary>
    /// Contains is checked rather than null, so an override stored as null still hides the
    /// template's value.
    /// </summary>
    [BindToElementExpression( "SizeLimitsExpression", "SizeLimitsExpressionSchedule" )]
    public SizeLimits SizeLimits
    {
      get
      {
        if( this.PropertyTable.Contains( SizeLimitsPropertyKey ) )
          return (SizeLimits)this.PropertyTable[ SizeLimitsPropertyKey ];
        else
          return this.ElementContainer.SizeLimits;
      }
      set
      {
        this.PropertyTable[ SizeLimitsPropertyKey ] = value;
      }
    }

    /// <summary>
    /// Override if present, otherwise the template's horizontal spacing.
    /// </summary>
    [BindToElementExpression( "HorizontalSpacingExpression", "HorizontalSpacingExpressionSchedule" )]
    public SpacingList HorizontalSpacing
    {
      get
      {
        if( this.PropertyTable.Contains( HorizontalSpacingPropertyKey ) )
          return (SpacingList)this.PropertyTable[ HorizontalSpacingPropertyKey ];
        else
          return this.ElementContainer.HorizontalSpacing;
      }
      set
      {
        this.PropertyTable[ HorizontalSpacingPropertyKey ] = value;
      }
    }

    /// <summary>
    /// Override if present, otherwise the template's vertical spacing.
    /// </summary>
    [BindToElementExpression( "VerticalSpacingExpression", "VerticalSpacingExpressionSchedule" )]
    public SpacingList VerticalSpacing
    {
      get
      {
        if( this.PropertyTable.Contains( VerticalSpacingPropertyKey ) )
          return (SpacingList)this.PropertyTable[ VerticalSpacingPropertyKey ];
        else
          return this.ElementContainer.VerticalSpacing;
      }
      set
      {
        this.PropertyTable[ VerticalSpacingPropertyKey ] = value;
      }
    }

    /// <summary>
    /// Write-only; a single value is stored as both the horizontal and the vertical override.
    /// </summary>
    [BindToElementExpression( "SpacingExpression", "SpacingExpressionSchedule" )]
    public SpacingList Spacing
    {
      set
      {
        this.HorizontalSpacing = value;
        this.VerticalSpacing = value;
      }
    }

    /// <summary>
    /// Override if present, otherwise the template's keep-together flag;
    /// OnInadequateSizeLimitsPosted reads the group area's flag instead.
    /// </summary>
    [BindToElementExpression( "KeepTogetherExpression", "KeepTogetherExpressionSchedule" )]
    public bool KeepTogether
    {
      get
      {
        if( this.PropertyTable.Contains( KeepTogetherPropertyKey ) )
          return (bool)this.PropertyTable[ KeepTogetherPropertyKey ];
        else
          return this.ElementContainer.KeepTogether;
      }
      set
      {
        this.PropertyTable[ KeepTogetherPropertyKey ] = value;
      }
    }

    /// <summary>
    /// This property and the ones that follow up to ElementContainerList are passed straight
    /// through from the template; they cannot be overridden by an expression.
    /// </summary>
    public SizeLimitsInterpretation HorizontalSizeLimitsInterpretation
    {
      get
      {
        return this.ElementContainer.HorizontalSizeLimitsInterpretation;
      }
    }

    public SizeLimitsInterpretation VerticalSizeLimitsInterpretation
    {
      get
      {
        return this.ElementContainer.VerticalSizeLimitsInterpretation;
      }
    }

    public bool MinMaxIsBox
    {
      get
      {
        return this.ElementContainer.MinMaxIsBox;
      }
    }

    public bool ZeroMinMaxIsBox
    {
      get
      {
        return this.ElementContainer.ZeroMinMaxIsBox;
      }
    }

    public bool RightToLeft
    {
      get
      {
        return this.ElementContainer.RightToLeft;
      }
    }

    public bool BottomToTop
    {
      get
      {
        return this.ElementContainer.BottomToTop;
      }
    }

    public bool UseRemovedChildrenSizeLimits
    {
      get
      {
        return this.ElementContainer.UseRemovedChildrenSizeLimits;
      }
    }

    public bool RenderEvenWhenEmpty
    {
      get
      {
        return this.ElementContainer.RenderEvenWhenEmpty;
      }
    }

    [BindToElementExpression( "ElementContainerListExpression", "ElementContainerListExpressionSchedule" )]
    public ElementContainerList ElementContainerList
    {
      get
      {
        if( this.PropertyTable.Contains( ElementContainerListPropertyKey ) )
          return (ElementContainerList)this.PropertyTable[ ElementContainerListPropertyKey ];
        else
          return this.ElementContainer.ElementContainerList;
      }
      // Replacing the list drops the position held in the old list, since that position does not
      // apply to the new one.
      set
      {
        this.PropertyTable[ ElementContainerListPropertyKey ] = value;
        this.ElementContainerListPositionInternal = null;
      }
    }

    /// <summary>
    /// Override if present, otherwise the template's primary-axis limit; intermediate group areas
    /// copy the template's value, not this one.
    /// </summary>
    [BindToElementExpression( "MaxElementsOnPrimaryAxisExpression", "MaxElementsOnPrimaryAxisExpressionSchedule" )]
    public Int32 MaxElementsOnPrimaryAxis
    {
      get
      {
        if( this.PropertyTable.Contains( MaxElementsOnPrimaryAxisPropertyKey ) )
          return (Int32)this.PropertyTable[ MaxElementsOnPrimaryAxisPropertyKey ];
        else
          return this.ElementContainer.MaxElementsOnPrimaryAxis;
      }
      set
      {
        this.PropertyTable[ MaxElementsOnPrimaryAxisPropertyKey ] = value;
      }
    }

    /// <summary>
    /// Override if present, otherwise the template's secondary-axis limit.
    /// </summary>
    [BindToElementExpression( "MaxElementsOnSecondaryAxisExpression", "MaxElementsOnSecondaryAxisExpressionSchedule" )]
    public Int32 MaxElementsOnSecondaryAxis
    {
      get
      {
        if( this.PropertyTable.Contains( MaxElementsOnSecondaryAxisPropertyKey ) )
          return (Int32)this.PropertyTable[ MaxElementsOnSecondaryAxisPropertyKey ];
        else
          return this.ElementContainer.MaxElementsOnSecondaryAxis;
      }
      set
      {
        this.PropertyTable[ MaxElementsOnSecondaryAxisPropertyKey ] = value;
      }
    }

    #endregion

    #region ElementRenderer Override Members

    /// <summary>
    /// Hides the base member with a typed view; the cast holds because the constructor takes an
    /// ElementContainer.
    /// </summary>
    new public ElementContainer ElementContainer
    {
      get
      {
        return (ElementContainer)this.ElementInternal;
      }
    }
    #endregion

    /// <summary>
    /// Read-only view of the set chosen by the most recent render stage.
    /// </summary>
    protected SetBase EffectiveSetOfRenderers
    {
      get
      {
        return this.m_effectiveSetOfRenderers;
      }
    }

    #region IGroup Members


    /// <summary>
    /// Supplied by each derived container renderer to satisfy IGroup.
    /// </summary>
    public abstract IList Items
    {
      get;
    }

    #endregion
  }
}
