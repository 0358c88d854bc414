/*
 * Holds the scroll bar left-arrow button looks, one nested class for each of the idle, pressed,
 * disabled and hovered states. Each constructor has ImageSkinBuilder load one named image from the
 * passed ResourceSet into the inherited Skin. The abstract outer type only serves as the shared
 * base.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollLeftButton : WindowsXPPaintable
    {
        protected ScrollLeftButton()
        {
        }

        internal class ScrollLeftButtonIdle : ScrollLeftButton
        {
            public ScrollLeftButtonIdle(ResourceSet resourceManager)
            {
                // The idle state uses the bare name. The other states append Down, Disabled or
                // Over, so all four images must be present.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollLeftButton");
            }
        }

        internal class ScrollLeftButtonDown : ScrollLeftButton
        {
            public ScrollLeftButtonDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollLeftButtonDown");
            }
        }

        internal class ScrollLeftButtonDisabled : ScrollLeftButton
        {
            public ScrollLeftButtonDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollLeftButtonDisabled");
            }
        }

        internal class ScrollLeftButtonOver : ScrollLeftButton, IPaintable
        {
            public ScrollLeftButtonOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollLeftButtonOver");
            }
        }
    }
}
