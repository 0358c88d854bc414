/*
 * Paints a stretched background through the base StretchImageSkin, then centers an extra glyph
 * bitmap over it at the glyph's own pixel size, faded by the same opacity. The skin owns the
 * glyph: rotation and disposal are passed to the base first and then applied to the glyph.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Xceed.UI.Skins
{
  internal class StretchImageGlyphSkin : StretchImageSkin
  {
    // Implementation
    Bitmap m_glyph;

    internal StretchImageGlyphSkin( Bitmap skinBitmap, Margins skinMargins, Bitmap glyphBitmap )
      : base( skinBitmap, skinMargins )
    {
      // Store the object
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
        // Integer division centers the glyph: in a 100 x 40 rectangle at (10, 5), a 16 x 16 glyph
        // lands at (52, 17). A glyph larger than the rectangle gets a negative offset.
        Rectangle glyphRectangle = new Rectangle( new Point( rectangle.X + ( ( rectangle.Width - m_glyph.Width ) / 2 ), rectangle.Y + ( ( rectangle.Height - m_glyph.Height ) / 2 ) ), m_glyph.Size );
        if( opacity == 1 )
        {
          graphics.DrawImage( m_glyph, glyphRectangle );
        }
        else
        {
          // The matrix leaves the color channels unchanged and multiplies alpha by opacity, so 0.5
          // halves each pixel's alpha.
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
            attributes.SetColorMatrix( matrix,
                                       ColorMatrixFlag.Default,
                                       ColorAdjustType.Bitmap );

            // The source rectangle starts at (0, 0) and matches the glyph's size, so the whole
            // glyph is drawn unscaled.
            graphics.DrawImage(
              m_glyph,
              glyphRectangle,
              0,
              0,
              glyphRectangle.Width,
              glyphRectangle.Height,
              GraphicsUnit.Pixel,
              attributes );
          }
        }
      }
    }

    public override void RotateFlip( RotateFlipType rotateFlipType )
    {
      base.RotateFlip( rotateFlipType );
      m_glyph.RotateFlip( rotateFlipType );
    }
  }
}
