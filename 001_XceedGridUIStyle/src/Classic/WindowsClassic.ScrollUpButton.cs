/*
 * Paints the classic up scroll-arrow button in idle, down, disabled and over states through
 * ControlPaint.DrawScrollButton with ScrollButton.Up. The abstract base draws the normal button,
 * inherited unchanged by idle and over. The down and disabled subclasses override both overloads
 * only to pass another ButtonState. Colors, image arguments and opacity never reach the drawing
 * call, so only the chosen subclass decides the look.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Utils.Drawing;
using System.Windows.Forms;

namespace Xceed.UI.Classic
{
   internal abstract class ScrollUpButton : WindowsClassicPaintable
   {
      /// <summary>
      /// ControlPaint uses system colors, so foreColor, backColor and opacity have no effect.
      /// </summary>
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
         ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Up, ButtonState.Normal );
      }

      /// <summary>
      /// The enabled flag is ignored; a grayed button comes only from the disabled subclass.
      /// </summary>
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
      {
         ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Up, ButtonState.Normal );
      }

      internal class ScrollUpButtonIdle : ScrollUpButton
      {
         public ScrollUpButtonIdle()
         {
         }
      }
      /// <summary>
      /// Flat plus Pushed draws the arrow button pressed with a flat edge.
      /// </summary>
      internal class ScrollUpButtonDown : ScrollUpButton
      {
         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Up, ButtonState.Flat | ButtonState.Pushed );
         }

         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Up, ButtonState.Flat | ButtonState.Pushed );
         }

         public ScrollUpButtonDown()
         {
         }
      }

      /// <summary>
      /// Inactive grays out the arrow regardless of the enabled argument.
      /// </summary>
      internal class ScrollUpButtonDisabled : ScrollUpButton
      {
         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
         {
              ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Up, ButtonState.Inactive );
         }

         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Up, ButtonState.Inactive );
         }

         public ScrollUpButtonDisabled()
         {
         }
      }

      internal class ScrollUpButtonOver : ScrollUpButton
      {
         public ScrollUpButtonOver()
         {
         }
      }
   }
}
