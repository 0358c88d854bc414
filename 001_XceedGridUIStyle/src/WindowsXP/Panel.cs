namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the panel skin; only the idle state exists.
    /// </summary>
    internal abstract class Panel : WindowsXPPaintable
    {
        protected Panel()
        {
        }

        internal class PanelIdle : Panel
        {
            public PanelIdle( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "Panel" );
            }
        }
    }
}
