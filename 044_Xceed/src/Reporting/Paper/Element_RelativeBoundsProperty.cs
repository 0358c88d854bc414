using System;
using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets flags that indicate how to interpret the values of <see cref="X" />, <see cref="Y" />,
		///   <see cref="Location" />, <see cref="Width" />, <see cref="Height" />, <see cref="Size" />,
		///   and <see cref="FixedBounds" /> properties.
		/// </summary>
		public RectangleFlags RelativeBounds
		{
			// RelativeBounds uses only the low four bits of Flags. The mask keeps the other flags
			// out of the result.
			get { return (RectangleFlags)( this.Flags & (int)FlagMasks.RelativeBounds ); }
			set
			{
				// Clears the old bits first, then keeps only the low four bits of the new value,
				// so higher bits are dropped. Example: Flags 0x45 with value 0x1A becomes 0x40 |
				// 0x0A = 0x4A.
				this.Flags &= ~(int)FlagMasks.RelativeBounds;
				this.Flags |= (int)value & (int)FlagMasks.RelativeBounds;
			}
		}

		/// <summary>
		///   Gets or sets the expression that indicates how to interpret the values of <see cref="X" />, <see cref="Y" />,
		///   <see cref="Location" />, <see cref="Width" />, <see cref="Height" />, <see cref="Size" />,
		///   and <see cref="FixedBounds" /> properties.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public RectangleFlagsExpression RelativeBoundsExpression
		{
			get { return this.RelativeBoundsExpressionInternal; }
			set { this.RelativeBoundsExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="RelativeBoundsExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule RelativeBoundsExpressionSchedule
		{
			get { return this.RelativeBoundsExpressionScheduleInternal; }
			set { this.RelativeBoundsExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   <i>This member supports the Xceed infrastructure and is not intended to be used directly from your code.</i>
		/// </summary>
		[Flags]
		private enum FlagMasks
			: int
		{
			/// <summary>
			/// Each mask equals 1 shifted left by the matching FlagBits entry, for example 0x40 = 1
			/// &lt;&lt; 6. Change both enums together.
			/// </summary>
			RelativeBounds     = 0x0F,

			UseDefaultWidth    = 0x10,
			UseDefaultHeight   = 0x20,

			Visible            = 0x40,

			FavorPhysicalWidth = 0x80,
			FavorPhysicalHeight= 0x100,
		}

		/// <summary>
		///   <i>This member supports the Xceed infrastructure and is not intended to be used directly from your code.</i>
		/// </summary>
		private enum FlagBits
			: int
		{
			/// <summary>
			/// Bit positions for the masks above. Bits 0 to 8 are in use, which is why
			/// FirstUnusedFlagBit is 9.
			/// </summary>
			RelativeBounds = 0,

			UseDefaultWidth    = 4,
			UseDefaultHeight   = 5,

			Visible            = 6,

			FavorPhysicalWidth = 7,
			FavorPhysicalHeight= 8,
		}

		#region Internals

		protected RectangleFlagsExpression RelativeBoundsExpressionInternal;
		protected ExpressionSchedule RelativeBoundsExpressionScheduleInternal;

		#endregion
	}
}
