namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the combo box button skins; each nested subclass loads one state's image, so adding
    /// a state means adding a subclass and a matching embedded resource.
    /// </summary>
    internal abstract class ComboBoxButton : WindowsXPPaintable
    {
        protected ComboBoxButton() { }

        internal class ComboBoxButtonIdle : ComboBoxButton
        {
            public ComboBoxButtonIdle(ResourceManager resourceManager)
            {
                // The idle state uses the bare resource name; the other states append Down,
                // Disabled or Over to it.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ComboBoxButton");
            }
        }

        internal class ComboBoxButtonDown : ComboBoxButton
        {
            public ComboBoxButtonDown(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ComboBoxButtonDown");
            }
        }

        internal class ComboBoxButtonDisabled : ComboBoxButton
        {
            public ComboBoxButtonDisabled(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ComboBoxButtonDisabled");
            }
        }

        /// <summary>
        /// Only some Over classes repeat IPaintable; the base already supplies painting through
        /// WindowsXPPaintable.
        /// </summary>
        internal class ComboBoxButtonOver : ComboBoxButton, IPaintable
        {
            public ComboBoxButtonOver(ResourceManager resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ComboBoxButtonOver");
            }
        }
    }
}
