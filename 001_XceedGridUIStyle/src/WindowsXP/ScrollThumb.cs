/*
 * Holds the horizontal scroll thumb looks in four states: idle, pressed, disabled and hovered.
 * Each nested class loads its named image from the passed ResourceSet into the inherited Skin when
 * it is constructed, so the state is chosen by picking the class.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollThumb : WindowsXPPaintable
    {
        protected ScrollThumb()
        {
        }

        internal class ScrollThumbIdle : ScrollThumb
        {
            public ScrollThumbIdle(ResourceSet resourceManager)
            {
                // The other three states reuse this base name with Down, Disabled or Over
                // appended, so all four images must exist in the ResourceSet.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumb");
            }
        }

        internal class ScrollThumbDown : ScrollThumb
        {
            public ScrollThumbDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbDown");
            }
        }

        internal class ScrollThumbDisabled : ScrollThumb
        {
            public ScrollThumbDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbDisabled");
            }
        }

        internal class ScrollThumbOver : ScrollThumb, IPaintable
        {
            public ScrollThumbOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbOver");
            }
        }
    }
}
