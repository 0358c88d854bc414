/*
 * Paints the Classic frame of a combo box in its idle and disabled states, which draw exactly the
 * same thing. Each overload draws a 3D border from four fixed system colors, whatever fore color
 * is passed, then fills the area two pixels in from each side with backColor. The image overload
 * ignores its image, alignment, style and enabled arguments and paints the same frame and fill.
 */
using System.Drawing;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
	internal abstract class ComboBoxBorder : WindowsClassicPaintable
	{
		internal class ComboBoxBorderIdle : ComboBoxBorder
		{
			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				// Only the border honors opacity; the inner fill call passes no opacity argument.
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.ControlDark, SystemColors.ControlLightLight, SystemColors.ControlDarkDark, SystemColors.Control, opacity );

				// The two-pixel inset keeps the fill off the border, so a 120x21 box at (0,0) is
				// filled at (2,2,116,17).
				rectangle.Inflate( -2, -2 );
				DrawTool.DrawSolidColor( graphics, rectangle, backColor );
			}

			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.ControlDark, SystemColors.ControlLightLight, SystemColors.ControlDarkDark, SystemColors.Control, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawSolidColor( graphics, rectangle, backColor );
			}
		}

		/// <summary>
		/// Draws identically to the Idle class; a disabled combo box looks different only if the
		/// caller passes a different backColor.
		/// </summary>
		internal class ComboBoxBorderDisabled : ComboBoxBorder
		{
			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.ControlDark, SystemColors.ControlLightLight, SystemColors.ControlDarkDark, SystemColors.Control, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawSolidColor( graphics, rectangle, backColor );
			}

			public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
			{
				DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.ControlDark, SystemColors.ControlLightLight, SystemColors.ControlDarkDark, SystemColors.Control, opacity );

				rectangle.Inflate( -2, -2 );
				DrawTool.DrawSolidColor( graphics, rectangle, backColor );
			}
		}
	}
}
