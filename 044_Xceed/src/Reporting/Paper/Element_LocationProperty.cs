using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets the optimal position of the element's bottom left corner.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidPosition" />).
		/// </value>
		[DefaultValue( typeof( PointD ), "Xceed.Reporting.Paper.Limits.InvalidPosition" )]
		public PointD Location
		{
			// Reads and writes FixedBoundsInternal, the same storage as X and Y, so assigning
			// Location sets both coordinates at once.
			get { return this.FixedBoundsInternal.Location; }
			set { this.FixedBoundsInternal.Location = value; }
		}

		/// <summary>
		///   Gets or sets the optimal position of the element's bottom left corner.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public PointDExpression LocationExpression
		{
			// Stored apart from XExpression and YExpression, so setting one does not clear the
			// others.
			get { return this.LocationExpressionInternal; }
			set { this.LocationExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="LocationExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule LocationExpressionSchedule
		{
			get { return this.LocationExpressionScheduleInternal; }
			set { this.LocationExpressionScheduleInternal = value; }
		}

		#region Internals

		protected PointDExpression LocationExpressionInternal;
		protected ExpressionSchedule LocationExpressionScheduleInternal;

		#endregion
	}
}
