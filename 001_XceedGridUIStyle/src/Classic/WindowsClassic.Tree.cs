/*
 * Draws the classic tree toggle box: a small square outline with a minus sign for the collapse
 * type and a plus sign for the expand type. Each Paint overload draws the sign strokes with a
 * 1-pixel pen in foreColor. It then recolors the same pen to a very light tint of foreColor,
 * keeping its alpha, and outlines the box. The base supplies Control and ControlText as default
 * colors; backColor, the image arguments and opacity are not used by either glyph.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Utils.Drawing;
using System.Windows.Forms;

namespace Xceed.UI.Classic
{
   internal abstract class Tree : WindowsClassicPaintable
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
      internal class TreeCollapseIdle : Tree
      {
         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
         {

            using( Pen pen = new Pen( foreColor, 1 ) )
            {
               // Draws the horizontal stroke at the vertical midpoint, inset 2 pixels from the
               // left and 3 from the right edge. For a 9x9 box at (0,0), Right is 9, so the stroke
               // runs from (2,4) to (6,4), centred in the box.
               graphics.DrawLine( pen, rectangle.Left + 2, rectangle.Top + rectangle.Height / 2,
                                       rectangle.Right - 3, rectangle.Top + rectangle.Height / 2 );

               pen.Color = Color.FromArgb( foreColor.A, ControlPaint.LightLight( foreColor ) );

               // DrawRectangle outlines Width+1 by Height+1 pixels, so shrinking by one keeps the
               // frame inside the box: 9x9 becomes 8x8, covering pixels 0 through 8. rectangle is
               // a struct copy, so the caller is unaffected.
               rectangle.Width--;
               rectangle.Height--;

               graphics.DrawRectangle( pen, rectangle );
            }
         }

         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
         {
            using( Pen pen = new Pen( foreColor, 1 ) )
            {
               graphics.DrawLine( pen, rectangle.Left + 2, rectangle.Top + rectangle.Height / 2,
                                       rectangle.Right - 3, rectangle.Top + rectangle.Height / 2 );

               pen.Color = Color.FromArgb( foreColor.A, ControlPaint.LightLight( foreColor ) );

               rectangle.Width--;
               rectangle.Height--;

               graphics.DrawRectangle( pen, rectangle );
            }
         }

         public TreeCollapseIdle()
         {
         }
      }

      internal class TreeExpandIdle : Tree
      {
         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
         {
            using( Pen pen = new Pen( foreColor, 1 ) )
            {
               graphics.DrawLine( pen, rectangle.Left + 2, rectangle.Top + rectangle.Height / 2,
                                       rectangle.Right - 3, rectangle.Top + rectangle.Height / 2 );

               // Draws the vertical stroke through the horizontal centre, inset the same way. A
               // 9x9 box gives (4,2) to (4,6), which crosses the horizontal stroke at (4,4) to
               // form a plus.
               graphics.DrawLine( pen, rectangle.Left + rectangle.Width / 2, rectangle.Top + 2,
                                       rectangle.Left + rectangle.Width / 2, rectangle.Bottom - 3 );

               pen.Color = Color.FromArgb( foreColor.A, ControlPaint.LightLight( foreColor ) );

               rectangle.Width--;
               rectangle.Height--;

               graphics.DrawRectangle( pen, rectangle );
            }
         }

         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
         {
            using( Pen pen = new Pen( foreColor, 1 ) )
            {
               graphics.DrawLine( pen, rectangle.Left + 2, rectangle.Top + rectangle.Height / 2,
                                       rectangle.Right - 3, rectangle.Top + rectangle.Height / 2 );

               graphics.DrawLine( pen, rectangle.Left + rectangle.Width / 2, rectangle.Top + 2,
                                       rectangle.Left + rectangle.Width / 2, rectangle.Bottom - 3 );

               pen.Color = Color.FromArgb( foreColor.A, ControlPaint.LightLight( foreColor ) );

               rectangle.Width--;
               rectangle.Height--;

               graphics.DrawRectangle( pen, rectangle );
            }
         }

         public TreeExpandIdle()
         {
         }
      }
   }
}
