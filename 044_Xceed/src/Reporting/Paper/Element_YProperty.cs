using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets the position of the element's bottom edge.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidPosition" />).
		/// </value>
		[DefaultValue( double.NaN )]
		public double Y
		{
			// Y is part of FixedBounds. Setting FixedBounds or Location replaces Y, and setting Y
			// changes FixedBounds.Y.
			get { return this.FixedBoundsInternal.Y; }
			set { this.FixedBoundsInternal.Y = value; }
		}

		/// <summary>
		///   Gets or sets the position of the element's bottom edge.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression YExpression
		{
			// Setting the expression leaves Y unchanged, since the two are stored separately.
			get { return this.YExpressionInternal; }
			set { this.YExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="YExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule YExpressionSchedule
		{
			get { return this.YExpressionScheduleInternal; }
			set { this.YExpressionScheduleInternal = value; }
		}

		#region Internals

		protected DoubleExpression YExpressionInternal;
		protected ExpressionSchedule YExpressionScheduleInternal;

		#endregion
	}
}
