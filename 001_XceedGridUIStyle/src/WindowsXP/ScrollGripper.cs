/*
 * Holds the horizontal scroll gripper looks in four states: idle, pressed, disabled and hovered.
 * Each nested class loads its named image from the passed ResourceSet into the inherited Skin when
 * constructed, so the state is chosen by picking the class.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollGripper : WindowsXPPaintable
    {
        protected ScrollGripper()
        {
        }

        internal class ScrollGripperIdle : ScrollGripper
        {
            public ScrollGripperIdle(ResourceSet resourceManager)
            {
                // The other three states reuse this base name with Down, Disabled or Over
                // appended, so all four images must exist in the ResourceSet.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripper");
            }
        }

        internal class ScrollGripperDown : ScrollGripper
        {
            public ScrollGripperDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperDown");
            }
        }

        internal class ScrollGripperDisabled : ScrollGripper
        {
            public ScrollGripperDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperDisabled");
            }
        }

        internal class ScrollGripperOver : ScrollGripper
        {
            public ScrollGripperOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperOver");
            }
        }
    }
}
