/*
 * Supplies the panel look through one idle state, whose constructor loads the Panel image from the
 * passed ResourceSet into the inherited Skin.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class Panel : WindowsXPPaintable
    {
        protected Panel()
        {
        }

        internal class PanelIdle : Panel
        {
            public PanelIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "Panel" );
            }
        }
    }
}
