/*
 * Supplies the scroll bar size box look through one idle state, whose constructor loads the
 * ScrollBarSizeBox image from the given ResourceSet into the inherited Skin.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ScrollBarSizeBox : WindowsXPPaintable
    {
        protected ScrollBarSizeBox()
        {
        }

        internal class ScrollBarSizeBoxIdle : ScrollBarSizeBox
        {
            public ScrollBarSizeBoxIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ScrollBarSizeBox" );
            }
        }
    }
}
