/*
 * Paints a filled rectangle plus a one-pixel border on any subset of its four sides, chosen by a
 * Borders flags value fixed at construction. Both Paint overloads first turn the flags into four
 * side switches, then fill through DrawTool and draw the sides. The overload that takes colors
 * fills with the caller's backColor instead of the stored fill color. An empty rectangle paints
 * nothing, and rotation, edge swapping and disposal change nothing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Skins
{
  internal class SolidSkin : Skin
  {
    // Implementation
    private Color m_solidBorderColor = Color.Empty;
    private Color m_solidFillColor = Color.Empty;
    /// <summary>
    /// All four sides are drawn unless the three-argument constructor says otherwise.
    /// </summary>
    private Borders m_solidBorders = Borders.All;

    public SolidSkin( Color borderColor, Color fillColor )
      : base()
    {
      // Store the colors
      this.m_solidBorderColor = borderColor;
      this.m_solidFillColor = fillColor;
    }

    public SolidSkin( Color borderColor, Color fillColor, Borders borders )
      : base()
    {
      // Store the colors
      this.m_solidBorderColor = borderColor;
      this.m_solidFillColor = fillColor;
      this.m_solidBorders = borders;
    }

    public override void Dispose()
    {
    }

    public override void Paint( Graphics graphics, System.Drawing.Rectangle rectangle, System.Drawing.Color foreColor, System.Drawing.Color backColor, double opacity )
    {
      bool drawLeft = true;
      bool drawRight = true;
      bool drawTop = true;
      bool drawBottom = true;

      // With Borders.All every switch stays true, so the flag tests are skipped. Otherwise a side
      // is turned off when its bit is absent; for example, Top | Left clears drawBottom and
      // drawRight.
      if( m_solidBorders != Borders.All )
      {
        if( ( m_solidBorders & Borders.Top ) != Borders.Top )
          drawTop = false;
        if( ( m_solidBorders & Borders.Bottom ) != Borders.Bottom )
          drawBottom = false;
        if( ( m_solidBorders & Borders.Left ) != Borders.Left )
          drawLeft = false;
        if( ( m_solidBorders & Borders.Right ) != Borders.Right )
          drawRight = false;
      }

      if( rectangle.IsEmpty == false )
      {
        // The fill uses the backColor argument, not m_solidFillColor, and goes first so that the
        // border lines are drawn over it.
        DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );
        if( drawTop && drawBottom && drawLeft && drawRight )
        {
          // When all four sides are wanted, a single DrawSolidBorder call replaces the four
          // separate lines, with the border color passed for both of its color arguments.
          DrawTool.DrawSolidBorder( graphics, rectangle, m_solidBorderColor, m_solidBorderColor, opacity );
        }
        else
        {
          // Right and Bottom are exclusive in Rectangle, so the last pixel column and row sit at
          // Right - 1 and Bottom - 1; with X = 0 and Width = 10, the right edge is drawn at x = 9.
          if( drawTop )
            DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Left, rectangle.Top ), new Point( rectangle.Right - 1, rectangle.Top ), m_solidBorderColor, opacity );
          if( drawBottom )
            DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Left, rectangle.Bottom - 1 ), new Point( rectangle.Right - 1, rectangle.Bottom - 1 ), m_solidBorderColor, opacity );
          if( drawLeft )
            DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Left, rectangle.Top ), new Point( rectangle.Left, rectangle.Bottom - 1 ), m_solidBorderColor, opacity );
          if( drawRight )
            DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Right - 1, rectangle.Top ), new Point( rectangle.Right - 1, rectangle.Bottom - 1 ), m_solidBorderColor, opacity );
        }
      }
    }
    public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
    {
      bool drawLeft = true;
      bool drawRight = true;
      bool drawTop = true;
      bool drawBottom = true;

      if( m_solidBorders != Borders.All )
      {
        if( ( m_solidBorders & Borders.Top ) != Borders.Top )
          drawTop = false;
        if( ( m_solidBorders & Borders.Bottom ) != Borders.Bottom )
          drawBottom = false;
        if( ( m_solidBorders & Borders.Left ) != Borders.Left )
          drawLeft = false;
        if( ( m_solidBorders & Borders.Right ) != Borders.Right )
          drawRight = false;
      }

      if( rectangle.IsEmpty == false )
      {
        // This overload fills with the stored fill color and always draws the requested sides as
        // separate lines, even when all four are on.
        DrawTool.DrawSolidColor( graphics, rectangle, m_solidFillColor, opacity );
        if( drawTop )
          DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Left, rectangle.Top ), new Point( rectangle.Right - 1, rectangle.Top ), m_solidBorderColor, opacity );
        if( drawBottom )
          DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Left, rectangle.Bottom - 1 ), new Point( rectangle.Right - 1, rectangle.Bottom - 1 ), m_solidBorderColor, opacity );
        if( drawLeft )
          DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Left, rectangle.Top ), new Point( rectangle.Left, rectangle.Bottom - 1 ), m_solidBorderColor, opacity );
        if( drawRight )
          DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Right - 1, rectangle.Top ), new Point( rectangle.Right - 1, rectangle.Bottom - 1 ), m_solidBorderColor, opacity );
      }
    }

    public override void RotateFlip( RotateFlipType rotateFlipType )
    {
    }

    public override void SwapEdge( SwapEdgeType swapEdgeType )
    {
    }

    public override void SwapEdge( SwapEdgeType swapEdgeType, Margins usedMargins )
    {
    }
  }
}
