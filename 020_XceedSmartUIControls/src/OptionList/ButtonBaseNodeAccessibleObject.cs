/*
 * Gives a ButtonBaseNode the OutlineItem role. Its default action flips the node's Expanded state;
 * an owner of any other type is left untouched.
 */
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.OptionList
{
	internal class ButtonBaseNodeAccessibleObject : SmartItemAccessibleObject
	{
		public ButtonBaseNodeAccessibleObject( ButtonBaseNode owner )
			: base( owner )
		{
		}

		#region Protected Overrides
		protected override void DoDefaultActionCore()
		{
			var owner = this.Owner as ButtonBaseNode;
			if( owner != null )
				owner.Expanded = !owner.Expanded;
		}

		protected override AccessibleRole GetRoleCore()
		{
			return AccessibleRole.OutlineItem;
		}
		#endregion Protected Overrides
	}
}
