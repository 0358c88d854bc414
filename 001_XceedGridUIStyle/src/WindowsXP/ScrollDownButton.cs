/*
 * Holds the scroll bar down-arrow button looks, one nested class for each of the idle, pressed,
 * disabled and hovered states. Each constructor has ImageSkinBuilder load one named image from the
 * given ResourceSet into the inherited Skin. The abstract outer class with its protected
 * constructor exists only as their common base.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollDownButton : WindowsXPPaintable
    {
        protected ScrollDownButton() { }

        internal class ScrollDownButtonIdle : ScrollDownButton
        {
            public ScrollDownButtonIdle(ResourceSet resourceManager)
            {
                // The idle state uses the bare name. The pressed, disabled and hovered states
                // append Down, Disabled or Over to it.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollDownButton");
            }
        }

        internal class ScrollDownButtonDown : ScrollDownButton
        {
            public ScrollDownButtonDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollDownButtonDown");
            }
        }

        internal class ScrollDownButtonDisabled : ScrollDownButton
        {
            public ScrollDownButtonDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollDownButtonDisabled");
            }
        }

        internal class ScrollDownButtonOver : ScrollDownButton, IPaintable
        {
            public ScrollDownButtonOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollDownButtonOver");
            }
        }
    }
}
