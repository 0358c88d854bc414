/*
 * Holds the scroll bar right-arrow button looks, one nested class for each of the idle, pressed,
 * disabled and hovered states. Each constructor has ImageSkinBuilder load one named image from the
 * given ResourceSet into the inherited Skin. The abstract outer type only serves as the shared
 * base.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollRightButton : WindowsXPPaintable
    {
        protected ScrollRightButton()
        {
        }

        internal class ScrollRightButtonIdle : ScrollRightButton
        {
            public ScrollRightButtonIdle(ResourceSet resourceManager)
            {
                // The idle state uses the bare name. The other states append Down, Disabled or
                // Over, so all four images must be present.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollRightButton");
            }
        }

        internal class ScrollRightButtonDown : ScrollRightButton
        {
            public ScrollRightButtonDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollRightButtonDown");
            }
        }

        internal class ScrollRightButtonDisabled : ScrollRightButton
        {
            public ScrollRightButtonDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollRightButtonDisabled");
            }
        }

        internal class ScrollRightButtonOver : ScrollRightButton, IPaintable
        {
            public ScrollRightButtonOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollRightButtonOver");
            }
        }
    }
}
