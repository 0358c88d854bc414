/*
 * Defines the classic scroll gripper paintable and its idle, down, disabled and over subclasses.
 * Both Paint overloads in the abstract base return without drawing. No subclass overrides them, so
 * every state leaves the rectangle as it was, whatever colors, image or opacity are passed.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
   internal abstract class ScrollGripper : WindowsClassicPaintable
   {
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
      }

      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
      {
      }

      /// <summary>
      /// The state subclasses add no members and differ only by type, each inheriting the base's
      /// empty painting.
      /// </summary>
      internal class ScrollGripperIdle : ScrollGripper
      {
         public ScrollGripperIdle()
         {
         }
      }
      internal class ScrollGripperDown : ScrollGripper
      {
         public ScrollGripperDown()
         {
         }
      }

      internal class ScrollGripperDisabled : ScrollGripper
      {
         public ScrollGripperDisabled()
         {
         }
      }

      internal class ScrollGripperOver : ScrollGripper
      {
         public ScrollGripperOver()
         {
         }
      }
   }
}
