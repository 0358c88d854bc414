/*
 * Paints the bevelled border of a grid row header in the Windows Classic look, with nested
 * subclasses for the header's states and positions. Each painting path fills the rectangle with
 * backColor, optionally draws a background image inset by two pixels, then draws one-pixel edge
 * lines. The edges use light and dark shades derived from backColor and are drawn last, so they
 * stay on top of the fill and the image. The base Paint overloads route to
 * RowHeaderBorderIdle.PaintStatic, which Idle, Over, First, Last and Alone all end up using
 * because none of them overrides Paint. RowHeaderBorderDown draws only a dark right edge, while
 * RowHeaderBorderLastAlone and its Down and Over variants draw a doubled top edge and no bottom
 * edge.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
  internal abstract class RowHeaderBorder : WindowsClassicPaintable
  {
    /// <summary>
    /// Default state: light left and top edges with dark right and bottom edges, giving a raised
    /// look. Its painters are static, which lets the base class Paint overloads call them without
    /// an instance.
    /// </summary>
    internal class RowHeaderBorderIdle : RowHeaderBorder
    {
      /// <summary>
      /// Draws the four edges without filling. Both shades keep backColor's alpha, so a translucent
      /// back colour gives equally translucent edges.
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

        // Corner points are inclusive pixel coordinates, hence the -1 on width and height. For a
        // rectangle at (10,20) sized 30x16 the corners are (10,20), (39,20), (10,35) and (39,35).
        Point lineBottomLeft = new Point( rectangle.X,
          rectangle.Y + rectangle.Height - 1 );
        Point lineTopLeft = new Point( rectangle.X,
          rectangle.Y );
        Point lineTopRight = new Point( rectangle.X + rectangle.Width - 1,
          rectangle.Y );
        Point lineBottomRight = new Point( rectangle.X + rectangle.Width - 1,
          rectangle.Y + rectangle.Height - 1 );

        // Vertical edges run the full height; in the example the light edge is at x = 10 and the
        // dark edge at x = 39.
        DrawTool.DrawSolidColorLines( graphics, lineBottomLeft, lineTopLeft, light, opacity );
        DrawTool.DrawSolidColorLines( graphics, lineBottomRight, lineTopRight, dark, opacity );

        // Point is a value type, so these adjustments change only the local copies. The horizontal
        // edges are cut by 2 pixels on the left and 3 on the right: in the example the top edge
        // runs from x = 12 to x = 36 and stops short of both vertical edges.
        lineTopLeft.X += 2;
        lineTopRight.X -= 3;

        DrawTool.DrawSolidColorLines( graphics, lineTopLeft, lineTopRight, light, opacity );

        // inner border bottom-right
        lineBottomLeft.X += 2;
        lineBottomRight.X -= 3;

        // Uses the same 12-to-36 span as the top edge, at y = 35 in the example, drawn in the dark
        // shade.
        DrawTool.DrawSolidColorLines( graphics, lineBottomLeft, lineBottomRight, dark, opacity );
      }

      /// <summary>
      /// Fills the whole rectangle with backColor, then draws the edges; the fill must come first
      /// or it would cover them.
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
        // The image area is the rectangle shrunk by two pixels per side. A 30x16 rectangle at
        // (10,20) gives (12,22) sized 26x12, which keeps the image off the outermost edge pixels.
        imageFillRect.Inflate( -2, -2 );

        DrawTool.DrawImage(
          graphics,
          imageFillRect,
          backGroundImage,
          backGroundImageAlignment,
          (Xceed.Utils.Drawing.ImageStyle)backGroundImageStyle,
          true,
          opacity );

        // Edges are drawn last so the image cannot cover them.
        PaintBorders( graphics, rectangle, foreColor, backColor, opacity );
      }
    }

    /// <summary>
    /// Pressed state: the same fill and optional inset image, but only a dark right edge, with no
    /// light highlights.
    /// </summary>
    internal class RowHeaderBorderDown : RowHeaderBorder
    {
      public static void PaintBorders(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        // Only the dark shade is needed, because just the right edge is drawn, at x = X + Width -
        // 1 over the full height.
        Color dark = Color.FromArgb( backColor.A, ControlPaint.Dark( backColor ) );

        Point lineTopRight = new Point( rectangle.X + rectangle.Width - 1,
          rectangle.Y );
        Point lineBottomRight = new Point( rectangle.X + rectangle.Width - 1,
          rectangle.Y + rectangle.Height - 1 );

        DrawTool.DrawSolidColorLines( graphics, lineBottomRight, lineTopRight, dark, opacity );
      }

      /// <summary>
      /// Both overloads forward to this class's own static painters rather than the idle ones the
      /// base class uses.
      /// </summary>
      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity)
      {
        RowHeaderBorder.RowHeaderBorderDown.PaintStatic(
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
        RowHeaderBorder.RowHeaderBorderDown.PaintStatic(
          graphics,
          rectangle,
          foreColor,
          backColor,
          backGroundImage,
          backGroundImageAlignment,
          backGroundImageStyle,
          opacity );
      }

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
    /// Hover state defines nothing of its own, so it paints through the base Paint overloads
    /// exactly like the idle state.
    /// </summary>
    internal class RowHeaderBorderOver : RowHeaderBorder
    {
    }

    /// <summary>
    /// First, Last and Alone inherit from RowHeaderBorderIdle and override nothing, so they too
    /// paint the idle border.
    /// </summary>
    internal class RowHeaderBorderFirst : RowHeaderBorder.RowHeaderBorderIdle
    {
    }

    internal class RowHeaderBorderLast : RowHeaderBorder.RowHeaderBorderIdle
    {
    }

    internal class RowHeaderBorderAlone : RowHeaderBorder.RowHeaderBorderIdle
    {
    }

    /// <summary>
    /// Header variant whose border has a doubled top edge and no bottom edge.
    /// </summary>
    internal class RowHeaderBorderLastAlone : RowHeaderBorder
    {
      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity)
      {
        RowHeaderBorder.RowHeaderBorderLastAlone.PaintStatic(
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
        RowHeaderBorder.RowHeaderBorderLastAlone.PaintStatic(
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
      /// Draws light left and dark right edges as the idle state does. It then draws a dark top
      /// line and a light line one pixel below it, both spanning X + 2 to X + Width - 4. No bottom
      /// edge is drawn.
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

        // The top edge is dark here, unlike the idle state, where it is light.
        DrawTool.DrawSolidColorLines( graphics, lineTopLeft, lineTopRight, dark, opacity );

        // The bottom-corner points are reused as end points for a second line at Y + 1. For a
        // rectangle at (10,20) sized 30x16 it runs from (12,21) to (36,21), directly under the
        // dark top line.
        lineBottomLeft.X = rectangle.X + 2;
        lineBottomLeft.Y = rectangle.Y + 1;

        lineBottomRight.X = rectangle.X + rectangle.Width - 4;
        lineBottomRight.Y = rectangle.Y + 1;

        DrawTool.DrawSolidColorLines( graphics, lineBottomLeft, lineBottomRight, light, opacity );
      }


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
    /// Pressed form of LastAlone. Both Paint overloads call RowHeaderBorderLastAlone.PaintStatic,
    /// so it draws the same border as LastAlone.
    /// </summary>
    internal class RowHeaderBorderLastAloneDown : RowHeaderBorder
    {
      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity)
      {
        RowHeaderBorder.RowHeaderBorderLastAlone.PaintStatic(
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
        RowHeaderBorder.RowHeaderBorderLastAlone.PaintStatic(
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
      /// Draws a light left edge, a dark right edge and a dark inset top edge, without the light
      /// second line that RowHeaderBorderLastAlone.PaintBorders adds.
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

        DrawTool.DrawSolidColorLines( graphics, lineTopLeft, lineTopRight, dark, opacity );
      }

      /// <summary>
      /// Fills, then draws edges with RowHeaderBorderLastAlone.PaintBorders rather than this
      /// class's own PaintBorders.
      /// </summary>
      public static void PaintStatic(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );
        RowHeaderBorder.RowHeaderBorderLastAlone.PaintBorders( graphics, rectangle, foreColor, backColor, opacity );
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
        imageFillRect.Inflate( -2, -2 );

        DrawTool.DrawImage(
          graphics,
          imageFillRect,
          backGroundImage,
          backGroundImageAlignment,
          (Xceed.Utils.Drawing.ImageStyle)backGroundImageStyle,
          true,
          opacity );

        RowHeaderBorder.RowHeaderBorderLastAlone.PaintBorders( graphics, rectangle, foreColor, backColor, opacity );
      }
    }

    /// <summary>
    /// Hover form; it inherits both Paint overloads from RowHeaderBorderLastAlone.
    /// </summary>
    internal class RowHeaderBorderLastAloneOver : RowHeaderBorder.RowHeaderBorderLastAlone
    {
    }


    /// <summary>
    /// Default for every subclass that does not override Paint: the idle fill with a raised border.
    /// </summary>
    public override void Paint(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      double opacity)
    {
      RowHeaderBorder.RowHeaderBorderIdle.PaintStatic(
        graphics,
        rectangle,
        foreColor,
        backColor,
        opacity );
    }

    /// <summary>
    /// The enabled argument is not passed on, so the border looks the same whether or not the
    /// header is enabled.
    /// </summary>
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
      RowHeaderBorder.RowHeaderBorderIdle.PaintStatic(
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
    /// Default colours are the system control face and control text colours.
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
