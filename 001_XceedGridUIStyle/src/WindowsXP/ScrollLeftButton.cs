namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the scroll left button skins; each nested subclass loads one state's image.
    /// </summary>
    internal abstract class ScrollLeftButton : WindowsXPPaintable
    {
        protected ScrollLeftButton()
        {
        }

        internal class ScrollLeftButtonIdle : ScrollLeftButton
        {
            public ScrollLeftButtonIdle(ResourceManager resourceManager)
            {
                // The idle state uses the bare resource name; the other states append Down,
                // Disabled or Over.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollLeftButton");
            }
        }

        internal class ScrollLeftButtonDown : ScrollLeftButton
        {
            public ScrollLeftButtonDown(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollLeftButtonDown");
            }
        }

        internal class ScrollLeftButtonDisabled : ScrollLeftButton
        {
            public ScrollLeftButtonDisabled(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollLeftButtonDisabled");
            }
        }

        internal class ScrollLeftButtonOver : ScrollLeftButton, IPaintable
        {
            public ScrollLeftButtonOver(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollLeftButtonOver");
            }
        }
    }
}
