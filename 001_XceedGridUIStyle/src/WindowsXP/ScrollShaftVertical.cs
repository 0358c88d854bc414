namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the vertical scroll shaft skins; the vertical images are separate resources and are
    /// not rotated copies.
    /// </summary>
    internal abstract class ScrollShaftVertical : WindowsXPPaintable
    {
        protected ScrollShaftVertical() { }

        internal class ScrollShaftVerticalIdle : ScrollShaftVertical
        {
            public ScrollShaftVerticalIdle(ResourceManager resourceManager)
            {
                // The idle state uses the bare resource name; the other states append Down,
                // Disabled or Over.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftVertical");
            }
        }

        internal class ScrollShaftVerticalDown : ScrollShaftVertical
        {
            public ScrollShaftVerticalDown(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftVerticalDown");
            }
        }

        internal class ScrollShaftVerticalDisabled : ScrollShaftVertical
        {
            public ScrollShaftVerticalDisabled(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftVerticalDisabled");
            }
        }

        internal class ScrollShaftVerticalOver : ScrollShaftVertical, IPaintable
        {
            public ScrollShaftVerticalOver(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollShaftVerticalOver");
            }
        }
    }
}
