/*
 * Supplies the group box frame look through one idle state, whose constructor loads the GroupBox
 * image from the passed ResourceSet into the inherited Skin.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class GroupBox : WindowsXPPaintable
    {
        protected GroupBox()
        {
        }

        internal class GroupBoxIdle : GroupBox
        {
            public GroupBoxIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "GroupBox" );
            }
        }
    }
}
