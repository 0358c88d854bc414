namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the text box border skin; only the idle state exists.
    /// </summary>
    internal abstract class TextBoxBorder : WindowsXPPaintable
    {
        protected TextBoxBorder()
        {
        }

        internal class TextBoxBorderIdle : TextBoxBorder
        {
            public TextBoxBorderIdle( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "TextBoxBorder" );
            }
        }
    }
}
