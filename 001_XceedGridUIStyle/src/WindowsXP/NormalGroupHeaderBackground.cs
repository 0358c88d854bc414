namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the normal group header background skin, which has only an idle state.
    /// </summary>
    internal abstract class NormalGroupHeaderBackground : WindowsXPPaintable
    {
        protected NormalGroupHeaderBackground()
        {
        }

        internal class NormalGroupHeaderBackgroundIdle : NormalGroupHeaderBackground
        {
            public NormalGroupHeaderBackgroundIdle( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "NormalGroupHeaderBackground" );
            }
        }
    }
}
