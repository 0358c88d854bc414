namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the horizontal scroll thumb skins, one subclass for each state.
    /// </summary>
    internal abstract class ScrollThumb : WindowsXPPaintable
    {
        protected ScrollThumb()
        {
        }

        internal class ScrollThumbIdle : ScrollThumb
        {
            public ScrollThumbIdle(ResourceManager resourceManager)
            {
                // The idle state uses the bare resource name; the other states append Down,
                // Disabled or Over.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumb");
            }
        }

        internal class ScrollThumbDown : ScrollThumb
        {
            public ScrollThumbDown(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbDown");
            }
        }

        internal class ScrollThumbDisabled : ScrollThumb
        {
            public ScrollThumbDisabled(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbDisabled");
            }
        }

        internal class ScrollThumbOver : ScrollThumb, IPaintable
        {
            public ScrollThumbOver(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollThumbOver");
            }
        }
    }
}
