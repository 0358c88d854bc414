/*
 * Presents the task pane to accessibility clients as a list whose children are walked by index. Up
 * and Previous step one child back, Down and Next step one forward, and every other direction
 * yields null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Xceed.SmartUI;

namespace Xceed.SmartUI.Controls.OfficeTaskPane
{
	internal class SmartOfficeTaskPaneAccessibleObject : SmartControlAccessibleObject, IAccessibleChildNavigationSupport
	{
		public SmartOfficeTaskPaneAccessibleObject( SmartOfficeTaskPane smartOfficeTaskPane )
			: base( smartOfficeTaskPane )
		{
		}

		#region Public Overrides

		public override AccessibleRole Role
		{
			get
			{
				return AccessibleRole.List;
			}
		}

		#endregion Public Overrides

		#region IAccessibleChildNavigationSupport Members

		[
		SuppressMessage( "Microsoft.Globalization", "CA1305" ), // FormatProvider is not an issue since one does not need it at runtime.
		]
		AccessibleObject IAccessibleChildNavigationSupport.NavigateTo( AccessibleObject referenceChild, AccessibleNavigation direction )
		{
			switch( direction )
			{
				case AccessibleNavigation.Up:
				case AccessibleNavigation.Previous:
					// The neighbor is found by position. With the reference child at index 2, Up
					// or Previous asks for child 1 and Down or Next asks for child 3.
					return this.GetChild( this.GetChildIndex( referenceChild ) - 1 );
				case AccessibleNavigation.Down:
				case AccessibleNavigation.Next:
					return this.GetChild( this.GetChildIndex( referenceChild ) + 1 );
				default:
					return null;
			}
		}

		#endregion IAccessibleChildNavigationSupport Members
	}
}
