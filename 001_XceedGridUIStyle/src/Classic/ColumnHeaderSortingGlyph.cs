/*
 * Paints the small triangular sorting arrow of a Classic column header, filling the given
 * rectangle edge to edge. Ascending classes put the apex at top center and descending ones at
 * bottom center. Each outlines the triangle in one shade and redraws one side in the other, with
 * both shades derived from backColor and keeping its alpha. The two Down classes reuse the Idle
 * drawing but shift it one pixel right and down and default to white and black. The base class's
 * own five-argument Paint draws the ascending glyph, and its image overload draws nothing.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
	internal abstract class ColumnHeaderSortingGlyph : WindowsClassicPaintable
	{
		private const int glyphHeight = 7;
		private const int glyphWidth = 8;
		public override Color DefaultBackColor
		{
			get
			{
				return SystemColors.Control;
			}
		}

		public override Color DefaultForeColor
		{
			get
			{
				return SystemColors.ControlText;
			}
		}

		/// <summary>
		/// This overload and the opacity overload call the virtual five-argument Paint, so for a
		/// Down instance they pick up its one-pixel shift and its white and black defaults.
		/// </summary>
		public override void Paint( Graphics graphics, Rectangle rectangle )
		{
			this.Paint( graphics, rectangle, this.DefaultForeColor, this.DefaultBackColor, 1 );
		}

		public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
		{
			this.Paint( graphics, rectangle, this.DefaultForeColor, this.DefaultBackColor, opacity );
		}

		public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
		{
			ColumnHeaderSortingGlyph.ColumnHeaderSortingGlyphIdleAscending.PaintStatic( graphics, rectangle, foreColor, backColor, opacity );
		}

		public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
		{
		}

		internal class ColumnHeaderSortingGlyphIdleAscending : ColumnHeaderSortingGlyph
		{
			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				ColumnHeaderSortingGlyph.ColumnHeaderSortingGlyphIdleAscending.PaintStatic( graphics, rectangle, foreColor, backColor, opacity );
			}

			/// <summary>
			/// Points come straight from Left, Right, Top and Bottom with no minus one; for a
			/// rectangle at (0,0) of width 8 and height 7, the apex is (4,0), bottomLeft (0,7) and
			/// bottomRight (8,7). An odd width rounds the apex left by integer division, so width 7
			/// gives x 3.
			/// </summary>
			public static void PaintStatic( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				using( Pen pen = new Pen( Color.FromArgb( backColor.A, ControlPaint.LightLight( backColor ) ) ) )
				{
					Point topCenter = new Point( rectangle.Left + ( rectangle.Width / 2 ), rectangle.Top );
					Point bottomLeft = new Point( rectangle.Left, rectangle.Bottom );
					Point bottomRight = new Point( rectangle.Right, rectangle.Bottom );

					// The light shade runs through apex, bottom right and bottom left in that
					// order; the next call then redraws the left side, from the apex to bottom
					// left, in the dark shade.
					DrawTool.DrawSolidColorLines( 
						graphics, 
						new Point[] { topCenter, bottomRight, bottomLeft }, 
						Color.FromArgb( backColor.A, ControlPaint.LightLight( backColor ) ), 
						opacity );

					DrawTool.DrawSolidColorLines( 
						graphics, 
						topCenter, 
						bottomLeft, 
						Color.FromArgb( backColor.A, ControlPaint.Dark( backColor ) ),
						opacity );
				}
			}
		}

		internal class ColumnHeaderSortingGlyphIdleDescending : ColumnHeaderSortingGlyph
		{
			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				ColumnHeaderSortingGlyph.ColumnHeaderSortingGlyphIdleDescending.PaintStatic( graphics, rectangle, foreColor, backColor, opacity );
			}

			/// <summary>
			/// Mirror of the ascending painter: the apex sits at bottom center and the base runs
			/// along Top.
			/// </summary>
			public static void PaintStatic( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				using( Pen pen = new Pen( Color.FromArgb( backColor.A, ControlPaint.LightLight( backColor ) ) ) )
				{
					Point bottomCenter = new Point( rectangle.Left + ( rectangle.Width / 2 ), rectangle.Bottom );
					Point topLeft = new Point( rectangle.Left, rectangle.Top );
					Point topRight = new Point( rectangle.Right, rectangle.Top );

					// Here the outline is dark and the right side, from the bottom apex to
					// topRight, is redrawn light afterward, the reverse of the ascending shading.
					DrawTool.DrawSolidColorLines( 
						graphics, 
						new Point[] { bottomCenter, topLeft, topRight },
						Color.FromArgb( backColor.A, ControlPaint.Dark( backColor ) ), 
						opacity );

					DrawTool.DrawSolidColorLines( 
						graphics, 
						bottomCenter, 
						topRight, 
						Color.FromArgb( backColor.A, ControlPaint.LightLight( backColor ) ),
						opacity );
				}
			}
		}

		/// <summary>
		/// Derives from the Idle ascending class, so PaintStatic is inherited unchanged and only
		/// the offset and default colors differ.
		/// </summary>
		internal class ColumnHeaderSortingGlyphDownAscending : ColumnHeaderSortingGlyphIdleAscending
		{
			public override Color DefaultForeColor
			{
				get
				{
					return Color.White;
				}
			}

			/// <summary>
			/// With the two-argument Paint this default makes backColor black, so both shades come
			/// from ControlPaint.LightLight and ControlPaint.Dark of black.
			/// </summary>
			public override Color DefaultBackColor
			{
				get
				{
					return Color.Black;
				}
			}

			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				// rectangle is a struct passed by value, so the offset affects only this call; a
				// rectangle at (0,0) is drawn from (1,1), and the glyph reaches one pixel past the
				// original right and bottom edges.
				rectangle.Offset( 1, 1 );
				base.Paint( graphics, rectangle, foreColor, backColor, opacity );
			}
		}

		/// <summary>
		/// Same one-pixel shift and white and black defaults as the ascending Down class, applied
		/// to the descending glyph.
		/// </summary>
		internal class ColumnHeaderSortingGlyphDownDescending : ColumnHeaderSortingGlyphIdleDescending
		{
			public override Color DefaultForeColor
			{
				get
				{
					return Color.White;
				}
			}

			public override Color DefaultBackColor
			{
				get
				{
					return Color.Black;
				}
			}

			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				rectangle.Offset( 1, 1 );
				base.Paint( graphics, rectangle, foreColor, backColor, opacity );
			}
		}
	}
}
