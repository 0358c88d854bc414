using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets the collection of borders this element uses.
		/// </summary>
		public BorderCollection Borders
		{
			// Borders and Margins share BordersInternal, so either name reads and replaces the
			// same collection.
			get { return this.BordersInternal; }
			set { this.BordersInternal = value; }
		}

		/// <summary>
		///   Gets or sets the collection of borders this element uses.
		/// </summary>
		public BorderCollection Margins
		{
			// Alias of Borders, backed by the same field.
			get { return this.BordersInternal; }
			set { this.BordersInternal = value; }
		}

		/// <summary>
		///   Gets or sets an expression representing the <see cref="Xceed.Reporting.Paper.BorderCollection" />
		///   that this element uses.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public BorderCollectionExpression BordersExpression
		{
			// Initialize schedules this expression OnCreation.
			get { return this.BordersExpressionInternal; }
			set { this.BordersExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="BordersExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.OnCreation" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.Never )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule BordersExpressionSchedule
		{
			get { return this.BordersExpressionScheduleInternal; }
			set { this.BordersExpressionScheduleInternal = value; }
		}

		#region Internals

		/// <summary>
		/// Not null after construction, since Initialize substitutes an empty collection. The
		/// setters accept null.
		/// </summary>
		protected BorderCollection BordersInternal;
		protected BorderCollectionExpression BordersExpressionInternal;
		protected ExpressionSchedule BordersExpressionScheduleInternal;

		#endregion
	}
}
