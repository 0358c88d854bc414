/*
 * Defines the skin contract: painting a section into a rectangle at a given opacity, plus
 * rotate/flip, edge swapping and disposal, with three implementations. BitmapSkin owns a bitmap,
 * disposes it, and rotates or flips it in place. EmptySkin does nothing for any call. GradientSkin
 * paints a two-color gradient through DrawTool and holds no resources. Only the gradient skin's
 * Paint draws anything.
 */
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace Xceed.Grid.UIStyle.Skins
{
    internal abstract class Skin
    {
        public abstract void Paint( Graphics graphics, Rectangle rectangle, double opacity );

        public abstract void RotateFlip( RotateFlipType rotateFlipType );
        public abstract void SwapEdge( SwapEdgeType swapEdges );
        public abstract void SwapEdge( SwapEdgeType swapEdges, Margins usedMargins );

        public abstract void Dispose();
    }

    internal class BitmapSkin : Skin
    {
        /// <summary>
        /// Owned by this skin: Dispose releases it, so a bitmap handed to the constructor or setter
        /// must not be used elsewhere after disposal.
        /// </summary>
        private Bitmap m_skinBitmap;

        public BitmapSkin( Bitmap skinBitmap )
        {
            m_skinBitmap = skinBitmap;
        }

        public Bitmap SkinBitmap
        {
            get
            {
                return m_skinBitmap;
            }
            // Replacing the bitmap does not dispose the previous one; the caller stays responsible
            // for it.
            set
            {
                m_skinBitmap = value;
            }
        }

        public override void Dispose()
        {
           // Nulling the field after disposal makes a second Dispose call a no-op.
           if( m_skinBitmap != null )
           {
              m_skinBitmap.Dispose();
              m_skinBitmap = null;
           }
        }

        public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
        {
        }

      public override void RotateFlip( RotateFlipType rotateFlipType )
      {
         // Rotates or flips the bitmap in place, so the change persists for later use. Calling
         // this after Dispose dereferences the nulled field and throws NullReferenceException.
         m_skinBitmap.RotateFlip( rotateFlipType );
      }

      public override void SwapEdge( SwapEdgeType swapEdgeType )
      {
      }

      public override void SwapEdge( SwapEdgeType swapEdgeType, Margins usedMargins )
      {
      }
   }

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

    internal class GradientSkin : Skin
    {
        internal GradientSkin( Color gradientColor )
        {
            m_color1 = gradientColor;
            // Fades to a fully transparent copy of the same color. Opaque red (A 255, R 255) pairs
            // with A 0, R 255, so the gradient runs from solid to clear.
            m_color2 = Color.FromArgb( 0, gradientColor );
        }

        internal GradientSkin( Color gradientColor1, Color gradientColor2 )
        {
            m_color1 = gradientColor1;
            m_color2 = gradientColor2;
        }

        internal GradientSkin( Color gradientColor1, Color gradientColor2, Xceed.Utils.Drawing.GradientStyle style )
        {
            m_color1 = gradientColor1;
            m_color2 = gradientColor2;
            m_gradientStyle = style;
        }

        public override void Dispose()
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

        public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
        {
            Xceed.Utils.Drawing.DrawTool.DrawGradient( graphics, rectangle, m_color1, m_color2, m_gradientStyle, opacity );
        }

        private Color m_color1 = Color.Empty;
        private Color m_color2 = Color.Empty;
        /// <summary>
        /// Field initializers run before constructor bodies, so the constructors' assignments take
        /// precedence; only the three-argument constructor replaces the DiagonalUp style.
        /// </summary>
        private Xceed.Utils.Drawing.GradientStyle m_gradientStyle = Xceed.Utils.Drawing.GradientStyle.DiagonalUp;
    }
}
