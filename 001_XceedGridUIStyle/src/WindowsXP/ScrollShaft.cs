/*
 * Holds the horizontal scroll shaft looks in four states: idle, pressed, disabled and hovered.
 * Each nested class loads its named image from the passed ResourceSet into the inherited Skin when
 * it is constructed, so the state is chosen by picking the class.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollShaft : WindowsXPPaintable
    {
        protected ScrollShaft()
        {
        }

        internal class ScrollShaftIdle : ScrollShaft
        {
            public ScrollShaftIdle(ResourceSet resourceManager)
            {
                // The other three states reuse this base name with Down, Disabled or Over
                // appended, so all four images must exist in the ResourceSet.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaft");
            }
        }

        internal class ScrollShaftDown : ScrollShaft
        {
            public ScrollShaftDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftDown");
            }
        }

        internal class ScrollShaftDisabled : ScrollShaft
        {
            public ScrollShaftDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftDisabled");
            }
        }

        internal class ScrollShaftOver : ScrollShaft
        {
            public ScrollShaftOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftOver");
            }
        }
    }
}
