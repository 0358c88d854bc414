/*
 * Paints the classic left scroll-arrow button in idle, down, disabled and over states by
 * delegating to ControlPaint.DrawScrollButton with ScrollButton.Left. The abstract base draws the
 * normal button. The down and disabled subclasses override both Paint overloads and change only
 * the ButtonState passed, while idle and over inherit the normal look unchanged. The color,
 * background image and opacity arguments are accepted to fit the paintable contract but never
 * affect the result.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Utils.Drawing;
using System.Windows.Forms;

namespace Xceed.UI.Classic
{
   internal abstract class ScrollLeftButton : WindowsClassicPaintable
   {
      /// <summary>
      /// ControlPaint renders with system colors, so foreColor, backColor and opacity have no
      /// effect here.
      /// </summary>
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
         ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Left, ButtonState.Normal );
      }

      /// <summary>
      /// The enabled flag is ignored too; the disabled look comes only from choosing the disabled
      /// subclass.
      /// </summary>
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
      {
         ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Left, ButtonState.Normal );
      }

      internal class ScrollLeftButtonIdle : ScrollLeftButton
      {
         public ScrollLeftButtonIdle()
         {
         }
      }
      /// <summary>
      /// Combining Flat with Pushed draws a pressed button with a flat edge instead of the normal
      /// one.
      /// </summary>
      internal class ScrollLeftButtonDown : ScrollLeftButton
      {
         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Left, ButtonState.Flat | ButtonState.Pushed );
         }

         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Left, ButtonState.Flat | ButtonState.Pushed );
         }

         public ScrollLeftButtonDown()
         {
         }
      }

      /// <summary>
      /// Inactive draws the arrow grayed out, whatever enabled value the caller passes.
      /// </summary>
      internal class ScrollLeftButtonDisabled : ScrollLeftButton
      {
         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Left, ButtonState.Inactive );
         }


         public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
         {
            ControlPaint.DrawScrollButton( graphics, rectangle, ScrollButton.Left, ButtonState.Inactive );
         }

         public ScrollLeftButtonDisabled()
         {
         }
      }

      internal class ScrollLeftButtonOver : ScrollLeftButton
      {
         public ScrollLeftButtonOver()
         {
         }
      }
   }
}
