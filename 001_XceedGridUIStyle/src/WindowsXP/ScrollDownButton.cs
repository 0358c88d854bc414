namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the scroll down button skins; each nested subclass loads one state's image.
    /// </summary>
    internal abstract class ScrollDownButton : WindowsXPPaintable
    {
        protected ScrollDownButton() { }

        internal class ScrollDownButtonIdle : ScrollDownButton
        {
            public ScrollDownButtonIdle(ResourceManager resourceManager)
            {
                // The idle state uses the bare name; the other states add Down, Disabled or Over.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollDownButton");
            }
        }

        internal class ScrollDownButtonDown : ScrollDownButton
        {
            public ScrollDownButtonDown(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollDownButtonDown");
            }
        }

        internal class ScrollDownButtonDisabled : ScrollDownButton
        {
            public ScrollDownButtonDisabled(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollDownButtonDisabled");
            }
        }

        internal class ScrollDownButtonOver : ScrollDownButton, IPaintable
        {
            public ScrollDownButtonOver(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollDownButtonOver");
            }
        }
    }
}
