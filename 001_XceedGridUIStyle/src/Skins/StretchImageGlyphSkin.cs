/*
 * Paints a nine-slice stretched skin, then draws a glyph bitmap centered over it at the glyph's
 * own size. The glyph is owned by this skin and is disposed after the base bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;

using Xceed.Utils.Drawing;

namespace Xceed.Grid.UIStyle.Skins
{
  internal class StretchImageGlyphSkin : StretchImageSkin
  {
    #region Constructors

    internal StretchImageGlyphSkin ( Bitmap skinBitmap, Margins skinMargins, Bitmap glyphBitmap )
      : base ( skinBitmap, skinMargins )
    {
      m_glyph = glyphBitmap;
    }
    #endregion Constructors

    #region Public Methods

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
        // Centering works like this: for a rectangle at X 10, width 40, and a 16-wide glyph, x =
        // 10 + (40 - 16) / 2 = 22. A glyph larger than the rectangle gets a negative offset and is
        // drawn at full size past the rectangle's edges.
        Rectangle sourceRectangle = new Rectangle( new Point( rectangle.X + ( rectangle.Width - m_glyph.Width ) / 2, rectangle.Y + ( rectangle.Height - m_glyph.Height ) / 2 ), m_glyph.Size );

        if ( opacity == 1.0 )
        {
          graphics.DrawImage( ( Image )m_glyph, sourceRectangle );
        }
        else
        {
          // The matrix leaves red, green and blue unchanged and multiplies alpha by opacity. At
          // 0.5, every glyph pixel is drawn with half its own alpha.
          float[][] transformMatrixElements = new float[ 5 ][];

          transformMatrixElements[ 0 ] = new float[] { 1, 0, 0, 0, 0 };
          transformMatrixElements[ 1 ] = new float[] { 0, 1, 0, 0, 0 };
          transformMatrixElements[ 2 ] = new float[] { 0, 0, 1, 0, 0 };
          transformMatrixElements[ 3 ] = new float[] { 0, 0, 0, ( float )opacity, 0 };
          transformMatrixElements[ 4 ] = new float[] { 0, 0, 0, 0, 1 };

          ColorMatrix transformMatrix = new ColorMatrix( transformMatrixElements );
          ImageAttributes bleedAttributes = new ImageAttributes();

          try
          {
            // The matrix applies to bitmap drawing only. The attributes object is disposed in
            // finally, even if DrawImage throws.
            bleedAttributes.SetColorMatrix( transformMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );
            graphics.DrawImage( ( Image )m_glyph, sourceRectangle, 0, 0, m_glyph.Width, m_glyph.Height, GraphicsUnit.Pixel, bleedAttributes );
          }
          finally
          {
            if( bleedAttributes != null )
              bleedAttributes.Dispose();
          }
        }
      }
    }

    #endregion Publilc Methods

    #region Private Fields

    private Bitmap m_glyph = null;
    #endregion Private Fields
  }
}
