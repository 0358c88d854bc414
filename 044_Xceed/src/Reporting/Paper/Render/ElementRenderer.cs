/*
 * Pairs an Element with its per-render state and drives it through a render cycle, where Element
 * settings can be overridden per renderer and the resolved values are pushed into a layout Area.
 * SetupRender creates the Area and AreaResults, evaluates expressions scheduled OnSetup, and hooks
 * up the repeat-with renderer. PrepareRender then evaluates expressions scheduled EveryPage and
 * copies the resolved settings into the Area. CleanupRender drops both objects again. Overrides
 * live in a shared PropertyTable keyed by static objects; each getter returns the stored override
 * when its key is present and otherwise reads the Element. Lifecycle events are raised through
 * virtual On* methods, and cut-off and size-limit notifications are forwarded to Engine.
 */
namespace Xceed.Reporting.Paper.Render
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Resources;

	using Xceed.Utils.Collections;

	/// <summary>
	/// Abstract base for element renderers. Layout settings are read and written through the
	/// properties further down, never directly from Element, so that values produced by expressions
	/// take precedence over the Element's own. The default Render, Export and EndRender return
	/// false, so subclasses supply the actual drawing. The explicit interface methods forward to
	/// protected virtual methods that subclasses can override.
	/// </summary>
	internal abstract class ElementRenderer : ILayoutableRenderer, IRenderer, ILayoutable, IRendererEvents, IRendererResults, IRepeatWithRenderer, IBorderMainRenderer, AreaResults.IInadequateSizeLimitsPosted, AreaResults.ICutOff, RendererDictionary.IRendererChangedEventHandler
	{

		#region Private fields

		//
		// Property keys
		//

		private static readonly object BorderPropertyKey = new object();
		private static readonly object BorderElementRenderersPropertyKey = new object();
		private static readonly object BorderRootRendererPropertyKey = new object();

		/// <summary>
		/// Each key is a distinct object used only by identity in PropertyTable. A property counts
		/// as overridden as soon as its key is present, even if the stored value equals the
		/// Element's, and nothing in this class removes a key once it is set.
		/// </summary>
		private static readonly object VisiblePropertyKey = new object();
		private static readonly object FixedBoundsPropertyKey = new object();
		private static readonly object RelativeBoundsPropertyKey = new object();
		private static readonly object HeightPropertyKey = new object();
		private static readonly object SizeLimitOverridesPropertyKey = new object();
		private static readonly object WeightPropertyKey = new object();
		private static readonly object UseDefaultWidthPropertyKey = new object();
		private static readonly object UseDefaultHeightPropertyKey = new object();
		private static readonly object HorizontalStepRulesPropertyKey = new object();
		private static readonly object VerticalStepRulesPropertyKey = new object();
		private static readonly object StepRulesPropertyKey = new object();
		private static readonly object LayouterPropertyKey = new object();
		private static readonly object RepeatWithElementPropertyKey = new object();
		private static readonly object BordersPropertyKey = new object();
		private static readonly object TagPropertyKey = new object();


		//
		// Preferred size and layout.
		//
		protected Area AreaInternal;
		/// <summary>
		/// AreaInternal and ResultsInternal are null before SetupRender and after CleanupRender.
		/// PrepareRender writes into AreaInternal and Export reads ResultsInternal.Bounds, so both
		/// calls need a successful SetupRender first.
		/// </summary>
		protected AreaResults ResultsInternal;

		//
		// Rendering state data.
		//
		public int RenderCount;


		//
		// Cached results
		//
		protected BooleanObject m_setupRenderResult;
		/// <summary>
		/// The cached result fields are only read and written through the public properties below.
		/// This class never assigns them itself, so callers that run the lifecycle own their
		/// contents.
		/// </summary>
		protected BooleanObject m_prepareRenderResult;
		protected BooleanObject m_renderResult;

		protected bool m_exportResult;
		protected BooleanObject m_endRenderResult;
		/// <summary>
		/// Kept alongside m_endRenderResult to hold the ref inconclusive flag that EndRender
		/// reports.
		/// </summary>
		protected bool m_endRenderResultInconclusive = false;

		/// <summary>
		/// Set by InitializeRepeatWith and by RendererChanged to the renderer the
		/// RendererDictionary holds for RepeatWithElement.
		/// </summary>
		protected IRepeatWithRenderer m_repeatWith;
		protected Element ElementInternal;

		/// <summary>
		/// Holds every per-renderer override and the Border, BorderRootRenderer,
		/// BorderElementRenderers and Tag values. It is created once in the constructor and never
		/// replaced, so overrides survive CleanupRender and SetElement.
		/// </summary>
		protected IDictionary PropertyTable;

		#endregion

		#region Base Members

		/// <summary>
		/// The finalizer passes false so an overriding Dispose releases only unmanaged resources
		/// when run from the garbage collector.
		/// </summary>
		~ElementRenderer()
		{
			Dispose( false );
		}

		// This function is not virtual.
		public void Dispose()
		{
			// Dispose(true) runs first. GC.SuppressFinalize then keeps the finalizer from calling
			// Dispose a second time.
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Does nothing here. Subclasses override it and check disposeManagedResources, which is
		/// true from Dispose() and false from the finalizer.
		/// </summary>
		protected virtual void Dispose( bool disposeManagedResources )
		{
		}

		/// <summary>
		/// PropertyTable must exist before any property is used, so it is created before anything
		/// else.
		/// </summary>
		public ElementRenderer( Element element )
		{
			this.PropertyTable = new LightHashtable();

			this.SetElement( element );
			// Starts at -1. DecrementRenderCount only lowers positive values, so a renderer that
			// never started counting stays at -1.
			this.RenderCount = -1;
		}

		/// <summary>
		/// Only replaces the Element used for fallbacks. Overrides already stored in PropertyTable
		/// remain and keep hiding the new Element's values.
		/// </summary>
		public void SetElement( Element element )
		{
			this.ElementInternal = element;
		}


		/// <summary>
		/// Returns false, and skips expression evaluation and repeat-with wiring, when either
		/// factory returns null.
		/// </summary>
		public virtual bool SetupRender( Environment environment )
		{
			Element element = this.Element;

			// CreateArea must run first because CreateAreaResults receives the new Area.
			this.AreaInternal = this.CreateArea( environment );
			this.ResultsInternal = this.CreateAreaResults( this.AreaInternal, environment );

			bool result = this.AreaInternal != null && this.ResultsInternal != null;
			if( result )
			{
				// OnSetup expressions are evaluated before RepeatWithElement is read, so a
				// RepeatWithExpression scheduled OnSetup decides which element is wired below.
				this.EvaluateExpressions( ExpressionSchedule.OnSetup, environment );

				// RepeatWithElement returns the override when one is set, otherwise
				// Element.RepeatWith. A null result leaves RepeatWith untouched here.
				Element repeatWithElement = this.RepeatWithElement;
				if( repeatWithElement != null )
				{
					this.InitializeRepeatWith( repeatWithElement, environment );
				}
			}

			return result;
		}// SetupRender

		/// <summary>
		/// No-op in the base class. Subclasses override it to reset state between passes.
		/// </summary>
		public virtual void ResetRender( Environment environment )
		{
		}

		/// <summary>
		/// Returns the resolved visibility. When that is false, the Area is left holding whatever
		/// values it had before.
		/// </summary>
		public virtual bool PrepareRender( Environment environment )
		{
			// EveryPage expressions run first so that Visible and the layout properties copied
			// below reflect the current page.
			this.EvaluateExpressions( ExpressionSchedule.EveryPage, environment );

			bool visible = this.Visible;
			// The border root renderer, when one is set, is shown or hidden together with this
			// element.
			if( this.BorderRootRenderer != null )
				this.BorderRootRenderer.Visible = visible;

			bool result = visible;
			if( visible )
			{
				// Each value comes from the property getter, so an expression override wins and
				// the Element value is used otherwise. Any new layout property must be copied here
				// as well, or it never reaches the Area.
				this.AreaInternal.Weight = this.Weight;
				this.AreaInternal.SizeLimitOverrides = this.SizeLimitOverrides;
				this.AreaInternal.FixedBounds = this.FixedBounds;
				this.AreaInternal.RelativeBounds = this.RelativeBounds;
				this.AreaInternal.UseDefaultWidth = this.UseDefaultWidth;
				this.AreaInternal.UseDefaultHeight = this.UseDefaultHeight;
				this.AreaInternal.HorizontalStepRules = this.HorizontalStepRules;
				this.AreaInternal.VerticalStepRules = this.VerticalStepRules;
				this.AreaInternal.Layouter = this.Layouter;
				// The FavorPhysical flags have no override slot and always come straight from the
				// Element.
				this.AreaInternal.FavorPhysicalWidth = this.FavorPhysicalWidth;
				this.AreaInternal.FavorPhysicalHeight = this.FavorPhysicalHeight;
			}
			return result;
		}// PrepareRender

		/// <summary>
		/// The base renderer draws nothing and reports false.
		/// </summary>
		public virtual bool Render( Environment environment )
		{
			return false;
		}// Render

		public virtual bool Export( Exporter exporter, Environment environment )
		{
			// Only the result bounds are handed to the exporter. This throws if ResultsInternal is
			// null, that is, before SetupRender or after CleanupRender.
			exporter.Bounds = this.ResultsInternal.Bounds;

			return false;
		}


		/// <summary>
		/// Returns false and leaves inconclusive unchanged.
		/// </summary>
		public virtual bool EndRender( Environment environment, ref bool inconclusive )
		{
			return false;
		}


		/// <summary>
		/// Only the Area and results are dropped. PropertyTable overrides, RepeatWith and the
		/// border values stay, so a later SetupRender starts with them still in place.
		/// </summary>
		public virtual void CleanupRender( Environment environment )
		{
			this.AreaInternal = null;
			this.ResultsInternal = null;
		}

		#endregion
		#region Area-related Members
		//
		// This function would be static if it was allowed.
		//
		public virtual Area CreateArea( Environment e )
		{
			// Factory hook used by SetupRender. Subclasses return a specialised Area, and a null
			// return makes SetupRender fail.
			return new Area();
		}

		public virtual AreaResults CreateAreaResults( Area area, Environment e )
		{
			// Factory hook paired with CreateArea. A null return also makes SetupRender return
			// false.
			return new AreaResults();
		}


		/// <summary>
		/// No-op in the base class, so the supplied minmax is left as the caller passed it.
		/// </summary>
		public virtual void GetMinMax( MinMax minmax, MinMax constraints, LayoutableCollection parentList, object context )
		{
		}

		#endregion

		#region AreaInternal

		/// <summary>
		/// Null outside the window between a successful SetupRender and CleanupRender.
		/// </summary>
		public Area Area
		{
			get
			{
				return this.AreaInternal;
			}
		}

		#endregion

		#region ResultsInternal

		/// <summary>
		/// Null outside the same window as Area.
		/// </summary>
		public AreaResults Results
		{
			get
			{
				return this.ResultsInternal;
			}
		}// Results

		#endregion

		#region Results handling

		/// <summary>
		/// Explicit interface entry point. It forwards to the virtual method so subclasses can
		/// change the handling.
		/// </summary>
		void AreaResults.IInadequateSizeLimitsPosted.OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
		{
			this.OnInadequateSizeLimitsPosted( sender, eventArgs );
		}
		#endregion

		#region Events

		protected virtual void OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
		{
			// The default passes the renderer, the sending results and the arguments on to Engine.
			Engine.OnInadequateSizeLimitsPosted( this, sender, eventArgs );
		}
		#endregion

		#region Repeat Member

		/// <summary>
		/// The handler for element is removed before it is added, so running setup again does not
		/// register this renderer twice. RepeatWith is also cleared, so a null element leaves it
		/// null.
		/// </summary>
		protected void InitializeRepeatWith( Element element, Environment environment )
		{
			RendererDictionary renderers = environment.RendererDictionary;
			renderers.RemoveRendererChangedHandler( element, this );
			this.RepeatWith = null;

			if( element != null )
			{
				// After registering, later renderer replacements for element reach
				// RendererChanged.
				renderers.AddRenderedChangedHandler( element, this );

				// The current renderer is pushed through the same handler straight away, so
				// RepeatWith is filled without waiting for a change notification.
				ElementRenderer renderer = renderers[ element ];
				( ( RendererDictionary.IRendererChangedEventHandler )this ).RendererChanged( renderers, element, null, renderer );
			}
		}

		/// <summary>
		/// The latest renderer reported for the current RepeatWithElement is kept, replacing any
		/// earlier one, and oldRenderer is not consulted.
		/// </summary>
		void RendererDictionary.IRendererChangedEventHandler.RendererChanged( RendererDictionary sender, Element key, ElementRenderer oldRenderer, ElementRenderer newRenderer )
		{
			// Compared with ==, so notifications about other elements are ignored. A renderer
			// reported as null clears RepeatWith.
			if( key == this.RepeatWithElement )
				this.RepeatWith = newRenderer;
		}

		#endregion

		#region Borders

		/// <summary>
		/// Stored only in PropertyTable with no Element fallback, so it is null until something
		/// sets it.
		/// </summary>
		public Border Border
		{
			get
			{
				return ( Border )this.PropertyTable[ BorderPropertyKey ];
			}
			set
			{
				this.PropertyTable[ BorderPropertyKey ] = value;
			}
		}

		/// <summary>
		/// Created lazily on first read and cached. Borders.Count only sets the initial capacity,
		/// so the list starts empty. If Borders is replaced later, this list is not resized or
		/// rebuilt.
		/// </summary>
		public IList BorderElementRenderers
		{
			get
			{
				IList borderElementRenderers = ( IList )this.PropertyTable[ BorderElementRenderersPropertyKey ];
				if( borderElementRenderers == null )
				{
					borderElementRenderers = new ArrayList( this.Borders.Count );
					this.PropertyTable[ BorderElementRenderersPropertyKey ] = borderElementRenderers;
				}

				return borderElementRenderers;
			}
		}

		//
		// The root renderer for the border of this element. If the element does not have a border, this
		// property is null.
		//
		public BorderRootRenderer BorderRootRenderer
		{
			// Read by PrepareRender to keep the border's visibility in step with the element.
			get
			{
				return ( BorderRootRenderer )this.PropertyTable[ BorderRootRendererPropertyKey ];
			}
			set
			{
				this.PropertyTable[ BorderRootRendererPropertyKey ] = value;
			}
		}

		void IBorderMainRenderer.OnBorderKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
		{
			// Forwards to the virtual handler so subclasses can react.
			this.OnBorderKeepTogetherFailed( sender, eventArgs );
		}

		/// <summary>
		/// Ignores the failure by default.
		/// </summary>
		protected virtual void OnBorderKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
		{
		}

		#endregion

		#region Render handling
		//
		// Call this function when a renderer does not render to an area.
		// This is mainly useful for Group surrogate renderers whose group might
		// get koeptogethered and might get cut off. 
		//
		public int DecrementRenderCount()
		{
			// Lowers only positive counts. For example 2 becomes 1 and 1 becomes 0, while 0 and
			// the initial -1 are returned unchanged.
			if( this.RenderCount > 0 )
				this.RenderCount--;

			return this.RenderCount;
		}
		#endregion

		#region Cached results - renderers

		/// <summary>
		/// These cached-result properties are plain accessors over the fields above, with no
		/// validation or side effects.
		/// </summary>
		public BooleanObject SetupRenderResult
		{
			get
			{
				return this.m_setupRenderResult;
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
				return this.m_prepareRenderResult;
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
				return this.m_renderResult;
			}
			set
			{
				this.m_renderResult = value;
			}
		}

		/// <summary>
		/// A plain bool, so it reads false until a caller sets it.
		/// </summary>
		public bool ExportResult
		{
			get
			{
				return this.m_exportResult;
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
				return this.m_endRenderResult;
			}
			set
			{
				this.m_endRenderResult = value;
			}
		}

		/// <summary>
		/// Starts false from its initializer.
		/// </summary>
		public bool EndRenderResultInconclusive
		{
			get
			{
				return this.m_endRenderResultInconclusive;
			}
			set
			{
				this.m_endRenderResultInconclusive = value;
			}
		}

		#endregion

		#region Events

		// Notice the default visibility declaration.
		event RendererEventHandler rendererSetupRenderInvoked;
		/// <summary>
		/// Backing events are kept private, so only the On* methods of this class can raise them.
		/// </summary>
		event ResultRendererEventHandler rendererSetupRenderCompleted;
		event RendererEventHandler rendererResetRenderInvoked;
		event RendererEventHandler rendererResetRenderCompleted;
		event RendererEventHandler rendererPrepareRenderInvoked;
		event ResultRendererEventHandler rendererPrepareRenderCompleted;
		event RendererRenderEventHandler rendererRenderInvoked;
		event ResultRendererRenderEventHandler rendererRenderCompleted;
		event RendererRenderEventHandler rendererExportInvoked;
		event ResultRendererRenderEventHandler rendererExportCompleted;
		event RendererEventHandler rendererEndRenderInvoked;
		event ResultResetRendererEventHandler rendererEndRenderCompleted;
		event RendererEventHandler rendererCleanupRenderInvoked;
		event RendererEventHandler rendererCleanupRenderCompleted;

		/// <summary>
		/// Each public event forwards add and remove to its private backing event.
		/// </summary>
		public event RendererEventHandler SetupRenderInvoked
		{
			add
			{
				this.rendererSetupRenderInvoked += value;
			}
			remove
			{
				this.rendererSetupRenderInvoked -= value;
			}
		}

		public event ResultRendererEventHandler SetupRenderCompleted
		{
			add
			{
				this.rendererSetupRenderCompleted += value;
			}
			remove
			{
				this.rendererSetupRenderCompleted -= value;
			}
		}

		public event RendererEventHandler ResetRenderInvoked
		{
			add
			{
				this.rendererResetRenderInvoked += value;
			}
			remove
			{
				this.rendererResetRenderInvoked -= value;
			}
		}

		public event RendererEventHandler ResetRenderCompleted
		{
			add
			{
				this.rendererResetRenderCompleted += value;
			}
			remove
			{
				this.rendererResetRenderCompleted -= value;
			}
		}

		public event RendererEventHandler PrepareRenderInvoked
		{
			add
			{
				this.rendererPrepareRenderInvoked += value;
			}
			remove
			{
				this.rendererPrepareRenderInvoked -= value;
			}
		}

		public event ResultRendererEventHandler PrepareRenderCompleted
		{
			add
			{
				this.rendererPrepareRenderCompleted += value;
			}
			remove
			{
				this.rendererPrepareRenderCompleted -= value;
			}
		}

		public event RendererRenderEventHandler RenderInvoked
		{
			add
			{
				this.rendererRenderInvoked += value;
			}
			remove
			{
				this.rendererRenderInvoked -= value;
			}
		}

		public event ResultRendererRenderEventHandler RenderCompleted
		{
			add
			{
				this.rendererRenderCompleted += value;
			}
			remove
			{
				this.rendererRenderCompleted -= value;
			}
		}

		public event RendererRenderEventHandler ExportInvoked
		{
			add
			{
				this.rendererExportInvoked += value;
			}
			remove
			{
				this.rendererExportInvoked -= value;
			}
		}

		public event ResultRendererRenderEventHandler ExportCompleted
		{
			add
			{
				this.rendererExportCompleted += value;
			}
			remove
			{
				this.rendererExportCompleted -= value;
			}
		}

		public event RendererEventHandler EndRenderInvoked
		{
			add
			{
				this.rendererEndRenderInvoked += value;
			}
			remove
			{
				this.rendererEndRenderInvoked -= value;
			}
		}

		public event ResultResetRendererEventHandler EndRenderCompleted
		{
			add
			{
				this.rendererEndRenderCompleted += value;
			}
			remove
			{
				this.rendererEndRenderCompleted -= value;
			}
		}

		public event RendererEventHandler CleanupRenderInvoked
		{
			add
			{
				this.rendererCleanupRenderInvoked += value;
			}
			remove
			{
				this.rendererCleanupRenderInvoked -= value;
			}
		}

		public event RendererEventHandler CleanupRenderCompleted
		{
			add
			{
				this.rendererCleanupRenderCompleted += value;
			}
			remove
			{
				this.rendererCleanupRenderCompleted -= value;
			}
		}

		/// <summary>
		/// Each On* method invokes its event with this renderer as sender, and does nothing when
		/// there are no subscribers. Because they are virtual, an override that does not call the
		/// base method stops subscribers from being notified.
		/// </summary>
		public virtual void OnSetupRenderInvoked( RendererEventArgs eventArgs )
		{
			if( this.rendererSetupRenderInvoked != null )
				this.rendererSetupRenderInvoked( this, eventArgs );
		}

		public virtual void OnSetupRenderCompleted( ResultRendererEventArgs eventArgs )
		{
			if( this.rendererSetupRenderCompleted != null )
				this.rendererSetupRenderCompleted( this, eventArgs );
		}

		public virtual void OnResetRenderInvoked( RendererEventArgs eventArgs )
		{
			if( this.rendererResetRenderInvoked != null )
				this.rendererResetRenderInvoked( this, eventArgs );
		}

		public virtual void OnResetRenderCompleted( RendererEventArgs eventArgs )
		{
			if( this.rendererResetRenderCompleted != null )
				this.rendererResetRenderCompleted( this, eventArgs );
		}

		public virtual void OnPrepareRenderInvoked( RendererEventArgs eventArgs )
		{
			if( this.rendererPrepareRenderInvoked != null )
				this.rendererPrepareRenderInvoked( this, eventArgs );
		}

		public virtual void OnPrepareRenderCompleted( ResultRendererEventArgs eventArgs )
		{
			if( this.rendererPrepareRenderCompleted != null )
				this.rendererPrepareRenderCompleted( this, eventArgs );
		}

		public virtual void OnRenderInvoked( RendererRenderEventArgs eventArgs )
		{
			if( this.rendererRenderInvoked != null )
				this.rendererRenderInvoked( this, eventArgs );
		}

		public virtual void OnRenderCompleted( ResultRendererRenderEventArgs eventArgs )
		{
			if( this.rendererRenderCompleted != null )
				this.rendererRenderCompleted( this, eventArgs );
		}

		public virtual void OnExportInvoked( RendererRenderEventArgs eventArgs )
		{
			if( this.rendererExportInvoked != null )
				this.rendererExportInvoked( this, eventArgs );
		}

		public virtual void OnExportCompleted( ResultRendererRenderEventArgs eventArgs )
		{
			if( this.rendererExportCompleted != null )
				this.rendererExportCompleted( this, eventArgs );
		}

		public virtual void OnEndRenderInvoked( RendererEventArgs eventArgs )
		{
			if( this.rendererEndRenderInvoked != null )
				this.rendererEndRenderInvoked( this, eventArgs );
		}

		/// <summary>
		/// The completed-EndRender event carries its own argument type, separate from the other
		/// completed events.
		/// </summary>
		public virtual void OnEndRenderCompleted( ResultResetRendererEventArgs eventArgs )
		{
			if( this.rendererEndRenderCompleted != null )
				this.rendererEndRenderCompleted( this, eventArgs );
		}

		public virtual void OnCleanupRenderInvoked( RendererEventArgs eventArgs )
		{
			if( this.rendererCleanupRenderInvoked != null )
				this.rendererCleanupRenderInvoked( this, eventArgs );
		}

		public virtual void OnCleanupRenderCompleted( RendererEventArgs eventArgs )
		{
			if( this.rendererCleanupRenderCompleted != null )
				this.rendererCleanupRenderCompleted( this, eventArgs );
		}
		#endregion

		/// <summary>
		/// Filled by InitializeRepeatWith and RendererChanged, and also writable directly.
		/// </summary>
		public IRepeatWithRenderer RepeatWith
		{
			get
			{
				return this.m_repeatWith;
			}
			set
			{
				this.m_repeatWith = value;
			} // repeatWith
		}

		void AreaResults.ICutOff.OnCutOff( AreaResults sender, LayoutEventArgs eventArgs )
		{
			// Explicit interface entry point that forwards to the virtual OnCutOff.
			this.OnCutOff( sender, eventArgs );
		}

		#region Events
		protected virtual void OnCutOff( AreaResults sender, LayoutEventArgs eventArgs )
		{
			// Engine is notified before the CutoffFromPage subscribers.
			Engine.OnCutOffFromPage( this, sender, eventArgs );

			// eventArgs.Context is cast to Environment, so a context of any other type throws
			// InvalidCastException here.
			RendererEventArgs rendererEventArgs = new RendererEventArgs( ( Environment )eventArgs.Context );
			this.OnCutOffFromPage( rendererEventArgs );
		}

		/// <summary>
		/// Public field-like event, raised only through OnCutOffFromPage.
		/// </summary>
		public event RendererEventHandler CutoffFromPage;

		protected void OnCutOffFromPage( RendererEventArgs eventArgs )
		{
			if( this.CutoffFromPage != null )
				this.CutoffFromPage( this, eventArgs );

			return;
		}
		#endregion

		/// <summary>
		/// The Element whose values act as fallbacks for every property without an override.
		/// </summary>
		public Element Element
		{
			get
			{
				return this.ElementInternal;
			}
		}

		#region Element Expression Evaluation
		//
		// Convenience method
		//
		protected bool CanEvaluateExpression( ExpressionSchedule currentTime, Expression expression )
		{
			// Uses DontCare as the alternate schedule. An expression scheduled DontCare therefore
			// matches only when currentTime is also DontCare.
			return this.CanEvaluateExpression( currentTime, expression, ExpressionSchedule.DontCare );
		}

		//
		// Convenience method
		//
		protected bool CanEvaluateExpression( ExpressionSchedule currentTime, Expression expression, ExpressionSchedule alternateExpressionSchedule )
		{
			bool canEvaluateExpression;
			// The assignment makes a null expression produce false without reading its schedule.
			if( canEvaluateExpression = ( expression != null ) )
			{
				ExpressionSchedule expressionSchedule = expression.EvaluationSchedule;
				// An expression left at DontCare takes the caller's alternate. For example, with
				// schedule DontCare, alternate EveryPage and currentTime EveryPage the result is
				// true, while with currentTime OnSetup it is false.
				if( expressionSchedule == ExpressionSchedule.DontCare )
					expressionSchedule = alternateExpressionSchedule;

				canEvaluateExpression = ( expressionSchedule == currentTime );
			}

			return canEvaluateExpression;
		}

		/// <summary>
		/// Each block applies the CanEvaluateExpression rule inline, with the Element's matching
		/// per-property schedule as the alternate, and writes the result through the renderer's
		/// property. Blocks run in a fixed order, so a later block due at the same time overwrites
		/// an earlier one.
		/// </summary>
		public virtual void EvaluateExpressions( ExpressionSchedule currentTime, Environment environment )
		{
			ExpressionSchedule tmpSchedule;

			Element element = this.Element;

			// Visible is evaluated first of all. PrepareRender reads it only after this method
			// returns.
			BooleanExpression visibleExpr = element.VisibleExpression;
			if( visibleExpr != null )
			{
				tmpSchedule = visibleExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.VisibleExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					bool visible = visibleExpr.EvaluateBoolean( this, environment );
					this.Visible = visible;
				}
			}

			// X, Y and Location each change part of the current FixedBounds.
			DoubleExpression xExpr = element.XExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.XExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double x = xExpr.EvaluateDouble( this, environment );
					this.X = x;
				}
			}

			DoubleExpression yExpr = element.YExpression;
			if( yExpr != null )
			{
				tmpSchedule = yExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.YExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double y = yExpr.EvaluateDouble( this, environment );
					this.Y = y;
				}
			}

			PointDExpression locExpr = element.LocationExpression;
			if( locExpr != null )
			{
				tmpSchedule = locExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.LocationExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					PointD loc = locExpr.EvaluatePointD( this, environment );
					this.Location = loc;
				}
			}

			// FixedBounds runs after X, Y and Location. If both are due at the same time, this
			// full rectangle replaces the coordinates set just above.
			RectangleDExpression fixedBoundsExpr = element.FixedBoundsExpression;
			if( fixedBoundsExpr != null )
			{
				tmpSchedule = fixedBoundsExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.FixedBoundsExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					RectangleD fixedBounds = fixedBoundsExpr.EvaluateRectangleD( this, environment );
					this.FixedBounds = fixedBounds;
				}
			}

			// xExpr is reused for the remaining double expressions.
			xExpr = element.MinWidthExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.MinWidthExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double minWidth = xExpr.EvaluateDouble( this, environment );
					this.MinWidth = minWidth;
				}
			}

			xExpr = element.MinHeightExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.MinHeightExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double minHeight = xExpr.EvaluateDouble( this, environment );
					this.MinHeight = minHeight;
				}
			}

			xExpr = element.MaxWidthExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.MaxWidthExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double maxWidth = xExpr.EvaluateDouble( this, environment );
					this.MaxWidth = maxWidth;
				}
			}

			xExpr = element.MaxHeightExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.MaxHeightExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double maxHeight = xExpr.EvaluateDouble( this, environment );
					this.MaxHeight = maxHeight;
				}
			}

			xExpr = element.DefaultWidthExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.DefaultWidthExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double defaultWidth = xExpr.EvaluateDouble( this, environment );
					this.DefaultWidth = defaultWidth;
				}
			}

			xExpr = element.DefaultHeightExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.DefaultHeightExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double defaultHeight = xExpr.EvaluateDouble( this, environment );
					this.DefaultHeight = defaultHeight;
				}
			}

			xExpr = element.WidthExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.WidthExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double width = xExpr.EvaluateDouble( this, environment );
					this.Width = width;
				}
			}

			xExpr = element.HeightExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.HeightExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double height = xExpr.EvaluateDouble( this, environment );
					this.Height = height;
				}
			}

			// The SizeD result is cast to SizeF for the Size property, whose setter casts it back
			// to SizeD.
			SizeDExpression sizeExpr = element.SizeExpression;
			if( sizeExpr != null )
			{
				tmpSchedule = sizeExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.SizeExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					SizeD size = sizeExpr.EvaluateSizeD( this, environment );
					this.Size = ( SizeF )size;
				}
			}

			// SizeLimitOverrides replaces the whole SizeLimits. Any MinWidth through Size values
			// applied above at the same time are lost.
			SizeLimitsExpression sizeLimitsExpr = element.SizeLimitOverridesExpression;
			if( sizeLimitsExpr != null )
			{
				tmpSchedule = sizeLimitsExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.SizeLimitOverridesExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					SizeLimits sizeLimits = sizeLimitsExpr.EvaluateSizeLimits( this, environment );
					this.SizeLimitOverrides = sizeLimits;
				}
			}

			// Weight is stored as an override and copied into the Area by PrepareRender.
			xExpr = element.WeightExpression;
			if( xExpr != null )
			{
				tmpSchedule = xExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.WeightExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					double weight = xExpr.EvaluateDouble( this, environment );
					this.Weight = weight;
				}
			}

			// visibleExpr is reused for the boolean UseDefault expressions.
			visibleExpr = element.UseDefaultWidthExpression;
			if( visibleExpr != null )
			{
				tmpSchedule = visibleExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.UseDefaultWidthExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					bool useDefaultWidth = visibleExpr.EvaluateBoolean( this, environment );
					this.UseDefaultWidth = useDefaultWidth;
				}
			}

			visibleExpr = element.UseDefaultHeightExpression;
			if( visibleExpr != null )
			{
				tmpSchedule = visibleExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.UseDefaultHeightExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					bool useDefaultHeight = visibleExpr.EvaluateBoolean( this, environment );
					this.UseDefaultHeight = useDefaultHeight;
				}
			}

			// UseDefaultSize runs after UseDefaultWidth and UseDefaultHeight, so when all three
			// are due it sets both flags to its own result.
			visibleExpr = element.UseDefaultSizeExpression;
			if( visibleExpr != null )
			{
				tmpSchedule = visibleExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.UseDefaultSizeExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					bool useDefaultSize = visibleExpr.EvaluateBoolean( this, environment );
					this.UseDefaultSize = useDefaultSize;
				}
			}

			StepRuleCollectionExpression stepRulesExpr = element.HorizontalStepRulesExpression;
			if( stepRulesExpr != null )
			{
				tmpSchedule = stepRulesExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.HorizontalStepRulesExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					StepRuleCollection stepRules = stepRulesExpr.EvaluateStepRuleCollection( this, environment );
					this.HorizontalStepRules = stepRules;
				}
			}

			stepRulesExpr = element.VerticalStepRulesExpression;
			if( stepRulesExpr != null )
			{
				tmpSchedule = stepRulesExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.VerticalStepRulesExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					StepRuleCollection stepRules = stepRulesExpr.EvaluateStepRuleCollection( this, environment );
					this.VerticalStepRules = stepRules;
				}
			}

			// StepRules follows the horizontal and vertical rules and writes the same collection
			// to both axes, replacing them.
			stepRulesExpr = element.StepRulesExpression;
			if( stepRulesExpr != null )
			{
				tmpSchedule = stepRulesExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.StepRulesExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					StepRuleCollection stepRules = stepRulesExpr.EvaluateStepRuleCollection( this, environment );
					this.StepRules = stepRules;
				} // if
			} // if

			LayouterExpression layouterExpr = element.LayouterExpression;
			if( layouterExpr != null )
			{
				tmpSchedule = layouterExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.LayouterExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					Layouter layouter = layouterExpr.EvaluateLayouter( this, environment );
					this.Layouter = layouter;
				} // if
			}

			// This only changes RepeatWithElement. The RendererDictionary hookup is made by
			// InitializeRepeatWith, which only SetupRender calls, after the OnSetup expressions.
			ElementExpression elementExpr = element.RepeatWithExpression;
			if( elementExpr != null )
			{
				tmpSchedule = elementExpr.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.RepeatWithExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					Element repeatWith = elementExpr.EvaluateElement( this, environment );
					this.RepeatWithElement = repeatWith;
				}
			}

			// Evaluated last. BorderElementRenderers takes its capacity from Borders the first
			// time it is read.
			BorderCollectionExpression bordersExpression = element.BordersExpression;
			if( bordersExpression != null )
			{
				tmpSchedule = bordersExpression.EvaluationSchedule;
				if( tmpSchedule == ExpressionSchedule.DontCare )
					tmpSchedule = element.BordersExpressionSchedule;

				if( tmpSchedule == currentTime )
				{
					BorderCollection borders = bordersExpression.EvaluateBorderCollection( this, environment );
					this.Borders = borders;
				}
			}
		}
		#endregion

		#region Element member evaluation
		/*
		 * Since the Element object is immutable, reflection calls to evaluate the member
		 * expressions at arbitrary time will fail if there is a cyclical reference: since the
		 * element will be immutable, the expression cannot be associated with the element as
		 * part of a post-deserialization pass.
		 * 
		 * In addition, it's generally a bad idea to derive from the Element object. Anyway,
		 * immuatable properties are not property patterns supported by the property architecture.
		 * 
		 * Renderers are where the properties of the Element object should derive. Either through
		 * static overrides or overriding properties.
		 */

		[BindToElementExpression( "VisibleExpression", "VisibleExpressionSchedule" )]
		public bool Visible
		{
			get
			{
				// The Contains check separates an override of false from no override at all.
				// Without an override the Element's value is returned.
				if( this.PropertyTable.Contains( VisiblePropertyKey ) )
				{
					return ( bool )this.PropertyTable[ VisiblePropertyKey ];
				}
				else
				{
					return this.Element.Visible;
				}
			}
			set
			{
				this.PropertyTable[ VisiblePropertyKey ] = value;
			}
		}

		[BindToElementExpression( "XExpression", "XExpressionSchedule" )]
		public double X
		{
			// Reads the effective bounds (override or Element), changes X and stores the whole
			// rectangle as an override. For example, Element bounds (10, 20, 100, 50) with X = 30
			// store (30, 20, 100, 50), and FixedBounds no longer falls back to the Element after
			// that. X has no getter.
			set
			{
				RectangleD fixedBounds = this.FixedBounds;
				fixedBounds.X = value;
				this.FixedBounds = fixedBounds;
			}
		}

		[BindToElementExpression( "YExpression", "YExpressionSchedule" )]
		public double Y
		{
			set
			{
				// Same read-modify-write as X, for the Y coordinate.
				RectangleD fixedBounds = this.FixedBounds;
				fixedBounds.Y = value;
				this.FixedBounds = fixedBounds;
			}
		}

		[BindToElementExpression( "LocationExpression", "LocationExpressionSchedule" )]
		public PointD Location
		{
			set
			{
				// Replaces X and Y together and keeps the current size.
				RectangleD fixedBounds = this.FixedBounds;
				fixedBounds.Location = value;
				this.FixedBounds = fixedBounds;
			}
		}

		[BindToElementExpression( "FixedBoundsExpression", "FixedBoundsExpressionSchedule" )]
		public RectangleD FixedBounds
		{
			get
			{
				if( this.PropertyTable.Contains( FixedBoundsPropertyKey ) )
				{
					// The stored value is converted to System.Drawing.RectangleF, whose fields are
					// float, and converted back to RectangleD on return.
					return ( RectangleF )( RectangleD )this.PropertyTable[ FixedBoundsPropertyKey ];
				}
				else
				{
					return this.Element.FixedBounds;
				}
			}
			set
			{
				this.PropertyTable[ FixedBoundsPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "RelativeBoundsExpression", "RelativeBoundsExpressionSchedule" )]
		public RectangleFlags RelativeBounds
		{
			get
			{
				// RelativeBounds is never set by EvaluateExpressions in this class, so it stays on
				// the Element value unless something else assigns it.
				if( this.PropertyTable.Contains( RelativeBoundsPropertyKey ) )
				{
					return ( RectangleFlags )this.PropertyTable[ RelativeBoundsPropertyKey ];
				}
				else
				{
					return this.Element.RelativeBounds;
				}
			}
			set
			{
				this.PropertyTable[ RelativeBoundsPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "MinWidthExpression", "MinWidthExpressionSchedule" )]
		public double MinWidth
		{
			set
			{
				// Read-modify-write of the effective size limits: the current limits (override or
				// Element) are read, one field is changed, and the whole SizeLimits is stored as
				// an override. The setters below follow the same pattern.
				SizeLimits sizeLimits = this.SizeLimitOverrides;
				sizeLimits.MinSize.Width = value;
				this.SizeLimitOverrides = sizeLimits;
			}
		}

		[BindToElementExpression( "MinHeightExpression", "MinHeightExpressionSchedule" )]
		public double MinHeight
		{
			set
			{
				SizeLimits sizeLimits = this.SizeLimitOverrides;
				sizeLimits.MinSize.Height = value;
				this.SizeLimitOverrides = sizeLimits;
			}
		}

		[BindToElementExpression( "MaxWidthExpression", "MaxWidthExpressionSchedule" )]
		public double MaxWidth
		{
			set
			{
				SizeLimits sizeLimits = this.SizeLimitOverrides;
				sizeLimits.MaxSize.Width = value;
				this.SizeLimitOverrides = sizeLimits;
			}
		}

		[BindToElementExpression( "MaxHeightExpression", "MaxHeightExpressionSchedule" )]
		public double MaxHeight
		{
			set
			{
				SizeLimits sizeLimits = this.SizeLimitOverrides;
				sizeLimits.MaxSize.Height = value;
				this.SizeLimitOverrides = sizeLimits;
			}
		}

		[BindToElementExpression( "DefaultWidthExpression", "DefaultWidthExpressionSchedule" )]
		public double DefaultWidth
		{
			set
			{
				SizeLimits sizeLimits = this.SizeLimitOverrides;
				sizeLimits.DefaultSize.Width = value;
				this.SizeLimitOverrides = sizeLimits;
			}
		}

		[BindToElementExpression( "DefaultHeightExpression", "DefaultHeightExpressionSchedule" )]
		public double DefaultHeight
		{
			set
			{
				SizeLimits sizeLimits = this.SizeLimitOverrides;
				sizeLimits.DefaultSize.Height = value;
				this.SizeLimitOverrides = sizeLimits;
			}
		}

		[BindToElementExpression( "WidthExpression", "WidthExpressionSchedule" )]
		public double Width
		{
			set
			{
				SizeLimits sizeLimits = this.SizeLimitOverrides;
				// Width sets FixedWidth, unlike the MinWidth, MaxWidth and DefaultWidth setters,
				// which change the size fields.
				sizeLimits.FixedWidth = value;
				this.SizeLimitOverrides = sizeLimits;
			}
		}

		[BindToElementExpression( "HeightExpression", "HeightExpressionSchedule" )]
		public double Height
		{
			set
			{
				SizeLimits sizeLimits = this.SizeLimitOverrides;
				sizeLimits.FixedHeight = value;
				this.SizeLimitOverrides = sizeLimits;
			}
		}

		[BindToElementExpression( "SizeExpression", "SizeExpressionSchedule" )]
		public SizeF Size
		{
			set
			{
				SizeLimits sizeLimits = this.SizeLimitOverrides;
				// Sets both fixed dimensions at once from the SizeF, converted to SizeD.
				sizeLimits.FixedSizeD = ( SizeD )value;
				this.SizeLimitOverrides = sizeLimits;
			}
		}

		[BindToElementExpression( "SizeLimitOverridesExpression", "SizeLimitOverridesExpressionSchedule" )]
		public SizeLimits SizeLimitOverrides
		{
			get
			{
				// Falls back to the Element's SizeLimitOverrides when no override has been stored.
				if( this.PropertyTable.Contains( SizeLimitOverridesPropertyKey ) )
				{
					return ( SizeLimits )this.PropertyTable[ SizeLimitOverridesPropertyKey ];
				}
				else
				{
					return this.Element.SizeLimitOverrides;
				}
			}
			set
			{
				this.PropertyTable[ SizeLimitOverridesPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "WeightExpression", "WeightExpressionSchedule" )]
		public double Weight
		{
			get
			{
				if( this.PropertyTable.Contains( WeightPropertyKey ) )
				{
					// Stored boxed as double, so the unboxing cast expects exactly a double.
					return ( double )this.PropertyTable[ WeightPropertyKey ];
				}
				else
				{
					return this.Element.Weight;
				}
			}
			set
			{
				this.PropertyTable[ WeightPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "UseDefaultWidthExpression", "UseDefaultWidthExpressionSchedule" )]
		public bool UseDefaultWidth
		{
			get
			{
				// The same Contains-then-fallback pattern as Visible, so a stored false is kept.
				if( this.PropertyTable.Contains( UseDefaultWidthPropertyKey ) )
				{
					return ( bool )this.PropertyTable[ UseDefaultWidthPropertyKey ];
				}
				else
				{
					return this.Element.UseDefaultWidth;
				}
			}
			set
			{
				this.PropertyTable[ UseDefaultWidthPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "UseDefaultHeightExpression", "UseDefaultHeightExpressionSchedule" )]
		public bool UseDefaultHeight
		{
			get
			{
				if( this.PropertyTable.Contains( UseDefaultHeightPropertyKey ) )
				{
					return ( bool )this.PropertyTable[ UseDefaultHeightPropertyKey ];
				}
				else
				{
					return this.Element.UseDefaultHeight;
				}
			}
			set
			{
				this.PropertyTable[ UseDefaultHeightPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "UseDefaultSizeExpression", "UseDefaultSizeExpressionSchedule" )]
		public bool UseDefaultSize
		{
			set
			{
				// Write-only. It sets both axis flags to the same value, and each then holds its
				// own override.
				this.UseDefaultWidth = value;
				this.UseDefaultHeight = value;
			}
		}

		[BindToElementExpression( "HorizontalStepRulesExpression", "HorizontalStepRulesExpressionSchedule" )]
		public StepRuleCollection HorizontalStepRules
		{
			get
			{
				// Without an override, the Element's horizontal rules are returned.
				if( this.PropertyTable.Contains( HorizontalStepRulesPropertyKey ) )
				{
					return ( StepRuleCollection )this.PropertyTable[ HorizontalStepRulesPropertyKey ];
				}
				else
				{
					return this.Element.HorizontalStepRules;
				}
			}
			set
			{
				this.PropertyTable[ HorizontalStepRulesPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "VerticalStepRulesExpression", "VerticalStepRulesExpressionSchedule" )]
		public StepRuleCollection VerticalStepRules
		{
			get
			{
				if( this.PropertyTable.Contains( VerticalStepRulesPropertyKey ) )
				{
					return ( StepRuleCollection )this.PropertyTable[ VerticalStepRulesPropertyKey ];
				}
				else
				{
					return this.Element.VerticalStepRules;
				}
			}
			set
			{
				this.PropertyTable[ VerticalStepRulesPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "StepRulesExpression", "StepRulesExpressionSchedule" )]
		public StepRuleCollection StepRules
		{
			set
			{
				// Both axes receive the same collection instance.
				this.HorizontalStepRules = value;
				this.VerticalStepRules = value;
			}
		}
		#endregion

		[BindToElementExpression( "LayouterExpression", "LayouterExpressionSchedule" )]
		public Layouter Layouter
		{
			get
			{
				// Copied into the Area by PrepareRender on every visible pass.
				if( this.PropertyTable.Contains( LayouterPropertyKey ) )
				{
					return ( Layouter )this.PropertyTable[ LayouterPropertyKey ];
				}
				else
				{
					return this.Element.Layouter;
				}
			}
			set
			{
				this.PropertyTable[ LayouterPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "RepeatWithExpression", "RepeatWithExpressionSchedule" )]
		public Element RepeatWithElement
		{
			get
			{
				if( this.PropertyTable.Contains( RepeatWithElementPropertyKey ) )
				{
					return ( Element )this.PropertyTable[ RepeatWithElementPropertyKey ];
				}
				else
				{
					// The fallback comes from Element.RepeatWith, which is named differently from
					// this property.
					return this.Element.RepeatWith;
				}
			}
			set
			{
				this.PropertyTable[ RepeatWithElementPropertyKey ] = value;
			}
		}

		[BindToElementExpression( "BordersExpression", "BordersExpressionSchedule" )]
		public BorderCollection Borders
		{
			get
			{
				// The Element's collection is returned when no override exists.
				if( this.PropertyTable.Contains( BordersPropertyKey ) )
				{
					return ( BorderCollection )this.PropertyTable[ BordersPropertyKey ];
				}
				else
				{
					return this.Element.Borders;
				}
			}
			set
			{
				this.PropertyTable[ BordersPropertyKey ] = value;
			}
		}

		public bool FavorPhysicalWidth
		{
			get
			{
				// Has no override slot and always reads the Element.
				return this.Element.FavorPhysicalWidth;
			}
		}

		public bool FavorPhysicalHeight
		{
			get
			{
				return this.Element.FavorPhysicalHeight;
			}
		}

		public object Tag
		{
			get
			{
				// Unlike the other getters, this has no Contains check and no Element fallback, so
				// it returns whatever PropertyTable yields for the key.
				return this.PropertyTable[ TagPropertyKey ];
			}
			set
			{
				this.PropertyTable[ TagPropertyKey ] = value;
			}
		}
	} // ElementRenderer

} // namespace Xceed.Reporting.Paper.Render
