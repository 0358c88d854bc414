/*
 * Describes a fill that paints a single colour through a SolidBrush held by the Fill base class.
 * Every constructor without a brush chains to SolidFill(Color), which hands the colour to the base
 * and then writes it onto the brush. The brush constructor instead hands over the brush and copies
 * its colour. Color reads and writes the brush directly, while ColorExpression and its schedule,
 * which defaults to EveryPage, are only stored here.
 */
using System.ComponentModel;
using System.Drawing;

using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	[ 
	  DefaultRenderer( typeof( SolidFillRenderer ) ), 
	]
	internal class SolidFill : Fill
	{
		#region Variables --------------------------------------------------
		protected ColorExpression    ColorExpressionInternal;
		protected ExpressionSchedule ColorExpressionScheduleInternal;
		#endregion

		#region Constructors -----------------------------------------------
		public SolidFill()
			: this( Color.Transparent )
		{
		}

		/// <summary>
		/// Starts transparent, then sets a minimum size on the size overrides the base class
		/// provides.
		/// </summary>
		public SolidFill( SizeF minSize )
			: this( Color.Transparent )
		{
			SizeLimitOverridesInternal.MinSize = minSize;
		}

		public SolidFill( Color color )
			: base( color )
		{
			Initialize( color );
		}

		public SolidFill( Color color, SizeF minSize )
			: this( color )
		{
			SizeLimitOverridesInternal.MinSize = minSize;
		}

		/// <summary>
		/// Color.FromArgb replaces the alpha of the given colour. For example, 128 with red gives
		/// half-transparent red; values outside 0 to 255 throw an ArgumentException.
		/// </summary>
		public SolidFill( int alpha, Color color )
			: this( Color.FromArgb( alpha, color ) )
		{
		}

		public SolidFill( SolidBrush solidBrush )
			: base( solidBrush )
		{
			// The colour is copied from the argument onto whatever brush the base now holds
			// through BrushInternal.
			Initialize( solidBrush.Color );
		}

		private void Initialize( Color color )
		{
			// Writes through the SolidBrush property, which requires BrushInternal to be a
			// SolidBrush.
			SolidBrush.Color = color;

			ColorExpressionScheduleInternal = ExpressionSchedule.EveryPage;
		}
		#endregion

		#region Properties -------------------------------------------------
		public Color Color
		{
			get
			{
				return SolidBrush.Color;
			}
			set
			{
				SolidBrush.Color = value;
			}
		}

		#region ColorExpression Property
		[DefaultValue( (ColorExpression) null )]
		public ColorExpression ColorExpression
		{
			get
			{
				return ColorExpressionInternal;
			}
			set
			{
				ColorExpressionInternal = value;
			}
		}
		#endregion

		#region ColorExpressionSchedule Property
		[
		DefaultValue( ExpressionSchedule.EveryPage ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public ExpressionSchedule ColorExpressionSchedule
		{
			get
			{
				return ColorExpressionScheduleInternal;
			}
			set
			{
				ColorExpressionScheduleInternal = value;
			}
		}
		#endregion

		#region SolidBrush Property
		public SolidBrush SolidBrush
		{
			get
			{
				// This cast throws InvalidCastException if the base ever holds a different kind of
				// brush.
				return ( SolidBrush ) BrushInternal;
			}
		}
		#endregion
		#endregion
	}
}
