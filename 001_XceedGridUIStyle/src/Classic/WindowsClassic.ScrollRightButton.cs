/*
 * Paints the classic right scroll-arrow button in idle, down, disabled and over states through
 * ControlPaint.DrawScrollButton with ScrollButton.Right. The abstract base draws the normal
 * button, and idle and over inherit it unchanged. The down and disabled subclasses override both
 * Paint overloads only to pass a different ButtonState. None of the colors, image arguments or
 * opacity reach the drawing call, so the result depends only on which subclass is used.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Utils.Drawing;
using System.Windows.Forms;

namespace Xceed.UI.Classic
{
   internal abstract class ScrollRightButton : WindowsClassicPaintable
   {
      /// <summary>
      /// System colors come from ControlPaint itself, so foreColor, backColor and opacity are not
      /// used.
      /// </summary>
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
         ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Right, ButtonState.Normal );
      }

      /// <summary>
      /// The enabled flag is ignored; a disabled look requires the disabled subclass.
      /// </summary>
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
      {
         ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Right, ButtonState.Normal );
      }

      internal class ScrollRightButtonIdle : ScrollRightButton
      {
         public ScrollRightButtonIdle()
         {
         }
      }
      /// <summary>
      /// Flat combined with Pushed renders the button pressed with a flat edge.
      /// </summary>
      internal class ScrollRightButtonDown : ScrollRightButton
      {
         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Right, ButtonState.Flat | ButtonState.Pushed );
         }

         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Right, ButtonState.Flat | ButtonState.Pushed );
         }

         public ScrollRightButtonDown()
         {
         }
      }
      /// <summary>
      /// Inactive grays the arrow out whatever enabled value is supplied.
      /// </summary>
      internal class ScrollRightButtonDisabled : ScrollRightButton
      {
         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Right, ButtonState.Inactive );
         }

         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Right, ButtonState.Inactive );
         }

         public ScrollRightButtonDisabled()
         {
         }
      }

      internal class ScrollRightButtonOver : ScrollRightButton
      {
         public ScrollRightButtonOver()
         {
         }
      }
   }
}
