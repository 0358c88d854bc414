/*
 * Supplies the glyphs for a normal group's collapse and expand control, each in an idle and a
 * hover form. Each of the four nested classes loads its own named image from the given ResourceSet
 * into the inherited Skin when it is constructed. The state is fixed by which class gets built,
 * and none of the classes changes its skin afterwards.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class NormalGroup : WindowsXPPaintable
    {
        protected NormalGroup()
        {
        }

        internal class NormalGroupCollapseIdle : NormalGroup
        {
            public NormalGroupCollapseIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "NormalGroupCollapse" );
            }
        }
        /// <summary>
        /// The hover variants load the same base names as the idle ones with Over appended. For
        /// example, NormalGroupCollapse becomes NormalGroupCollapseOver.
        /// </summary>
        internal class NormalGroupCollapseOver : NormalGroup
        {
            public NormalGroupCollapseOver( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "NormalGroupCollapseOver" );
            }
        }
        internal class NormalGroupExpandIdle : NormalGroup
        {
            public NormalGroupExpandIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "NormalGroupExpand" );
            }
        }
        internal class NormalGroupExpandOver : NormalGroup
        {
            public NormalGroupExpandOver( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "NormalGroupExpandOver" );
            }
        }
    }
}
