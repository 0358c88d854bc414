using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets the optimal position and size of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = <see cref="Limits.InvalidBounds" />.
		/// </value>
		[DefaultValue( typeof( RectangleD ), "Xceed.Reporting.Paper.Limits.InvalidBounds" )]
		public RectangleD FixedBounds
		{
			// X, Y and Location all read this same rectangle, so assigning FixedBounds replaces
			// all three.
			get { return this.FixedBoundsInternal; }
			set { this.FixedBoundsInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal position and size of the element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public RectangleDExpression FixedBoundsExpression
		{
			get { return this.FixedBoundsExpressionInternal; }
			set { this.FixedBoundsExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="FixedBoundsExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule FixedBoundsExpressionSchedule
		{
			get { return this.FixedBoundsExpressionScheduleInternal; }
			set { this.FixedBoundsExpressionScheduleInternal = value; }
		}

		#region Internals

		/// <summary>
		/// A field initializer runs before every constructor body, so Initialize does not need to
		/// set this.
		/// </summary>
		protected RectangleD FixedBoundsInternal   = Limits.InvalidBounds;

		protected RectangleDExpression FixedBoundsExpressionInternal;
		protected ExpressionSchedule FixedBoundsExpressionScheduleInternal;

		#endregion
	}
}
