/*
 * Exposes a check box node to accessibility clients as an outline item, adding the Checked flag to
 * the states the base object reports whenever the owning node is checked.
 */
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.OptionList
{
  internal class CheckBoxNodeAccessibleObject : SmartItemAccessibleObject
  {
    // Constructor
    public CheckBoxNodeAccessibleObject( CheckBoxNode owner )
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

      // If the owner is not a CheckBoxNode, the cast yields null and the base states are returned
      // unchanged.
      CheckBoxNode owner = this.Owner as CheckBoxNode;
      if( owner != null && owner.Checked )
        states |= AccessibleStates.Checked;

      return states;
    }
  }
}
