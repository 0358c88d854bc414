using System;
using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets a value indicating whether this element is visible.
		/// </summary>
		[DefaultValue( true )]
		public bool Visible
		{
			// Bit 0x40 of Flags. Initialize sets it, so elements start visible.
			get { return ( this.Flags & (int)FlagMasks.Visible ) != 0; }
			set
			{
				// Touches only this bit; RelativeBounds and the other flags are kept.
				if( value )
					this.Flags |= (int)FlagMasks.Visible;
				else
					this.Flags &= ~(int)FlagMasks.Visible;
			}
		}

		/// <summary>
		///   Gets or sets the expression that determines whether this element is visible.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public BooleanExpression VisibleExpression
		{
			// Stored apart from Visible, so setting it leaves the Visible bit unchanged.
			get { return this.VisibleExpressionInternal; }
			set { this.VisibleExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="VisibleExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule VisibleExpressionSchedule
		{
			get { return this.VisibleExpressionScheduleInternal; }
			set { this.VisibleExpressionScheduleInternal = value; }
		}

		#region Internals

		protected BooleanExpression VisibleExpressionInternal;
		protected ExpressionSchedule VisibleExpressionScheduleInternal;

		#endregion
	}
}
