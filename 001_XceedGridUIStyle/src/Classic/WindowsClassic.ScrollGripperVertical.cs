/*
 * Defines the vertical counterpart of the classic scroll gripper: an abstract paintable with idle,
 * down, disabled and over subclasses. Neither Paint overload draws anything. Since no subclass
 * overrides them, each state leaves the target rectangle unchanged, regardless of the colors,
 * background image, enabled flag or opacity supplied.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
   internal abstract class ScrollGripperVertical : WindowsClassicPaintable
   {
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
      }

      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
      {
      }

      /// <summary>
      /// Adds nothing to the base and differs from its siblings only by type.
      /// </summary>
      internal class ScrollGripperVerticalIdle : ScrollGripperVertical
      {
         public ScrollGripperVerticalIdle()
         {
         }
      }
      internal class ScrollGripperVerticalDown : ScrollGripperVertical
      {
         public ScrollGripperVerticalDown()
         {
         }
      }

      internal class ScrollGripperVerticalDisabled : ScrollGripperVertical
      {
         public ScrollGripperVerticalDisabled()
         {
         }
      }

      internal class ScrollGripperVerticalOver : ScrollGripperVertical
      {
         public ScrollGripperVerticalOver()
         {
         }
      }
   }
}
