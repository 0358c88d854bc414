/*
 * Paints the background of a grid row header in the Windows Classic look. It draws a backColor
 * fill, an optional background image inset by two pixels, a light left edge, a dark right edge and
 * a light inset top edge, with no bottom edge. The base Paint overloads forward to the static
 * painters in RowHeaderBorderBackgroundIdle, so any subclass without its own Paint draws this way.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
  internal abstract class RowHeaderBorderBackground : WindowsClassicPaintable
  {
    internal class RowHeaderBorderBackgroundIdle : RowHeaderBorderBackground
    {
      /// <summary>
      /// Edge colours keep backColor's alpha. The top line runs from X + 2 to X + Width - 4: for a
      /// rectangle at (0,0) sized 20x10 it covers x = 2 to 16 at y = 0, while the vertical edges
      /// sit at x = 0 and x = 19.
      /// </summary>
      public static void PaintBorders(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        Color light = Color.FromArgb( backColor.A, ControlPaint.LightLight( backColor ) );
        Color dark = Color.FromArgb( backColor.A, ControlPaint.Dark( backColor ) );

        Point lineBottomLeft = new Point( rectangle.X,
          rectangle.Y + rectangle.Height - 1 );
        Point lineTopLeft = new Point( rectangle.X,
          rectangle.Y );
        Point lineTopRight = new Point( rectangle.X + rectangle.Width - 1,
          rectangle.Y );
        Point lineBottomRight = new Point( rectangle.X + rectangle.Width - 1,
          rectangle.Y + rectangle.Height - 1 );

        DrawTool.DrawSolidColorLines( graphics, lineBottomLeft, lineTopLeft, light, opacity );
        DrawTool.DrawSolidColorLines( graphics, lineBottomRight, lineTopRight, dark, opacity );

        lineTopLeft.X += 2;
        lineTopRight.X -= 3;

        DrawTool.DrawSolidColorLines( graphics, lineTopLeft, lineTopRight, light, opacity );
      }

      /// <summary>
      /// Fill first, then edges, so the edges are not painted over.
      /// </summary>
      public static void PaintStatic(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );
        PaintBorders( graphics, rectangle, foreColor, backColor, opacity );
      }

      public static void PaintStatic(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle,
        double opacity )
      {
        DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );

        Rectangle imageFillRect = rectangle;
        // The image goes into the rectangle shrunk two pixels per side, so 20x10 at (0,0) becomes
        // 16x6 at (2,2); the edges are drawn after it.
        imageFillRect.Inflate( -2, -2 );

        DrawTool.DrawImage(
          graphics,
          imageFillRect,
          backGroundImage,
          backGroundImageAlignment,
          (Xceed.Utils.Drawing.ImageStyle)backGroundImageStyle,
          true,
          opacity );

        PaintBorders( graphics, rectangle, foreColor, backColor, opacity );
      }
    }


    /// <summary>
    /// Fallback for subclasses that do not override Paint, including RowHeaderBorderBackgroundIdle
    /// itself.
    /// </summary>
    public override void Paint(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      double opacity)
    {
      RowHeaderBorderBackground.RowHeaderBorderBackgroundIdle.PaintStatic(
        graphics,
        rectangle,
        foreColor,
        backColor,
        opacity );
    }

    public override void Paint(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      Image backGroundImage,
      ContentAlignment backGroundImageAlignment,
      ImageStyle backGroundImageStyle, bool enabled,
      double opacity )
    {
      RowHeaderBorderBackground.RowHeaderBorderBackgroundIdle.PaintStatic(
        graphics,
        rectangle,
        foreColor,
        backColor,
        backGroundImage,
        backGroundImageAlignment,
        backGroundImageStyle,
        opacity );
    }

    /// <summary>
    /// System control colours serve as the defaults for back and fore colour.
    /// </summary>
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
  }
}
