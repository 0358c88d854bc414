/*
 * Paints a rectangle with a two-color gradient by passing the stored colors, the style and the
 * caller's opacity to DrawTool.DrawGradient. The colors and style are fixed at construction, and
 * rotation, edge swapping and disposal change nothing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Skins
{
  internal class GradientSkin : Skin
  {
    // Implementation
    private Color m_color1 = Color.Empty;
    private Color m_color2 = Color.Empty;
    /// <summary>
    /// DiagonalUp is kept unless the three-argument constructor supplies a style.
    /// </summary>
    private GradientStyle m_gradientStyle = GradientStyle.DiagonalUp;

    internal GradientSkin( Color gradientColor )
      : base()
    {
      // Store the color
      this.m_color1 = gradientColor;
      // The second color is the first one with alpha 0, so the gradient fades to transparent;
      // Color.Red gives an end color of ARGB (0, 255, 0, 0).
      this.m_color2 = Color.FromArgb( 0, gradientColor );
    }

    internal GradientSkin( Color gradientColor1, Color gradientColor2 )
      : base()
    {
      // Store the color
      this.m_color1 = gradientColor1;
      this.m_color2 = gradientColor2;
    }

    internal GradientSkin( Color gradientColor1, Color gradientColor2, GradientStyle style )
      : base()
    {
      // Store the color
      this.m_color1 = gradientColor1;
      this.m_color2 = gradientColor2;
      this.m_gradientStyle = style;
    }

    public override void Dispose()
    {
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

    public override void Paint( Graphics graphics, System.Drawing.Rectangle rectangle, double opacity )
    {
      DrawTool.DrawGradient( graphics, rectangle, m_color1, m_color2, m_gradientStyle, opacity );
    }
  }
}
