/*
 * Describes an element that only takes up space, with its size bounds given by a SizeLimits
 * object. Every constructor goes through Initialize, which replaces null limits with an infinite
 * min/max. So a plain Spacer has no bounds of its own, and the SizeLimits getter never returns
 * null. The limits object is exposed read-only but can be changed in place, as subclasses do. An
 * optional expression with a schedule defaulting to EveryPage is only stored here.
 */
using System.ComponentModel;
using System.Drawing;

using Xceed.Reporting.Paper.Render;


namespace Xceed.Reporting.Paper
{
	[ 
	  DefaultRenderer( typeof( SpacerRenderer ) ),
	]
	internal class Spacer : Element
	{
		#region Variables --------------------------------------------------
		protected SizeLimits SizeLimitsInternal;
		protected SizeLimitsExpression SizeLimitsExpressionInternal;
		protected ExpressionSchedule SizeLimitsExpressionScheduleInternal;
		/// <summary>
		/// Public field that no constructor sets, so it stays false unless a caller changes it.
		/// </summary>
		public bool DemandMaximumSize;
		#endregion

		#region Constructors -----------------------------------------------
		public Spacer() 
			: base()
		{
			Initialize( null );
		}

		public Spacer( double weight ) 
			: base()
		{
			Initialize( null );
			// Weight is set after Initialize, with the limits left infinite.
			Weight = weight;
		}

		public Spacer( SizeF minSpace ) 
			: base()
		{
			// Starts from the infinite limits and raises only the minimum. For example, (0, 20)
			// requires at least 20 units of height and places no bound on the maximum.
			SizeLimits sizeLimits = ( SizeLimits ) Limits.InfiniteMinMax;
			sizeLimits.MinSize = minSpace;
			Initialize( sizeLimits );
		}

		public Spacer( SizeLimits sizeLimits )
			: base()
		{
			Initialize( sizeLimits );
		}

		private void Initialize( SizeLimits sizeLimits )
		{
			if ( sizeLimits == null )
				sizeLimits = ( SizeLimits ) Limits.InfiniteMinMax;

			SizeLimitsInternal           = sizeLimits;
			SizeLimitsExpressionInternal = null;
			SizeLimitsExpressionScheduleInternal = ExpressionSchedule.EveryPage;
		}
		#endregion

		#region Properties -------------------------------------------------
		#region SizeLimits Property
		/// <summary>
		/// Getter only: callers change the limits through the returned object rather than by
		/// replacing it.
		/// </summary>
		public SizeLimits SizeLimits
		{
			get
			{
				return SizeLimitsInternal;
			}
		}
		#endregion

		#region SizeLimitsExpression Property
		[DefaultValue( (SizeLimitsExpression) null )]
		public SizeLimitsExpression SizeLimitsExpression
		{
			get
			{
				return SizeLimitsExpressionInternal;
			}
			set
			{
				SizeLimitsExpressionInternal = value;
			}
		}
		#endregion

		#region SizeLimitsExpressionSchedule Property
		[
		DefaultValue( ExpressionSchedule.EveryPage ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public ExpressionSchedule SizeLimitsExpressionSchedule
		{
			get
			{
				return SizeLimitsExpressionScheduleInternal;
			}
			set
			{
				SizeLimitsExpressionScheduleInternal = value;
			}
		}
		#endregion
		#endregion
	}
}
