/*
 * Holds the combo box drop-down button looks, one nested class for each of four states: idle,
 * pressed, disabled and hovered. Each state class fills the inherited Skin in its constructor by
 * having ImageSkinBuilder load one named image from the ResourceSet it is given. The outer type is
 * abstract with a protected constructor, so only the state classes can be built.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ComboBoxButton : WindowsXPPaintable
    {
        protected ComboBoxButton() { }

        internal class ComboBoxButtonIdle : ComboBoxButton
        {
            public ComboBoxButtonIdle(ResourceSet resourceManager)
            {
                // The idle key is the bare base name. The other states load that name with Down,
                // Disabled or Over appended, so all four images must be present in the
                // ResourceSet.
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ComboBoxButton");
            }
        }

        internal class ComboBoxButtonDown : ComboBoxButton
        {
            public ComboBoxButtonDown(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ComboBoxButtonDown");
            }
        }

        internal class ComboBoxButtonDisabled : ComboBoxButton
        {
            public ComboBoxButtonDisabled(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ComboBoxButtonDisabled");
            }
        }

        internal class ComboBoxButtonOver : ComboBoxButton, IPaintable
        {
            public ComboBoxButtonOver(ResourceSet resourceManager)
            {
                Skin = ImageSkinBuilder.BuildFromResource(resourceManager, "ComboBoxButtonOver");
            }
        }
    }
}
