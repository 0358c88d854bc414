/*
 * Supplies the background behind a normal group's header through one idle state. Its constructor
 * loads the NormalGroupHeaderBackground image from the given ResourceSet into the inherited Skin.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class NormalGroupHeaderBackground : WindowsXPPaintable
    {
        protected NormalGroupHeaderBackground()
        {
        }

        internal class NormalGroupHeaderBackgroundIdle : NormalGroupHeaderBackground
        {
            public NormalGroupHeaderBackgroundIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "NormalGroupHeaderBackground" );
            }
        }
    }
}
