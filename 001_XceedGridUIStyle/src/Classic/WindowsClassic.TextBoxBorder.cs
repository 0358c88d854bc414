/*
 * Draws a classic text box frame for the idle state: a three-dimensional border from four system
 * colors, then a fill of the interior with backColor. Both Paint overloads do the same work, and
 * the image-related arguments and enabled flag are not used.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
   internal abstract class TextBoxBorder : WindowsClassicPaintable
   {
      internal class TextBoxBorderIdle : TextBoxBorder
      {
         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
         {
            DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.ControlDark, SystemColors.ControlLightLight, SystemColors.ControlDarkDark, SystemColors.Control, opacity );

            // Shrinking by 2 on each side keeps the fill off the outer pixels where the border was
            // drawn; for example, (0,0,20,10) becomes (2,2,16,6). The rectangle is a struct copy,
            // so the caller's value is unchanged.
            rectangle.Inflate( -2, -2 );

            DrawTool.DrawSolidColor( graphics, rectangle, backColor );
         }

         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
         {
            DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.ControlDark, SystemColors.ControlLightLight, SystemColors.ControlDarkDark, SystemColors.Control, opacity );

            rectangle.Inflate( -2, -2 );

            DrawTool.DrawSolidColor( graphics, rectangle, backColor );
         }

         public TextBoxBorderIdle()
         {
         }
      }
   }
}
