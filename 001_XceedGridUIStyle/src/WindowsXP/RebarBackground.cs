/*
 * Supplies the rebar background look through one idle state, whose constructor loads the
 * RebarBackground image from the given ResourceSet into the inherited Skin.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class RebarBackground : WindowsXPPaintable
    {
        protected RebarBackground()
        {
        }

        internal class RebarBackgroundIdle : RebarBackground
        {
            public RebarBackgroundIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RebarBackground" );
            }
        }
    }
}
