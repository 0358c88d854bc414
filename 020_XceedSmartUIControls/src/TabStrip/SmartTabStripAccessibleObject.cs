using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.TabStrip
{
  /// <summary>
  /// Accessibility class that provides information for SmartTabStrip
  /// IAccessible implementation both for containers and children
  /// </summary>
  internal class SmartTabStripAccessibleObject : SmartControlAccessibleObject, IAccessibleChildNavigationSupport
  {
    /// <summary>
    /// Creates accessibility class instance for specified SmartTabStrip
    /// </summary>
    /// <param name="smartTabStrip">SmartControl that owns item</param>
    public SmartTabStripAccessibleObject( SmartTabStrip smartTabStrip )
      : base( smartTabStrip )
    {
    }

    /// <summary>
    /// MSAA Role
    /// </summary>
    public override AccessibleRole Role
    {
      get
      {
        return AccessibleRole.PageTabList;
      }
    }

    /// <summary>
    /// Same stepping as the status bar: Left/Previous go back one child, Right/Next forward one,
    /// anything else yields null.
    /// </summary>
    AccessibleObject IAccessibleChildNavigationSupport.NavigateTo( AccessibleObject referenceChild, AccessibleNavigation direction )
    {
      switch( direction )
      {
        case AccessibleNavigation.Left:
        case AccessibleNavigation.Previous:
          return GetChild( GetChildIndex( referenceChild ) - 1 );

        case AccessibleNavigation.Right:
        case AccessibleNavigation.Next:
          return GetChild( GetChildIndex( referenceChild ) + 1 );

        default:
          return null;
      }
    }
  }
}
