/*
 * Supplies the glyphs for a special group's collapse and expand control, each in an idle and a
 * hover form. Each of the four nested classes loads its own named image from the given ResourceSet
 * into the inherited Skin when it is constructed. The state is fixed by which class is built, and
 * the images are separate from the normal group's.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class SpecialGroup : WindowsXPPaintable
    {
        protected SpecialGroup()
        {
        }

        internal class SpecialGroupCollapseIdle : SpecialGroup
        {
            public SpecialGroupCollapseIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "SpecialGroupCollapse" );
            }
        }

        /// <summary>
        /// The hover variants load the idle names with Over appended. For example,
        /// SpecialGroupCollapse becomes SpecialGroupCollapseOver.
        /// </summary>
        internal class SpecialGroupCollapseOver : SpecialGroup
        {
            public SpecialGroupCollapseOver( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "SpecialGroupCollapseOver" );
            }
        }

        internal class SpecialGroupExpandIdle : SpecialGroup
        {
            public SpecialGroupExpandIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "SpecialGroupExpand" );
            }
        }

        internal class SpecialGroupExpandOver : SpecialGroup
        {
            public SpecialGroupExpandOver( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "SpecialGroupExpandOver" );
            }
        }
    }
}
