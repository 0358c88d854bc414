/*
 * Supplies the task pane background look through a single idle class. Its constructor loads the
 * ExplorerTaskPaneBackground image from the given ResourceSet into the inherited Skin.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class ExplorerTaskPaneBackground : WindowsXPPaintable
    {
        protected ExplorerTaskPaneBackground()
        {
        }

        internal class ExplorerTaskPaneBackgroundIdle : ExplorerTaskPaneBackground
        {
            public ExplorerTaskPaneBackgroundIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ExplorerTaskPaneBackground" );
            }
        }
    }
}
