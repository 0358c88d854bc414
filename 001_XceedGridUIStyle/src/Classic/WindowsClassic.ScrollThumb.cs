/*
 * Paints the classic scroll thumb as a fill in the caller's backColor, framed by a
 * three-dimensional border built from four system colors. Both overloads do the same two steps,
 * and all four state subclasses inherit them unchanged, so the thumb looks identical in every
 * state. The background image, alignment, style and enabled arguments are not used.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
   internal abstract class ScrollThumb : WindowsClassicPaintable
   {
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
         // Fill first, then border, so the border's edge pixels land on top of the fill instead of
         // being covered by it; opacity is applied to both steps.
         DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );
         DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark
                                            , SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );
      }

      /// <summary>
      /// (no comment)
      /// </summary>
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
      {
         DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );
         DrawTool.DrawThreeDimensionalBorder( graphics, rectangle, SystemColors.Control, SystemColors.ControlDarkDark
                                              , SystemColors.ControlLightLight, SystemColors.ControlDark, opacity );
      }

      internal class ScrollThumbIdle : ScrollThumb
      {
         public ScrollThumbIdle()
         {
         }
      }

      internal class ScrollThumbDown : ScrollThumb
      {
         public ScrollThumbDown()
         {
         }
      }

      internal class ScrollThumbDisabled : ScrollThumb
      {
         public ScrollThumbDisabled()
         {
         }
      }

      internal class ScrollThumbOver : ScrollThumb
      {
         public ScrollThumbOver()
         {
         }
      }
   }
}
