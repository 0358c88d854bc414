/*
 * Paints the bitmap through DrawTool.DrawTrueImage, passing the target rectangle, the alignment
 * fixed at construction and the opacity.
 */
using System.Drawing;
using System.Drawing.Imaging;

using Xceed.Utils.Drawing;

namespace Xceed.UI.Skins
{
  // Image that is painted at a specific alignment
  internal class TrueImageSkin : BitmapSkin
  {
    /// <summary>
    /// Set only by the constructor; every Paint call reuses it.
    /// </summary>
    private ContentAlignment m_alignment;

    internal TrueImageSkin( Bitmap bitmap, ContentAlignment alignment )
      : base( bitmap )
    {
      m_alignment = alignment;
    }

    public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
    {
      Xceed.Utils.Drawing.DrawTool.DrawTrueImage( graphics, rectangle, SkinBitmap, m_alignment, true, opacity );
    }
  }
}
