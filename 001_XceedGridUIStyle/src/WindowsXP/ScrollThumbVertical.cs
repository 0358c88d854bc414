/*
 * Holds the vertical scroll thumb looks, kept apart from the horizontal thumb, with one nested
 * class for each of the idle, pressed, disabled and hovered states. Each constructor loads one
 * named image from the given ResourceSet into the inherited Skin through ImageSkinBuilder.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollThumbVertical : WindowsXPPaintable
    {
        protected ScrollThumbVertical() { }

        internal class ScrollThumbVerticalIdle : ScrollThumbVertical
        {
            public ScrollThumbVerticalIdle(ResourceSet resourceManager)
            {
                // The vertical images carry Vertical after the thumb name and before any state
                // suffix. For example, the disabled state loads ScrollThumbVerticalDisabled.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbVertical");
            }
        }

        internal class ScrollThumbVerticalDown : ScrollThumbVertical
        {
            public ScrollThumbVerticalDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbVerticalDown");
            }
        }

        internal class ScrollThumbVerticalDisabled : ScrollThumbVertical
        {
            public ScrollThumbVerticalDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbVerticalDisabled");
            }
        }

        internal class ScrollThumbVerticalOver : ScrollThumbVertical, IPaintable
        {
            public ScrollThumbVerticalOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbVerticalOver");
            }
        }
    }
}
