/*
 * Fills the vertical scroll shaft with one flat color per state. Both base Paint overloads take
 * the virtual DefaultBackColor, map it to the nearest color the Graphics can render, and fill the
 * whole rectangle. Idle, disabled and over inherit the lightened Control color. The down subclass
 * overrides only DefaultBackColor and so fills black through the same code.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
   internal abstract class ScrollShaftVertical : WindowsClassicPaintable
   {
      /// <summary>
      /// Computed from SystemColors.Control through XceedColor.Light with 0.6 on each read, so it
      /// tracks system color changes.
      /// </summary>
      public override Color DefaultBackColor
      {
         get
         {
            return XceedColor.Light(SystemColors.Control, 0.6);
         }
      }

      /// <summary>
      /// The backColor and opacity arguments are ignored; only DefaultBackColor, read virtually,
      /// decides the fill.
      /// </summary>
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
         graphics.FillRectangle( new SolidBrush( DrawTool.GetNearestColor( graphics, this.DefaultBackColor ) ), rectangle );
      }

      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
      {
         graphics.FillRectangle( new SolidBrush( DrawTool.GetNearestColor( graphics, this.DefaultBackColor ) ), rectangle );
      }

      internal class ScrollShaftVerticalIdle : ScrollShaftVertical
      {
         public ScrollShaftVerticalIdle()
         {
         }
      }
      internal class ScrollShaftVerticalDown : ScrollShaftVertical
      {
         public override Color DefaultBackColor
         {
            get
            {
               return Color.Black;
            }
         }

         public ScrollShaftVerticalDown()
         {
         }
      }

      internal class ScrollShaftVerticalDisabled : ScrollShaftVertical
      {
         public ScrollShaftVerticalDisabled()
         {
         }
      }
      internal class ScrollShaftVerticalOver : ScrollShaftVertical
      {
         public ScrollShaftVerticalOver()
         {
         }
      }
   }
}
