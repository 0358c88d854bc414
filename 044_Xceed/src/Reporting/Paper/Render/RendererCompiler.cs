/*
 * Builds, from an ordered list of borders, a tree of nested group renderers that places each
 * border's element renderer around a main renderer. CompileBorders walks the list once and hands
 * each border to ProcessBorder with a layouter and a head-or-tail side chosen from its type.
 * ProcessBorder and ProcessBorderCore then either add to the current group or wrap it inside a new
 * outer group, and they keep the group's spacing list aligned with its renderers through
 * GetSpacingIndex. All this working state travels in one BorderCompilerData object, with child
 * objects for borders that behave as headers or footers. BorderRecompiler runs the same walk,
 * wraps each border renderer in a hidden spanning group registered as secondary spanning, and then
 * advances the finished tree up to the prepare-render stage.
 */
using System;
using System.Collections;
using System.Drawing.Printing;
using System.Text.RegularExpressions;

namespace Xceed.Reporting.Paper.Render
{
	#region BorderCompiler
	/// <summary>
	/// Compiles borders in the order given; the outermost group built last becomes the child of the
	/// returned BorderRootRenderer.
	/// </summary>
	internal class BorderCompiler
  {
    /// <summary>
    /// Set from the constructor; the element renderers here come from environment.RendererFactory
    /// instead, which is why BorderRecompiler can pass null.
    /// </summary>
    protected RendererFactory RendererFactory;

    public BorderCompiler(RendererFactory rendererFactory)
    {
      this.RendererFactory = rendererFactory;
    }

    public virtual BorderRootRenderer CompileBorders( IList borders, IRepeatWithRenderer mainRenderer, Environment environment )
    {
      // A null or empty list returns null, and the main renderer's BorderRootRenderer is left
      // unchanged.
      if( borders == null || borders.Count <= 0 )
        return null;

      BorderCompilerData l_data = new BorderCompilerData( mainRenderer, environment );
      l_data.RendererSet = null;
      l_data.Layoutable = null;
      // The first group holds the main renderer as its only child; the ref outputs point the
      // data's renderer set and layoutable into that group.
      l_data.Group = this.CreateBorderGroupRenderer( mainRenderer, ref l_data.RendererSet, ref l_data.Layoutable, mainRenderer );
      l_data.Layoutable.GroupArea.KeepTogether = false;
      // Layouter starts null, so ProcessBorder treats the first border as a change of direction,
      // while ProcessBorderCore skips wrapping and puts it straight into this group.
      l_data.Layouter = null;
      l_data.PreviousBorder = null;
      // The main renderer counts as the previous renderer until a border renderer replaces it; the
      // keep-together regrouping in ProcessBorderCore moves whatever is stored here.
      l_data.PreviousRenderer = mainRenderer;

      // Layers, top and left borders go to the head of their group, bottom and right borders to
      // the tail, with a layered, vertical or horizontal layouter by type. A border of none of
      // these types adds nothing but still becomes PreviousBorder. Example: two TopBorders in a
      // row are both inserted at index 0, so the second ends up before the first.
      foreach( Border l_border in borders )
      {
        if( l_border is Layer )
          this.ProcessBorder( l_border, true, Layouters.LayeredLayouter, l_data );

        if( l_border is TopBorder )
          this.ProcessBorder( l_border, true, Layouters.VerticalLayouter, l_data );

        if( l_border is BottomBorder )
          this.ProcessBorder( l_border, false, Layouters.VerticalLayouter, l_data );

        if( l_border is LeftBorder )
          this.ProcessBorder( l_border, true, Layouters.HorizontalLayouter, l_data );

        if( l_border is RightBorder )
          this.ProcessBorder( l_border, false, Layouters.HorizontalLayouter, l_data );

        l_data.PreviousBorder = l_border;
      }

      // data.Group is the outermost group by now, since every wrap replaces it with a new group
      // that holds the old one.
      BorderRootRenderer l_renderer = new BorderRootRenderer( mainRenderer, l_data.Group );

      // Lets the main renderer reach its border tree, using the same interface check as
      // CreateElementRenderer.
      IBorderMainRenderer l_mainRenderer = mainRenderer as IBorderMainRenderer;
      if( l_mainRenderer != null )
        l_mainRenderer.BorderRootRenderer = l_renderer;

      return l_renderer;
    }

    /// <summary>
    /// Builds a new group around oldGroup without copying layout attributes; the renderer set and
    /// layoutable it produces are discarded.
    /// </summary>
    BorderGroupRenderer CreateBorderGroupRenderer( ILayoutableRenderer oldGroup, IRepeatWithRenderer mainElementRenderer )
    {
      RendererSet l_rendererSet = null;
      GenericGroupLayoutable l_layoutable = null;

      return this.CreateBorderGroupRenderer( oldGroup, ref l_rendererSet, ref l_layoutable, false, mainElementRenderer );
    }

    BorderGroupRenderer CreateBorderGroupRenderer( ILayoutableRenderer oldGroup, ref RendererSet rendererSet, ref GenericGroupLayoutable layoutable, IRepeatWithRenderer mainElementRenderer )
    {
      return this.CreateBorderGroupRenderer( oldGroup, ref rendererSet, ref layoutable, false, mainElementRenderer );
    }

    /// <summary>
    /// Creates a group that holds oldGroup, when not null, as its first renderer, so repeated calls
    /// nest each group inside the next. The ref parameters are overwritten to point at the new
    /// group's renderer set and layoutable, which moves the caller's working state up to the new
    /// outer level.
    /// </summary>
    BorderGroupRenderer CreateBorderGroupRenderer( ILayoutableRenderer oldGroup, ref RendererSet rendererSet, ref GenericGroupLayoutable layoutable, bool copyAttributes, IRepeatWithRenderer mainElementRenderer )
    {
      BorderGroupRenderer l_group = new BorderGroupRenderer( mainElementRenderer );

      rendererSet = l_group;
      layoutable = l_group.GenericGroupLayoutable;
      SpacingList l_spacingList = new SpacingList();

      // Every new group starts with empty spacing and weight 100; only copyAttributes brings over
      // the old group's layout.
      layoutable.GroupArea.Spacing = l_spacingList;
      layoutable.GroupArea.Weight = 100.0;

      if( oldGroup != null )
      {
        if( copyAttributes )
        {
          layoutable.GroupArea.Layouter = oldGroup.Area.Layouter;

          GroupArea l_oldGroupArea = oldGroup.Area as GroupArea;
          if( l_oldGroupArea != null )
          {
            layoutable.GroupArea.KeepTogether = l_oldGroupArea.KeepTogether;
            layoutable.GroupArea.FavorPhysicalWidth = l_oldGroupArea.FavorPhysicalWidth;
            layoutable.GroupArea.FavorPhysicalHeight = l_oldGroupArea.FavorPhysicalHeight;
            layoutable.GroupArea.SizeLimitOverrides.CopyFrom( l_oldGroupArea.SizeLimitOverrides );
            // The spacing lists are copied into new SpacingList objects, so later inserts and
            // removals on the new group leave the old group's lists as they were.
            layoutable.GroupArea.HorizontalSpacing = new SpacingList( l_oldGroupArea.HorizontalSpacing );
            layoutable.GroupArea.VerticalSpacing = new SpacingList( l_oldGroupArea.VerticalSpacing );
          }

          IRepeatWithRenderer l_oldRepeatWithRenderer = oldGroup as IRepeatWithRenderer;
          if( l_oldRepeatWithRenderer != null )
            l_group.RepeatWith = l_oldRepeatWithRenderer.RepeatWith;
        }

        // Added after the attribute copy, so oldGroup sits at index 0 of the new set before any
        // border renderer is inserted.
        rendererSet.Renderers.Add( oldGroup );
      }

      return l_group;
    }
    
    /// <summary>
    /// Writes the layouter and the border's keep-together and physical-size flags into the given
    /// group area, then returns the border's renderer for the caller to insert.
    /// </summary>
    ILayoutableRenderer InitializeBorderGroupRenderer( BorderGroupRenderer group, Layouter layouter, Border border, GenericGroupLayoutable layoutable, IRepeatWithRenderer mainElementRenderer, Environment environment )
    {
      GroupArea l_groupArea = layoutable.GroupArea;
      l_groupArea.Layouter = layouter;
      l_groupArea.KeepTogether = border.KeepTogether;
      l_groupArea.FavorPhysicalWidth = border.FavorPhysicalWidth;
      l_groupArea.FavorPhysicalHeight = border.FavorPhysicalHeight;

      ElementRenderer l_elementRenderer;
      return this.CreateElementRenderer( border, out l_elementRenderer, mainElementRenderer, layouter, environment );
    }

    /// <summary>
    /// Each border element renderer is registered with the main renderer when it implements
    /// IBorderMainRenderer, including those produced by overrides of CreateElementRendererCore.
    /// </summary>
    protected ILayoutableRenderer CreateElementRenderer( Border border, out ElementRenderer elementRenderer, IRepeatWithRenderer mainRenderer, Layouter layouter, Environment environment )
    {
      ILayoutableRenderer l_renderer = this.CreateElementRendererCore(border, out elementRenderer, mainRenderer, layouter, environment);

      IBorderMainRenderer l_mainRenderer = mainRenderer as IBorderMainRenderer;
      if( l_mainRenderer != null )
        l_mainRenderer.BorderElementRenderers.Add( elementRenderer );

      return l_renderer;
    }

    /// <summary>
    /// Asks the environment's factory for a renderer of the border's element; the factory may
    /// return an outer renderer distinct from the element renderer, which comes back through the
    /// out parameter.
    /// </summary>
    protected virtual ILayoutableRenderer CreateElementRendererCore( Border border, out ElementRenderer elementRenderer, IRepeatWithRenderer mainRenderer, Layouter layouter, Environment environment )
    {
      ILayoutableRenderer l_renderer = environment.RendererFactory.CreateElementRenderer( border.Element, out elementRenderer );
      elementRenderer.Border = border;
      elementRenderer.RenderCount = border.RenderCount;

      // For a border that repeats with the main element, the binding goes on the outer renderer
      // when it can take RepeatWith and has none yet. Otherwise it goes on the element renderer
      // when that has no repeat binding of its own, or else a new RendererWrapper carries it so an
      // existing binding is not overwritten.
      if( border.RepeatWithMainElement )
      {
        if( l_renderer != elementRenderer )
        {
          IRepeatWithRenderer l_repeatWithRenderer = l_renderer as IRepeatWithRenderer;
          if( l_repeatWithRenderer != null && l_repeatWithRenderer.RepeatWith == null )
          {
            l_repeatWithRenderer.RepeatWith = mainRenderer;
            return l_renderer;
          }
        }

        if( elementRenderer.RepeatWith == null && elementRenderer.RepeatWithElement == null && elementRenderer.Element.RepeatWithExpression == null )
          elementRenderer.RepeatWith = mainRenderer;
        else
        {
          // The wrapper uses the caller's layouter and does not keep its content together.
          RendererWrapper l_wrapper = new RendererWrapper( new ILayoutableRenderer[] { l_renderer } );

          GroupArea l_groupArea = l_wrapper.GroupArea;
          l_groupArea.Layouter = layouter;
          l_groupArea.KeepTogether = false;
          l_wrapper.RepeatWith = mainRenderer;

          l_renderer = l_wrapper;
        }
      }

      return l_renderer;
    }

    /// <summary>
    /// Working state for one level of border compilation: the current group with its renderer set
    /// and layout, the layouter in use, the last border and renderer added, and child states for
    /// header and footer groups.
    /// </summary>
    class BorderCompilerData
    {
      public Environment Environment;
      public IRepeatWithRenderer MainElementRenderer;
      public Layouter Layouter;

      public BorderGroupRenderer Group;
      public RendererSet RendererSet;
      public GenericGroupLayoutable Layoutable;

      /// <summary>
      /// Positions of the header and footer groups inside RendererSet, or -1 when absent;
      /// GetSpacingIndex skips them because they take no entry in the spacing list.
      /// </summary>
      public int HeaderIndex;
      public int FooterIndex;

      public Border PreviousBorder;
      public ILayoutableRenderer PreviousRenderer;
      /// <summary>
      /// PreviousHeader and PreviousFooter are set and cleared together with HeaderData and
      /// FooterData, so a non-null PreviousHeader means HeaderData exists to add to.
      /// </summary>
      public ILayoutableRenderer PreviousHeader;
      public ILayoutableRenderer PreviousFooter;

      public BorderCompilerData HeaderData;
      public BorderCompilerData FooterData;

      public BorderCompilerData( IRepeatWithRenderer mainElementRenderer, Environment environment )
      {
        this.Environment = environment;
        this.MainElementRenderer = mainElementRenderer;
        this.Layouter = null;
        this.Group = null;
        this.RendererSet = null;
        this.Layoutable = null;
        this.HeaderIndex = -1;
        this.FooterIndex = -1;
        this.PreviousBorder = null;
        this.PreviousRenderer = null;
        this.PreviousHeader = null;
        this.PreviousFooter = null;
        this.HeaderData = null;
        this.FooterData = null;
      }

      /// <summary>
      /// Child state for a header or footer group: it inherits the layouter, last border and last
      /// renderer from its parent but starts with no group, no header or footer, and indices of -1.
      /// </summary>
      public BorderCompilerData( BorderCompilerData data )
      {
        this.Environment = data.Environment;
        this.MainElementRenderer = data.MainElementRenderer;
        this.Layouter = data.Layouter;
        this.Group = null;
        this.RendererSet = null;
        this.Layoutable = null;
        this.HeaderIndex = -1;
        this.FooterIndex = -1;
        this.PreviousBorder = data.PreviousBorder;
        this.PreviousRenderer = data.PreviousRenderer;
        this.PreviousHeader = null;
        this.PreviousFooter = null;
        this.HeaderData = null;
        this.FooterData = null;
      }
    }

    /// <summary>
    /// Turns a renderer position in RendererSet into a position in the spacing list, which holds
    /// one gap per pair of neighbours and none for header or footer groups. With no header or
    /// footer, positions 0 and 1 give gap 0 and position 3 gives gap 2; with HeaderIndex 1,
    /// position 3 first drops to 2 and then gives gap 1.
    /// </summary>
    int GetSpacingIndex( int index, BorderCompilerData data )
    {
      if( data.HeaderIndex >= 0 && index > data.HeaderIndex )
        index -= 1;

      if( data.FooterIndex >= 0 && index > data.FooterIndex )
        index -= 1;

      if( index <= 1 )
        index = 0;
      else
        index -= 1;

      return index;
    }

    /// <summary>
    /// Starts a header or footer group: the border's renderer becomes the first child of a new
    /// group, which is appended to the current set and recorded as the group area's Header or
    /// Footer with the border's spacing.
    /// </summary>
    void SetupSingleHeaderFooterScheme( Border border, bool addToHead, Layouter layouter, BorderCompilerData data )
    {
      ElementRenderer l_elementRenderer;
      ILayoutableRenderer l_oldRenderer = this.CreateElementRenderer( border, out l_elementRenderer, data.MainElementRenderer, layouter, data.Environment );

      BorderCompilerData l_data = new BorderCompilerData( data );
      l_data.Group = this.CreateBorderGroupRenderer( l_oldRenderer, ref l_data.RendererSet, ref l_data.Layoutable, data.MainElementRenderer );
      l_data.Layoutable.GroupArea.Layouter = layouter;
      l_data.Layoutable.GroupArea.KeepTogether = false;

      // Appended without a spacing entry; its position is stored so GetSpacingIndex can leave it
      // out, and its spacing goes to HeaderSpacing or FooterSpacing instead.
      int l_rendererIndex = data.RendererSet.Renderers.Add( l_data.Group );

      if( addToHead )
      {
        data.HeaderData = l_data;
        data.HeaderIndex = l_rendererIndex;
        data.Layoutable.GroupArea.Header = l_data.Group;
        data.Layoutable.GroupArea.HeaderSpacing = border.Spacing;
        data.PreviousHeader = l_data.Group;
      }
      else
      {
        data.FooterData = l_data;
        data.FooterIndex = l_rendererIndex;
        data.Layoutable.GroupArea.Footer = l_data.Group;
        data.Layoutable.GroupArea.FooterSpacing = border.Spacing;
        data.PreviousFooter = l_data.Group;
      }
    }

    /// <summary>
    /// Sends ordinary borders to ProcessBorderCore. A border that behaves as a header or footer
    /// starts a new header or footer group when the direction changes or when its side has none
    /// yet, and otherwise is added inside the existing one.
    /// </summary>
    void ProcessBorder( Border border, bool addToHead, Layouter targetLayouter, BorderCompilerData data )
    {
      // Compared by reference, so a switch between vertical and horizontal layouters counts as a
      // change, but two top borders in a row do not.
      bool l_directionChanged = data.Layouter != targetLayouter;

      if( border.BehaveAsHeader == false )
      {
        this.ProcessBorderCore( border, l_directionChanged, addToHead, targetLayouter, data );
      }
      else
      {
        if( l_directionChanged )
        {
					// Cleanup tracking related to a previous header/footer scheme if there's any.
					data.PreviousHeader = null;
					data.PreviousFooter = null;
					data.HeaderData = null;
					data.FooterData = null;

          // Wrapping with copyAttributes gives a fresh outer group with the same layout, so the
          // new header or footer attaches to a group that no other structure holds yet.
          data.Group = this.CreateBorderGroupRenderer( data.Group, ref data.RendererSet, ref data.Layoutable, true, data.MainElementRenderer );

          // We cannot add the header / footer to the existing renderer because the existing renderer might already be part of another structure.
          // We have to stack one more level to be able to have a check on the insertion position inside the set and to have the header and footer
          // together.
          this.SetupSingleHeaderFooterScheme( border, addToHead, targetLayouter, data );
          // The outer group takes the border's layouter even though copyAttributes gave it the old
          // group's one.
          data.Layoutable.GroupArea.Layouter = targetLayouter;
        }
        else
        {
          if( addToHead )
          {
            if( data.PreviousHeader == null )
            {
              this.SetupSingleHeaderFooterScheme( border, addToHead, targetLayouter, data );
            }
            else
            {
              // Adds to the existing header group through its own child state; that state's last
              // renderer then becomes PreviousHeader.
              this.ProcessBorderCore( border, l_directionChanged, addToHead, targetLayouter, data.HeaderData );
              data.PreviousHeader = data.HeaderData.PreviousRenderer;
            }
          }
          else
          {
            if( data.PreviousFooter == null )
            {
              this.SetupSingleHeaderFooterScheme( border, addToHead, targetLayouter, data );
            }
            else
            {
              this.ProcessBorderCore( border, l_directionChanged, addToHead, targetLayouter, data.FooterData );
              data.PreviousFooter = data.FooterData.PreviousRenderer;
            }
          }
        }

        // Set only after the header or footer setup, so a newly made child state has inherited the
        // previous layouter.
        data.Layouter = targetLayouter;
      }
    }

    /// <summary>
    /// Adds one border renderer to data's current group, at position 0 for the head or at the end
    /// for the tail, with its spacing in the matching gap. A change of direction, keep-together or
    /// physical-size flags first wraps the current group in a new outer one, except while Layouter
    /// is still null.
    /// </summary>
    void ProcessBorderCore( Border border, bool directionChanged, bool addToHead, Layouter targetLayouter, BorderCompilerData data )
    {
      bool l_keepTogetherChanged = data.Layoutable.GroupArea.KeepTogether != border.KeepTogether;
      bool l_physicalBoundsChanged = data.Layoutable.GroupArea.FavorPhysicalWidth != border.FavorPhysicalWidth ||
                                     data.Layoutable.GroupArea.FavorPhysicalHeight != border.FavorPhysicalHeight;

      bool l_keepTogetherChangedOrPhysicalBoundsChanged = l_keepTogetherChanged || l_physicalBoundsChanged;
      // False for the first border, so the keep-together regrouping below never applies to it.
      bool l_sameType = ( data.PreviousBorder != null ? ( border.GetType() == data.PreviousBorder.GetType() ) : false );

      BorderGroupRenderer l_artificialGroup = null;
      RendererSet l_artificialRendererSet = null;
      GenericGroupLayoutable l_artificialLayoutable = null;

      if( ( directionChanged || l_keepTogetherChangedOrPhysicalBoundsChanged ) )
      {
        if( data.Layouter != null )
        {
          // Two borders of the same type in a row that differ in keep-together get special
          // handling so that they can share a group.
          if( l_keepTogetherChanged && l_sameType )
          {
            // The current group keeps together and the new border does not, so the border goes
            // into a new outer group instead.
            if( data.Layoutable.GroupArea.KeepTogether )
            {
              data.Group = this.CreateBorderGroupRenderer( data.Group, ref data.RendererSet, ref data.Layoutable, data.MainElementRenderer );
            }
            else
            {
              // The current group does not keep together and the new border does, so the previous
              // renderer is taken out along with its spacing gap, to be grouped with the new
              // border.
              int l_insertAfterIndex = data.RendererSet.Renderers.IndexOf( data.PreviousRenderer );
              data.RendererSet.Renderers.RemoveAt( l_insertAfterIndex );

              l_insertAfterIndex = this.GetSpacingIndex( l_insertAfterIndex, data );
              data.Layoutable.GroupArea.VerticalSpacing.RemoveAt( l_insertAfterIndex );

              // The outer group copies the old group's layout before the artificial group is
              // placed in it.
              data.Group = this.CreateBorderGroupRenderer( data.Group, ref data.RendererSet, ref data.Layoutable, true, data.MainElementRenderer );

              // We cannot simply put back the previous renderer because the renderer set to which it belongs
              // is used by an other structure already. We have to create an artificial group we'll put it in.
              l_artificialGroup = this.CreateBorderGroupRenderer( data.PreviousRenderer, ref l_artificialRendererSet, ref l_artificialLayoutable, data.MainElementRenderer );
              // The artificial group holds the previous renderer first and goes at the head or
              // tail of the new outer group, taking the border's spacing.
              l_insertAfterIndex = addToHead ? 0 : data.RendererSet.Renderers.Count;
              data.RendererSet.Renderers.Insert( l_insertAfterIndex, l_artificialGroup );

              l_insertAfterIndex = GetSpacingIndex( l_insertAfterIndex, data );
              data.Layoutable.GroupArea.VerticalSpacing.Insert( l_insertAfterIndex, border.Spacing );
            }
          }
          else
          {
            // Any other change just wraps the current group, without copying its layout.
            data.Group = this.CreateBorderGroupRenderer( data.Group, ref data.RendererSet, ref data.Layoutable, data.MainElementRenderer );
          }
        }
      }

      // Recorded before initialization, so the group area below takes the new layouter.
      data.Layouter = targetLayouter;

      // The group to apply to the container is the artifical one (if there is one).
      ILayoutableRenderer l_containerRenderer;
      // With an artificial group, the border's flags and layouter go onto it and the new renderer
      // joins the previous one inside it; otherwise they go onto the current group.
      if( l_artificialGroup != null && l_sameType )
        l_containerRenderer = this.InitializeBorderGroupRenderer( l_artificialGroup, data.Layouter, border, l_artificialLayoutable, data.MainElementRenderer, data.Environment );
      else
        l_containerRenderer = this.InitializeBorderGroupRenderer( data.Group, data.Layouter, border, data.Layoutable, data.MainElementRenderer, data.Environment );

      int l_containerInsertAfterIndex;
      
      // Specify explicitly the spacing to the artificial group if there is one.
      if( l_artificialGroup != null && l_sameType )
      {
        // A head insert puts the new renderer before the previous one in the artificial group, and
        // a tail insert puts it after.
        l_containerInsertAfterIndex = addToHead ? 0 : l_artificialRendererSet.Renderers.Count;
        l_artificialRendererSet.Renderers.Insert( l_containerInsertAfterIndex, l_containerRenderer );

        l_containerInsertAfterIndex = this.GetSpacingIndex( l_containerInsertAfterIndex, data );
        l_artificialLayoutable.GroupArea.VerticalSpacing.Insert( l_containerInsertAfterIndex, border.Spacing );
      }
      else
      {
        l_containerInsertAfterIndex = addToHead ? 0 : data.RendererSet.Renderers.Count;
        data.RendererSet.Renderers.Insert( l_containerInsertAfterIndex, l_containerRenderer );

        l_containerInsertAfterIndex = this.GetSpacingIndex( l_containerInsertAfterIndex, data );
        data.Layoutable.GroupArea.VerticalSpacing.Insert( l_containerInsertAfterIndex, border.Spacing );
      }
		
      // This becomes the renderer that a later same-type keep-together change can move into an
      // artificial group.
      data.PreviousRenderer = l_containerRenderer;
    }
	}
	#endregion

	#region BorderRecompiler
	/// <summary>
	/// Compiles borders the same way, but puts each border renderer in a hidden spanning group and
	/// advances the finished tree to the prepare-render stage.
	/// </summary>
	internal class BorderRecompiler : BorderCompiler
	{
		/// <summary>
		/// Passes a null factory, since element renderers come from environment.RendererFactory.
		/// </summary>
		public BorderRecompiler() : base( null )
		{
		}

		public override BorderRootRenderer CompileBorders( IList borders, IRepeatWithRenderer mainRenderer, Environment environment )
		{
			BorderRootRenderer l_renderer = base.CompileBorders( borders, mainRenderer, environment );

			// Base returns null when there are no borders; the walk then does nothing, because it
			// only descends through BorderGroupRenderer instances.
			this.AdvanceRenderersUpToPrepareRenderStage( l_renderer, environment );

			return l_renderer;
		}

		// We have to take special precautions about borders that represent other renderers.
		// Basically, when someone send a clone of the main renderer's border collection,
		// all the renderers contained in them have a 'Spanning' status set to 'Primary'.
		// We don't want that: we want them to be secondary spanning. So, we trap all the
		// border that spans on other renderers and change them.

		protected override ILayoutableRenderer CreateElementRendererCore( Border border, out ElementRenderer elementRenderer, IRepeatWithRenderer mainRenderer, Layouter layouter, Environment environment )
		{
			ILayoutableRenderer l_renderer = null;

			// A border that carries an element renderer reuses it, or its border root renderer
			// when one exists, instead of creating a new one. On this path, Border, RenderCount
			// and the repeat-with binding are not set here.
			IElementRendererBorder l_elementRendererBorder = border as IElementRendererBorder;
			if( l_elementRendererBorder != null )
			{
				elementRenderer = l_elementRendererBorder.ElementRenderer;

				l_renderer = elementRenderer.BorderRootRenderer;
				if( l_renderer == null )
					l_renderer = elementRenderer;
			}
			else
			{
				l_renderer = base.CreateElementRendererCore( border, out elementRenderer, mainRenderer, layouter, environment );
			}

			// Each border renderer, new or reused, is wrapped in an invisible, kept-together span
			// group with the layered layouter; the span group is what gets inserted into the
			// border group.
			SpanGroupRenderer l_spanGroup = new SpanGroupRenderer( l_renderer );
			l_spanGroup.GroupArea.Visible = false;
			l_spanGroup.GroupArea.KeepTogether = true;
			l_spanGroup.GroupArea.KeepUnderAutoLayoutControl = true;
			l_spanGroup.GroupArea.Layouter = Layouters.LayeredLayouter;
			l_spanGroup.AddReadyMadeUpToPrepareRenderStage( environment, l_renderer );

			// Each span group is entered in the environment's secondary spanning list together
			// with the renderer it wraps.
			environment.SecondarySpanningList.AddUnique( l_spanGroup, l_renderer );

			return l_spanGroup;
		}

		/// <summary>
		/// Marks a border that already has an element renderer, so CreateElementRendererCore reuses
		/// it instead of asking the factory for a new one.
		/// </summary>
		public interface IElementRendererBorder
		{
			ElementRenderer ElementRenderer
			{
				get;
				set;
			}
		}

		/// <summary>
		/// A top border copied from an existing one and carrying an element renderer;
		/// CompileBorders still treats it as a TopBorder, at the head with the vertical layouter.
		/// </summary>
		public class TopElementRendererBorder : TopBorder, IElementRendererBorder
		{
			protected ElementRenderer ElementRendererInternal;

			public TopElementRendererBorder( TopBorder border, ElementRenderer elementRenderer ) : base( border )
			{
				this.ElementRendererInternal = elementRenderer;
			}

			public ElementRenderer ElementRenderer
			{
				get
				{
					return this.ElementRendererInternal;
				}

				set
				{
					this.ElementRendererInternal = value;
				}
			}
		}

		/// <summary>
		/// Same for a bottom border, which goes at the tail with the vertical layouter.
		/// </summary>
		public class BottomElementRendererBorder : BottomBorder, IElementRendererBorder
		{
			protected ElementRenderer ElementRendererInternal;

			public BottomElementRendererBorder( BottomBorder border, ElementRenderer elementRenderer ) : base( border )
			{
				this.ElementRendererInternal = elementRenderer;
			}

			public ElementRenderer ElementRenderer
			{
				get
				{
					return this.ElementRendererInternal;
				}

				set
				{
					this.ElementRendererInternal = value;
				}
			}
		}

		/// <summary>
		/// Same for a layer, which goes at the head with the layered layouter.
		/// </summary>
		public class LayerElementRendererBorder : Layer, IElementRendererBorder
		{
			protected ElementRenderer ElementRendererInternal;

			public LayerElementRendererBorder( Layer border, ElementRenderer elementRenderer ) : base( border )
			{
				this.ElementRendererInternal = elementRenderer;
			}

			public ElementRenderer ElementRenderer
			{
				get
				{
					return this.ElementRendererInternal;
				}

				set
				{
					this.ElementRendererInternal = value;
				}
			}
		}

		/// <summary>
		/// Depth-first: each BorderGroupRenderer advances its source renderers before its children
		/// are visited, and any other renderer, or null, ends the walk on that branch.
		/// </summary>
		protected void AdvanceRenderersUpToPrepareRenderStage( ILayoutableRenderer layoutableRenderer, Environment environment )
		{
			BorderGroupRenderer l_borderGroupRenderer = layoutableRenderer as BorderGroupRenderer;
			if( l_borderGroupRenderer != null )
			{
				l_borderGroupRenderer.AdvanceSourceRenderersUpToPrepareRenderStage( environment );

				foreach( ILayoutableRenderer l_renderer in l_borderGroupRenderer.Renderers )
				{
					this.AdvanceRenderersUpToPrepareRenderStage( l_renderer, environment );
				}
			}
		}
	}
	#endregion
}
