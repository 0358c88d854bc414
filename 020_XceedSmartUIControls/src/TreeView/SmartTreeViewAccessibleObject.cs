/*
 * Exposes a SmartTreeView to accessibility clients with the outline role and provides sibling
 * navigation among its accessible children through IAccessibleChildNavigationSupport.
 */
using System.Windows.Forms;
using Xceed.SmartUI.Controls.TreeView;

namespace Xceed.SmartUI.Controls.TreeView
{
  internal class SmartTreeViewAccessibleObject : SmartControlAccessibleObject,
    IAccessibleChildNavigationSupport
  {
    #region constructors

    public SmartTreeViewAccessibleObject(
      SmartTreeView smartTreeView
      )
      : base( smartTreeView )
    {
    }

    #endregion constructors

    #region public properties

    // AccessibleObject overrides

    public override AccessibleRole Role
    {
      get
      {
        return AccessibleRole.Outline;
      }
    }

    #endregion public properties

    #region Public Interface (IAccessibleNavigationSupport) methods.

    AccessibleObject IAccessibleChildNavigationSupport.NavigateTo(
      AccessibleObject referenceChild,
      AccessibleNavigation direction
      )
    {
      // Navigation goes by child index: for a child at index 3, Up and Previous ask for
      // GetChild(2), and Down and Next ask for GetChild(4).
      switch( direction )
      {
        case AccessibleNavigation.Up:
        case AccessibleNavigation.Previous:

          return GetChild( GetChildIndex( referenceChild ) - 1 );

        case AccessibleNavigation.Down:
        case AccessibleNavigation.Next:

          return GetChild( GetChildIndex( referenceChild ) + 1 );
      }

      // Left, Right, FirstChild and LastChild are not handled here and give null.
      return null;
    }

    #endregion


  }


}
