/*
 * Paints the drop-down button of a Classic combo box in four states: idle, down, over and
 * disabled. All four classes run the same code: a 3D border from four system colors, then an
 * interior two pixels in. The plain overload fills that interior in Control and adds a small
 * downward arrow in ControlText. The image overload instead draws the supplied image there, with
 * no fill and no arrow. The foreColor and backColor arguments do not affect the result; colors
 * come from SystemColors and from DefaultBackColor, which every state sets to
 * SystemColors.Control.
 */
using System.Drawing;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
	internal abstract class ComboBoxButton : WindowsClassicPaintable
	{
		/// <summary>
		/// Idle state; the Down, Over and Disabled classes below repeat its drawing line for line,
		/// so a change to the look has to be made in all four.
		/// </summary>
		internal class ComboBoxButtonIdle : ComboBoxButton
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

			public override void Paint( System.Drawing.Graphics graphics, System.Drawing.Rectangle rectangle, System.Drawing.Color foreColor, System.Drawing.Color backColor, double opacity )
			{
				// Uses the same four system colors as ComboBoxBorder, passed in a different order.
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark, SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );

				rectangle.Inflate( -2, -2 );
				// Fills with DefaultBackColor rather than the backColor argument, so a caller's
				// back color does not reach the button face.
				DrawTool.DrawSolidColor( graphics, rectangle, this.DefaultBackColor, opacity );

				// The arrow's left corner sits 4 pixels left of and 2 above the inner rectangle's
				// center; with the other two points it forms a downward triangle 7 pixels wide and
				// 4 tall. For an inner rectangle at (2,2) of width 13 and height 17, the center is
				// (8,10), so the points are (4,8), (11,8) and (7,12).
				Point leftPoint = new Point( rectangle.X + ( rectangle.Width / 2 ) - 4, rectangle.Y + ( rectangle.Height / 2 ) - 2 );
				Point rightPoint = new Point( leftPoint.X + 7, leftPoint.Y );
				Point bottomPoint = new Point( leftPoint.X + 3, leftPoint.Y + 4 );

				// FillPolygon is called on Graphics directly with no opacity, so unlike the
				// DrawTool calls above, the arrow is drawn in the brush's own color whatever
				// opacity is passed.
				graphics.FillPolygon( new SolidBrush( SystemColors.ControlText ), new Point[] { leftPoint, rightPoint, bottomPoint } );
			}

			/// <summary>
			/// Draws the border and then the image in the two-pixel inset, with no solid fill and
			/// no arrow; the enabled flag is not read.
			/// </summary>
			public override void Paint( System.Drawing.Graphics graphics, System.Drawing.Rectangle rectangle, System.Drawing.Color foreColor, System.Drawing.Color backColor, System.Drawing.Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark, SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawImage( graphics, rectangle, backGroundImage, backGroundImageAlignment, ( Utils.Drawing.ImageStyle )backGroundImageStyle, true, opacity );
			}
		}

		/// <summary>
		/// Down state; its drawing matches Idle exactly, with no offset or color change of its own.
		/// </summary>
		internal class ComboBoxButtonDown : ComboBoxButton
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

			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark, SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawSolidColor( graphics, rectangle, this.DefaultBackColor, opacity );

				Point leftPoint = new Point( rectangle.X + ( rectangle.Width / 2 ) - 4, rectangle.Y + ( rectangle.Height / 2 ) - 2 );
				Point rightPoint = new Point( leftPoint.X + 7, leftPoint.Y );
				Point bottomPoint = new Point( leftPoint.X + 3, leftPoint.Y + 4 );

				graphics.FillPolygon( new SolidBrush( SystemColors.ControlText ), new Point[] { leftPoint, rightPoint, bottomPoint } );
			}

			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark, SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawImage( graphics, rectangle, backGroundImage, backGroundImageAlignment, ( Utils.Drawing.ImageStyle )backGroundImageStyle, true, opacity );
			}
		}

		/// <summary>
		/// Over state; its drawing also matches Idle exactly.
		/// </summary>
		internal class ComboBoxButtonOver : ComboBoxButton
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

			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark, SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawSolidColor( graphics, rectangle, DefaultBackColor, opacity );

				Point leftPoint = new Point( rectangle.X + ( rectangle.Width / 2 ) - 4, rectangle.Y + ( rectangle.Height / 2 ) - 2 );
				Point rightPoint = new Point( leftPoint.X + 7, leftPoint.Y );
				Point bottomPoint = new Point( leftPoint.X + 3, leftPoint.Y + 4 );

				graphics.FillPolygon( new SolidBrush( SystemColors.ControlText ), new Point[] { leftPoint, rightPoint, bottomPoint } );
			}

			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark, SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawImage( graphics, rectangle, backGroundImage, backGroundImageAlignment, ( Utils.Drawing.ImageStyle )backGroundImageStyle, true, opacity );
			}
		}

		/// <summary>
		/// Disabled state; the arrow is still drawn in SystemColors.ControlText, and the enabled
		/// flag of the image overload is not read, so this class draws the same as Idle.
		/// </summary>
		internal class ComboBoxButtonDisabled : ComboBoxButton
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

			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark, SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawSolidColor( graphics, rectangle, this.DefaultBackColor, opacity );

				Point leftPoint = new Point( rectangle.X + ( rectangle.Width / 2 ) - 4, rectangle.Y + ( rectangle.Height / 2 ) - 2 );
				Point rightPoint = new Point( leftPoint.X + 7, leftPoint.Y );
				Point bottomPoint = new Point( leftPoint.X + 3, leftPoint.Y + 4 );

				graphics.FillPolygon( new SolidBrush( SystemColors.ControlText ), new Point[] { leftPoint, rightPoint, bottomPoint } );
			}

			/// <summary>
			/// As in the other states, the image replaces both the face fill and the arrow.
			/// </summary>
			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark, SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawImage( graphics, rectangle, backGroundImage, backGroundImageAlignment, ( Utils.Drawing.ImageStyle )backGroundImageStyle, true, opacity );
			}
		}
	}
}
