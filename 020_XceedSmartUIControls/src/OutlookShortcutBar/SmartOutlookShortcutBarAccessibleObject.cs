/*
 * Reports the shortcut bar to accessibility clients as a list and moves between its children by
 * index. Up and Previous step to the child before the reference child, Down and Next step to the
 * child after it, and any other direction yields null.
 */
using System.Collections.Generic;
using Xceed.SmartUI;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.OutlookShortcutBar
{
  internal class SmartOutlookShortcutBarAccessibleObject : SmartControlAccessibleObject, IAccessibleChildNavigationSupport
  {
    public SmartOutlookShortcutBarAccessibleObject( SmartOutlookShortcutBar smartOutlookShortcutBar )
      : base( smartOutlookShortcutBar )
    {
    }

    public override AccessibleRole Role
    {
      get
      {
        return AccessibleRole.List;
      }
    }

    AccessibleObject IAccessibleChildNavigationSupport.NavigateTo( AccessibleObject referenceChild, AccessibleNavigation direction )
    {
      switch (direction)
      {
        case AccessibleNavigation.Up:
        case AccessibleNavigation.Previous:
          return this.GetChild(this.GetChildIndex(referenceChild) - 1);
          
        case AccessibleNavigation.Down:
        case AccessibleNavigation.Next:
          return this.GetChild(this.GetChildIndex(referenceChild) + 1);
          
        default:
          return null;
      }
    }
  }
}
