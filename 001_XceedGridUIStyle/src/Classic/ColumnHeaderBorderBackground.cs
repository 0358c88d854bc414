/*
 * Paints a Windows Classic style grid column header: a solid background, an optional image, then a
 * raised-looking edge. Every instance Paint overload ends in one of the two static PaintStatic
 * methods. The overloads without colors first supply SystemColors.ControlText and
 * SystemColors.Control, and the two-argument form also supplies an opacity of 1. Both PaintStatic
 * methods fill first and call PaintBorders last, so the border lines are drawn over the fill and
 * any image.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
	/// <summary>
	/// Abstract; the nested Idle class is the concrete type that carries this look.
	/// </summary>
	internal abstract class ColumnHeaderBorderBackground : WindowsClassicPaintable
	{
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
			ColumnHeaderBorderBackground.PaintStatic( graphics, rectangle, foreColor, backColor, opacity );
		}

		public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
		{
			ColumnHeaderBorderBackground.PaintStatic( graphics, rectangle, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, enabled, opacity );
		}

		/// <summary>
		/// Draws three one-pixel edges: dark along the bottom, light along the top and left. Both
		/// shades are derived from backColor and given backColor's alpha, so a translucent back
		/// color yields translucent edges. The right edge is not drawn, so the fill shows there.
		/// </summary>
		public static void PaintBorders( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
		{
			Color lightColor = Color.FromArgb( backColor.A, ControlPaint.LightLight( backColor ) );
			Color darkColor = Color.FromArgb( backColor.A, ControlPaint.Dark( backColor ) );

			// Subtracting one from Width and Height puts the lines on the rectangle's last pixel
			// row and column; for X=10, Y=20, Width=100, Height=24, bottomLeft is (10,43),
			// topRight is (109,20) and bottomRight is (109,43).
			Point bottomLeft = new Point( rectangle.X, rectangle.Y + rectangle.Height - 1 );
			Point topLeft = new Point( rectangle.X, rectangle.Y );
			Point topRight = new Point( rectangle.X + rectangle.Width - 1, rectangle.Y );
			Point bottomRight = new Point( rectangle.X + rectangle.Width - 1, rectangle.Y + rectangle.Height - 1 );

			DrawTool.DrawSolidColorLines( graphics, bottomLeft, bottomRight, darkColor, opacity );
			DrawTool.DrawSolidColorLines( graphics, topLeft, topRight, lightColor, opacity );
			DrawTool.DrawSolidColorLines( graphics, topLeft, bottomLeft, lightColor, opacity );
		}

		public static void PaintStatic( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
		{
			// Draw background.
			DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );

			ColumnHeaderBorderBackground.PaintBorders( graphics, rectangle, foreColor, backColor, opacity );
		}

		public static void PaintStatic( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
		{
			// Draw background.
			DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );

			// Rectangle is a value type, so inflating this copy leaves rectangle unchanged for
			// PaintBorders. The image goes two pixels in from each side, so a 100x24 header at
			// (10,20) gets an image area of (12,22,96,20), clear of the border row and column.
			Rectangle imageRectangle = rectangle;
			imageRectangle.Inflate( -2, -2 );
			DrawTool.DrawImage( graphics, imageRectangle, backGroundImage, backGroundImageAlignment, ( Xceed.Utils.Drawing.ImageStyle )backGroundImageStyle, true, opacity );

			ColumnHeaderBorderBackground.PaintBorders( graphics, rectangle, foreColor, backColor, opacity );
		}

		/// <summary>
		/// Adds no members; it is the concrete, instantiable form of the abstract base.
		/// </summary>
		internal class ColumnHeaderBorderBackgroundIdle : ColumnHeaderBorderBackground
		{
		}
	}
}
