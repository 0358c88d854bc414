/*
 * Drives one page through its render passes. SetupRender creates the root element renderer. When
 * the page has borders, it puts that renderer in a layered PageBordersRenderer and compiles border
 * renderers around it; then it sets up the whole tree through Engine. Each pass calls
 * PrepareRender, then Render or Export, then EndRender. PrepareRender picks the effective root:
 * the full tree normally, or a group of spanning renderers when the last pass left spanning
 * content in the Environment's lists. EndRender decides whether another pass is needed, weighing
 * pending spanning content against the page's MaxBreaks budget.
 */
using System;

namespace Xceed.Reporting.Paper.Render
{
	internal class PageRenderer : IRenderer
	{
		#region ref Constructors and destructor

		public PageRenderer( Page page )
		{
			this.PageInternal = page;
		}

		#endregion ref Constructors and destructor

		#region ref IRenderer members

		public virtual bool SetupRender( Environment environment )
		{
			bool hasMoreContent;

			Page page = this.Page;
			RendererFactory factory = environment.RendererFactory;
			SynchronizerCollection synchronizers = page.Synchronizers;
			PageBorderCollection borders = page.Borders;

			// Cleared first so that a page without borders does not keep the borders group from an
			// earlier setup.
			this.PageBordersRendererInternal = null;

			// Synchronizers are reset and the flag cleared, so the next successful PrepareRender
			// synchronizes once more.
			if( synchronizers != null )
				synchronizers.Reset();
			this.SynchronizedInternal = false;

			this.PageRootElementRendererInternal = factory.CreateElementRenderer( page.RootElement );

			// With no root renderer there is nothing to render, and SetupRender returns false
			// without building borders.
			if( ( hasMoreContent = ( this.PageRootElementRendererInternal != null ) ) )
			{
				// The trigger's result replaces the page.Borders value read above; only the
				// returned list is used.
				borders = page.TriggerCreatingBorderRenderers( this, environment );
				if( borders != null && borders.Count > 0 )
				{
					this.PageBordersRendererInternal = new PageBordersRenderer( new ILayoutableRenderer[] { this.PageRootElementRendererInternal } );
					this.PageBordersRendererInternal.GroupArea.Layouter = Layouters.LayeredLayouter;
					this.PageBordersRendererInternal.GroupArea.KeepTogether = false;
					this.PageBordersRendererInternal.GroupArea.FavorPhysicalSize = true;

					// Border renderers are compiled around the borders group, and the created
					// trigger may replace the compiled root.
					this.RendererInternal = factory.CreateBorderRenderers( borders, this.PageBordersRendererInternal );
					this.RendererInternal = page.TriggerBorderRenderersCreated( this, this.RendererInternal, environment );
				}
				else
				{
					this.RendererInternal = this.PageRootElementRendererInternal;
				}

				hasMoreContent = Engine.SetupRender( environment, this.RendererInternal );
				// Saved so that EndRender can report this value during passes that render spanned
				// content.
				this.HasMoreContentInternal = hasMoreContent;
			}

			return hasMoreContent;
		}

		public virtual void ResetRender( Environment environment )
		{
			// Restores the break budget that EndRender counts down.
			this.BreakCountInternal = this.PageInternal.MaxBreaks;

			Engine.ResetRender( environment, this.RendererInternal );
		}

		public virtual bool PrepareRender( Environment environment )
		{
			bool success;
			this.EffectiveRootRendererInternal = null;

			// Spanning renderers left by the last pass are gathered into the effective root for
			// this pass.
			if( environment.SpanningList.Count > 0 )
			{
				SpanningLayoutableRendererCollection spanningList = environment.SpanningList;
				this.EffectiveRootRendererInternal = this.ProcessSpanningRenderers( environment, spanningList, environment.SpanningDirection );
				if( this.EffectiveRootRendererInternal != null )
				{
					// The lists are swapped: the spanning list just used becomes the spanned list,
					// and the old spanned list object is reused as the new spanning list, which is
					// cleared just below.
					environment.SpanningList = environment.SpannedList;
					environment.SpannedList = spanningList;
				}

				// All spanning state is cleared so that this pass gathers new entries.
				environment.SpanningList.Clear();
				environment.SpanningRootList.Clear();
				environment.SecondarySpanningList.Clear();
				environment.RemovedSpanningRootRenderers.Clear();
				environment.SpanningBorderRendererGroups.Clear();
				environment.SpanningDirection = Axis.None;
			}

			if( this.EffectiveRootRendererInternal == null )
			{
				// A non-empty spanned list here means the last pass was a spanning pass. The
				// borders group's active list is then set back to only the page root renderer.
				if( ( environment.SpannedList.Count > 0 ) && ( this.PageBordersRendererInternal != null ) )
				{
					this.PageBordersRendererInternal.ActiveRendererList.Clear();
					this.PageBordersRendererInternal.ActiveRendererList.Add( this.PageRootElementRendererInternal );
				}

				environment.SpannedList.Clear();

				this.EffectiveRootRendererInternal = this.RendererInternal;
			}

			if( ( success = Engine.PrepareRender( environment, this.EffectiveRootRendererInternal ) ) )
			{
				SynchronizerCollection synchronizers = this.PageInternal.Synchronizers;

				// Synchronization runs at most once per setup, against the full tree rather than
				// the effective root.
				if( !this.SynchronizedInternal )
				{
					if( synchronizers != null )
					{
						synchronizers.Synchronize( this, this.RendererInternal, environment );

						this.SynchronizedInternal = true;
					}
				}

				success = Engine.Layout( environment, this.EffectiveRootRendererInternal, environment.MarginBounds );
			}

			// A cancel makes PrepareRender fail even when layout succeeded.
			return ( !environment.Cancel && success );
		}

		public virtual bool Render( Environment environment )
		{
			return Engine.Render( environment, this.EffectiveRootRendererInternal );
		}

		public virtual bool Export( Exporter exporter, Environment environment )
		{
			exporter.Continuous = this.PageInternal.Continuous;
			return Engine.Export( exporter, environment, this.EffectiveRootRendererInternal );
		}

		public virtual bool EndRender( Environment environment, ref bool inconclusive )
		{
			bool hasMoreContent = Engine.EndRender( environment, this.EffectiveRootRendererInternal, ref inconclusive );

			// On a pass over spanned content, the engine's answer describes the spanning group, so
			// the saved answer from the last normal pass is used in its place.
			if( environment.SpannedList.Count > 0 )
			{
				hasMoreContent = this.HasMoreContentInternal;
			}
			else
			{
				this.HasMoreContentInternal = hasMoreContent;
			}

			// Pending spanning renderers always ask for another pass.
			if( !hasMoreContent && ( environment.SpanningList.Count > 0 ) )
			{
				hasMoreContent = true;
			}

			if( hasMoreContent )
			{
				// A positive budget is decremented and the pass continues; zero ends it; a
				// negative budget is never touched, so it sets no limit. With MaxBreaks 2, two
				// calls that find more content continue, counting down to 0, and the third stops.
				int breakCount = this.BreakCountInternal;
				if( breakCount > 0 )
				{
					this.BreakCountInternal = breakCount - 1;
				}
				else if( breakCount == 0 )
				{
					hasMoreContent = false;
				}
			}

			return hasMoreContent;
		}

		public virtual void CleanupRender( Environment environment )
		{
			Engine.CleanupRender( environment, this.RendererInternal );
		}

		#endregion ref IRenderer members

		#region ref Methods

		/// <summary>
		/// Builds the root for a spanning pass, laid out along the spanning direction with zero
		/// spacing. Returns null when nothing was added, and PrepareRender then falls back to the
		/// full tree.
		/// </summary>
		protected ILayoutableRenderer ProcessSpanningRenderers( Environment environment, SpanningLayoutableRendererCollection spanningList, Axis spanningDirection )
		{
			GenericGroupRenderer firstLayoutableList = new GenericGroupRenderer();

			Axis axis;
			Layouter layouter;

			//Layout in the direction of the spanning axis.
			//Example: if spanning horizonatally we want the spannable renderers to be layed out horizonatally.
			axis = Engine.InvertAxis( spanningDirection );
			layouter = Layouters.FromAxis( axis );

			firstLayoutableList.GroupArea.Layouter = layouter;
			firstLayoutableList.GroupArea.Spacing = 0f;

			GenericGroupRenderer group;
			IRendererResults previousRenderResults;

			// Spanning roots are added as they are, ahead of everything else.
			foreach( ILayoutableRenderer renderer in environment.SpanningRootList )
			{
				firstLayoutableList.AddReadyMadeUpToPrepareRenderStage( environment, renderer );
			}

			foreach( SpanGroupRenderer groupRenderer in environment.SecondarySpanningList.EffectiveSpanningListEnumerable )
			{
				ILayoutableRenderer normalRenderer = groupRenderer.MainElementRenderer;
				previousRenderResults = normalRenderer as IRendererResults;
				// A group is shown only when its main renderer has no render results interface or
				// actually produced a result.
				groupRenderer.Visible = ( ( previousRenderResults == null ) || ( ( previousRenderResults != null ) && ( previousRenderResults.RenderResult != null ) ) );

				if( groupRenderer.Visible )
				{
					group = groupRenderer;

					// Secondary groups copy the main renderer's band across the spanning axis,
					// both position and size, so they line up with it.
					if( spanningDirection == Axis.Horizontal )
					{
						group.GroupArea.FixedBounds.Y = normalRenderer.Results.Bounds.Y;
						group.GroupArea.FixedBounds.Height = normalRenderer.Results.Bounds.Height;
					}
					else if( spanningDirection == Axis.Vertical )
					{
						group.GroupArea.FixedBounds.X = normalRenderer.Results.Bounds.X;
						group.GroupArea.FixedBounds.Width = normalRenderer.Results.Bounds.Width;
					}
				}
			}

			// Spanning groups are positioned either way, but they join the list only when there
			// are no spanning roots.
			bool addSpanning = ( environment.SpanningRootList.Count <= 0 );

			foreach( SpanGroupRenderer groupRenderer in spanningList.EffectiveSpanningListEnumerable )
			{
				ILayoutableRenderer normalRenderer = groupRenderer.MainElementRenderer;
				previousRenderResults = normalRenderer as IRendererResults;
				groupRenderer.Visible = ( ( previousRenderResults == null ) || ( ( previousRenderResults != null ) && ( previousRenderResults.RenderResult != null ) ) );

				if( groupRenderer.Visible )
				{
					group = groupRenderer;
					RectangleD spanningBounds = normalRenderer.Results.Bounds;

					if( spanningDirection == Axis.Horizontal )
					{
						// Only the position across the axis is fixed. A direction other than
						// horizontal or vertical throws.
						group.GroupArea.FixedBoundsLocationY = spanningBounds.Y;
					}
					else if( spanningDirection == Axis.Vertical )
					{
						group.GroupArea.FixedBoundsLocationX = spanningBounds.X;
					}
					else
					{
						throw new InvalidOperationException();
					}

					if( addSpanning )
					{
						firstLayoutableList.AddReadyMadeUpToPrepareRenderStage( environment, ( IRenderer ) groupRenderer );
					}
				}
			}

			if( firstLayoutableList.Renderers.Count > 0 )
			{
				// While the page still has content, a spanning page break on the same axis and
				// then the page root renderer are appended after the spanning content.
				if( this.HasMoreContentInternal )
				{
					SpanningPageBreakRenderer pageBreakRenderer = new SpanningPageBreakRenderer( axis );
					firstLayoutableList.AddUpToPrepareRenderStage( pageBreakRenderer, environment );
					firstLayoutableList.AddReadyMadeUpToPrepareRenderStage( environment, ( IRenderer ) this.PageRootElementRendererInternal );
				}

				if( this.PageBordersRendererInternal != null )
				{
					// With no content left, the full tree is reset while the borders group's setup
					// list is swapped for the shared empty collection. The setup list is put back
					// as soon as the reset returns.
					if( !this.HasMoreContentInternal )
					{
						RendererCollection tempSetupRenderList = this.PageBordersRendererInternal.SetupRendererList;
						this.PageBordersRendererInternal.SetupRendererList = PageRenderer.EmptyRendererCollection;

						Engine.ResetRender( environment, this.RendererInternal );

						this.PageBordersRendererInternal.SetupRendererList = tempSetupRenderList;
					}
					else
					{
						// The root renderer was already appended to the group after the break, so
						// it is removed here to avoid adding it twice.
						this.PageBordersRendererInternal.ActiveRendererList.Clear();
					}

					this.PageBordersRendererInternal.ActiveRendererList.Add( firstLayoutableList );

					// With borders, the full tree is returned, and the borders now surround the
					// spanning group.
					return this.RendererInternal;
				}

				return firstLayoutableList;
			}

			return null;
		}

		#endregion ref Methods

		#region ref Properties

		public ILayoutableRenderer RootElementRenderer
		{
			get
			{
				return this.RendererInternal;
			}
		}

		public bool Continuous
		{
			get
			{
				return this.PageInternal.Continuous;
			}
		}

		public Page Page
		{
			get
			{
				return this.PageInternal;
			}
		}

		#endregion ref Properties

		#region ref Members
		protected Page PageInternal;
		protected ILayoutableRenderer RendererInternal;
		protected ILayoutableRenderer EffectiveRootRendererInternal;
		protected bool HasMoreContentInternal;
		protected ILayoutableRenderer PageRootElementRendererInternal;
		protected PageBordersRenderer PageBordersRendererInternal;
		protected int BreakCountInternal;
		protected bool SynchronizedInternal;

		/// <summary>
		/// A shared, always-empty collection used only for the temporary swap in
		/// ProcessSpanningRenderers.
		/// </summary>
		protected static RendererCollection EmptyRendererCollection = new RendererCollection();
		#endregion ref Members

		#region ref Classes
		/// <summary>
		/// A page break built from an axis alone, used to split spanning content from the rest of
		/// the page, with a break budget of one.
		/// </summary>
		protected class SpanningPageBreakRenderer : PageBreakRenderer
		{
			public SpanningPageBreakRenderer( Axis axis )
				: base( new PageBreak( axis ) )
			{
			}

			public override bool SetupRender( Environment environment )
			{
				bool hasMoreContent = base.SetupRender( environment );
				this.MaxBreaksInternal = 1;
				return hasMoreContent;
			}
		}
		#endregion ref Classes
	}
}
