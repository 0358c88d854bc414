/*
 * An element that paints its area with a Brush, or with a BrushExpression that is evaluated on
 * every page by default. Constructors accept a brush, a color, or an alpha plus a color. Some of
 * them also set a minimum size on the inherited SizeLimitOverridesInternal after Initialize has
 * run.
 */
using System.Drawing;
using System.ComponentModel;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	[DefaultRenderer( typeof( FillRenderer ) )]
	internal class Fill : Element
	{

		#region fields

		protected Brush BrushInternal;
		protected BrushExpression BrushExpressionInternal;
		protected ExpressionSchedule BrushExpressionScheduleInternal;

		#endregion

		#region construction
		public Fill()
		{
			Initialize( null );
		}

		public Fill( SizeD minSize )
		{
			Initialize( null );
			SizeLimitOverridesInternal.MinSize = minSize;
		}

		public Fill( System.Drawing.Brush brush )
		{
			Initialize( brush );
		}

		public Fill( System.Drawing.Brush brush, SizeD minSize )
		{
			Initialize( brush );
			SizeLimitOverridesInternal.MinSize = minSize;
		}

		public Fill( int alpha, System.Drawing.Color color )
		{
			// FromArgb keeps the color's red, green and blue channels and replaces only its alpha,
			// which must lie between 0 and 255.
			color = Color.FromArgb( alpha, color );
			Initialize( new System.Drawing.SolidBrush( color ) );
		}

		public Fill( System.Drawing.Color color )
		{
			Initialize( new System.Drawing.SolidBrush( color ) );
		}

		public Fill( System.Drawing.Color color, SizeD minSize )
		{
			Initialize( new System.Drawing.SolidBrush( color ) );
			SizeLimitOverridesInternal.MinSize = minSize;
		}

		private void Initialize( Brush brush )
		{
			// A null brush falls back to solid black, so every constructor leaves a brush in
			// place.
			if( brush == null )
			{
				brush = new System.Drawing.SolidBrush( Color.Black );
			}

			this.BrushInternal = brush;
			this.BrushExpressionScheduleInternal = ExpressionSchedule.EveryPage;
		}

		protected override void Dispose( bool disposeManagedResources )
		{
			base.Dispose( disposeManagedResources );
		}

		#endregion construction

		#region properties

		public Brush Brush
		{
			get
			{
				return this.BrushInternal;
			}
			set
			{
				this.BrushInternal = value;
			}
		}

		[DefaultValue( null )]
		public BrushExpression BrushExpression
		{
			get
			{
				return this.BrushExpressionInternal;
			}
			set
			{
				this.BrushExpressionInternal = value;
			}
		}

		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule BrushExpressionSchedule
		{
			get
			{
				return this.BrushExpressionScheduleInternal;
			}
			set
			{
				this.BrushExpressionScheduleInternal = value;
			}
		}

		#endregion
	}
}
