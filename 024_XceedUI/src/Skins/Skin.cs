using System.Drawing;

namespace Xceed.UI.Skins
{
  /// <summary>
  /// A skin paints a section's background, can be flipped or have its edges swapped, and frees
  /// any resources it holds through Dispose.
  /// </summary>
  internal abstract class Skin
  {
    public abstract void Paint( Graphics graphics, Rectangle rectangle, double opacity );

    /// <summary>
    /// Skins draw their own colors: the fore and back colors are ignored unless a skin overrides
    /// this (the solid skin fills with the back color).
    /// </summary>
    public virtual void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
    {
      this.Paint( graphics, rectangle, opacity );
    }

    public abstract void RotateFlip( RotateFlipType rotateFlipType );
    public abstract void SwapEdge( SwapEdgeType swapEdges );
    public abstract void SwapEdge( SwapEdgeType swapEdges, Margins usedMargins );

    public abstract void Dispose();
  }
}
