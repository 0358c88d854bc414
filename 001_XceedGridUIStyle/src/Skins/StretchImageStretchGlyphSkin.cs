/*
 * Paints the nine-slice stretched skin, then a centered glyph clipped to the painted rectangle, so
 * an oversized glyph is shrunk to fit instead of spilling over. The glyph bitmap is owned here and
 * is disposed after the base skin.
 */
using System.Drawing;

using System.Drawing.Imaging;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Skins
{
  internal class StretchImageStretchGlyphSkin : StretchImageSkin
  {
    #region Constructors

    internal StretchImageStretchGlyphSkin( Bitmap skinBitmap, Margins skinMargins, Bitmap glyphBitmap )
      : base( skinBitmap, skinMargins )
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
        Rectangle sourceRectangle = new Rectangle( new Point( rectangle.X + ( rectangle.Width - m_glyph.Width ) / 2, rectangle.Y + ( rectangle.Height - m_glyph.Height ) / 2 ), m_glyph.Size );
        // Example: a 30x30 glyph in a 20x20 rectangle at (0,0) starts at (-5,-5). Intersecting
        // gives (0,0,20,20), and DrawImage scales the whole glyph into it. If there is no overlap,
        // the area becomes empty.
        sourceRectangle.Intersect( rectangle );

        if( opacity == 1.0 )
        {
          graphics.DrawImage( m_glyph, sourceRectangle );
        }
        else
        {
          // This is the same alpha-only color matrix as in the fixed-size glyph skin: alpha is
          // multiplied by opacity and the color channels are unchanged.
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
            bleedAttributes.SetColorMatrix( transformMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );
            // The full glyph is always the source, so any clipping above shows up as scaling
            // rather than cropping.
            graphics.DrawImage( m_glyph, sourceRectangle, 0, 0, m_glyph.Width, m_glyph.Height, GraphicsUnit.Pixel, bleedAttributes );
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
