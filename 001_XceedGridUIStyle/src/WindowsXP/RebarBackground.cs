namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the rebar background skin, which has only an idle state.
    /// </summary>
    internal abstract class RebarBackground : WindowsXPPaintable
    {
        protected RebarBackground()
        {
        }

        internal class RebarBackgroundIdle : RebarBackground
        {
            public RebarBackgroundIdle( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RebarBackground" );
            }
        }
    }
}
