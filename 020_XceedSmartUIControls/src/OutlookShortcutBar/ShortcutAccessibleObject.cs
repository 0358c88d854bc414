/*
 * Exposes a Shortcut to accessibility clients under the Link role, reusing all other behavior of
 * the base item object.
 */
using Xceed.SmartUI;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.OutlookShortcutBar
{
  internal class ShortcutAccessibleObject : SmartItemAccessibleObject
  {
    public ShortcutAccessibleObject( Shortcut owner )
      : base( owner )
    {
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.Link;
    }
  }
}
