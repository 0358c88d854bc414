/*
 * Paints a bitmap as a nine-slice frame. The margins cut the bitmap into four corners, four edges
 * and a center; corners are drawn at their own size, edges are stretched along their length, and
 * the center is stretched both ways to fill the target rectangle. The margins are kept in step
 * with the bitmap: RotateFlip turns both, and SwapEdge rebuilds the bitmap with two opposite
 * border strips exchanged. Paint reads the current bitmap and margins, so a rotate or swap takes
 * effect on the next Paint.
 */
using System.Drawing;

using Xceed.Utils.Drawing;

namespace Xceed.UI.Skins
{
  internal class StretchImageSkin : BitmapSkin
  {
    #region Constructors

    internal StretchImageSkin( Bitmap skinBitmap, Margins skinMargins )
      : base( skinBitmap )
    {
      m_sizingMargins = skinMargins;
    }
    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// The bitmap and the margins are turned by the same RotateFlipType, so each margin still
    /// measures the strip it described before.
    /// </summary>
    public override void RotateFlip ( RotateFlipType rotateFlipType )
    {
      this.SkinBitmap.RotateFlip( rotateFlipType );
      m_sizingMargins.RotateFlip( rotateFlipType );
    } 

    public override void SwapEdge ( SwapEdgeType swapEdgeType )
    {
      // This overload uses the skin's own margins to pick the strips.
      this.SwapEdge( swapEdgeType, m_sizingMargins );
    }

    /// <summary>
    /// Builds a new bitmap of the same size in which two opposite strips of the current bitmap,
    /// sized by usedMargin, trade places. Vertical and Horizontal move full-length strips, corners
    /// included; the Small variants move only the part between the corners. The margins themselves
    /// are not changed.
    /// </summary>
    public override void SwapEdge ( SwapEdgeType swapEdgeType, Margins usedMargin )
    {
      Bitmap tmpBitmap = new Bitmap( this.SkinBitmap.Size.Width, this.SkinBitmap.Size.Height );
      Rectangle sourceRectangle = Rectangle.Empty;
      Rectangle destinationRectangle = Rectangle.Empty;

      switch ( swapEdgeType )
      {
        case SwapEdgeType.Vertical:
          sourceRectangle = new Rectangle( 0, 0, this.SkinBitmap.Width, usedMargin.Top );
          destinationRectangle = new Rectangle( 0, this.SkinBitmap.Height - usedMargin.Bottom, this.SkinBitmap.Width, usedMargin.Bottom );
          break;
        case SwapEdgeType.Horizontal:
          sourceRectangle = new Rectangle( 0, 0, usedMargin.Left, this.SkinBitmap.Height );
          destinationRectangle = new Rectangle( this.SkinBitmap.Width - usedMargin.Right, 0, usedMargin.Right, this.SkinBitmap.Height );
          break;
        // The combined kinds run two swaps through the one-argument overload, so they use the
        // skin's own margins regardless of usedMargin. Pairing a small swap with a full-length one
        // in the other direction moves each corner exactly once.
        case SwapEdgeType.LongVerticalSmallHorizontal:
          this.SwapEdge( SwapEdgeType.SmallHorizontal );
          this.SwapEdge( SwapEdgeType.Vertical );
          return;
        case SwapEdgeType.LongHorizontalSmallVertical:
          this.SwapEdge( SwapEdgeType.Horizontal );
          this.SwapEdge( SwapEdgeType.SmallVertical );
          return;
        case SwapEdgeType.SmallHorizontal:
          sourceRectangle = new Rectangle( 0, usedMargin.Top, usedMargin.Left, this.SkinBitmap.Height - usedMargin.Bottom - usedMargin.Top );
          destinationRectangle = new Rectangle( this.SkinBitmap.Width - usedMargin.Right, usedMargin.Top, usedMargin.Right, this.SkinBitmap.Height - usedMargin.Bottom - usedMargin.Top );
          break;
        case SwapEdgeType.SmallVertical:
          sourceRectangle = new Rectangle( usedMargin.Left, 0, this.SkinBitmap.Width - usedMargin.Right - usedMargin.Left, usedMargin.Top );
          destinationRectangle = new Rectangle( usedMargin.Left, this.SkinBitmap.Height - usedMargin.Bottom, this.SkinBitmap.Width - usedMargin.Right - usedMargin.Left, usedMargin.Bottom );
          break;
      }

      Graphics newGraphics = Graphics.FromImage( tmpBitmap );
      // With unequal margins the strips differ in size; e.g. top 3, bottom 5 on a 20-high bitmap
      // gives change 2, so the old top strip goes to y 17 and the old bottom strip to y 0.
      int dimensionChangeX = destinationRectangle.Width - sourceRectangle.Width;
      int dimensionChangeY = destinationRectangle.Height - sourceRectangle.Height;
      Rectangle targetRectangle = new Rectangle(
        destinationRectangle.X + dimensionChangeX,
        destinationRectangle.Y + dimensionChangeY,
        sourceRectangle.Width,
        sourceRectangle.Height );
      Rectangle changedDestinationRectangle = new Rectangle(
        sourceRectangle.X,
        sourceRectangle.Y,
        destinationRectangle.Width,
        destinationRectangle.Height );

      // The whole old bitmap is copied first so the middle stays as it was. The two clones then
      // overwrite the strips with each other's content.
      newGraphics.DrawImage( this.SkinBitmap, new Rectangle( new Point( 0, 0 ), this.SkinBitmap.Size ) );
      newGraphics.DrawImage( this.SkinBitmap.Clone( sourceRectangle, this.SkinBitmap.PixelFormat ), targetRectangle );
      newGraphics.DrawImage( this.SkinBitmap.Clone( destinationRectangle, this.SkinBitmap.PixelFormat ), changedDestinationRectangle );

      this.SkinBitmap = tmpBitmap;

      newGraphics.Dispose();
    }

    public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
    {
      if( this.SkinBitmap == null )
        return;

      // Drawing happens in coordinates relative to the rectangle's top-left corner. The matching
      // negative translation at the end restores the caller's transform.
      graphics.TranslateTransform( ( float )( rectangle.X ), ( float )( rectangle.Y ) );

      // These four rectangles mark the corner areas in the target. The matching bitmap-side
      // corners are margin-sized as well, so corners are copied without scaling.
      Rectangle topLeftSourceRectangle = new Rectangle( 0, 0, m_sizingMargins.Left, m_sizingMargins.Top );
      Rectangle bottomLeftSourceRectangle = new Rectangle( 0, rectangle.Height - m_sizingMargins.Bottom, m_sizingMargins.Left, m_sizingMargins.Bottom );
      Rectangle topRightSourceRectangle = new Rectangle( rectangle.Width - m_sizingMargins.Right, 0, m_sizingMargins.Right, m_sizingMargins.Top );
      Rectangle bottomRightSourceRectangle = new Rectangle( rectangle.Width - m_sizingMargins.Right, rectangle.Height - m_sizingMargins.Bottom, m_sizingMargins.Right, m_sizingMargins.Bottom );

      Rectangle sourceRectangle = Rectangle.Empty;

      // Each DrawStretchImage call receives a region measured in the skin bitmap first, then a
      // region measured in the target, despite the sourceRectangle names. Example: with a 30x20
      // bitmap, all margins 4 and a 100x40 target, the top edge strip at bitmap x 4, width 22,
      // fills target x 4, width 92, and the 22x12 center fills 92x32.
      if( topLeftSourceRectangle.Width != 0 && topLeftSourceRectangle.Height != 0 )
        DrawTool.DrawStretchImage( graphics, new Rectangle( 0, 0, m_sizingMargins.Left, m_sizingMargins.Top ), topLeftSourceRectangle, this.SkinBitmap, true, opacity );

      if( m_sizingMargins.Top != 0 )
      {
        sourceRectangle = new Rectangle( m_sizingMargins.Left, 0, rectangle.Width - m_sizingMargins.Left - m_sizingMargins.Right, m_sizingMargins.Top );
        // The top edge is skipped when the target is no wider than the left and right margins
        // together, since that leaves nothing between the corners.
        if( sourceRectangle.Width > 0 )
          DrawTool.DrawStretchImage( graphics, new Rectangle( m_sizingMargins.Left, 0, this.SkinBitmap.Width - m_sizingMargins.Left - m_sizingMargins.Right, m_sizingMargins.Top ), sourceRectangle, this.SkinBitmap, true, opacity );
      }

      if( topRightSourceRectangle.Width != 0 && topRightSourceRectangle.Height != 0 )
        DrawTool.DrawStretchImage( graphics, new Rectangle( this.SkinBitmap.Width - m_sizingMargins.Right, 0, m_sizingMargins.Right, m_sizingMargins.Top ), topRightSourceRectangle, this.SkinBitmap, true, opacity );

      if( m_sizingMargins.Left != 0 )
      {
        sourceRectangle = new Rectangle( 0, m_sizingMargins.Top, m_sizingMargins.Left, rectangle.Height - m_sizingMargins.Top - m_sizingMargins.Bottom );
        DrawTool.DrawStretchImage( graphics, new Rectangle( 0, m_sizingMargins.Top, m_sizingMargins.Left, this.SkinBitmap.Height - m_sizingMargins.Top - m_sizingMargins.Bottom ), sourceRectangle, this.SkinBitmap, true, opacity );
      }

      if( m_sizingMargins.Right != 0 )
      {
        sourceRectangle = new Rectangle( rectangle.Width - m_sizingMargins.Right, m_sizingMargins.Top, m_sizingMargins.Right, rectangle.Height - m_sizingMargins.Top - m_sizingMargins.Bottom );
        DrawTool.DrawStretchImage( graphics, new Rectangle( this.SkinBitmap.Width - m_sizingMargins.Right, m_sizingMargins.Top, m_sizingMargins.Right, this.SkinBitmap.Height - m_sizingMargins.Top - m_sizingMargins.Bottom ), sourceRectangle, this.SkinBitmap, true, opacity );
      }

      if( bottomLeftSourceRectangle.Width != 0 && bottomLeftSourceRectangle.Height != 0 )
        DrawTool.DrawStretchImage( graphics, new Rectangle( 0, this.SkinBitmap.Height - m_sizingMargins.Bottom, m_sizingMargins.Left, m_sizingMargins.Bottom ), bottomLeftSourceRectangle, this.SkinBitmap, true, opacity );

      if( m_sizingMargins.Bottom != 0 )
      {
        sourceRectangle = new Rectangle( m_sizingMargins.Left, rectangle.Height - m_sizingMargins.Bottom, rectangle.Width - m_sizingMargins.Left - m_sizingMargins.Right, m_sizingMargins.Bottom );
        DrawTool.DrawStretchImage( graphics, new Rectangle( m_sizingMargins.Left, this.SkinBitmap.Height - m_sizingMargins.Bottom, this.SkinBitmap.Width - m_sizingMargins.Left - m_sizingMargins.Right, m_sizingMargins.Bottom ), sourceRectangle, this.SkinBitmap, true, opacity );
      }

      if( bottomRightSourceRectangle.Width != 0 && bottomRightSourceRectangle.Height != 0 )
        DrawTool.DrawStretchImage( graphics, new Rectangle( this.SkinBitmap.Width - m_sizingMargins.Right, this.SkinBitmap.Height - m_sizingMargins.Bottom, m_sizingMargins.Right, m_sizingMargins.Bottom ), bottomRightSourceRectangle, this.SkinBitmap, true, opacity );


      // The center is drawn last, without any check, over the area inside all four margins.
      sourceRectangle = new Rectangle( m_sizingMargins.Left, m_sizingMargins.Top, rectangle.Width - m_sizingMargins.Left - m_sizingMargins.Right, rectangle.Height - m_sizingMargins.Top - m_sizingMargins.Bottom );
      DrawTool.DrawStretchImage( graphics, new Rectangle( m_sizingMargins.Left, m_sizingMargins.Top, this.SkinBitmap.Width - m_sizingMargins.LeftPlusRight, this.SkinBitmap.Height - m_sizingMargins.TopPlusBottom ), sourceRectangle, this.SkinBitmap, true, opacity );

      graphics.TranslateTransform( ( float )( -rectangle.X ), ( float )( -rectangle.Y ) );
    }
    #endregion Public Methods

    #region Private Fields

    /// <summary>
    /// Set by the constructor and changed only by RotateFlip; Paint and the one-argument SwapEdge
    /// read it.
    /// </summary>
    private Margins m_sizingMargins = Margins.Empty;
    #endregion Private Fields
  }
}
