/*
 * Holds the vertical scroll gripper looks, kept apart from the horizontal gripper, with one nested
 * class for each of the idle, pressed, disabled and hovered states. Each constructor loads one
 * named image from the given ResourceSet into the inherited Skin through ImageSkinBuilder.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollGripperVertical : WindowsXPPaintable
    {
        protected ScrollGripperVertical() { }

        internal class ScrollGripperVerticalIdle : ScrollGripperVertical
        {
            public ScrollGripperVerticalIdle(ResourceSet resourceManager)
            {
                // The vertical images carry Vertical after the gripper name and before any state
                // suffix. For example, the pressed state loads ScrollGripperVerticalDown.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperVertical");
            }
        }

        internal class ScrollGripperVerticalDown : ScrollGripperVertical
        {
            public ScrollGripperVerticalDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperVerticalDown");
            }
        }

        internal class ScrollGripperVerticalDisabled : ScrollGripperVertical
        {
            public ScrollGripperVerticalDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperVerticalDisabled");
            }
        }

        internal class ScrollGripperVerticalOver : ScrollGripperVertical
        {
            public ScrollGripperVerticalOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperVerticalOver");
            }
        }
    }
}
