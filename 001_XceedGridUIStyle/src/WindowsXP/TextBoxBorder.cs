/*
 * Supplies the text box border look through one idle state, whose constructor loads the
 * TextBoxBorder image from the passed ResourceSet into the inherited Skin.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class TextBoxBorder : WindowsXPPaintable
    {
        protected TextBoxBorder()
        {
        }

        internal class TextBoxBorderIdle : TextBoxBorder
        {
            public TextBoxBorderIdle( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "TextBoxBorder" );
            }
        }
    }
}
