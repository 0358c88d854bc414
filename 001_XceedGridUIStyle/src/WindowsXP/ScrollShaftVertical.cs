/*
 * Holds the vertical scroll shaft looks, kept apart from the horizontal shaft, with one nested
 * class for each of the idle, pressed, disabled and hovered states. Each constructor loads one
 * named image from the given ResourceSet into the inherited Skin through ImageSkinBuilder.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollShaftVertical : WindowsXPPaintable
    {
        protected ScrollShaftVertical() { }

        internal class ScrollShaftVerticalIdle : ScrollShaftVertical
        {
            public ScrollShaftVerticalIdle(ResourceSet resourceManager)
            {
                // The vertical images carry Vertical after the shaft name and before any state
                // suffix. For example, the hovered state loads ScrollShaftVerticalOver.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftVertical");
            }
        }

        internal class ScrollShaftVerticalDown : ScrollShaftVertical
        {
            public ScrollShaftVerticalDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftVerticalDown");
            }
        }

        internal class ScrollShaftVerticalDisabled : ScrollShaftVertical
        {
            public ScrollShaftVerticalDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftVerticalDisabled");
            }
        }

        internal class ScrollShaftVerticalOver : ScrollShaftVertical, IPaintable
        {
            public ScrollShaftVerticalOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftVerticalOver");
            }
        }
    }
}
