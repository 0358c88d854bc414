namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the special group header background skin, which has only an idle state.
    /// </summary>
    internal abstract class SpecialGroupHeaderBackground : WindowsXPPaintable
    {
        protected SpecialGroupHeaderBackground()
        {
        }

        internal class SpecialGroupHeaderBackgroundIdle : SpecialGroupHeaderBackground
        {
            public SpecialGroupHeaderBackgroundIdle( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "SpecialGroupHeaderBackground" );
            }
        }
    }
}
