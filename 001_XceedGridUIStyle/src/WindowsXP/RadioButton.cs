/*
 * Supplies the radio button looks for eight states: unchecked and checked, each in idle, pressed,
 * hovered and disabled form. Every nested class loads one named image from the passed ResourceSet
 * into the inherited Skin in its constructor, so each state is a separate object with its own
 * skin. The outer type is abstract, so only the state classes can be constructed.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class RadioButton : WindowsXPPaintable
    {
        protected RadioButton()
        {
        }

        internal class RadioButtonIdle : RadioButton
        {
            public RadioButtonIdle( ResourceSet resourceManager )
            {
                // The unchecked idle image uses the bare base name. The pressed, hovered and
                // disabled states append Down, Over or Disabled to it.
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButton" );
            }
        }

        internal class RadioButtonDown : RadioButton
        {
            public RadioButtonDown( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonDown" );
            }
        }

        internal class RadioButtonOver : RadioButton
        {
            public RadioButtonOver( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonOver" );
            }
        }

        internal class RadioButtonDisabled : RadioButton
        {
            public RadioButtonDisabled( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonDisabled" );
            }
        }

        /// <summary>
        /// Checked states insert Checked before the state suffix. For example, RadioButton plus
        /// Checked plus Disabled gives RadioButtonCheckedDisabled. The order in which the classes
        /// are declared has no effect, because each one loads its image on its own.
        /// </summary>
        internal class RadioButtonCheckedDisabled : RadioButton
        {
            public RadioButtonCheckedDisabled( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonCheckedDisabled" );
            }
        }

        internal class RadioButtonChecked : RadioButton
        {
            public RadioButtonChecked( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonChecked" );
            }
        }

        internal class RadioButtonCheckedDown : RadioButton
        {
            public RadioButtonCheckedDown( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonCheckedDown" );
            }
        }

        internal class RadioButtonCheckedOver : RadioButton
        {
            public RadioButtonCheckedOver( ResourceSet resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "RadioButtonCheckedOver" );
            }
        }
    }
}
