namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the task pane background skin, which has only an idle state.
    /// </summary>
    internal abstract class ExplorerTaskPaneBackground : WindowsXPPaintable
    {
        protected ExplorerTaskPaneBackground()
        {
        }

        internal class ExplorerTaskPaneBackgroundIdle : ExplorerTaskPaneBackground
        {
            public ExplorerTaskPaneBackgroundIdle( ResourceManager resourceManager )
            {
                // The resource name must match the embedded image exactly.
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "ExplorerTaskPaneBackground" );
            }
        }
    }
}
