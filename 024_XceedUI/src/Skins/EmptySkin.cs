/*
 * Provides a skin in which every operation does nothing: painting draws nothing, rotation and edge
 * swapping change nothing, and disposal has nothing to release.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Xceed.UI.Skins
{
  internal class EmptySkin : Skin
  {
    public override void Dispose()
    {
    }

    public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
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
  }
}
