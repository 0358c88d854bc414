using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.StatusBar
{
  /// <summary>
  /// Accessibility class that provides information for SmartStatusBar
  /// IAccessible implementation both for containers and children
  /// </summary>
  internal class SmartStatusBarAccessibleObject : SmartControlAccessibleObject, IAccessibleChildNavigationSupport
  {
    /// <summary>
    /// Creates accessibility class instance for specified SmartItem-descendant
    /// </summary>
    /// <param name="smartStatusBar">SmartControl that owns item</param>
    public SmartStatusBarAccessibleObject( SmartStatusBar smartStatusBar )
      : base( smartStatusBar )
    {
    }

    /// <summary>
    /// MSAA Role
    /// </summary>
    public override AccessibleRole Role
    {
      get
      {
        return AccessibleRole.StatusBar;
      }
    }

    /// <summary>
    /// Left and Previous both step back one child, Right and Next forward one; other directions
    /// return null. Steps past either end depend on how GetChild handles an out-of-range index.
    /// </summary>
    AccessibleObject IAccessibleChildNavigationSupport.NavigateTo( AccessibleObject referenceChild, AccessibleNavigation direction )
    {
      switch( direction )
      {
        case AccessibleNavigation.Left:
        case AccessibleNavigation.Previous:
          return this.GetChild( GetChildIndex( referenceChild ) - 1 );

        case AccessibleNavigation.Right:
        case AccessibleNavigation.Next:
          return this.GetChild( GetChildIndex( referenceChild ) + 1 );

        default:
          return null;
      }
    }
  }
}
