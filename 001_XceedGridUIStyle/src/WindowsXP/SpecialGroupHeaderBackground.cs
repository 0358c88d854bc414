/*
 * Supplies the background behind a special group's header through one idle state. Its constructor
 * loads the SpecialGroupHeaderBackground image from the given ResourceSet into the inherited Skin.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class SpecialGroupHeaderBackground : WindowsXPPaintable
    {
        protected SpecialGroupHeaderBackground()
        {
        }

        internal class SpecialGroupHeaderBackgroundIdle : SpecialGroupHeaderBackground
        {
            public SpecialGroupHeaderBackgroundIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "SpecialGroupHeaderBackground" );
            }
        }
    }
}
