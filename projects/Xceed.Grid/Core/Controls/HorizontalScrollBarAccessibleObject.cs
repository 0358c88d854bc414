// Ported from 009_XceedEditors/src/HorizontalScrollBarAccessibleObject.cs, first class only (namespace Xceed.Grid.Controls).
using System;
using System.Windows.Forms;
using System.Globalization;

namespace Xceed.Grid.Controls
{
  /// <summary>
  /// Accessibility node for a horizontal scroll bar, exposing five fixed children in left-to-right
  /// order: left button, left shaft, thumb, right shaft, right button.
  /// </summary>
  internal class HorizontalScrollBarAccessibleObject : Control.ControlAccessibleObject, IAccessibleChildNavigationSupport
  {
    private WinScrollBar m_scrollBar;
    private AccessibleObject[] m_childs;

    public HorizontalScrollBarAccessibleObject (WinScrollBar scrollBar)
      : base (scrollBar)
    {
      m_scrollBar = scrollBar;
      // The array order is the navigation order; ChildNavigate steps through it by index, so
      // reordering here changes what Previous and Next reach.
      m_childs = new AccessibleObject[ 5 ];
      m_childs[ 0 ] = new ScrollBarChildAccessibleObject (m_scrollBar, ScrollBarChildAccessibleObject.ChildType.LeftButton);
      m_childs[ 1 ] = new ScrollBarChildAccessibleObject (m_scrollBar, ScrollBarChildAccessibleObject.ChildType.LeftShaft);
      m_childs[ 2 ] = new ScrollBarChildAccessibleObject (m_scrollBar, ScrollBarChildAccessibleObject.ChildType.HorizontalThumb);
      m_childs[ 3 ] = new ScrollBarChildAccessibleObject (m_scrollBar, ScrollBarChildAccessibleObject.ChildType.RightShaft);
      m_childs[ 4 ] = new ScrollBarChildAccessibleObject (m_scrollBar, ScrollBarChildAccessibleObject.ChildType.RightButton);
    }

    public WinScrollBar Owner
    {
      get
      {
        return m_scrollBar;
      }
    }

    public override AccessibleRole Role
    {
      get
      {
        return AccessibleRole.ScrollBar;
      }
    }

    public override string Value
    {
      get
      {
        // Reports the position as a whole percentage of the range, truncated toward zero. With
        // Minimum 0, Maximum 200 and Value 50 this gives 50 * 100 / 200 = 25.
        int scrollRange = ( m_scrollBar.Maximum - m_scrollBar.Minimum );
        // An empty or inverted range reports "0" instead of dividing by zero or a negative number.
        if( scrollRange > 0 )
          return ( ( ( m_scrollBar.Value - m_scrollBar.Minimum ) * 100 ) / scrollRange ).ToString( CultureInfo.InvariantCulture );
        else
          return "0";
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public override AccessibleObject Parent
    {
      get
      {
        // Requires the scroll bar to be parented; an unparented bar throws here.
        return m_scrollBar.Parent.AccessibilityObject;
      }
    }

    public override int GetChildCount()
    {
      return 5;
    }

    public override AccessibleObject GetChild( int index )
    {
      // Out-of-range indices, including the -1 and 5 produced by stepping past either end, return
      // null so navigation stops at the ends.
      if( ( index < 0 ) || ( index > 4 ) )
        return null;

      return m_childs[ index ];
    }

    private int GetChildIndex( AccessibleObject child )
    {
      return Array.IndexOf( m_childs, child );
    }

    #region IAccessibleChildNavigationSupport Members

    AccessibleObject IAccessibleChildNavigationSupport.ChildNavigate( AccessibleObject child, AccessibleNavigation navdir )
    {
      switch( navdir )
      {
        case AccessibleNavigation.Left:
        case AccessibleNavigation.Previous:
          // A child not in the array gives index -1, so it steps to -2 and yields null.
          return GetChild( GetChildIndex( child ) - 1 );
        case AccessibleNavigation.Right:
        case AccessibleNavigation.Next:
          return GetChild( GetChildIndex( child ) + 1 );
        default:
          return null;
      }
    }

    #endregion

    /// <summary>
    /// First and last child are resolved locally; every other direction is handed to the parent so
    /// the bar moves among its siblings.
    /// </summary>
    public override AccessibleObject Navigate( AccessibleNavigation navdir )
    {
      switch( navdir )
      {
        case AccessibleNavigation.FirstChild:
          return this.GetChild( 0 );
        case AccessibleNavigation.LastChild:
          return this.GetChild( this.GetChildCount() - 1 );
        default:
          IAccessibleChildNavigationSupport parent = this.Parent as IAccessibleChildNavigationSupport;
          if( parent == null )
            return null;

          return parent.ChildNavigate( this, navdir );
      }
    }
  }
}
