/*
 * Paints the small square expand/collapse button of a group in the Windows Classic look, with one
 * nested subclass per state. Each subclass has ControlPaint.DrawButton draw a raised button face
 * over the whole rectangle, then draws a one-pixel glyph on it in foreColor. The collapse states
 * draw only a horizontal bar; the expand states add a vertical bar to form a cross. Idle and Over
 * variants draw the same thing, because both pass ButtonState.Normal. Both Paint overloads of
 * every subclass give identical output: the image, alignment, style, enabled, backColor and
 * opacity arguments reach no drawing call.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
  internal abstract class NormalGroup : WindowsClassicPaintable
  {
    /// <summary>
    /// Collapse glyph: a single horizontal bar across the middle third of the button face.
    /// </summary>
    internal class NormalGroupCollapseIdle : NormalGroup
    {
      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity)
      {
        // The button face is drawn first so the bar lands on top of it; swapping the order would
        // hide the bar under the face.
        ControlPaint.DrawButton(
          graphics,
          rectangle,
          ButtonState.Normal);

        // The using block disposes the GDI+ pen once the glyph is drawn.
        using( Pen linePen = new Pen( foreColor, 1.0f ) )
        {
          // Integer division and the -1 terms put the bar one pixel up and left of true centre.
          // For a 9x9 rectangle at (0,0), Width/3 = 3 and Height/2 = 4, so the bar runs from (2,3)
          // to (5,3).
          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1,
            rectangle.Right - ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1 );
        }
      }

      /// <summary>
      /// Overload with background-image arguments; it ignores them and draws exactly what the
      /// shorter overload draws.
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
        ControlPaint.DrawButton(
          graphics,
          rectangle,
          ButtonState.Normal );

        using( Pen linePen = new Pen( foreColor, 1.0f ) )
        {
          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1,
            rectangle.Right - ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1 );
        }
      }
    }

    /// <summary>
    /// Expand glyph: the same horizontal bar plus a vertical bar, forming a plus sign.
    /// </summary>
    internal class NormalGroupExpandIdle : NormalGroup
    {
      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity)
      {
        ControlPaint.DrawButton(
          graphics,
          rectangle,
          ButtonState.Normal);

        using( Pen linePen = new Pen( foreColor, 1.0f ) )
        {
          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1,
            rectangle.Right - ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1 );

          // The vertical bar sits at x = Left + Width/2 - 1 over the middle third of the height.
          // For the 9x9 rectangle at (0,0) that is x = 3 from y = 2 to y = 5, crossing the
          // horizontal bar at (3,3).
          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 2 ) - 1,
            rectangle.Top + ( rectangle.Height / 3 ) - 1,
            rectangle.Left + ( rectangle.Width / 2 ) - 1,
            rectangle.Bottom - ( rectangle.Height / 3 ) - 1 );
        }
      }

      /// <summary>
      /// Same output as the shorter overload; the extra image and enabled arguments are not used in
      /// drawing.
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
        ControlPaint.DrawButton(
          graphics,
          rectangle,
          ButtonState.Normal );

        using( Pen linePen = new Pen( foreColor, 1.0f ) )
        {
          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1,
            rectangle.Right - ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1 );

          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 2 ) - 1,
            rectangle.Top + ( rectangle.Height / 3 ) - 1,
            rectangle.Left + ( rectangle.Width / 2 ) - 1,
            rectangle.Bottom - ( rectangle.Height / 3 ) - 1 );
        }
      }
    }

    /// <summary>
    /// Hover state of the collapse button; it draws the same face and bar as
    /// NormalGroupCollapseIdle.
    /// </summary>
    internal class NormalGroupCollapseOver : NormalGroup
    {
      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity)
      {
        ControlPaint.DrawButton(
          graphics,
          rectangle,
          ButtonState.Normal);

        using( Pen linePen = new Pen( foreColor, 1.0f ) )
        {
          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1,
            rectangle.Right - ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1 );
        }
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
        ControlPaint.DrawButton(
          graphics,
          rectangle,
          ButtonState.Normal );

        using( Pen linePen = new Pen( foreColor, 1.0f ) )
        {
          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1,
            rectangle.Right - ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1 );
        }
      }
    }

    /// <summary>
    /// Hover state of the expand button; its output is identical to NormalGroupExpandIdle.
    /// </summary>
    internal class NormalGroupExpandOver : NormalGroup
    {
      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity)
      {
        ControlPaint.DrawButton(
          graphics,
          rectangle,
          ButtonState.Normal);

        using( Pen linePen = new Pen( foreColor, 1.0f ) )
        {
          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1,
            rectangle.Right - ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1 );

          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 2 ) - 1,
            rectangle.Top + ( rectangle.Height / 3 ) - 1,
            rectangle.Left + ( rectangle.Width / 2 ) - 1,
            rectangle.Bottom - ( rectangle.Height / 3 ) - 1 );
        }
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
        ControlPaint.DrawButton(
          graphics,
          rectangle,
          ButtonState.Normal );

        using( Pen linePen = new Pen( foreColor, 1.0f ) )
        {
          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1,
            rectangle.Right - ( rectangle.Width / 3 ) - 1,
            rectangle.Top + ( rectangle.Height / 2 ) - 1 );

          graphics.DrawLine(
            linePen,
            rectangle.Left + ( rectangle.Width / 2 ) - 1,
            rectangle.Top + ( rectangle.Height / 3 ) - 1,
            rectangle.Left + ( rectangle.Width / 2 ) - 1,
            rectangle.Bottom - ( rectangle.Height / 3 ) - 1 );
        }
      }
    }


    /// <summary>
    /// Default colours come from SystemColors, so they follow the current Windows colour scheme.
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
