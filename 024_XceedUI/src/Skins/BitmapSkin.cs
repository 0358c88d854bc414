using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Xceed.UI.Skins
{
  /// <summary>
  /// Only holds a bitmap for other skinning to use. It owns the bitmap and disposes it.
  /// </summary>
  internal class BitmapSkin : Skin
  {
    // Implementation
    Bitmap m_skinBitmap;

    public BitmapSkin( Bitmap skinBitmap )
      : base()
    {
      // Store the object
      this.m_skinBitmap = skinBitmap;
    }

    /// <summary>
    /// Gets or sets the bitmap associated with the skin.
    /// </summary>
    public Bitmap SkinBitmap
    {
      get
      {
        return this.m_skinBitmap;
      }

      set
      {
        this.m_skinBitmap = value;
      }
    }


    /// <summary>
    /// Paints nothing on purpose, because the bitmap is only meant to be drawn by other skins.
    /// </summary>
    public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
    {
      // The bitmap skin is designed to be used as part of other skinning,
      // so it paints nothing by itself.
    }

    public override void RotateFlip( RotateFlipType rotateFlipType )
    {
      // Changes the held bitmap in place, so everything sharing this bitmap sees the change.
      m_skinBitmap.RotateFlip( rotateFlipType );
    }

    public override void SwapEdge( SwapEdgeType swapEdgeType )
    {
    }

    public override void SwapEdge( SwapEdgeType swapEdgeType, Margins usedMargins )
    {
    }

    /// <summary>
    /// Clearing the field makes a second Dispose call do nothing.
    /// </summary>
    public override void Dispose()
    {
      if( m_skinBitmap != null )
      {
        m_skinBitmap.Dispose();
        m_skinBitmap = null;
      }
    }
  }
}
