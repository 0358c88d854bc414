using System.Drawing;
using System.Drawing.Imaging;

namespace Xceed.UI.Skins
{
  /// <summary>
  /// Paints the tiled background, then centers the glyph at its true size on top of it, as
  /// StretchImageGlyphSkin does for a stretched background.
  /// </summary>
  internal class TileImageGlyphSkin : TileImageSkin
  {
    // Implementation
    Bitmap m_glyph;

    /// <summary>
    /// The skin takes ownership of glyphBitmap: Dispose disposes it.
    /// </summary>
    internal TileImageGlyphSkin( Bitmap skinBitmap, Bitmap glyphBitmap, Margins skinMargins )
      : base( skinBitmap, skinMargins )
    {
      this.m_glyph = glyphBitmap;
    }

    public override void Dispose()
    {
      base.Dispose();
      if( m_glyph != null )
      {
        m_glyph.Dispose();
        m_glyph = null;
      }
    }

    public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
    {
      base.Paint( graphics, rectangle, opacity );

      if( m_glyph != null )
      {
        // Example: a 20 x 20 rectangle and a 16 x 16 glyph put the glyph 2 pixels in on each side.
        // A glyph larger than the rectangle gets a negative offset and spills out evenly.
        Rectangle glyphRectangle = new Rectangle( new Point( rectangle.X + ( ( rectangle.Width - m_glyph.Width ) / 2 ), rectangle.Y + ( ( rectangle.Height - m_glyph.Height ) / 2 ) ), m_glyph.Size );

        if( opacity == 1 )
        {
          graphics.DrawImage( m_glyph, glyphRectangle );
        }
        else
        {
          // The matrix keeps the colors and scales alpha by opacity, so 0.5 halves each pixel's
          // alpha.
          ColorMatrix matrix = new ColorMatrix(
                               new float[][]{
                                            new float[]{1, 0, 0, 0, 0},
                                            new float[]{0, 1, 0, 0, 0},
                                            new float[]{0, 0, 1, 0, 0},
                                            new float[]{0, 0, 0, (float)opacity, 0},
                                            new float[]{0, 0, 0, 0, 1}}
                               );

          using( ImageAttributes attributes = new ImageAttributes() )
          {
            attributes.SetColorMatrix( matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );
            // The source size is glyphRectangle's size, which is the glyph's own, so the whole
            // glyph is drawn unscaled.
            graphics.DrawImage( m_glyph, glyphRectangle, 0, 0, glyphRectangle.Width, glyphRectangle.Height, GraphicsUnit.Pixel, attributes );
          }
        }
      }
    }

    /// <summary>
    /// The glyph is flipped with the background so that both keep matching.
    /// </summary>
    public override void RotateFlip( RotateFlipType rotateFlipType )
    {
      base.RotateFlip( rotateFlipType );
      if( m_glyph != null )
        m_glyph.RotateFlip( rotateFlipType );
    }
  }
}
