using System.Drawing;
using System.Drawing.Imaging;

using Xceed.Utils.Drawing;

namespace Xceed.UI.Skins
{
  // An image that is tiled over 9 cells. The 4 corners are kept without changes,
  // the 4 edges are tiled horizontally or vertically, and the center cell is
  // tiled in both directions
  internal class TileImageSkin : BitmapSkin
  {
    /// <summary>
    /// Gives the width of each fixed border, measured from the matching side of the bitmap.
    /// </summary>
    private Margins m_sizingMargins = Margins.Empty;

    /// <summary>
    /// When verifyBitmap is true, a small centre is enlarged right away, after the margins have
    /// been stored.
    /// </summary>
    internal TileImageSkin( Bitmap skinBitmap, Margins skinMargins, bool verifyBitmap )
      : base( skinBitmap )
    {
      m_sizingMargins = skinMargins;

      if( verifyBitmap )
      {
        VerifyBitmapSize();
      }
    }

    /// <summary>
    /// The margins stay Empty, so the whole bitmap is treated as the centre.
    /// </summary>
    internal TileImageSkin( Bitmap skinBitmap, bool verifyBitmap )
      : base( skinBitmap )
    {
      if( verifyBitmap )
      {
        VerifyBitmapSize();
      }
    }

    internal TileImageSkin( Bitmap skinBitmap, Margins skinMargins )
      : this( skinBitmap, skinMargins, true )
    {
    }

    internal TileImageSkin( Bitmap skinBitmap )
      : this( skinBitmap, true )
    {
    }

    public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
    {
      if( SkinBitmap == null )
      {
        return;
      }

      // Every rectangle below is relative to the target's top-left corner. The same offset is
      // undone at the end, so the caller's transform is only restored if painting reaches that
      // line.
      graphics.TranslateTransform( rectangle.X, rectangle.Y );

      // Compute source and destination list of rectangles to draw
      Rectangle topLeftSourceRect = new Rectangle( 0, 0, m_sizingMargins.Left, m_sizingMargins.Top );
      Rectangle bottomLeftSourceRect = new Rectangle( 0, rectangle.Height - m_sizingMargins.Bottom, m_sizingMargins.Left, m_sizingMargins.Bottom );
      Rectangle topRightSourceRect = new Rectangle( rectangle.Width - m_sizingMargins.Right, 0, m_sizingMargins.Right, m_sizingMargins.Top );
      Rectangle bottomRightSourceRect = new Rectangle( rectangle.Width - m_sizingMargins.Right, rectangle.Height - m_sizingMargins.Bottom, m_sizingMargins.Right, m_sizingMargins.Bottom );


      // Paint each corner (ignoring if no margin)
      if( !topLeftSourceRect.Size.IsEmpty )
      {
        Xceed.Utils.Drawing.DrawTool.DrawStretchImage( graphics, new Rectangle( 0, 0, m_sizingMargins.Left, m_sizingMargins.Top ), topLeftSourceRect, SkinBitmap, true, opacity );
      }

      // Paint top edge
      if( m_sizingMargins.Top != 0 )
      {
        Xceed.Utils.Drawing.DrawTool.DrawTileImage( graphics, new Rectangle( m_sizingMargins.Left, 0, SkinBitmap.Width - m_sizingMargins.Left - m_sizingMargins.Right, m_sizingMargins.Top ), new Rectangle( m_sizingMargins.Left, 0, rectangle.Width - m_sizingMargins.Left - m_sizingMargins.Right, m_sizingMargins.Top ), SkinBitmap, true, opacity );
      }

      // Paint each corner (ignoring if no margin)
      if( !topRightSourceRect.Size.IsEmpty )
      {
        Xceed.Utils.Drawing.DrawTool.DrawStretchImage( graphics, new Rectangle( SkinBitmap.Width - m_sizingMargins.Right, 0, m_sizingMargins.Right, m_sizingMargins.Top ), topRightSourceRect, SkinBitmap, true, opacity );
      }

      // Paint left edge
      if( m_sizingMargins.Left != 0 )
      {
        Xceed.Utils.Drawing.DrawTool.DrawTileImage( graphics, new Rectangle( 0, m_sizingMargins.Top, m_sizingMargins.Left, SkinBitmap.Height - m_sizingMargins.Top - m_sizingMargins.Bottom ), new Rectangle( 0, m_sizingMargins.Top, m_sizingMargins.Left, rectangle.Height - m_sizingMargins.Top - m_sizingMargins.Bottom ), SkinBitmap, true, opacity );
      }

      // Paint right edge
      if( m_sizingMargins.Right != 0 )
      {
        Xceed.Utils.Drawing.DrawTool.DrawTileImage( graphics, new Rectangle( SkinBitmap.Width - m_sizingMargins.Right, m_sizingMargins.Top, m_sizingMargins.Right, SkinBitmap.Height - m_sizingMargins.Top - m_sizingMargins.Bottom ), new Rectangle( rectangle.Width - m_sizingMargins.Right, m_sizingMargins.Top, m_sizingMargins.Right, rectangle.Height - m_sizingMargins.Top - m_sizingMargins.Bottom ), SkinBitmap, true, opacity );
      }

      // Paint each corner (ignoring if no margin)
      if( !bottomLeftSourceRect.Size.IsEmpty )
      {
        Xceed.Utils.Drawing.DrawTool.DrawStretchImage( graphics, new Rectangle( 0, SkinBitmap.Height - m_sizingMargins.Bottom, m_sizingMargins.Left, m_sizingMargins.Bottom ), bottomLeftSourceRect, SkinBitmap, true, opacity );
      }

      // Paint bottom edge
      if( m_sizingMargins.Bottom != 0 )
      {
        Xceed.Utils.Drawing.DrawTool.DrawTileImage( graphics, new Rectangle( m_sizingMargins.Left, SkinBitmap.Height - m_sizingMargins.Bottom, SkinBitmap.Width - m_sizingMargins.Left - m_sizingMargins.Right, m_sizingMargins.Bottom ), new Rectangle( m_sizingMargins.Left, rectangle.Height - m_sizingMargins.Bottom, rectangle.Width - m_sizingMargins.Left - m_sizingMargins.Right, m_sizingMargins.Bottom ), SkinBitmap, true, opacity );
      }

      // Paint each corner (ignoring if no margin)
      if( !bottomRightSourceRect.Size.IsEmpty )
      {
        Xceed.Utils.Drawing.DrawTool.DrawStretchImage( graphics, new Rectangle( SkinBitmap.Width - m_sizingMargins.Right, SkinBitmap.Height - m_sizingMargins.Bottom, m_sizingMargins.Right, m_sizingMargins.Bottom ), bottomRightSourceRect, SkinBitmap, true, opacity );
      }

      // At least 1 pixel of the middle is used
      Rectangle destinationRectangle = new Rectangle( m_sizingMargins.Left, m_sizingMargins.Top, rectangle.Width - m_sizingMargins.Left - m_sizingMargins.Right, rectangle.Height - m_sizingMargins.Top - m_sizingMargins.Bottom );

      // Paint the middle
      if( SkinBitmap.Width == m_sizingMargins.Left + m_sizingMargins.Right + 1 &&
            SkinBitmap.Height == m_sizingMargins.Top + m_sizingMargins.Bottom + 1 )
      {
        //if there are only the last pixel, create a Color from this pixel and fill the rectangle with it
        // This is necessary because FixedScaling does not support only 1 pixel for the Bitmap
        Color middleColor = SkinBitmap.GetPixel( m_sizingMargins.Left, m_sizingMargins.Top );
        // The brush is disposed as soon as the fill is done.
        using( SolidBrush middleColorBrush = new SolidBrush( middleColor ) )
        {
          graphics.FillRectangle( middleColorBrush, destinationRectangle );
        }
      }
      else
      {
        // Draw the middle
        Xceed.Utils.Drawing.DrawTool.DrawTileImage( graphics, new Rectangle( m_sizingMargins.Left, m_sizingMargins.Top, SkinBitmap.Width - m_sizingMargins.Left - m_sizingMargins.Right, SkinBitmap.Height - m_sizingMargins.Bottom - m_sizingMargins.Top ), destinationRectangle, SkinBitmap, true, opacity );
      }

      // Reverses the earlier translation so the caller's Graphics keeps its original transform.
      graphics.TranslateTransform( -rectangle.X, -rectangle.Y );
    }

    public override void RotateFlip( RotateFlipType rotateFlipType )
    {
      SkinBitmap.RotateFlip( rotateFlipType );
      // The margins are turned the same way as the bitmap, so each margin still matches the edge
      // it described.
      m_sizingMargins.RotateFlip( rotateFlipType );
    }

    public override void SwapEdge( SwapEdgeType swapEdgeType )
    {
      // Uses this skin's own sizing margins.
      SwapEdge( swapEdgeType, m_sizingMargins );
    }

    public override void SwapEdge( SwapEdgeType swapEdgeType, Margins usedMargin )
    {
      // The result is built in a new bitmap of the same size, so the source can still be read
      // while copying.
      Bitmap newBitmap = new Bitmap( SkinBitmap.Size.Width, SkinBitmap.Size.Height );

      Rectangle firstRect = Rectangle.Empty;
      Rectangle secondRect = Rectangle.Empty;

      switch( swapEdgeType )
      {
        case SwapEdgeType.Vertical:
          // Vertical Swap
          firstRect = new Rectangle( 0, 0, SkinBitmap.Width, usedMargin.Top );
          secondRect = new Rectangle( 0, SkinBitmap.Height - usedMargin.Bottom, SkinBitmap.Width, usedMargin.Bottom );
          break;
        case SwapEdgeType.Horizontal:
          // Horizontal Swap
          firstRect = new Rectangle( 0, 0, usedMargin.Left, SkinBitmap.Height );
          secondRect = new Rectangle( SkinBitmap.Width - usedMargin.Right, 0, usedMargin.Right, SkinBitmap.Height );
          break;
        // Runs two swaps in turn, each on the result of the one before.
        case SwapEdgeType.LongVerticalSmallHorizontal:
          // SwapVertical Long and Small Horizontal
          SwapEdge( SwapEdgeType.SmallHorizontal );
          SwapEdge( SwapEdgeType.Vertical );
          return;
        case SwapEdgeType.LongHorizontalSmallVertical:
          // Swap Horizontal Long and Small Vertical
          SwapEdge( SwapEdgeType.Horizontal );
          SwapEdge( SwapEdgeType.SmallVertical );
          return;
        case SwapEdgeType.SmallHorizontal:
          firstRect = new Rectangle( 0, usedMargin.Top, usedMargin.Left, SkinBitmap.Height - usedMargin.Bottom - usedMargin.Top );
          secondRect = new Rectangle( SkinBitmap.Width - usedMargin.Right, usedMargin.Top, usedMargin.Right, SkinBitmap.Height - usedMargin.Bottom - usedMargin.Top );
          break;
        case SwapEdgeType.SmallVertical:
          firstRect = new Rectangle( usedMargin.Left, 0, SkinBitmap.Width - usedMargin.Right - usedMargin.Left, usedMargin.Top );
          secondRect = new Rectangle( usedMargin.Left, SkinBitmap.Height - usedMargin.Bottom, SkinBitmap.Width - usedMargin.Right - usedMargin.Left, usedMargin.Bottom );
          break;
      }

      Graphics g = Graphics.FromImage( newBitmap );

      // This is the difference in size between the two bands. With top 3 and bottom 5 on a height
      // of 20, factorY is 2, so the top band is drawn at y 17 and ends on the bottom edge.
      int factorX = secondRect.Width - firstRect.Width;
      int factorY = secondRect.Height - firstRect.Height;

      Rectangle firstRectFactorized = new Rectangle( secondRect.X + factorX, secondRect.Y + factorY, firstRect.Width, firstRect.Height );
      Rectangle secondRectFactorized = new Rectangle( firstRect.X, firstRect.Y, secondRect.Width, secondRect.Height );

      // The whole original is copied first, so every area outside the two bands keeps its pixels.
      g.DrawImage( SkinBitmap, new Rectangle( new Point( 0, 0 ), SkinBitmap.Size ) );
      g.DrawImage( SkinBitmap.Clone( firstRect, SkinBitmap.PixelFormat ), firstRectFactorized );
      g.DrawImage( SkinBitmap.Clone( secondRect, SkinBitmap.PixelFormat ), secondRectFactorized );

      // The new bitmap replaces the current one, and the drawing surface is released after that.
      SkinBitmap = newBitmap;
      g.Dispose();
    }

    // If all Tile Images aren't at least 20*20, recreate a bitmap from it until it gets to this minimum size.
    // This is necessary since FixedScaling is not accurate with images smaller than 20*20
    internal void VerifyBitmapSize()
    {
      if( SkinBitmap != null )
      {
        // The size of the filling part
        int widthFilling = SkinBitmap.Width - m_sizingMargins.Left - m_sizingMargins.Right;
        int heightFilling = SkinBitmap.Height - m_sizingMargins.Top - m_sizingMargins.Bottom;

        // A centre of 1 pixel is left alone because Paint fills it as a solid colour. A centre of
        // 20 pixels or more in both directions needs no enlarging.
        if( widthFilling > 1 && heightFilling > 1 && ( widthFilling < 20 || heightFilling < 20 ) )
        {
          // Calculate the Height and Width factor used to build the new bitmap of at least 20 * 20
          int widthFillingFactor = 20 / widthFilling;
          int heightFillingFactor = 20 / heightFilling;

          // Values less than one will provoque Bitmap to throw an exception
          if( widthFillingFactor < 1 )
            widthFillingFactor = 1;

          // Values less than one will provoque Bitmap to throw an exception
          if( heightFillingFactor < 1 )
            heightFillingFactor = 1;

          // Margins keep their original size. Only the centre is multiplied by its factor.
          Bitmap largerSkinBitmap = new Bitmap( m_sizingMargins.Left + m_sizingMargins.Right + widthFilling * widthFillingFactor, m_sizingMargins.Top + m_sizingMargins.Bottom + heightFilling * heightFillingFactor );

          try
          {
            Graphics g = Graphics.FromImage( largerSkinBitmap );
            // Verification is turned off here so that building the temporary skin does not enlarge
            // the bitmap again.
            Skin tempSkin = new TileImageSkin( SkinBitmap, m_sizingMargins, false );

            // The original bitmap is drawn, nine cells at a time, into the larger one at full
            // opacity.
            tempSkin.Paint( g, new Rectangle( 0, 0, largerSkinBitmap.Width, largerSkinBitmap.Height ), 1 );
            tempSkin = null;

            // The old bitmap is disposed only after it has been painted into the new one.
            SkinBitmap.Dispose();
            SkinBitmap = largerSkinBitmap;
          }
          catch
          {
            // On failure the new bitmap is discarded and SkinBitmap stays as it was.
            largerSkinBitmap.Dispose();

            throw;
          }
        }
      }
    }
  }
}
