/*
 * Supplies the row header border looks by reusing the shortcut bar header item images. Each state
 * loads its image from the ResourceSet, then rotates the Skin 90 degrees and flips it along X. The
 * disabled, first, last and alone states subclass the idle class and end up with exactly its skin.
 * The last-alone state rebuilds the idle image and also swaps its vertical edges.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Drawing;
    using System.Resources;

    using Xceed.UI.Skins;

    abstract class RowHeaderBorder : WindowsXPPaintable
    {
        protected RowHeaderBorder()
        {
        }

        internal class RowHeaderBorderIdle : RowHeaderBorder
        {
            public RowHeaderBorderIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ShortcutBarHeaderItem" );
                // This must come after the load, because it acts on the skin that was just built.
                // Without it, the header image would paint in its stored orientation.
                Skin.RotateFlip( RotateFlipType.Rotate90FlipX );
            }
        }

        /// <summary>
        /// This class adds nothing of its own. The base constructor runs and leaves the same
        /// rotated idle skin, as it does for the first, last and alone states below.
        /// </summary>
        internal class RowHeaderBorderDisabled : RowHeaderBorderIdle
        {
            public RowHeaderBorderDisabled( ResourceSet resourceManager )
                : base( resourceManager )
            {
            }
        }

        internal class RowHeaderBorderOver : RowHeaderBorder
        {
            public RowHeaderBorderOver( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ShortcutBarHeaderItemOver" );
                Skin.RotateFlip( RotateFlipType.Rotate90FlipX );
            }
        }

        internal class RowHeaderBorderDown : RowHeaderBorder
        {
            public RowHeaderBorderDown( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ShortcutBarHeaderItemDown" );
                Skin.RotateFlip( RotateFlipType.Rotate90FlipX );
            }
        }

        internal class RowHeaderBorderFirst : RowHeaderBorderIdle
        {
            public RowHeaderBorderFirst( ResourceSet resourceManager )
                : base( resourceManager )
            {
            }
        }

        internal class RowHeaderBorderLast : RowHeaderBorderIdle
        {
            public RowHeaderBorderLast( ResourceSet resourceManager )
                : base( resourceManager )
            {
            }
        }

        internal class RowHeaderBorderAlone : RowHeaderBorderIdle
        {
            public RowHeaderBorderAlone( ResourceSet resourceManager )
                : base( resourceManager )
            {
            }
        }

        internal class RowHeaderBorderLastAlone : RowHeaderBorder
        {
            public RowHeaderBorderLastAlone( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ShortcutBarHeaderItem" );
                Skin.RotateFlip( RotateFlipType.Rotate90FlipX );
                // This runs after the rotation, so the vertical edge swap applies to the already
                // rotated image, using the margins given here.
                Skin.SwapEdge( SwapEdgeType.Vertical, new Margins( 0, 0, 2, 2 ) );
            }
        }
    }
}
