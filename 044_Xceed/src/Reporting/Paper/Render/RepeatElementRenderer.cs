/*
 * Renders a repeat element by producing its children on demand instead of from a fixed list. A
 * DynamicList, handed to the ElementSet, has an enumerator that steps over items already present.
 * When it runs past the last one, it evaluates the For condition, brings the next repeated element
 * up to render stage in the set, and runs the For iterator. SetupRender wires the set and list
 * back to this renderer, ResetRender runs the For initializer and zeroes the total count, and
 * PrepareRender zeroes the per-page count and points the GroupArea at the children prepared this
 * pass. Two counters, per page and overall, are capped by MaxRepetitionsPerPage and
 * MaxRepetitions, where a negative cap never stops anything.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
  internal class RepeatElementRenderer : ElementContainerRenderer
  {
    public RepeatElementRenderer( RepeatElement repeatElement )
      : base( repeatElement )
    {
      // The list starts with no renderer, set or environment; SetupRender fills in the first two
      // and PrepareRender the third, so the list cannot generate items before then.
      m_list = new DynamicList();
      m_set = new ElementSet( m_list );
    }

    public override Area CreateArea( Environment environment )
    {
      return new GroupArea();
    }

    public override AreaResults CreateAreaResults( Area area, Environment environment )
    {
      return new GroupAreaResultsNonCopying();
    }

    /// <summary>
    /// MainSetOfRenderers is assigned before the base call so the set is in place during it;
    /// CleanupRender clears it again after cleaning up the set.
    /// </summary>
    public override bool SetupRender( Environment environment )
    {
      MainSetOfRenderers = m_set;
      bool setup = base.SetupRender( environment );

      // The back references are wired only when base setup succeeds, and the result of
      // m_set.SetupRender does not change the return value.
      if( setup )
      {
        m_set.Owner = this;

        m_list.RepeatElementRenderer = this;
        m_list.Set = m_set;

        m_set.SetupRender( environment );
      }

      return setup;
    }

    /// <summary>
    /// Runs the For initializer once per reset, before the set is reset, and restarts the overall
    /// repetition count at 0.
    /// </summary>
    public override void ResetRender( Environment environment )
    {
      base.ResetRender( environment );

      GroupArea groupArea = this.GroupArea;
      groupArea.HorizontalSpacing = this.HorizontalSpacing;
      groupArea.VerticalSpacing = this.VerticalSpacing;

      this.For.EvaluateInitializer( this, environment );

      m_set.ResetRender( environment );

      m_total = 0;
    }

    public override bool PrepareRender( Environment environment )
    {
      // we need to reset it because it can be reused from the last page.
      m_list.Environment = environment;

      bool loop = base.PrepareRender( environment );
      if( loop )
      {
        GroupArea groupArea = this.GroupArea;
        SetBase set = this.EffectiveSetOfRenderers;
        // Restarting the per-page count lets MaxRepetitionsForPageReached become false again, so
        // the enumerator can add items on this new pass.
        m_local = 0;

        set.PrepareRender( environment );
        loop = true;

        // Update the area
        groupArea.HorizontalSizeLimitsInterpretation = HorizontalSizeLimitsInterpretation;
        groupArea.VerticalSizeLimitsInterpretation = VerticalSizeLimitsInterpretation;
        groupArea.KeepTogether = KeepTogether;
        groupArea.MinMaxIsBox = MinMaxIsBox;
        groupArea.ZeroMinMaxIsBox = ZeroMinMaxIsBox;
        groupArea.RightToLeft = RightToLeft;
        groupArea.BottomToTop = BottomToTop;
        // The area lays out exactly the renderers the set prepared on this pass, so children added
        // by the enumerator during preparation take part in layout.
        groupArea.Layoutables = m_set.RenderingRendererList;
      }

      return loop;
    }

    public override bool Render( Environment environment )
    {
      base.Render( environment );

      return this.EffectiveSetOfRenderers.Render( environment );
    }

    public override bool Export( Exporter exporter, Environment environment )
    {
      base.Export( exporter, environment );

      return this.EffectiveSetOfRenderers.Export( exporter, environment );
    }

    /// <summary>
    /// Returns true when the children still need another pass. Otherwise, if the overall cap is not
    /// reached, the For condition decides whether another repetition is due. If the cap is reached,
    /// the result stays false.
    /// </summary>
    public override bool EndRender( Environment environment, ref bool inconclusive )
    {
      base.EndRender( environment, ref inconclusive );

      bool loop = this.EffectiveSetOfRenderers.EndRender( environment, ref inconclusive );
      if( !loop && !this.MaxRepetitionsReached )
        loop = this.For.EvaluateCondition( this, environment );

      // Copies the primary-axis position reached by the results back onto the area after each
      // pass.
      this.GroupArea.MaxPrimaryAxisItemsPosition = this.GroupAreaResults.MaxPrimaryAxisItemsPosition;

      return loop;
    }

    public override void CleanupRender( Environment environment )
    {
      m_set.CleanupRender( environment );
      m_set.Owner = null;

      MainSetOfRenderers = null;

      base.CleanupRender( environment );
    }

    public override System.Collections.IList Items
    {
      get
      {
        return m_set.SourceList;
      }
    }

    protected override void OnCutOff( AreaResults sender, LayoutEventArgs eventArgs )
    {
      // We use the CutOffHandler mechanism to pass down any event
      // that the list contains.
      // This provide us with the ability to make the List handle
      // the group inside it.
      base.OnCutOff( sender, eventArgs );

      // The same event args object is reused for each child, with Layoutable set to that child
      // before its results trigger the cut-off. After the loop it still names the last child.
      foreach( ILayoutableRenderer renderer in m_set.RenderingRendererList )
      {
        AreaResults areaResults = renderer.Results;
        eventArgs.Layoutable = renderer;
        areaResults.TriggerCutOff( eventArgs );
      }
    }

    /// <summary>
    /// Each expression runs only when its schedule matches currentTime; a Default schedule falls
    /// back to the matching schedule property on the element. The result is stored in PropertyTable
    /// and overrides the element's own value.
    /// </summary>
    public override void EvaluateExpressions( ExpressionSchedule currentTime, Environment environment )
    {
      RepeatElement repeatElement = this.RepeatElement;
      base.EvaluateExpressions( currentTime, environment );

      ExpressionSchedule expressionSchedule;
      Int32Expression int32Expression = repeatElement.MaxRepetitionsPerPageExpression;
      int val;
      if( int32Expression != null )
      {
        expressionSchedule = int32Expression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Default )
          expressionSchedule = repeatElement.MaxRepetitionsPerPageExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          val = int32Expression.EvaluateInt32( this, environment );
          this.MaxRepetitionsPerPage = val;
        }
      }

      int32Expression = repeatElement.MaxRepetitionsExpression;
      if( int32Expression != null )
      {
        expressionSchedule = int32Expression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Default )
          expressionSchedule = repeatElement.MaxRepetitionsExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          val = int32Expression.EvaluateInt32( this, environment );
          this.MaxRepetitions = val;
        }
      }

      ElementExpression elementExpression = repeatElement.ElementExpression;
      if( elementExpression != null )
      {
        expressionSchedule = elementExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Default )
          expressionSchedule = repeatElement.ElementExpressionSchedule;

        // For the element expression, an EveryPage schedule is skipped here; the enumerator calls
        // EvaluateRepeatedElementExpression with EveryPage before each repetition instead.
        if( expressionSchedule != ExpressionSchedule.EveryPage
          && expressionSchedule == currentTime )
        {
          Element element = elementExpression.EvaluateElement( this, environment );
          this.RepeatedElement = element;
        }
      }
    }

    /// <summary>
    /// Same schedule rule as the element part of EvaluateExpressions, but without the EveryPage
    /// exclusion, so the enumerator can refresh RepeatedElement for every generated item.
    /// </summary>
    protected void EvaluateRepeatedElementExpression( ExpressionSchedule currentTime, Environment environment )
    {
      RepeatElement repeatElement = this.RepeatElement;
      ElementExpression elementExpression = repeatElement.ElementExpression;
      if( elementExpression != null )
      {
        ExpressionSchedule expressionSchedule = elementExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Default )
          expressionSchedule = repeatElement.ElementExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          Element element = elementExpression.EvaluateElement( this, environment );
          this.RepeatedElement = element;
        }
      }
    }

    public ForExpression For
    {
      get { return this.RepeatElement.For; }
    }

    public int RepetitionCount
    {
      get { return m_total; }
    }

    /// <summary>
    /// Counts one repetition on the current page; PrepareRender sets this count back to 0.
    /// </summary>
    public void IncrementRepetitionCountForPage()
    {
      m_local++;

      bool reached = this.MaxRepetitionsForPageReached;
    }

    /// <summary>
    /// A negative cap never counts as reached. For example, with a cap of 3 the third repetition
    /// makes m_local 3, so the enumerator stops adding items on this pass.
    /// </summary>
    public bool MaxRepetitionsForPageReached
    {
      get
      {
        int repetitions = this.MaxRepetitionsPerPage;
        return ( ( repetitions >= 0 ) && ( m_local >= repetitions ) );
      }
    }

    /// <summary>
    /// Counts one repetition overall; only ResetRender sets this count back to 0.
    /// </summary>
    public void IncrementRepetitionCount()
    {
      m_total++;

      bool reached = this.MaxRepetitionsReached;
    }

    public bool MaxRepetitionsReached
    {
      get
      {
        int repetitions = this.MaxRepetitions;
        return ( ( repetitions >= 0 ) && ( m_total >= repetitions ) );
      }
    }

    /// <summary>
    /// Returns the value stored by an expression if there is one, otherwise the element's own
    /// MaxRepetitionsPerPage; the setter stores an override that is kept until removed from
    /// PropertyTable.
    /// </summary>
    [BindToElementExpression( "MaxRepetitionsPerPageExpression", "MaxRepetitionsPerPageExpressionSchedule" )]
    public int MaxRepetitionsPerPage
    {
      get
      {
        if( this.PropertyTable.Contains( RepeatElementRenderer.MaxRepetitionsPerPagePropertyKey ) )
          return (int)this.PropertyTable[ RepeatElementRenderer.MaxRepetitionsPerPagePropertyKey ];

        return this.RepeatElement.MaxRepetitionsPerPage;
      }

      set
      {
        this.PropertyTable[ RepeatElementRenderer.MaxRepetitionsPerPagePropertyKey ] = value;
      }
    }

    [BindToElementExpression( "MaxRepetitionsExpression", "MaxRepetitionsExpressionSchedule" )]
    public int MaxRepetitions
    {
      get
      {
        if( this.PropertyTable.Contains( RepeatElementRenderer.MaxRepetitionsPropertyKey ) )
          return (int)this.PropertyTable[ RepeatElementRenderer.MaxRepetitionsPropertyKey ];

        return this.RepeatElement.MaxRepetitions;
      }

      set
      {
        this.PropertyTable[ RepeatElementRenderer.MaxRepetitionsPropertyKey ] = value;
      }
    }

    [BindToElementExpression( "ElementExpression", "ElementExpressionSchedule" )]
    public Element RepeatedElement
    {
      get
      {
        if( this.PropertyTable.Contains( RepeatElementRenderer.RepeatedElementPropertyKey ) )
          return (Element)this.PropertyTable[ RepeatElementRenderer.RepeatedElementPropertyKey ];

        return this.RepeatElement.Element;
      }

      set
      {
        this.PropertyTable[ RepeatElementRenderer.RepeatedElementPropertyKey ] = value;
      }
    }

    public RepeatElement RepeatElement
    {
      get
      {
        return (RepeatElement)this.ElementInternal;
      }
    }

    public GroupArea GroupArea
    {
      get
      {
        return (GroupArea)this.AreaInternal;
      }
    }

    public GroupAreaResults GroupAreaResults
    {
      get
      {
        return (GroupAreaResults)this.ResultsInternal;
      }
    }

    /// <summary>
    /// Private object identities used as PropertyTable keys, so these overrides cannot collide with
    /// keys used elsewhere.
    /// </summary>
    static private readonly object MaxRepetitionsPerPagePropertyKey = new object();
    static private readonly object MaxRepetitionsPropertyKey = new object();
    static private readonly object RepeatedElementPropertyKey = new object();

    /// <summary>
    /// m_local counts repetitions on the current page; m_total counts them since the last
    /// ResetRender.
    /// </summary>
    protected int m_local;
    protected int m_total;
    protected ElementSet m_set;
    protected DynamicList m_list;

    /// <summary>
    /// Collection whose enumerator can grow the repetition while it is being enumerated, using the
    /// renderer, set and environment held in these fields.
    /// </summary>
    protected class DynamicList : RendererCollection, IDynamicList
    {
      public RepeatElementRenderer RepeatElementRenderer;
      public ElementSet Set;
      public Environment Environment;

      public DynamicList()
      {
        this.Initialize( null, null, null );
      }

      public DynamicList( RepeatElementRenderer repeatElementRenderer, ElementSet set )
      {
        this.Initialize( repeatElementRenderer, set, null );
      }

      public DynamicList( RepeatElementRenderer repeatElementRenderer, ElementSet set, Environment environment )
      {
        this.Initialize( repeatElementRenderer, set, environment );
      }

      private void Initialize( RepeatElementRenderer repeatElementRenderer, ElementSet elementSet, Environment environment )
      {
        this.RepeatElementRenderer = repeatElementRenderer;
        this.Set = elementSet;
        this.Environment = environment;
        this.ListEnumerable = new Enumerable( this );
      }

      #region IDynamicList Members

      /// <summary>
      /// Each call returns the same Enumerable, and each GetEnumerator on it starts a fresh
      /// Enumerator at index -1.
      /// </summary>
      IEnumerable IDynamicList.GetEnumerable()
      {
        return this.ListEnumerable;
      }

      #endregion

      protected Enumerable ListEnumerable;

      protected class Enumerable : IEnumerable
      {
        public DynamicList List;

        public Enumerable( DynamicList list )
        {
          this.List = list;
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
          return new Enumerator( this.List );
        }

        #endregion
      }

      protected class Enumerator : IEnumerator
      {
        protected int Index;
        public DynamicList List;

        public Enumerator( DynamicList list )
        {
          this.List = list;
          this.Reset();
        }

        #region IEnumerator Members

        public void Reset()
        {
          this.Index = -1;
        }

        /// <summary>
        /// Reads the list at Index, so it is only valid after MoveNext has returned true.
        /// </summary>
        public object Current
        {
          get
          {
            return this.List[ this.Index ];
          }
        }

        public bool MoveNext()
        {
          bool result;
          int count = this.List.Count;
          // Items already in the list are stepped over first. For example, with Count 2, Index
          // moves from -1 to 0 to 1, and only the third call reaches the generating branch.
          if( this.Index < count - 1 )
          {
            this.Index++;
            result = true;
          }
          else
          {
            DynamicList list = this.List;
            RepeatElementRenderer renderer = list.RepeatElementRenderer;
            ForExpression forExpression = renderer.For;
            Environment environment = list.Environment;

            // When either cap is reached, no condition is evaluated and enumeration ends for this
            // pass.
            if( !renderer.MaxRepetitionsForPageReached && !renderer.MaxRepetitionsReached )
            {
              // Each pass of the loop counts a repetition, refreshes the repeated element and
              // tries to bring it up to render stage. The iterator runs whether or not that
              // succeeded. The loop ends at the first success, which advances Index, or when the
              // For condition turns false.
              while( result = forExpression.EvaluateCondition( renderer, environment ) )
              {
                renderer.IncrementRepetitionCountForPage();
                renderer.IncrementRepetitionCount();

                renderer.EvaluateRepeatedElementExpression( ExpressionSchedule.EveryPage, environment );
                Element element = renderer.RepeatedElement;

                result = list.Set.AddUpToRenderStage( element, environment );
                if( result )
                  this.Index++;

                forExpression.EvaluateIterator( renderer, environment );

                if( result )
                  break;
              }
            }
            else
              result = false;
          }

          return result;
        }

        #endregion
      }
    }
  }
}
