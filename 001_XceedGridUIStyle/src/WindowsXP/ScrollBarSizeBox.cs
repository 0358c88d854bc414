namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the scroll bar size box skin, which has only an idle state.
    /// </summary>
    internal abstract class ScrollBarSizeBox : WindowsXPPaintable
    {
        protected ScrollBarSizeBox()
        {
        }

        internal class ScrollBarSizeBoxIdle : ScrollBarSizeBox
        {
            public ScrollBarSizeBoxIdle( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ScrollBarSizeBox" );
            }
        }
    }
}
