namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the list box border skin; only the idle state exists.
    /// </summary>
    internal abstract class ListBoxBorder : WindowsXPPaintable
    {
        protected ListBoxBorder()
        {
        }

        internal class ListBoxBorderIdle : ListBoxBorder
        {
            public ListBoxBorderIdle( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ListBoxBorder" );
            }
        }
    }
}
