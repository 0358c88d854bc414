namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the tree expand and collapse glyph skins; only idle states exist, with no hover
    /// images.
    /// </summary>
    internal abstract class Tree : WindowsXPPaintable
    {
        protected Tree()
        {
        }

        internal class TreeCollapseIdle : Tree
        {
            public TreeCollapseIdle( ResourceManager resourceManager )
            {
                // Collapse and Expand load separate images, so the two glyphs are drawn
                // independently.
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "TreeCollapse" );
            }
        }

        internal class TreeExpandIdle : Tree
        {
            public TreeExpandIdle( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "TreeExpand" );
            }
        }
    }
}
