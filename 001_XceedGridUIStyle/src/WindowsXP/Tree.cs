/*
 * Supplies the tree node collapse and expand glyphs, each in an idle state only. Each of the two
 * nested classes loads its named image, TreeCollapse or TreeExpand, from the given ResourceSet
 * into the inherited Skin when it is constructed. There is no hover variant here.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class Tree : WindowsXPPaintable
    {
        protected Tree()
        {
        }

        internal class TreeCollapseIdle : Tree
        {
            public TreeCollapseIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "TreeCollapse" );
            }
        }

        internal class TreeExpandIdle : Tree
        {
            public TreeExpandIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "TreeExpand" );
            }
        }
    }
}
