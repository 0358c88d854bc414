/*
 * Paints a flat fill color, with optional one-pixel border lines on any chosen subset of the four
 * edges. The Borders flags select the edges, and the two-argument constructor leaves them at All.
 * The skin holds only colors, so disposal, rotation and edge swapping do nothing.
 */
using System.Drawing;

using Xceed.Utils.Drawing;

namespace Xceed.Grid.UIStyle.Skins
{
  internal class SolidSkin : Skin
  {
    public SolidSkin( Color borderColor, Color fillColor )
    {
      m_solidBorderColor = borderColor;
      m_solidFillColor = fillColor;
    }

    public SolidSkin( Color borderColor, Color fillColor, Borders borders )
    {
      m_solidBorderColor = borderColor;
      m_solidFillColor = fillColor;
      m_solidBorders = borders;
    }

    public override void Dispose()
    {
    }

    public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
    {
      bool drawLeft = true;
      bool drawRight = true;
      bool drawTop = true;
      bool drawBottom = true;
      
      // Each edge is drawn only if its flag is set. For example, Top | Left draws the top and left
      // lines and leaves the other two off.
      if (m_solidBorders != Borders.All )
      {
        if ( (m_solidBorders & Borders.Top) != Borders.Top )
          drawTop = false;
        if ( (m_solidBorders & Borders.Bottom) != Borders.Bottom )
          drawBottom = false;
        if ((m_solidBorders & Borders.Left) != Borders.Left)
          drawLeft = false;
        if ((m_solidBorders & Borders.Right) != Borders.Right)
          drawRight = false;
      }

      // An empty rectangle paints nothing. The fill goes first so the lines land on top of it.
      // Rectangle's Right and Bottom are exclusive, hence the -1: for (0,0,10,5) the top line runs
      // from (0,0) to (9,0) and the bottom line from (0,4) to (9,4).
      if( !( rectangle.IsEmpty ) )
      {
        DrawTool.DrawSolidColor( graphics, rectangle, m_solidFillColor, opacity );

        if (drawTop == true)
          DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Left, rectangle.Top ), new Point( rectangle.Right - 1, rectangle.Top ), m_solidBorderColor, opacity );

        if (drawBottom == true)
          DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Left, rectangle.Bottom - 1 ), new Point( rectangle.Right - 1, rectangle.Bottom - 1 ), m_solidBorderColor, opacity );

        if (drawLeft == true)
          DrawTool.DrawSolidColorLines( graphics, new Point( rectangle.Left, rectangle.Top ), new Point( rectangle.Left, rectangle.Bottom - 1 ), m_solidBorderColor, opacity );

        if (drawRight == true)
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

    private Color m_solidBorderColor = Color.Empty;

    private Color m_solidFillColor = Color.Empty;

    private Borders m_solidBorders = Borders.All;
  }
}
