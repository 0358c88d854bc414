/*
 * Supplies the list box border look through one idle state, whose constructor loads the
 * ListBoxBorder image from the given ResourceSet into the inherited Skin.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ListBoxBorder : WindowsXPPaintable
    {
        protected ListBoxBorder()
        {
        }

        internal class ListBoxBorderIdle : ListBoxBorder
        {
            public ListBoxBorderIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ListBoxBorder" );
            }
        }
    }
}
