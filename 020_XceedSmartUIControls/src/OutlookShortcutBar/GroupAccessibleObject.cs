/*
 * Exposes a Group to accessibility clients under the Grouping role, reusing all other behavior of
 * the base item object.
 */
using Xceed.SmartUI;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.OutlookShortcutBar
{
  internal class GroupAccessibleObject : SmartItemAccessibleObject
  {
    public GroupAccessibleObject( Group owner )
      : base( owner )
    {
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.Grouping;
    }
  }
}
