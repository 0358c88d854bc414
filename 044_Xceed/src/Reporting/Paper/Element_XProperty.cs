using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets the horizontal optimal position of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidPosition" />).
		/// </value>
		[DefaultValue( double.NaN )]
		public double X
		{
			// X is part of FixedBounds. Setting FixedBounds or Location replaces X, and setting X
			// changes FixedBounds.X.
			get { return this.FixedBoundsInternal.X; }
			set { this.FixedBoundsInternal.X = value; }
		}

		/// <summary>
		///   Gets or sets the horizontal optimal position of the element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression XExpression
		{
			get { return this.XExpressionInternal; }
			set { this.XExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="XExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule XExpressionSchedule
		{
			get { return this.XExpressionScheduleInternal; }
			set { this.XExpressionScheduleInternal = value; }
		}

		#region Internals

		/// <summary>
		/// The accessors only store the expression, apart from the literal X; none of them
		/// evaluates it.
		/// </summary>
		protected DoubleExpression XExpressionInternal;
		protected ExpressionSchedule XExpressionScheduleInternal;

		#endregion
	}
}
