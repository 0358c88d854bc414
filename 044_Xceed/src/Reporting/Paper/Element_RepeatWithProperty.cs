using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets another element in this paginated working area such that
		///   both have identical internal horizontal (vertical) element dividers.
		/// </summary>
		/// <value>
		///   Value of interest. Default = null.
		/// </value>
		/// <remarks>
		///   <para>
		///     Specifying two elements forces them to share common structures, causing them
		///     to have equal spans and differing row structures.
		///   </para>
		///	</remarks>
		[DefaultValue( null )]
		public Element RepeatWith
		{
			// The setter stores any element, including null, without checks.
			get { return this.RepeatWithInternal; }
			set { this.RepeatWithInternal = value; }
		}

		/// <summary>
		///   Gets or sets another element in this paginated working area such that
		///   both have identical internal horizontal (vertical) element dividers.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public ElementExpression RepeatWithExpression
		{
			// Unlike most expressions, Initialize schedules this one OnSetup rather than
			// EveryPage.
			get { return this.RepeatWithExpressionInternal; }
			set { this.RepeatWithExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="RepeatWithExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.OnSetup" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.OnSetup )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule RepeatWithExpressionSchedule
		{
			get { return this.RepeatWithExpressionScheduleInternal; }
			set { this.RepeatWithExpressionScheduleInternal = value; }
		}

		#region Internals

		/// <summary>
		/// Initialize sets this to null explicitly, which equals the field default.
		/// </summary>
		protected Element RepeatWithInternal;
		protected ElementExpression RepeatWithExpressionInternal;
		protected ExpressionSchedule RepeatWithExpressionScheduleInternal;

		#endregion
	}
}
