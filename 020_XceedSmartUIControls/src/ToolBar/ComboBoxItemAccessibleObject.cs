/*
 * Gives each combo box item an accessibility object that reports the list-item role, building on
 * the shared smart item accessibility object.
 */
using Xceed.SmartUI.Forms;
using Xceed.SmartUI.UIStyle;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.ToolBar
{
    internal class ComboBoxItemAccessibleObject : SmartItemAccessibleObject
    {
        public ComboBoxItemAccessibleObject( ComboBoxItem owner )
            : base( owner )
        {
        }

        protected override AccessibleRole GetRoleCore()
        {
            return AccessibleRole.ListItem;
        }

    }
}
