using System;
using System.Collections;
using System.Drawing;


namespace Xceed.Reporting.Paper.Render
{
	/// <summary>
	/// This class contains the rendering algorithm and other services used by renderers.
	/// </summary>
	internal class Engine
	{
		// /////////////////////////////////////////
		// Construction
		// /////////////////////////////////////////

		private Engine()
		{
		}

		// /////////////////////////////////////////
		// Public methods
		// /////////////////////////////////////////

		/// <summary>
		/// This method setups the rendering process. It must be call before everytime the report begins to render, even after a ResetRender which occurs when simulating and resetting the rendering process. 
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="report">The report to render.</param>
		/// <param name="reportRenderer">The renderer of the report</param>
		/// <returns>true, if the setting up the rendering process is correctly done.</returns>
		public static bool SetupRender(
			Environment environment,
			Report report,
			out ReportRenderer reportRenderer
			)
		{
			// The out parameter always holds the factory's result, which may be null, and null
			// gives false.
			bool result;
			if( result = ( ( reportRenderer = environment.RendererFactory.CreateReportRenderer( report ) ) != null ) )
				result = Engine.SetupRender( environment, reportRenderer );
			
			return result;
		}

		/// <summary>
		/// This method setups the rendering process. It must be call before everytime the page begins to render, even after a ResetRender which occurs when simulating and resetting the page rendering process. 
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="page">The page to render.</param>
		/// <param name="pageRenderer">The renderer of the page</param>
		/// <returns>true, if the setting up the rendering process is correctly done.</returns>
		public static bool SetupRender(
			Environment environment,
			Page page,
			out PageRenderer pageRenderer
			)
		{
			bool result;
			if( result = ( ( pageRenderer = environment.RendererFactory.CreatePageRenderer( page ) ) != null ) )
				result = Engine.SetupRender( environment, pageRenderer );
			
			return result;
		}

		/// <summary>
		/// This method setups the rendering process of an element. It must be call before everytime the element begins to render, even after a ResetRender which occurs when simulating and resetting the element rendering process. 
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="element">The element to render.</param>
		/// <param name="renderer">The renderer of the element</param>
		/// <returns>true, if the setting up the rendering process is correctly done.</returns>
		public static bool SetupRender(
			Environment environment,
			Element element,
			out ILayoutableRenderer renderer
			)
		{
			bool result;
			if( result = ( ( renderer = environment.RendererFactory.CreateElementRenderer( element ) ) != null ) )
				result = Engine.SetupRender( environment, renderer );
			
			return result;
		}

		/// <summary>
		/// This method setups the rendering process. It must be call before everytime the renderer begins to rendering, even after a ResetRender occurs when simulating to reset the rendering process.
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="renderer">The renderer to initialize.</param>
		/// <returns>true, if the setting up the rendering process is correctly done.</returns>
		public static bool SetupRender(
			Environment environment,
			IRenderer renderer
			)
		{
			if( renderer == null )
				return false;

			// A renderer may implement any of these optional interfaces, and each step below runs
			// only for those that are present.
			ElementRenderer elementRenderer = renderer as ElementRenderer;
			IRendererEvents rendererEvents = renderer as IRendererEvents;
			IRendererResults rendererResults = renderer as IRendererResults;
			ResultRendererEventArgs e = null;

			if( rendererEvents != null )
			{
				e = new ResultRendererEventArgs( environment, true );
				rendererEvents.OnSetupRenderInvoked( e );
			}

			bool result = renderer.SetupRender( environment );

			// A RenderCount of zero means the element has nothing to render, so setup reports
			// failure. The check runs before OnSetupRenderCompleted, so a handler can still change
			// the result.
			if( ( elementRenderer != null ) && ( elementRenderer.RenderCount == 0 ) )
				result = false;
			
			if( rendererEvents != null )
			{
				e.Result = result;
				rendererEvents.OnSetupRenderCompleted( e );
				result = e.Result;
			}

			if( rendererResults != null )
			{
				// Setup sets EndRenderResult to false, not null, while PrepareRenderResult becomes
				// null. The PrepareRender short-circuit needs both to be non-null, so the first
				// prepare after setup always runs.
				rendererResults.SetupRenderResult = result;
				rendererResults.PrepareRenderResult = null;
				rendererResults.RenderResult = null;
				rendererResults.EndRenderResult = false;
			}

			return result;
		}

		/// <summary>
		/// This method resets the render process associated to a renderer. It must be call whenever the rendering process is reset because of simulating. The next setup will automatically reset this renderer if needed. It is also called before setting up the rendering process, so the setting up method can freely be called without resetting the rendering process when one is already beginning.
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="renderer">The renderer to reset.</param>
		public static void ResetRender(
			Environment environment,
			IRenderer renderer
			)
		{
			if( renderer == null )
				return;

			IRendererEvents rendererEvents = renderer as IRendererEvents;
			IRendererResults rendererResults = renderer as IRendererResults;
			RendererEventArgs e = null;

			if( rendererEvents != null )
			{
				e = new RendererEventArgs( environment );
				rendererEvents.OnResetRenderInvoked( e );
			}

			renderer.ResetRender( environment );

			if( rendererResults != null )
			{
				// Clearing EndRenderResult makes the next EndRender recompute its result instead
				// of returning the cached value. Clearing PrepareRenderResult lets PrepareRender
				// run again.
				rendererResults.PrepareRenderResult = null;
				rendererResults.EndRenderResult = null;
			}

			if( rendererEvents != null )
				rendererEvents.OnResetRenderCompleted( e );
		}

		/// <summary>
		/// This method selects things to render
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="renderer">The renderer to execute the prepare action.</param>
		/// <returns>Given the constraints of the area, true returned if the renderer is to be asked to render.</returns>
		public static bool PrepareRender(
			Environment environment,
			IRenderer renderer
			)
		{
			if( renderer == null )
				return false;

			bool renderable;
			ElementRenderer elementRenderer = renderer as ElementRenderer;
			IRendererEvents rendererEvents = renderer as IRendererEvents;
			IRendererResults rendererResults = renderer as IRendererResults;
			ResultRendererEventArgs e = null;

			// A renderer that was already prepared and whose EndRender reported unfinished work
			// (false) is not prepared again in this pass. It is marked not renderable and returns
			// at once, so no events are raised. OnCutOffFromPage and ResetRender clear these
			// cached results so preparation can run again.
			if( ( rendererResults != null ) && ( rendererResults.PrepareRenderResult != null ) && ( rendererResults.EndRenderResult != null ) && ( !rendererResults.EndRenderResult.Value ) )
			{
				rendererResults.PrepareRenderResult = false;
				return false;
			}

			if( rendererEvents != null )
			{
				e = new ResultRendererEventArgs( environment, true );
				rendererEvents.OnPrepareRenderInvoked( e );
			}

			renderable = renderer.PrepareRender( environment );

			if( rendererResults != null )
			{
				rendererResults.RenderResult = null;
				rendererResults.EndRenderResult = null;
			}

			if( rendererEvents != null )
			{
				e.Result = renderable;
				rendererEvents.OnPrepareRenderCompleted( e );
				renderable = e.Result;
			}

			// The RenderCount check comes after OnPrepareRenderCompleted, so a handler cannot make
			// a renderer with nothing left to render renderable. SetupRender is different: there
			// the check comes before the completed event, and a handler may override it.
			if( ( elementRenderer != null ) && ( elementRenderer.RenderCount == 0 ) )
				renderable = false;

			if( rendererResults != null )
				rendererResults.PrepareRenderResult = renderable;

			return renderable;
		}

		/// <summary>
		/// This method renders fragments of segments until neither the fragments nor the segments are still available for rendering. The presence of a drawing region in the environment dictates the drawing fragment by fragment into an offscreen picture to conserve GDI resources.
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="renderer">The renderer to execute the render action.</param>
		/// <returns>true if the renderer has still something to do to be rendered; otherwise, false</returns>
		/// <remarks>This mechanism is used to render big pictures that cannot be drawn directly onto a device context.</remarks>
		public static bool Render(
			Environment environment,
			IRenderer renderer
			)
		{
			if( renderer == null )
				return false;

			bool result;
			ILayoutable layoutable = renderer as ILayoutable;
			ElementRenderer elementRenderer = renderer as ElementRenderer;
			IRendererEvents rendererEvents = renderer as IRendererEvents;
			IRendererResults rendererResults = renderer as IRendererResults;
			ResultRendererRenderEventArgs renderArgs = null;
			Region oldClip = null;
			Graphics graphics = environment.Graphics;

			if( rendererEvents != null )
			{
				// When the element is drawn inside a border root, the event receives both the
				// element bounds and the enclosing border root bounds. Otherwise it receives the
				// element bounds twice, or InvalidBounds for renderers that are not layoutable.
				if( ( elementRenderer != null ) && ( elementRenderer.BorderRootRenderer != null ) )
					renderArgs = new ResultRendererRenderEventArgs( environment, elementRenderer.Results.Bounds, elementRenderer.BorderRootRenderer.Results.Bounds, false );
				else
				{
					if( layoutable != null )
						renderArgs = new ResultRendererRenderEventArgs( environment, elementRenderer.Results.Bounds, elementRenderer.Results.Bounds, false );
					else
						renderArgs = new ResultRendererRenderEventArgs( environment, Limits.InvalidBounds, Limits.InvalidBounds, false );
				}
			}
		
			if( elementRenderer != null )
			{
				if( graphics != null )
				{
					// The previous clip is saved before clipping to the element bounds and
					// restored after the loop, so sibling renderers keep the caller's clip. This
					// is skipped when the environment has no Graphics.
					oldClip = graphics.Clip;
					Region clip = new Region( ( Rectangle )elementRenderer.Results.Bounds );
					graphics.Clip = clip;
				}
			}

			// The renderer is called again for as long as it reports more fragments. A completed
			// handler can end the loop by setting Result to false.
			do
			{
				if( rendererEvents != null )
					rendererEvents.OnRenderInvoked( renderArgs );

				result = renderer.Render( environment );

				if( rendererEvents != null )
				{
					renderArgs.Result = result;
					rendererEvents.OnRenderCompleted( renderArgs );
					result = renderArgs.Result;
				}

			} while( result );


			if( elementRenderer != null )
			{
				if( graphics != null )
					graphics.Clip = oldClip;
			}

			if( rendererResults != null )
				rendererResults.RenderResult = result;

			return result;
		}

		/// <summary>
		/// This method renders fragments of segments until neither the fragments nor the segments are still available for rendering.
		/// </summary>
		/// <param name="exporter">The exporter.</param>
		/// <param name="environment">The environment.</param>
		/// <param name="renderer">The renderer to execute the Export action.</param>
		/// <returns>true if the renderer has still something to do to be exported; otherwise, false</returns>
		public static bool Export(
			Exporter exporter,
			Environment environment,
			IRenderer renderer
			)
		{
			if( renderer == null )
				return false;

			bool result;
			ILayoutable layoutable = renderer as ILayoutable;
			ElementRenderer elementRenderer = renderer as ElementRenderer;
			IRendererEvents rendererEvents = renderer as IRendererEvents;
			IRendererResults rendererResults = renderer as IRendererResults;
			ResultRendererRenderEventArgs renderArgs = null;

			if( rendererEvents != null )
			{
				if( ( elementRenderer != null ) && ( elementRenderer.BorderRootRenderer != null ) )
					renderArgs = new ResultRendererRenderEventArgs( environment, elementRenderer.Results.Bounds, elementRenderer.BorderRootRenderer.Results.Bounds, false );
				else
				{
					if( layoutable != null )
						renderArgs = new ResultRendererRenderEventArgs( environment, elementRenderer.Results.Bounds, elementRenderer.Results.Bounds, false );
					else
						renderArgs = new ResultRendererRenderEventArgs( environment, Limits.InvalidBounds, Limits.InvalidBounds, false );
				}
			}
		
			// Export pages its fragments with the same repeat-until-false protocol as Render, but
			// it sets no clip because no Graphics is involved.
			do
			{
				if( rendererEvents != null )
					rendererEvents.OnExportInvoked( renderArgs );

				result = renderer.Export( exporter, environment );

				if( rendererEvents != null )
				{
					renderArgs.Result = result;
					rendererEvents.OnExportCompleted( renderArgs );
					result = renderArgs.Result;
				}

			} while( result );


			if( rendererResults != null )
			{
				// The export outcome is also stored as RenderResult. EndRender's master handling
				// checks RenderResult, so an exported master counts as rendered.
				rendererResults.ExportResult = result;
				rendererResults.RenderResult = result;
			}

			return result;
		}

		/// <summary>
		/// This method ends the rendering process associated to a renderer to locate the remaining parts of a renderer not been rendered (also called inconclusive rendering), if any are possible. It must be called in a stack manner in order ends sequentially the processes.
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="renderer">The renderer to execute the ends action.</param>
		/// <returns>false if it was detected that at least one part of a renderer could not be rendered.</returns>
		public static bool EndRender(
			Environment environment,
			IRenderer renderer
			)
		{
			bool inconclusive = false;
			return Engine.EndRender( environment, renderer, ref inconclusive );
		}

		/// <summary>
		/// This method ends the rendering process associated to a renderer to locate the remaining parts of a renderer not been rendered (also called inconclusive rendering), if any are possible. It must be called in a stack manner in order ends sequentially the processes.
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="renderer">The renderer to execute the ends action.</param>
		/// <param name="inconclusive">set to true if it was detected that at least one part of a renderer could not be rendered and that this problem was not resolvable.</param>
		/// <returns>false if it was detected that at least one part of a renderer could not be rendered.</returns>
		public static bool EndRender(
			Environment environment,
			IRenderer renderer,
			ref bool inconclusive
			)
		{
			if( renderer == null )
				return false;

			bool end;
			bool resetRender;
			ElementRenderer elementRenderer = renderer as ElementRenderer;
			IRendererEvents rendererEvents = renderer as IRendererEvents;
			IRendererResults rendererResults = renderer as IRendererResults;
			IRepeatWithRenderer renderWith;
			IRepeatWithRenderer masterRepeatWithRenderer;
			ResultResetRendererEventArgs e = null;

			masterRepeatWithRenderer = null;

			if( rendererResults != null )
			{
				// NOTE1: This clause handles UpdateLayoutStage/RenderStage by keeping results from a previous pass for PrintPreview.
				if( rendererResults.EndRenderResult != null )
				{
					inconclusive = rendererResults.EndRenderResultInconclusive;
					return rendererResults.EndRenderResult.Value;
				}

				// NOTE2: This clause handles the end rendering of spanned hidden renderers because optimized for a full render.
				renderWith = renderer as IRepeatWithRenderer;
				if( renderWith != null )
					masterRepeatWithRenderer = Engine.GetEffectiveMaster( renderWith );
			}

			int renderCount;
			if( elementRenderer != null )
			{
				renderCount = elementRenderer.RenderCount;
				// With nothing left to render, the result is cached as finished-false and
				// conclusive. No events are raised and the count is not decremented.
				if( renderCount == 0 )
				{
					end = false;
					inconclusive = false;

					if( rendererResults != null )
					{
						rendererResults.EndRenderResult = end;
						rendererResults.EndRenderResultInconclusive = inconclusive;
					}

					return end;
				}
			}
			else
				renderCount = -1;

			if( rendererEvents != null )
			{
				e = new ResultResetRendererEventArgs( environment, false, false );
				rendererEvents.OnEndRenderInvoked( e );
			}

			end = renderer.EndRender( environment, ref inconclusive );

			if( rendererResults != null )
				rendererResults.PrepareRenderResult = null;
		
			// The count is decremented after EndRender, so the master logic below sees the
			// remaining count, not the one held during this pass.
			if( elementRenderer != null )
				renderCount = elementRenderer.DecrementRenderCount();

			bool isInSpanningList = environment.SpanningList.Contains( renderer );
			bool isInSpannedList = environment.SpannedList.Contains( renderer );

			resetRender = false;

			if( masterRepeatWithRenderer != null )
			{
				if( ( renderCount < 0 ) || ( renderCount > 0 ) )
				{
					// The assignment stores "not ended" into resetRender, and the master is
					// consulted in that case. It is also consulted when the renderer is spanning
					// but not spanned.
					if( ( resetRender = ( !( end ) ) ) || ( isInSpanningList && !( isInSpannedList ) ) )
					{
						// The clause to check if the renderer was ended correctly.
						if( masterRepeatWithRenderer.EndRenderResult != null )
						{
							// The master RepeatWith renderer already ended, use the last result
							end = masterRepeatWithRenderer.EndRenderResult.Value;
							inconclusive = masterRepeatWithRenderer.EndRenderResultInconclusive;
              // When the master already has a result, this renderer copies it, and it is reset
              // only when the master finished.
              resetRender = end;
						}
						else if( Engine.SearchParent( masterRepeatWithRenderer, environment.ParentList ) )
						{// "In the air"
							// there is probably a RepeatWith master outside the current rendering level, therefore the End method cannot be called.
							inconclusive = true;
						}
						else if( masterRepeatWithRenderer.RenderResult != null )
						{
							// The master is preparing to use its RepeatWith element. End the master renderer to set it in motion.
							end = Engine.EndRender( environment, masterRepeatWithRenderer );
							inconclusive = masterRepeatWithRenderer.EndRenderResultInconclusive;
						}
						else
							end = true;
					}
				}
			}

			// A renderer on the spanning list always has more to draw on the next page, so it is
			// reported unfinished whatever its own EndRender said. This override runs before the
			// completed event, which can still change it.
			if( isInSpanningList )
				end = false;

			if( rendererEvents != null )
			{
				e.Result = end;
				e.ResetRender = resetRender;
				rendererEvents.OnEndRenderCompleted( e );
				end = e.Result;
				resetRender = e.ResetRender;
			}

			// The reset uses the value after the event handlers have run, so a handler can request
			// or cancel a reset.
			if( resetRender )
				Engine.ResetRender( environment, renderer );

			// Each call that ends inconclusive adds the renderer to the list. The list is not
			// checked for an existing entry, so a renderer can appear more than once.
			if( inconclusive )
				environment.InconclusiveRenderers.Add( renderer );

			if( rendererResults != null )
			{
				rendererResults.EndRenderResult = end;
				rendererResults.EndRenderResultInconclusive = inconclusive;
			}

			return end;
		}

		/// <summary>
		/// This method completly stops the rendering process associated to a renderer to clean a rendering process.
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="renderer">The renderer to execute the cleanup action.</param>
		public static void CleanupRender(
			Environment environment,
			IRenderer renderer
			)
		{
			if( renderer == null )
				return;

			ElementRenderer elementRenderer = renderer as ElementRenderer;
			IRendererEvents rendererEvents = renderer as IRendererEvents;
			RendererEventArgs e = null;

			if( rendererEvents != null )
			{
				e = new RendererEventArgs( environment );
				rendererEvents.OnCleanupRenderInvoked( e );
			}

			renderer.CleanupRender( environment );

			if( rendererEvents != null )
				rendererEvents.OnCleanupRenderCompleted( e );
		}

		/// <summary>
		/// This method positions and sizes the boundaries of the renderer accordingly to the constraints of the assigned layouter.
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <param name="layoutable">The layoutable result or renderer.</param>
		/// <param name="physicalBounds">The initial bounds of the layoutable area.</param>
		/// <returns>true, if succesful</returns>
		public static bool Layout(
			Environment environment,
			ILayoutable layoutable,
			RectangleD physicalBounds
			)
		{
			bool fit;
			Layouter layouter = layoutable.Area.Layouter;
			AreaResults results = layoutable.Results;
			SizeD minSize;

			// Min/max sizes are computed first. Aspect limits are then computed only when an
			// aspect axis is set, and the final layout step runs only when nothing failed, the job
			// was not cancelled, and the render is not being simulated.
			fit = layouter.AskMinMax( environment, layoutable, physicalBounds.Size, out minSize );

			if( ( !environment.Cancel ) && ( fit ) )
			{
				if( results.AspectAxis != Axis.None )
				{
					// The ResolvingAspects flag is visible to the size-limit handlers during this
					// call. SolveInadequateSizeLimits reads it to avoid treating fixed constraints
					// as grounds to propagate.
					environment.ResolvingAspects = true;
					fit = layouter.AskAspectSizeLimits( environment, layoutable, physicalBounds.Size, out minSize );
					environment.ResolvingAspects = false;
				}

				if( ( ( !environment.SimulatingRender ) && ( !environment.Cancel ) ) && ( fit ) )
				{
					// On an infinite page, a bound at or above this threshold is treated as
					// unbounded and replaced by the layoutable's default size on that axis. This
					// keeps the layouter from receiving a near-infinite extent.
					if( environment.IsCurrentPageInfinite() )
					{
						double infiniteSize = 1610612735.25;
						if( physicalBounds.Width >= infiniteSize )
							physicalBounds.Width = results.SizeLimits.DefaultSize.Width;
						if( physicalBounds.Height >= infiniteSize )
							physicalBounds.Height = results.SizeLimits.DefaultSize.Height;
					}

					fit = layouter.Layout( environment, layoutable, physicalBounds );
				}
			}

			return fit;
		}

		/// <summary>
		/// This method seeks the effective master of a RepeatWith renderer.
		/// </summary>
		/// <param name="repeatWithRenderer">The initial RepeatWith renderer.</param>
		/// <returns>The effective renderer mastering the RepeatWith renderer passed as parameter.</returns>
		/// <remarks>This method is useful when the initial master is already repeatWith by another.</remarks>
		public static IRepeatWithRenderer GetEffectiveMaster(
			IRepeatWithRenderer repeatWithRenderer
			)
		{
			// This follows the RepeatWith chain to its last link and returns the outermost master,
			// or null when the renderer repeats with nothing. The chain must not loop back on
			// itself, or this never ends.
			if( ( repeatWithRenderer != null ) && ( repeatWithRenderer.RepeatWith != null ) )
			{
				do
				{
					repeatWithRenderer = repeatWithRenderer.RepeatWith;
				} while( repeatWithRenderer.RepeatWith != null );
			}
			else
				repeatWithRenderer = null;

			return repeatWithRenderer;
		}

		/// <summary>
		/// This method searches a reference in the parent list.
		/// </summary>
		/// <param name="targetParent">The renderer element to find.</param>
		/// <param name="parentList">The parent list to search.</param>
		/// <returns>true if the renderer was found.</returns>
		public static bool SearchParent(
			IRenderer targetParent,
			RendererCollection parentList
			)
		{
			int i = 0;
			int parentListCount = parentList.Count;
			while( ( i < parentListCount ) && ( parentList[ i ] != targetParent ) )
				i++;

			return i < parentListCount;
		}

		/// <summary>
		/// This method searches a reference in the parent list.
		/// </summary>
		/// <param name="targetParent">The layoutable element to find.</param>
		/// <param name="parentList">The parent list to search.</param>
		/// <param name="parentListIndex">Return the index of where the reference was found at.</param>
		/// <returns>true if the layoutable was found.</returns>
		public static bool SearchParent(
			ILayoutable targetParent,
			LayoutableCollection parentList,
			ref int parentListIndex
			)
		{
			// The search starts at the index passed in. parentListIndex is changed only when a
			// match is found, so on failure the caller keeps its starting index.
			int i = parentListIndex;
			int parentListCount = parentList.Count;
			while( ( i < parentListCount ) && ( parentList[ i ] != targetParent ) )
				i++;

			bool result = i < parentListCount;
			if( i < parentListCount )
				parentListIndex = i;

			return result;
		}

		/// <summary>
		/// This method searches a type in the parent list.
		/// </summary>
		/// <param name="targetParent">The type to find. Subclasses are included in the search result.</param>
		/// <param name="parentList">The parent list to search.</param>
		/// <returns>true if a type was found.</returns>
		public static bool SearchParent(
			Type targetParent,
			LayoutableCollection parentList
			)
		{
			int i = 0;
			int parentListCount = parentList.Count;
			while( i < parentListCount )
			{
				Type parentType = parentList[ i ].GetType();
				// Subclasses match as well, so searching for a base type finds any derived
				// renderer.
				if( ( parentType == targetParent ) || ( parentType.IsSubclassOf( targetParent ) ) )
					break;

				i++;
			}

			return i < parentListCount;
		}

		/// <summary>
		/// This method searches a reference in a spcified tree. It browses the tree occording to its logical structure.
		/// </summary>
		/// <param name="child">The layoutable element to find.</param>
		/// <param name="root">The top of the tree.</param>
		/// <returns>true if the layoutable was found.</returns>
		public static bool FindChild(
			ILayoutable child,
			ILayoutable root
			)
		{
			int level = 0;
			int position = 0;
			return Engine.FindChild( child, root, null, ref level,  ref position, null );
		}

		/// <summary>
		/// This method searches a reference in a spcified tree. It browses the tree occording to its logical structure.
		/// </summary>
		/// <param name="child">The layoutable element to find.</param>
		/// <param name="root">The top of the tree.</param>
		/// <param name="level">The indentation level found, if successful.</param>
		/// <param name="position">The position in the subbranch, if successful.</param>
		/// <returns>true if the layoutable was found.</returns>
		public static bool FindChild(
			ILayoutable child,
			ILayoutable root,
			ref int level,
			ref int position
			)
		{
			return Engine.FindChild( child, root, null, ref level,  ref position, null );
		}

		/// <summary>
		/// The delegate used by the FindChild method.
		/// </summary>
		/// <param name="found">set to true to stop searching the layoutable.</param>
		/// <param name="current">the element checked by the FindChild.</param>
		/// <param name="child">The layoutable being searched.</param>
		/// <param name="level">The indentation level at the current position.</param>
		/// <param name="position">The position in the subbranch.</param>
		/// <param name="context">The user data passed to the FindChild method.</param>
		public delegate void FindChildDelegate( 
			ref bool found, 
			ILayoutable current, 
			ILayoutable child,
			int level,
			int position, 
			Object context 
			);
        
		/// <summary>
		/// This method searches a reference in a spcified tree. It browses the tree occording to its logical structure.
		/// </summary>
		/// <param name="child">The layoutable element to find.</param>
		/// <param name="root">The top of the tree.</param>
		/// <param name="adelegate">A delegate to notify</param>
		/// <param name="level">The indentation level found.</param>
		/// <param name="position">The position in the subbranch.</param>
		/// <param name="context">The user data passed to the delegate.</param>
		/// <returns>true if the layoutable was found.</returns>
		public static bool FindChild(
			ILayoutable child,
			ILayoutable root,
			FindChildDelegate adelegate,
			ref int level,
			ref int position,
			Object context
			)
		{
			bool found = false;

			// A null child or root counts as not found, but the delegate is still told, with found
			// set to false.
			if( ( child == null ) || ( root == null ) )
			{
				found = false;

				if( adelegate != null )
					adelegate( ref found, root, child, level, position, context );

				return found;
			}

			if( child == root )
			{
				found = true;
			}

			// The delegate is called for every visited node before its children and can set found
			// to stop the search at that node.
			if( adelegate != null )
				adelegate( ref found, root, child, level, position, context );

			if( found )
				return found;

			GroupAreaResults groupAreaResults = root.Results as GroupAreaResults;
			if( groupAreaResults != null )
			{
				IList layoutables = groupAreaResults.Layoutables;
				if( layoutables != null )
				{
					// The level goes up on entering a group's children and back down if nothing
					// was found there. On success, it is the depth of the match below the root,
					// and position is its index among its parent's Layoutables.
					level++;
					int i = 0;
					foreach( ILayoutable layoutable in layoutables )
					{
						if( Engine.FindChild( child, layoutable, adelegate, ref level, ref i, context ) )
						{
							position = i;
							found = true;
							break;
						}

						i++;
					}

					if( !found )
						level--;
				}
			}

			return found;
		}

		/// <summary>
		/// This method searches the primary axis in the tree structure.
		/// </summary>
		/// <remarks>
		/// The layoutable's secondary axis is ignored when the method considers the current layoutable as consuming its neededSpace entirely. This information is important because this information is used to determine if a page is liable to have an incomplete renderer and the fact that one of the border is not entirely consumed do not have to tell the engine that there is an incomplete renderer.
		/// </remarks>
		/// <param name="layoutable">The layoutable renderer to start the search with.</param>
		/// <param name="parentList">The parent list to search.</param>
		/// <returns>the primary axis found.</returns>
		public static Axis FindPrimaryAxis(
			ILayoutable layoutable,
			LayoutableCollection parentList
			)
		{
			int primaryAxisIndex;
			return Engine.FindPrimaryAxis( layoutable, parentList, out primaryAxisIndex );
		}

		/// <summary>
		/// This method searches the primary axis in the tree structure.
		/// </summary>
		/// <remarks>
		/// The layoutable's secondary axis is ignored when the method considers the current layoutable as consuming its neededSpace entirely. This information is important because this information is used to determine if a page is liable to have an incomplete renderer and the fact that one of the border is not entirely consumed do not have to tell the engine that there is an incomplete renderer.
		/// </remarks>
		/// <param name="layoutable">The layoutable renderer to start the search with.</param>
		/// <param name="parentList">The parent list to search.</param>
		/// <param name="primaryAxisIndex">The index where the primary axis was found in the list argument.</param>
		/// <returns>the primary axis found.</returns>
		public static Axis FindPrimaryAxis(
			ILayoutable layoutable,
			LayoutableCollection parentList,
			out int primaryAxisIndex
			)
		{
			Axis primaryAxis;

			ILayoutable result = null;
			int index = -1;
			ILayoutable subResult = null;
			int subIndex = -1;
			int listCount = parentList.Count;
			if( listCount > 0 )
			{
				// Index 0 is the nearest parent. The scan keeps the last single-axis candidate it
				// meets, which is the outermost one, and stops below any PageBordersRenderer. The
				// index it returns belongs to that candidate.
				for( index = 0; index < listCount; index++ )
				{
					subResult = parentList[ index ];

					// NOTE: This IF prevents a bug WRT to PageBordersRenderer.ToAxis()
					if( subResult is PageBordersRenderer )
					{
						subResult = result;
						index = subIndex;
						break;
					}

					if( Engine.IsPrimaryAxisCandidate( subResult, out primaryAxis ) )
					{
						result = subResult;
						subIndex = index;
					}
				}

				// The loop ran to the end of the list without meeting a page border, so the last
				// candidate is used, just as when the loop stops at a page border.
				if( index >= listCount )
				{
					subResult = result;
					index = subIndex;
				}
			}

			// If no parent has a single axis, the layoutable's own layouter decides, and the index
			// is -1 to show that no list entry was used.
			if( subResult == null )
			{
				subResult = layoutable;
				index = -1;
			}

			primaryAxisIndex = index;

			Engine.IsPrimaryAxisCandidate( subResult, out primaryAxis );

			return primaryAxis;
		}

		/// <summary>
		/// This method analyses the <see cref="Layouter"/> state of a layoutable to determine if it is one or more of its axes is selected. 
		/// </summary>
		/// <param name="layoutable">The candidate to analyse.</param>
		/// <param name="axis">Returns the active axes of the candidate, if any.</param>
		/// <returns>false, is there are no active axis in the candidate.</returns>
		/// <remarks>The candidate <paramref name="layoutable"/> may become another layoutable.</remarks>
		private static bool IsPrimaryAxisCandidate(
			ILayoutable layoutable,
			out Axis axis
			)   
		{
			// A border root is judged by its main element when that element lays out along one
			// axis only. Otherwise the border root's own layouter is used.
			BorderRootRenderer borderRootRenderer = layoutable as BorderRootRenderer;
			if( borderRootRenderer != null )
			{
				ILayoutableRenderer subResult = borderRootRenderer.MainElementRenderer;
				axis = subResult.Area.Layouter.ToAxis();
				if( ( axis != Axis.None ) && ( axis != Axis.Both ) )
					layoutable = subResult;
			}

			Layouter layouter = layoutable.Area.Layouter;
			axis = layouter.ToAxis();

			// Only a layouter along exactly one axis qualifies. None and Both do not.
			return ( axis != Axis.None ) && ( axis != Axis.Both );
		}

		/// <summary>
		/// This method checks if it is currently the first element rendered on the page.
		/// </summary>
		/// <param name="source">The renderer checks</param>
		/// <param name="neededSpace">the needed space for the source</param>
		/// <param name="parentList">parentList is the list of the renderers currently being layout except for RepeatWithRenderer.</param>
		/// <returns>true if it is the first element rendered on the page.</returns>
		public static bool IsFirstEffectiveElementOnPage(
			ILayoutable source,
			SizeD neededSpace,
			LayoutableCollection parentList
			)
		{
			bool result;

			int parentListCount = parentList.Count;
			// With no parents, the layoutable counts as first on the page.
			result = ( parentListCount == 0 );
			if( !( result ) )
			{
				Axis neededSpaceAxes;
				ILayoutable layoutable;
				GroupArea groupArea;
				GroupAreaResults groupAreaResults;
				IList layoutables;

				// This value is not used afterwards.
				neededSpaceAxes = Engine.ToAxis( neededSpace );
				result = true;
				int parentIndex = 0;
				// Each step checks that source leads its parent group, then moves up so that the
				// parent becomes the source for the next level. Every group on the parent list
				// must have a non-empty Layoutables list, because entry 0 is read.
				for( ; parentIndex < parentListCount; parentIndex++ )
				{
					layoutable = parentList[ parentIndex ];
					groupAreaResults = layoutable.Results as GroupAreaResults;
					if( groupAreaResults != null )
					{
						layoutables = groupAreaResults.Layoutables;

						groupArea = layoutable.Area as GroupArea;
						if( groupArea != null )
						{
							// A group's header counts as first. A footer counts as first only when
							// there is no header, or the header is not laid out on this page,
							// because a repeated footer can follow a repeated header.
							if( 
								( ( ILayoutable )layoutables[ 0 ] != source )
								&& ( groupArea.Header != source )
								// NOTE: The footer can also be repeated and in this case, the footer has not to be the first.
								&& ( ( groupArea.Footer != source ) || ( groupArea.Header == null ) || ( !( layoutables.Contains( groupArea.Header ) ) ) )
								&& ( !( Engine.IsFirstEffectiveElementOnPage( groupArea, groupAreaResults, layoutables, source, parentList, parentIndex ) ) )
								)
							{
								result = false;
								break;
							}
						}
						else
						{
							if( ( ILayoutable )layoutables[ 0 ] != source )
							{
								result = false;
								break;
							}
						}
					}

					source = layoutable;
				}

				if( parentIndex >= parentListCount )
					result = true;
			}

			return result;
		}

		/// <summary>
		/// Finds if it is the fqrst element on a page.
		/// </summary>
		/// <param name="groupArea">The group area to check</param>
		/// <param name="groupAreaResults">The group area results</param>
		/// <param name="layoutables">The layoutables to check for.</param>
		/// <param name="source">The original source</param>
		/// <param name="parentList">the parent list, @see IsFirstEffectiveElementOnPage.</param>
		/// <param name="parentListIndex">The parent list index, @see IsFirstEffectiveElementOnPage.</param>
		/// <returns>true if it is the first effective element on the page.</returns>
		private static bool IsFirstEffectiveElementOnPage(
			GroupArea groupArea,
			GroupAreaResults groupAreaResults,
			IList layoutables,
			ILayoutable source,
			LayoutableCollection parentList,
			int parentListIndex
			)
		{
			bool result;

			GroupLayouter.LayoutableEnumerator enumerator = new GroupLayouter.LayoutableEnumerator( groupArea, groupAreaResults );
			enumerator.Reset();

			result = true;

			// Only items before source are checked. The supplied header and footer are ignored,
			// and so is a RepeatWith item whose master is further up the parent list, since it is
			// a repeat and not new content. Any other earlier item means source is not first.
			while( enumerator.MoveNext() )
			{
				ILayoutable probe = ( ILayoutable )enumerator.Current;
				if( probe == source )
					break;

				if( ( probe != enumerator.SuppliedHeader ) && ( probe != enumerator.SuppliedFooter ) )
				{
					IRepeatWithRenderer probeRenderer = probe as IRepeatWithRenderer;
					if( probeRenderer != null )
					{
						IRepeatWithRenderer masterRepeatWithRenderer = Engine.GetEffectiveMaster( probeRenderer );
						IRenderer probeRendererAsRenderer = masterRepeatWithRenderer;

						if( ( masterRepeatWithRenderer != null ) && ( probeRendererAsRenderer is ElementRenderer ) )
						{
							// The search starts at parentListIndex and moves it forward, so later
							// probes look only at ancestors above ones already matched.
							if( Engine.SearchParent( ( ILayoutable )probeRendererAsRenderer, parentList, ref parentListIndex ) )
								continue;
						}
					}

					result = false;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// This method checks if a layoutable is the first item of the first layout in its parent.
		/// </summary>
		private static bool IsFirstItemInLayoutableList(
			ILayoutable layoutable,
			ILayoutable groupLayoutable
			)
		{
			bool result;

			GroupArea groupArea = groupLayoutable.Area as GroupArea;
			GroupAreaResults groupAreaResults = groupLayoutable.Results as GroupAreaResults;

			result = true;
			if( ( groupArea != null ) && ( groupAreaResults != null ) )
			{
				GroupLayouter.LayoutableEnumerator enumerator = new GroupLayouter.LayoutableEnumerator( groupArea, groupAreaResults );
				ILayoutable firstLayoutable = null;

				enumerator.Reset();
				while( enumerator.MoveNext() )
				{
					ILayoutable subLayoutable = ( ILayoutable )enumerator.Current;

					// If layoutable is the very first enumerated item, it is first at once.
					// Otherwise any earlier non-footer item that is not an empty group makes it
					// not first.
					if( firstLayoutable == null )
					{
						firstLayoutable = subLayoutable;
						if( layoutable == firstLayoutable )
						{
							result = true;
							break;
						}
					}

					if( subLayoutable != groupArea.Footer )
					{
						// An empty nested group takes up no place and does not stop layoutable
						// from counting as first. A non-group item or a non-empty group does.
						groupArea = subLayoutable.Area as GroupArea;
						groupAreaResults = subLayoutable.Results as GroupAreaResults;
						if( ( groupArea != null ) && ( groupAreaResults != null ) )
						{
							GroupLayouter.LayoutableEnumerator subEnumerator = new GroupLayouter.LayoutableEnumerator( groupArea, groupAreaResults );

							subEnumerator.Reset();
							if( subEnumerator.MoveNext() )
							{
								result = false;
								break;
							}
						}
						else
						{
							result = false;
							break;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// This method handles SizeLimitsPosted events.
		/// </summary>
		/// <param name="layoutable">The emitter of the event.</param>
		/// <param name="sender">The emitter's evaluated results.</param>
		/// <param name="eventArgs">The event arguments.</param>
		public static void OnInadequateSizeLimitsPosted(
			ILayoutable layoutable,
			AreaResults sender,
			SizeLimitsPostedEventArgs eventArgs
			)
		{
			Axis axis = Engine.SolveInadequateSizeLimits( layoutable, sender, eventArgs );
			if( axis != Axis.None )
			{
				// Limits are forced to fit only on axes that are both solvable and actually short.
				// For example, solvable Both with needed Vertical forces the fit vertically only.
				axis &= eventArgs.NeededSpaceAxes;
				if( axis != Axis.None )
				{
					SizeLimits constraints = sender.Constraints;
					SizeLimits sizeLimits = eventArgs.SizeLimits;
					sizeLimits.ForceFit( constraints, axis );
					eventArgs.Fit = sizeLimits.DoesFit( constraints, out eventArgs.NeededSpace );
				}
			}
		}

		/// <summary>
		/// This method implements a heuristics to extend at the last time the physical space of a renderer. 
		/// </summary>
		/// <param name="layoutable">The emitter of the event <paramref name="sender"/>.</param>
		/// <param name="sender">The emitter of the event.</param>
		/// <param name="eventArgs">The event arguments.</param>
		private static Axis SolveInadequateSizeLimits( 
			ILayoutable layoutable,
			AreaResults sender,
			SizeLimitsPostedEventArgs eventArgs
			)
		{
			SizeD neededSpace = eventArgs.NeededSpace;
			Axis neededSpaceAxes = eventArgs.NeededSpaceAxes;
			SizeLimits sizeLimits = eventArgs.SizeLimits;
			LayoutableCollection parentList = eventArgs.ParentList;
			SizeLimits constraints = layoutable.Results.Constraints;
			Environment environment = ( Environment )eventArgs.Context;
			// The axes that are not short are propagated at first. For example, needed Vertical
			// starts from Horizontal.
			Axis propagatedNeededSpace = Engine.InvertAxis( neededSpaceAxes );

			int parentListCount = parentList.Count;
			// At the top of the tree, where the parent list is empty, no parent can absorb the
			// shortfall, so the short axes are propagated too.
			if( ( propagatedNeededSpace != Axis.Both ) && ( parentListCount == 0 ) )
				propagatedNeededSpace |= neededSpaceAxes;
			
			// A minimum larger than the page margin bounds can never fit on any page, so that axis
			// is propagated.
			if( ( ( propagatedNeededSpace & Axis.Horizontal ) == 0 ) && ( sizeLimits.MinSize.Width > environment.MarginBounds.Width ) )
				propagatedNeededSpace |= Axis.Horizontal;
			
			if( ( ( propagatedNeededSpace & Axis.Vertical ) == 0 ) && ( sizeLimits.MinSize.Height > environment.MarginBounds.Height ) )
				propagatedNeededSpace |= Axis.Vertical;

			// Only the nearest parent is examined, and only when it interprets size limits as a
			// box or as constraints.
			if( ( propagatedNeededSpace != Axis.Both ) && ( parentListCount > 0 ) )
			{
				ILayoutable previous = eventArgs.ParentList[ 0 ];

				GroupArea previousGroupArea = previous.Area as GroupArea;
				if( ( previousGroupArea != null ) && ( ( previousGroupArea.IsSizeLimitsInterpretation( SizeLimitsInterpretation.Box ) ) || ( previousGroupArea.IsSizeLimitsInterpretation( SizeLimitsInterpretation.Constraints ) ) ) )
				{
					bool resolvingAspects = environment.ResolvingAspects;
					SizeLimits previousSizeLimits = previous.Results.SizeLimits;
					Axis previousAxis = Engine.ToAxis( previous );

					if( ( propagatedNeededSpace & Axis.Horizontal ) == 0 )
					{
						// Fixed constraints are not grounds to propagate while aspects are being
						// resolved, because the aspect pass changes sizes on purpose.
						if( ( !( resolvingAspects ) ) && ( constraints.IsWidthFixed() ) )
							propagatedNeededSpace |= Axis.Horizontal;

						if( previousSizeLimits.IsWidthFixed() )
						{
							if( constraints.MaxSize.Width >= previousSizeLimits.MaxSize.Width )
								propagatedNeededSpace |= Axis.Horizontal;
						}
						else if( ( previousAxis == Axis.Vertical ) && ( constraints.MaxSize.Width >= previousSizeLimits.MaxSize.Width ) && ( sizeLimits.MinSize.Width > previousSizeLimits.MaxSize.Width ) )
							propagatedNeededSpace |= Axis.Horizontal;
					}

					if( ( propagatedNeededSpace & Axis.Vertical ) == 0 )
					{
						if( ( !( resolvingAspects ) ) && ( constraints.IsHeightFixed() ) )
							propagatedNeededSpace |= Axis.Vertical;

						if( previousSizeLimits.IsHeightFixed() )
						{
							if( constraints.MaxSize.Height >= previousSizeLimits.MaxSize.Height )
								propagatedNeededSpace |= Axis.Vertical;
						}
						else if( ( previousAxis == Axis.Horizontal ) && ( constraints.MaxSize.Height >= previousSizeLimits.MaxSize.Height ) && ( sizeLimits.MinSize.Height > previousSizeLimits.MaxSize.Height ) )
							propagatedNeededSpace |= Axis.Vertical;
					}
				}
			}

			// The first element on a page gains nothing by moving to the next page, so it takes
			// exactly the short axes.
			if(
				( propagatedNeededSpace != Axis.Both )
				&& ( Engine.IsFirstEffectiveElementOnPage( layoutable, neededSpace, parentList ) )
				)
				propagatedNeededSpace = neededSpaceAxes;

			return propagatedNeededSpace;
		}

		/// <summary>
		/// This method handles ChildrenSizeLimitsPosted block events.
		/// </summary>
		/// <param name="layoutable">The emitter of the event <paramref name="sender"/>.</param>
		/// <param name="sender">The emitter of the event.</param>
		/// <param name="eventArgs">The event arguments.</param>
		public static void OnPartialChildrenSizeLimitsPosted( 
			ILayoutable layoutable,
			GroupAreaResults sender,
			ChildrenSizeLimitsPostedEventArgs eventArgs
			)
		{
			// Intermediate group renderers and 2D layouters are never made to span.
			if( 
				( layoutable is ElementContainerRenderer.IntermediateGroupRenderer ) ||
				( layoutable.Area.Layouter is I2DLayouter ) 
				)
				return;

			// NOTE: I have to ignore IntermediateGroupRenderer because it never spans and fits always.
			if( Engine.SearchParent( typeof( ElementContainerRenderer.IntermediateGroupRenderer ), eventArgs.ParentList ) )
			{
				if( eventArgs.CutOffPoint != null )
					eventArgs.CutOffPoint.Results.ResetSizeLimitsFailureCount();
				eventArgs.CutOffPoint = null;
				layoutable.Results.Fit = false;
				return;
			}

			Axis primaryAxis;
			int primaryAxisListIndex;
			Axis effectiveNeededSpaceAxes = eventArgs.NeededSpaceAxes;
			if( effectiveNeededSpaceAxes == Axis.None )
				return;

			IRepeatWithRenderer repeatWithRenderer = layoutable as IRepeatWithRenderer;
			if( repeatWithRenderer == null )
				return;

			LayoutableCollection parentList = eventArgs.ParentList;
			primaryAxis = Engine.FindPrimaryAxis( repeatWithRenderer, parentList, out primaryAxisListIndex );
			
			// Spanning is considered only when the shortage lies across the primary axis. A
			// shortage along it is handled by normal page breaking.
			if( ( effectiveNeededSpaceAxes & primaryAxis ) == 0 )
			{
				int index;

				Axis spanningDirection = repeatWithRenderer.Area.Layouter.ToAxis();
				for( index = 0; index <= primaryAxisListIndex; index++ )
				{
					ILayoutable subSource = parentList[ index ];
					if( subSource.Area.Layouter.ToAxis() == Axis.None )
						continue;
				}

				if( ( index > primaryAxisListIndex ) || ( primaryAxisListIndex < 0 ) )
				{
					ILayoutableRenderer target;

					Environment environment = ( Environment )eventArgs.Context;
					target = Engine.ComputeEffectiveSpanningTarget( repeatWithRenderer, spanningDirection, eventArgs.ParentList, environment );
					
					// AddUnique returns a negative value when the pair is already registered. The
					// spanning direction is widened only for a new entry.
					bool result = ( environment.SpanningList.AddUnique( target, repeatWithRenderer ) >= 0 );

					// The failure count is reset so that the renderer is not treated as failing
					// again once it spans.
					repeatWithRenderer.Results.ResetSizeLimitsFailureCount();

					if( result )
						environment.SpanningDirection |= effectiveNeededSpaceAxes;

					// Setting the needed space to zero on the spanned axes tells the parent that
					// the shortage is resolved. With keep-together turned off, the content can
					// then continue on the next page.
					if( ( effectiveNeededSpaceAxes & Axis.Horizontal ) != 0 )
						eventArgs.NeededSpace.Width = 0.0;

					if( ( effectiveNeededSpaceAxes & Axis.Vertical ) != 0 )
						eventArgs.NeededSpace.Height = 0.0;

					sender.KeepTogether = false;
				}
			}
		}

		/// <summary>
		/// This method computes the cause of an inadequate SizeLimits event.
		/// </summary>
		/// <param name="layoutable">The emitter of the event <paramref name="sender"/>.</param>
		/// <param name="sender">The emitter of the event.</param>
		/// <param name="eventArgs">The event arguments.</param>
		/// <returns>The cause or causes, bit coded.</returns>
		public static InadequateSizeLimitsCauses ComputeInadequateSizeLimitsCause(
			ILayoutable layoutable,
			AreaResults sender,
			SizeLimitsPostedEventArgs eventArgs
			)
		{
			InadequateSizeLimitsCauses potentialLimitingFactors;

			LayoutableCollection parentList = eventArgs.ParentList;
			SizeD neededSpace = eventArgs.NeededSpace;
			SizeLimits sizeLimits = eventArgs.SizeLimits;
			SizeLimits constraints = sender.Constraints;
			
			potentialLimitingFactors = Engine.InadequateSizeLimitsCauses.None;

			SizeLimits parentSizeLimits;
			// Without a parent, infinite limits are used, so only the renderer's own constraints
			// can be given as a cause.
			if( parentList.Count > 0 )
				parentSizeLimits = parentList[ 0 ].Results.SizeLimits;
			else
				parentSizeLimits = ( SizeLimits )Limits.InfiniteSizeLimits;

			if( neededSpace.Width > 0 )
			{
				if( sizeLimits.MinSize.Width > parentSizeLimits.MaxSize.Width )
					potentialLimitingFactors |= InadequateSizeLimitsCauses.ParentHorizontalConstraints;

				if( sizeLimits.MinSize.Width > constraints.MaxSize.Width )
					potentialLimitingFactors |= Engine.InadequateSizeLimitsCauses.HorizontalConstraints;
			}

			if( neededSpace.Height > 0 )
			{
				if( sizeLimits.MinSize.Height > parentSizeLimits.MaxSize.Height )
					potentialLimitingFactors |= InadequateSizeLimitsCauses.ParentVerticalConstraints;

				if( sizeLimits.MinSize.Height > constraints.MaxSize.Height )
					potentialLimitingFactors |= InadequateSizeLimitsCauses.VerticalConstraints;
			}

			return potentialLimitingFactors;
		}

		/// <summary>
		/// This method computes the effective spanning target.
		/// </summary>
		/// <param name="renderer">The repeat with renderer being spanned.</param>
		/// <param name="direction">The direction being spanned.</param>
		/// <param name="parentList">The parent list of the renderer under rendering.</param>
		/// <param name="environment">The current enveironment.</param>
		/// <returns>The spanning target.</returns>
		private static ILayoutableRenderer ComputeEffectiveSpanningTarget(
			IRepeatWithRenderer renderer,
			Axis direction,
			LayoutableCollection parentList,
			Environment environment
			)
		{
			ILayoutable parent;
			int parentListCount = parentList.Count;
			int parentIndex;

			// A hidden, layered, non-keep-together group wraps the spanning renderer. It carries
			// the content that continues on the next page.
			SpanGroupRenderer spanGroupRenderer = new SpanGroupRenderer( ( ILayoutableRenderer )renderer );
			spanGroupRenderer.GroupArea.Visible = false;
			spanGroupRenderer.GroupArea.KeepTogether = false;
			spanGroupRenderer.GroupArea.KeepUnderAutoLayoutControl = true;
			spanGroupRenderer.GroupArea.Layouter = Layouters.LayeredLayouter;
			spanGroupRenderer.AddReadyMadeUpToPrepareRenderStage( environment, renderer );
			
			IList borders = new ArrayList();

			IRepeatWithRenderer lastBorderRootRenderer = spanGroupRenderer;
			SpanningBorderRendererGroup lastBorderRenderer = null;

			// The walk goes outward through border groups up to the page borders. Each new border
			// group wraps the one found before it, so at the end only the outermost wrapper stays
			// on the spanning root list.
			for( parentIndex = 0; parentIndex < parentListCount; parentIndex++ )
			{
				parent = parentList[ parentIndex ];

				if( parent is PageBordersRenderer )
					break;

				BorderGroupRenderer borderGroupRenderer = parent as BorderGroupRenderer;

				if( borderGroupRenderer != null )
				{
					IBorderMainRenderer borderMainRenderer = ( IBorderMainRenderer )borderGroupRenderer.MainElementRenderer;
					BorderRootRenderer borderRootRenderer = borderMainRenderer.BorderRootRenderer;
					IList borderElementRenderers = borderMainRenderer.BorderElementRenderers;

					SpanningBorderRendererGroup borderRenderer = Engine.ComputeEffectiveSpanningTargetProcessBorderGroup( 
						borderRootRenderer, borderElementRenderers, lastBorderRootRenderer, direction, borders, environment );

					if( borderRenderer != null )
					{
						if( lastBorderRenderer != null )
						{
							// Inner wrappers are taken off the root list and recorded as removed,
							// so a later span does not add them back as roots.
							environment.SpanningRootList.Remove( lastBorderRenderer.BorderRootRenderer );
							if( !( environment.RemovedSpanningRootRenderers.Contains( lastBorderRenderer.BorderRootRenderer ) ) )
								environment.RemovedSpanningRootRenderers.Add( lastBorderRenderer.BorderRootRenderer );
						}

						lastBorderRootRenderer = borderRenderer.BorderRootRenderer;
						lastBorderRenderer = borderRenderer;
					}

					// This skips ahead to the border root's own entry on the parent list, so that
					// the parents between the group and its root are not processed again.
					Engine.SearchParent( borderRootRenderer, parentList, ref parentIndex );
				}
			}

			// With no spanning border, the span group itself is the root. Otherwise the outermost
			// border wrapper becomes the root, unless it is already listed or has been removed.
			if( lastBorderRenderer == null )
				environment.SpanningRootList.Add( spanGroupRenderer );
			else 
			{
				if( 
					!( environment.SpanningRootList.Contains( lastBorderRenderer.BorderRootRenderer ) ) 
					&&
					!( environment.RemovedSpanningRootRenderers.Contains( lastBorderRenderer.BorderRootRenderer ) )
					)
					environment.SpanningRootList.Add( lastBorderRenderer.BorderRootRenderer );
			}

			return spanGroupRenderer;
		}

		/// <summary>
		/// This method reuses existing bodies for the same borders.
		/// </summary>
		/// <param name="borderRootRenderer">the current border root renderer</param>
		/// <param name="borderElementRenderers">the list of ElementRenderer</param>
		/// <param name="previousBorderRootRenderer">the previous border root renderer</param>
		/// <param name="direction">the direction</param>
		/// <param name="borders">the list of border to reoptimize</param>
		/// <param name="environment">the current environment</param>
		/// <returns>a SpanningBorderRendererGroup instance.</returns>
		private static SpanningBorderRendererGroup ComputeEffectiveSpanningTargetProcessBorderGroup(
			ILayoutableRenderer borderRootRenderer,
			IList borderElementRenderers,
			IRepeatWithRenderer previousBorderRootRenderer,
			Axis direction,
			IList borders,
			Environment environment
			)
		{
			SpanningBorderRendererGroup existingBorderRenderer = null;

			// There is one wrapper group for each original border root. A later span of the same
			// border reuses it and adds the new content to its main renderers.
			foreach( SpanningBorderRendererGroup spanningBorderRendererGroup in environment.SpanningBorderRendererGroups )
			{
				if( spanningBorderRendererGroup.OriginalBorderRootRenderer == borderRootRenderer )
				{
					existingBorderRenderer = spanningBorderRendererGroup;
					break;
				}
			}

			if( existingBorderRenderer == null )
			{
				borders.Clear();

				Engine.ComputeEffectiveSpanningTargetRebuildBorderList( borderElementRenderers, direction, borders );

				// Null is returned when none of the borders spans with the tree branch, and the
				// caller then keeps its current wrapper.
				if( borders.Count > 0 )
				{
					existingBorderRenderer = new SpanningBorderRendererGroup();
					existingBorderRenderer.OriginalBorderRootRenderer = borderRootRenderer;
					existingBorderRenderer.MainRenderers = new RendererWrapper();
					existingBorderRenderer.MainRenderers.GroupArea.Spacing = 0;
					existingBorderRenderer.MainRenderers.AddReadyMadeUpToPrepareRenderStage( environment, previousBorderRootRenderer );

					existingBorderRenderer.BorderRootRenderer = Engine.BorderRecompiler.CompileBorders( borders, existingBorderRenderer.MainRenderers, environment );
					// New wrapper groups are inserted at the front, so the most recently built one
					// is found first.
					environment.SpanningBorderRendererGroups.Insert( 0, existingBorderRenderer );
				}
			}
			else if( previousBorderRootRenderer != null && !existingBorderRenderer.MainRenderers.Renderers.Contains( previousBorderRootRenderer ) )
				existingBorderRenderer.MainRenderers.AddReadyMadeUpToPrepareRenderStage( environment, previousBorderRootRenderer );

			return existingBorderRenderer;
		}

		/// <summary>
		/// One recompiler is shared by every engine call.
		/// </summary>
		protected static BorderRecompiler BorderRecompiler = new BorderRecompiler();

		/// <summary>
		/// This method rebuilds the filtred border list.
		/// </summary>
		/// <param name="borderElementRenderers">borderElementRenderers is actually the whole list of ElementRenderer instances corresponding to the Border instances to be filtered</param>
		/// <param name="direction">direction is the spanning direction.</param>
		/// <param name="borders">borders is the filtered list.</param>
		private static void ComputeEffectiveSpanningTargetRebuildBorderList( 
			IList borderElementRenderers,
			Axis direction,
			IList borders
			)
		{
			foreach( ElementRenderer elementRenderer in borderElementRenderers )
			{
				Border border = elementRenderer.Border;
				// When spanning horizontally, only the top and bottom parts of vertical borders
				// continue. Layers continue in either direction. In every case the border must
				// have SpanWithTreeBranch set.
				if( ( direction == Axis.Horizontal ) && ( border is IVerticalBorder ) )
				{
					TopBorder topBorder = border as TopBorder;
					if( ( topBorder != null ) && ( border.SpanWithTreeBranch ) )
						borders.Add( new BorderRecompiler.TopElementRendererBorder( topBorder, elementRenderer ) );
					else
					{
						BottomBorder bottomBorder = border as BottomBorder;
						if( ( bottomBorder != null ) && ( border.SpanWithTreeBranch ) )
							borders.Add( new BorderRecompiler.BottomElementRendererBorder( bottomBorder, elementRenderer ) );
					}
				}

				Layer layer = border as Layer;
				if( ( layer != null ) && ( border.SpanWithTreeBranch ) )
					borders.Add( new BorderRecompiler.LayerElementRendererBorder( layer, elementRenderer ) );
			}
		}
		
		/// <summary>
		/// This method handles CutOffFromPage events to handle the Incompletely rendered on page state..
		/// </summary>
		/// <param name="layoutable">The emitter of the event <paramref name="sender"/>.</param>
		/// <param name="sender">The emitter of the event.</param>
		/// <param name="eventArgs">The event arguments.</param>
		public static void OnCutOffFromPage( 
			ILayoutable layoutable,
			AreaResults sender,
			LayoutEventArgs eventArgs
			)
		{
			Environment environment = ( Environment )eventArgs.Context;
			IRendererResults rendererResults = layoutable as IRendererResults;
			if( rendererResults != null )
			{
				// Clearing the prepare result takes away PrepareRender's short-circuit, so a
				// renderer cut off from this page is prepared again on the next one.
				rendererResults.PrepareRenderResult = null;
			}
		}

		/// <summary>
		/// This method handles KeepTogetherFailed events. This method cancel decisions taken to find the lowest cut off point.
		/// </summary>
		/// <param name="layoutable">The emitter of event, <paramref name="sender"/> uusually.</param>
		/// <param name="sender">The emitter of event.</param>
		/// <param name="eventArgs">The event arguments.</param>
		public static void OnKeepTogetherFailed( 
			ILayoutable layoutable,
			GroupAreaResults sender,
			KeepTogetherEventArgs eventArgs
			)
		{
			GroupAreaResults groupAreaResults = sender;
			Axis neededSpaceAxes;

			bool keepTogether = eventArgs.KeepTogether;
			neededSpaceAxes = eventArgs.NeededSpaceAxes;

			// After more than one failure, keep-together is dropped so that layout does not keep
			// retrying.
			if( ( keepTogether ) && ( eventArgs.FailureCount > 1 ) )
				keepTogether = false;

			// When a group is used as constraints and is fixed on a short axis, moving it to
			// another page would not give it more room.
			if( ( keepTogether ) && ( groupAreaResults.AreaUsedAsConstraints ) )
			{
				if( ( ( neededSpaceAxes & Axis.Horizontal ) != Axis.None ) && ( groupAreaResults.Constraints.IsWidthFixed() ) )
					keepTogether = false;

				if( ( ( neededSpaceAxes & Axis.Vertical ) != Axis.None ) && ( groupAreaResults.Constraints.IsHeightFixed() ) )
					keepTogether = false;
			}

			// A layered group with no cut-off point has nowhere to split, so keeping it together
			// is given up.
			if( ( keepTogether ) && ( layoutable.Area.Layouter is ILayeredLayouter ) && ( sender.CutoffLayoutable == null ) )
				keepTogether = false;

			if( keepTogether ) 
			{
				bool allFirst;
				LayoutableCollection parentList = eventArgs.ParentList;
				int parentListCount = parentList.Count;
				int parentIndex;

				ILayoutable previous;
				ILayoutable source = layoutable;
				allFirst = true;

				// If the group already comes first through every auto-laid-out ancestor up to the
				// page borders, a new page would not give it more room, so keep-together is
				// dropped.
				for( parentIndex = 0; parentIndex < parentListCount; parentIndex++ )
				{
					previous = parentList[ parentIndex ];

					if( 
						( previous is PageBordersRenderer ) || ( !AreaLayouter.IsAutoLayout( previous ) )
						)
						break;

					if( !( previous.Area.Layouter is ILayeredLayouter ) )
					{
						allFirst = Engine.IsFirstItemInLayoutableList( source, previous );
						if( !( allFirst ) )
							break;
					}

					source = previous;
				}

				if( allFirst )
					keepTogether = false;
			}

			eventArgs.KeepTogether = keepTogether;
		}

		/// <summary>
		/// This method handles AllChildrenCutOff events.
		/// </summary>
		/// <param name="layoutableRenderer">The emitter of event, <paramref name="sender"/> uusually.</param>
		/// <param name="sender">The emitter of event.</param>
		/// <param name="eventArgs">The event arguments.</param>
		public static void OnAllChildrenCutOff(
			ILayoutableRenderer layoutableRenderer,
			GroupAreaResults sender,
			LayoutEventArgs eventArgs
			)
		{
			// When every child is cut off, the group fits only if it is spanning, because its
			// content then continues on the next page.
			bool all = ( ( Environment )eventArgs.Context ).SpanningList.Contains( layoutableRenderer );	
			sender.Fit = all;
		}

		/// <summary>
		/// This method converts the needed space s axes.
		/// </summary>
		/// <param name="space">The space to convert.</param>
		/// <returns>the Axes requested.</returns>
		public static Axis ToAxis(
			SizeD space
			)
		{
			Axis neededSpaceAxes = Axis.None;
			
			// An axis is needed only when its space is valid and positive. For example, width 10
			// and height 0 give Horizontal.
			if( Limits.IsSizeValidAndPositive( space.Width ) )
				neededSpaceAxes |= Axis.Horizontal;
			
			if( Limits.IsSizeValidAndPositive( space.Height ) )
				neededSpaceAxes |= Axis.Vertical;
			
			return neededSpaceAxes;
		}

		/// <summary>
		/// This method converts the axes a layoutable has.
		/// </summary>
		/// <param name="layoutable">The layoutable to convert the axes it has.</param>
		/// <returns>the Axes.</returns>
		public static Axis ToAxis(
			ILayoutable layoutable
			)
		{
			return layoutable.Area.Layouter.ToAxis();
		}

		/// <summary>
		/// This method inverts the needed axis.
		/// </summary>
		/// <param name="axis">The axis to invert.</param>
		/// <returns>The axis inverted.</returns>
		public static Axis InvertAxis(
			Axis axis
			)
		{
			// Masking the complement with Axis.Both keeps only the axis bits. If Axis.Both is the
			// union of Horizontal and Vertical, then Horizontal gives Vertical, Vertical gives
			// Horizontal, and None (0) gives Both. Both gives 0.
			axis = ( Axis )( ( ~( int )axis ) & ( int )Axis.Both );
			return axis;
		}

		/// <summary>
		/// This method resets the SizeLimits on the primary axis of a renderer.
		/// </summary>
		/// <param name="sizeLimits">The size limits that have to be changed.</param>
		/// <param name="parentList">The parent list. Only the first element is used.</param>
		public static void SetZeroSpaceOnPrimaryAxis( 
			SizeLimits sizeLimits,
			LayoutableCollection parentList
			)
		{
			ILayoutable parent = null;

			if( parentList.Count > 0 )
				parent = parentList[ 0 ];

			Engine.SetZeroSpaceOnPrimaryAxis( sizeLimits, parent );
		}

		/// <summary>
		/// This method resets the SizeLimits on the primary axis of a renderer.
		/// </summary>
		/// <param name="sizeLimits">The size limits that have to be changed.</param>
		/// <param name="parent">The parent model. </param>
		public static void SetZeroSpaceOnPrimaryAxis( 
			SizeLimits sizeLimits,
			ILayoutable parent
			)
		{
			// After Clear, the axis across the parent's direction is made unbounded. For example,
			// a horizontal parent gets an infinite maximum height, and the extent along the
			// parent's axis is left cleared. With no parent, only Clear applies.
			sizeLimits.Clear();

			if( parent != null )
			{
				Axis parentAxis = parent.Area.Layouter.ToAxis();
				if( ( parentAxis & Axis.Horizontal ) != 0 )
					sizeLimits.MaxSize.Height = double.PositiveInfinity;

				if( ( parentAxis & Axis.Vertical ) != 0 )
					sizeLimits.MaxSize.Width = double.PositiveInfinity;
			}
		}

		/// <summary>
		/// This method checks if it is currently the first element rendered on the page.
		/// </summary>
		/// <param name="layoutable">The layoutable checked.</param>
		/// <param name="neededSpace">the needed space for the layoutable</param>
		/// <param name="parentList">parentList is the list of the renderers being layout excepted for RepeatWithRenderer</param>
		/// <param name="parentIndex">is the position of the layoutable in the parentList.</param>
		/// <returns>true if the layoutable is a spannable candidate.</returns>
		public static bool IsSpanningCandidate(
			ILayoutable layoutable,
			SizeD neededSpace,
			LayoutableCollection parentList,
			int parentIndex
			)
		{
			bool result = false;
			Axis neededSpaceAxes = Engine.ToAxis( neededSpace );

			Axis primaryAxis;
			int primaryAxisListIndex = 0;
			primaryAxis = Engine.FindPrimaryAxis( layoutable, parentList, out primaryAxisListIndex );
			if( ( neededSpaceAxes & primaryAxis ) == 0 )
			{
				int index;

				Axis repeatWithRendererDirection = layoutable.Area.Layouter.ToAxis();
				// The parents from parentIndex up to the primary-axis parent are searched for one
				// that runs along the layoutable's own direction. When there is no primary-axis
				// parent (index -1), the layoutable is a candidate whenever the shortage lies
				// across the primary axis.
				for( index = parentIndex; index <= primaryAxisListIndex; index++ )
				{
					ILayoutable subSource = parentList[ index ];
					Axis parentDirection = subSource.Area.Layouter.ToAxis();
					if( ( ( parentDirection != Axis.None ) && ( parentDirection != Axis.Both ) ) && ( ( parentDirection & repeatWithRendererDirection ) != 0 ) )
					{
						result = true;
						break;
					}
				}

				if( ( index > primaryAxisListIndex ) || ( primaryAxisListIndex < 0 ) )
					result = true;
			}

			return result;
		}

		/// <summary>
		/// This method returns the size of a text string in the current display context.
		/// </summary>
		/// <param name="text">The text string to evaluate size from.</param>
		/// <param name="font">The font used to draw the text.</param>
		/// <param name="layoutArea">The fomatting area.</param>
		/// <param name="format">The formatting information.</param>
		/// <param name="graphics">The graphics engine used to perform the measurement.</param>
		/// <returns>the size of text.</returns>
		public static SizeD MeasureString(
			string text,
			Font font,
			SizeD layoutArea,
			StringFormat format,
			Graphics graphics
			)
		{
			SizeD size;
			// A null or empty string measures as SizeD.Empty without using graphics.
			if ( ( text != null ) && ( !( text.Equals( string.Empty ) ) ) ) 
			{
				SizeF internalLayoutArea = layoutArea.ToSizeF();
				SizeF internalSize = graphics.MeasureString( text, font, internalLayoutArea, format );
				size = new SizeD( internalSize );
			}
			else
				size = SizeD.Empty;

			return size;			
		}

		public static void EvaluateRendererExpressions( 
			ExpressionSchedule currentTime,
			ElementRenderer elementRenderer,
			Environment environment
			)
		{
			elementRenderer.EvaluateExpressions( currentTime, environment );
		}

		public static Object EvaluateExpression( 
			Expression expression,
			ElementRenderer elementRenderer,
			Environment environment
			)
		{
			return null;
		}

		/// <summary>
		/// Needed space on axis enumeration.
		/// </summary>
		[FlagsAttribute]
		public enum InadequateSizeLimitsCauses
		{
			/// <summary>
			/// the SizeLimits is still adequate.
			/// </summary>
			None = 0,

			/// <summary>
			/// means that the renderer has too many Horizontal constraints.
			/// </summary>
			HorizontalConstraints = 0x0001,

			/// <summary>
			/// means that the parent renderer has too many Horizontal constraints.
			/// </summary>
			ParentHorizontalConstraints = 0x0002,

			/// <summary>
			/// means that the renderer has too many Vertical constraints.
			/// </summary>
			VerticalConstraints = 0x0004,

			/// <summary>
			/// means that the parent renderer has too many Vertical constraints.
			/// </summary>
			ParentVerticalConstraints = 0x0008,

			/// <summary>
			/// means that the renderer has too many Horizontal and/or Vertical constraints.
			/// </summary>
			Constraints = HorizontalConstraints | VerticalConstraints,

			/// <summary>
			/// means that the parent renderer has too many Horizontal and/or Vertical constraints.
			/// </summary>
			ParentConstraints = ParentHorizontalConstraints | ParentVerticalConstraints,
		};
	}
}
