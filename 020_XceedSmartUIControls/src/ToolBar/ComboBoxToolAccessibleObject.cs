/*
 * Presents a ComboBoxTool to accessibility clients with the ComboBox role, reporting the selected
 * item's text as its value, or an empty string when nothing is selected.
 */
using System.Windows.Forms;
using Xceed.SmartUI;

namespace Xceed.SmartUI.Controls.ToolBar
{
  internal class ComboBoxToolAccessibleObject : SmartItemAccessibleObject
  {
    public ComboBoxToolAccessibleObject( ComboBoxTool owner )
      : base( owner )
    {
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.ComboBox;
    }

    protected override string GetValueCore()
    {
      SmartItem selectedItem = ( ( ComboBoxTool )Owner ).SelectedItem;
      if( selectedItem == null )
        return ( string.Empty );

      return ( selectedItem.Text );
    }
  }
}
