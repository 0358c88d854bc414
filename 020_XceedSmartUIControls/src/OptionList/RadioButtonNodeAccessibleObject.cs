/*
 * Exposes a radio button node to accessibility clients as an outline item, adding the Checked flag
 * to the states the base object reports whenever the owning node is checked.
 */
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.OptionList
{
  internal class RadioButtonNodeAccessibleObject : SmartItemAccessibleObject
  {
    // Constructor
    public RadioButtonNodeAccessibleObject( RadioButtonNode owner )
      : base( owner )
    {
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.OutlineItem;
    }

    protected override AccessibleStates GetStateCore()
    {
      AccessibleStates states = base.GetStateCore();

      // If the owner is not a RadioButtonNode, the cast yields null and the base states are
      // returned unchanged.
      RadioButtonNode owner = this.Owner as RadioButtonNode;
      if( owner != null && owner.Checked )
        states |= AccessibleStates.Checked;

      return states;
    }
  }
}
