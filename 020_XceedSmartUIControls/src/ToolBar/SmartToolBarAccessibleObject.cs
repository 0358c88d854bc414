/*
 * Gives the toolbar an accessible object with the ToolBar role and moves between children by
 * index.
 */
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.ToolBar
{
  internal class SmartToolBarAccessibleObject : SmartControlAccessibleObject,
    IAccessibleChildNavigationSupport
  {
    #region Constructors

      public SmartToolBarAccessibleObject( SmartToolBar smartToolBar )
        : base( smartToolBar )
      {
      }

    #endregion Constructors

    #region IAccessibleChildNavigationSupport Members

      /// <summary>
      /// Left and Previous map to the child one index before referenceChild, and Right and Next to
      /// the one after. Up, Down and any other direction return null.
      /// </summary>
      AccessibleObject IAccessibleChildNavigationSupport.NavigateTo( AccessibleObject referenceChild, AccessibleNavigation direction )
      {
        switch( direction )
        {
          case AccessibleNavigation.Left:
          case AccessibleNavigation.Previous:
            //return child at referenceChild - 1
            //if its the first return null.
            return this.GetChild( GetChildIndex( referenceChild ) - 1 );

          case AccessibleNavigation.Right:
          case AccessibleNavigation.Next:
            return this.GetChild( GetChildIndex( referenceChild ) + 1 );
        }

        return null;
      }

    #endregion IAccessibleChildNavigationSupport Members

    #region Role Property (from AccessibleObject)

      /// <summary>
      /// The role is always ToolBar, whatever the toolbar's state.
      /// </summary>
      public override AccessibleRole Role
      {
        get
        {
          return AccessibleRole.ToolBar;
        }
      }

    #endregion Role Property (from AccessibleObject)
  }
}
