/*
 * Holds the scroll bar up-arrow button looks, one nested class for each of the idle, pressed,
 * disabled and hovered states. Each constructor has ImageSkinBuilder load one named image from the
 * passed ResourceSet into the inherited Skin. The abstract outer class exists only as their common
 * base.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollUpButton : WindowsXPPaintable
    {
        protected ScrollUpButton()
        {
        }

        internal class ScrollUpButtonIdle : ScrollUpButton
        {
            public ScrollUpButtonIdle(ResourceSet resourceManager)
            {
                // The idle state uses the bare name. The pressed, disabled and hovered states
                // append Down, Disabled or Over to it.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollUpButton");
            }
        }

        internal class ScrollUpButtonDown : ScrollUpButton
        {
            public ScrollUpButtonDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollUpButtonDown");
            }
        }

        internal class ScrollUpButtonDisabled : ScrollUpButton
        {
            public ScrollUpButtonDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollUpButtonDisabled");
            }
        }

        internal class ScrollUpButtonOver : ScrollUpButton, IPaintable
        {
            public ScrollUpButtonOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ScrollUpButtonOver");
            }
        }
    }
}
