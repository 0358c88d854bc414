namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the radio button skins: four unchecked and four checked states, each loading its
    /// own image.
    /// </summary>
    internal abstract class RadioButton : WindowsXPPaintable
    {
        protected RadioButton()
        {
        }

        internal class RadioButtonIdle : RadioButton
        {
            public RadioButtonIdle( ResourceManager resourceManager )
            {
                // Unchecked resource names start with RadioButton, and checked ones with
                // RadioButtonChecked.
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButton" );
            }
        }

        internal class RadioButtonDown : RadioButton
        {
            public RadioButtonDown( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonDown" );
            }
        }

        internal class RadioButtonOver : RadioButton
        {
            public RadioButtonOver( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonOver" );
            }
        }

        internal class RadioButtonDisabled : RadioButton
        {
            public RadioButtonDisabled( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonDisabled" );
            }
        }

        /// <summary>
        /// The checked disabled state has its own image and does not reuse the unchecked disabled
        /// one.
        /// </summary>
        internal class RadioButtonCheckedDisabled : RadioButton
        {
            public RadioButtonCheckedDisabled( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonCheckedDisabled" );
            }
        }

        internal class RadioButtonChecked : RadioButton
        {
            public RadioButtonChecked( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonChecked" );
            }
        }

        internal class RadioButtonCheckedDown : RadioButton
        {
            public RadioButtonCheckedDown( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonCheckedDown" );
            }
        }

        internal class RadioButtonCheckedOver : RadioButton
        {
            public RadioButtonCheckedOver( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonCheckedOver" );
            }
        }
    }
}
