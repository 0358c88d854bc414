namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the horizontal scroll gripper skins, one subclass for each state.
    /// </summary>
    internal abstract class ScrollGripper : WindowsXPPaintable
    {
        protected ScrollGripper()
        {
        }

        internal class ScrollGripperIdle : ScrollGripper
        {
            public ScrollGripperIdle(ResourceManager resourceManager)
            {
                // Resource names follow the ScrollGripper plus state pattern; the idle state has
                // no suffix.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripper");
            }
        }

        internal class ScrollGripperDown : ScrollGripper
        {
            public ScrollGripperDown(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperDown");
            }
        }

        internal class ScrollGripperDisabled : ScrollGripper
        {
            public ScrollGripperDisabled(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperDisabled");
            }
        }

        internal class ScrollGripperOver : ScrollGripper
        {
            public ScrollGripperOver(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollGripperOver");
            }
        }
    }
}
