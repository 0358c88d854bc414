/*
 * Supplies the row header background. It loads the shortcut bar header background image, rotates
 * it 90 degrees with an X flip, and paints it through the five-argument Paint overload.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Drawing;
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class RowHeaderBorderBackground : WindowsXPPaintable
    {
        protected RowHeaderBorderBackground()
        {
        }

        internal class RowHeaderBorderBackgroundIdle : RowHeaderBorderBackground
        {
            public RowHeaderBorderBackgroundIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ShortcutBarHeaderBackground" );
                Skin.RotateFlip( RotateFlipType.Rotate90FlipX );
            }

            /// <summary>
            /// Forwards to the five-argument overload with Color.Empty for both color arguments and
            /// passes the given rectangle and opacity through unchanged.
            /// </summary>
            public override void Paint( Graphics graphics, Rectangle rectangle, double opacity )
            {
                this.Paint( graphics, rectangle, Color.Empty, Color.Empty, opacity );
            }
        }
    }
}
