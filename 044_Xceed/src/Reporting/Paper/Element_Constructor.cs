/*
 * Builds an Element with its defaults and gives it a component lifetime. Every public constructor
 * funnels into Initialize, which fills a null layouter or border collection with a default,
 * creates the property table and seeds each value and expression schedule. Disposal follows the
 * finalizer/Dispose(bool) pattern, with Dispose(bool) left as a virtual hook for subclasses.
 */
using System;
using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	[DefaultRenderer( typeof( Render.ElementRenderer ) )]
	abstract partial class Element : IComponent
	{
		public Element()
		{
			Initialize( null, null );
		}

		public Element( Layouter layouter )
		{
			Initialize( layouter, null );
		}

		public Element( BorderCollection borders )
		{
			Initialize( null, borders );
		}

		public Element( Layouter layouter, BorderCollection borders )
		{
			Initialize( layouter, borders );
		}

		/// <summary>
		/// The border array is wrapped in a new BorderCollection, so Initialize always receives a
		/// non-null collection on this path.
		/// </summary>
		public Element( params Border[] borders )
		{
			Initialize( null, new BorderCollection( borders ) );
		}

		/// <summary>
		/// Shared by all constructors. A null argument never reaches the fields: callers may pass
		/// null for either parameter to get the defaults.
		/// </summary>
		private void Initialize( Layouter layouter, BorderCollection borders )
		{
			// The table must exist before Name is assigned below, because Name's setter writes
			// into this dictionary.
			this.PropertyTable = new Utils.Collections.LightHashtable();

			// With no layouter given, the shared Layouters.AreaLayouter is used.
			if( layouter == null )
				layouter = Layouters.AreaLayouter;

			if( borders == null )
				borders = new BorderCollection();

			this.BordersInternal = borders;
			this.LayouterInternal = layouter;

			// Storing an empty string makes Name's getter return "" rather than null.
			this.Name                               = string.Empty;
			this.Tag                                = null;

			// Sets the Visible bit (0x40) in Flags; the other flag bits keep their field default
			// of zero.
			this.Visible                            = true;
			this.WeightInternal                     = 100.0;

			// Starts with no size overrides, so MinWidth, Width and the related properties read
			// from an invalid MinMax until set.
			this.SizeLimitOverridesInternal         = ( SizeLimits )Limits.InvalidMinMax;
			this.RepeatWithInternal                 = null;

			this.HorizontalStepRulesInternal        = new StepRuleCollection();
			this.VerticalStepRulesInternal          = new StepRuleCollection();

			// Most expression schedules default to EveryPage; RepeatWith and Borders below are the
			// exceptions.
			this.XExpressionScheduleInternal                      = ExpressionSchedule.EveryPage;
			this.YExpressionScheduleInternal                      = ExpressionSchedule.EveryPage;

			this.LocationExpressionScheduleInternal               = ExpressionSchedule.EveryPage;
			this.FixedBoundsExpressionScheduleInternal            = ExpressionSchedule.EveryPage;

			this.RelativeBoundsExpressionScheduleInternal         = ExpressionSchedule.EveryPage;

			this.MinWidthExpressionScheduleInternal               = ExpressionSchedule.EveryPage;
			this.MinHeightExpressionScheduleInternal              = ExpressionSchedule.EveryPage;
			this.MaxWidthExpressionScheduleInternal               = ExpressionSchedule.EveryPage;
			this.MaxHeightExpressionScheduleInternal              = ExpressionSchedule.EveryPage;

			this.DefaultWidthExpressionScheduleInternal           = ExpressionSchedule.EveryPage;
			this.DefaultHeightExpressionScheduleInternal          = ExpressionSchedule.EveryPage;

			this.WidthExpressionScheduleInternal                  = ExpressionSchedule.EveryPage;
			this.HeightExpressionScheduleInternal                 = ExpressionSchedule.EveryPage;

			this.SizeExpressionScheduleInternal                   = ExpressionSchedule.EveryPage;

			this.SizeLimitOverridesExpressionScheduleInternal     = ExpressionSchedule.EveryPage;

			this.WeightExpressionScheduleInternal                 = ExpressionSchedule.EveryPage;

			this.LayouterExpressionScheduleInternal               = ExpressionSchedule.EveryPage;

			this.UseDefaultWidthExpressionScheduleInternal        = ExpressionSchedule.EveryPage;
			this.UseDefaultHeightExpressionScheduleInternal       = ExpressionSchedule.EveryPage;

			this.UseDefaultSizeExpressionScheduleInternal         = ExpressionSchedule.EveryPage;

			this.HorizontalStepRulesExpressionScheduleInternal    = ExpressionSchedule.EveryPage;
			this.VerticalStepRulesExpressionScheduleInternal      = ExpressionSchedule.EveryPage;

			this.StepRulesExpressionScheduleInternal              = ExpressionSchedule.EveryPage;

			// RepeatWith is scheduled OnSetup and Borders OnCreation.
			this.RepeatWithExpressionScheduleInternal             = ExpressionSchedule.OnSetup;

			this.BordersExpressionScheduleInternal                = ExpressionSchedule.OnCreation;

			this.VisibleExpressionScheduleInternal                = ExpressionSchedule.EveryPage;
		}

		#region IDisposable Members

		/// <summary>
		/// Runs only if Dispose() was not called, and passes false so managed resources are not
		/// touched.
		/// </summary>
		~Element()
		{
			this.Dispose( false );
		}

		public void Dispose()
		{
			this.Dispose( true );
			// Once disposed explicitly, the finalizer is not needed.
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Empty here; derived elements override it to release their resources.
		/// </summary>
		protected virtual void Dispose( bool disposeManagedResources )
		{
		}

		#endregion

		#region IComponent Members

		/// <summary>
		///   Gets or sets the one-dimensional minimum, maximum, and default size limits of this element.
		/// </summary>
		[DefaultValue( null )]
		public MinMax FixedMinMax
		{
			get { return m_fixedMinMax; }
			set { m_fixedMinMax = value; }
		}

		private MinMax m_fixedMinMax;

		event EventHandler System.ComponentModel.IComponent.Disposed
		{
			add { }
			remove { }
		}

		/// <summary>
		/// Explicit implementation, so the site is reached only through an IComponent reference; it
		/// is held in m_site.
		/// </summary>
		ISite System.ComponentModel.IComponent.Site
		{
			get { return m_site; }
			set { m_site = value; }
		}

		private ISite m_site;

		#endregion
	}
}
