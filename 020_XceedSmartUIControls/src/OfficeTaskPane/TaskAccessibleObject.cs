/*
 * Exposes a Task to accessibility clients with the Link role. Everything else is left to
 * SmartItemAccessibleObject.
 */
using System.Windows.Forms;
using Xceed.SmartUI;

namespace Xceed.SmartUI.Controls.OfficeTaskPane
{
	internal class TaskAccessibleObject : SmartItemAccessibleObject
	{
		public TaskAccessibleObject( Task owner )
			: base( owner )
		{
		}

		#region Protected Overrides

		protected override AccessibleRole GetRoleCore()
		{
			return AccessibleRole.Link;
		}

		#endregion Protected Overrides
	}
}
