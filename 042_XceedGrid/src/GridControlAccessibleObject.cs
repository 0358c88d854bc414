/*
 * Exposes the grid control to accessibility clients as a table. Its children are the elements of
 * the root grid's lists, followed by the control's child controls at Controls[0] and Controls[1].
 * Each public member checks InvokeRequired. When called off the UI thread, it runs its Core
 * counterpart on the control's thread through Control.Invoke and casts the boxed result back.
 * GetChildCount, GetChildCore and GetChildIndex all walk the lists with GetFirstList/GetNextList
 * (or GetPreviousList) using the same false, true arguments. That shared walk is what keeps a flat
 * index and its element in agreement.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Xceed.Grid.Collections;
using Xceed.Grid.Controls;

namespace Xceed.Grid
{
  /// <summary>
  /// Also acts as navigation host: a GridElementAccessibleObject whose Parent is this object
  /// forwards Up, Down, Previous and Next moves here through IAccessibleChildNavigationSupport.
  /// </summary>
  internal class GridControlAccessibleObject : Control.ControlAccessibleObject, IAccessibleChildNavigationSupport
  {
    /// <summary>
    /// Delegate types matching the Core methods' signatures, needed because Control.Invoke takes a
    /// Delegate and returns the call's result as object.
    /// </summary>
    private delegate AccessibleStates DelegateAccessibleStates();
    private delegate int DelegateInt();
    private delegate AccessibleObject IntDelegateAccessibleObject( int param );
    private delegate AccessibleObject IntIntDelegateAccessibleObject( int param1, int param2 );

    public GridControlAccessibleObject( GridControl gridControl )
      : base( gridControl )
    {
    }

    /// <summary>
    /// Yields null when the base owner is not a GridControl.
    /// </summary>
    public new GridControl Owner
    {
      get
      {
        return base.Owner as GridControl;
      }
    }

    public override AccessibleRole Role
    {
      get
      {
        return AccessibleRole.Table;
      }
    }

    public override AccessibleStates State
    {
      get
      {
        GridControl owner = this.Owner;

        // Invoke blocks until GetStateCore has run on the thread that created the control, then
        // the boxed flags are unboxed.
        if( ( owner != null ) && owner.InvokeRequired )
        {
          return (AccessibleStates)owner.Invoke( new DelegateAccessibleStates( this.GetStateCore ), null );
        }

        return this.GetStateCore();
      }
    }

    private AccessibleStates GetStateCore()
    {
      AccessibleStates states = base.State;

      if( this.Owner.ReadOnly )
      {
        states |= AccessibleStates.ReadOnly;
      }
      else
      {
        // A grid that is not itself read-only is still reported ReadOnly when its root data
        // manager allows none of edit, add or remove; allowing any one of them leaves the flag
        // clear.
        if( ( !this.Owner.RootGrid.DataManager.AllowEdit ) && ( !this.Owner.RootGrid.DataManager.AllowNew ) && ( !this.Owner.RootGrid.DataManager.AllowRemove ) )
          states |= AccessibleStates.ReadOnly;
      }

      return states;
    }

    public override int GetChildCount()
    {
      GridControl owner = this.Owner;

      if( ( owner != null ) && owner.InvokeRequired )
      {
        return (int)owner.Invoke( new DelegateInt( this.GetChildCountCore ), null );
      }

      return this.GetChildCountCore();
    }

    private int GetChildCountCore()
    {
      MasterGrid masterGrid = this.Owner.RootGrid;

      IStructuredList list = masterGrid.GetFirstList( false, true );
      int childCount = 2; // for the Scrollbars.

      // Sums the counts of every list reached by the walk; e.g. lists of 3 and 2 elements give 3 +
      // 2 + 2 = 7 children.
      while( list != null )
      {
        childCount += list.Count;

        list = masterGrid.GetNextList( list, false, true );
      }

      return childCount;
    }

    public override AccessibleObject GetChild( int index )
    {
      GridControl owner = this.Owner;

      if( ( owner != null ) && owner.InvokeRequired )
      {
        return (AccessibleObject)owner.Invoke( new IntDelegateAccessibleObject( this.GetChildCore ), new object[] { index } );
      }

      return this.GetChildCore( index );
    }

    /// <summary>
    /// Maps a flat index onto the lists in walk order, then onto the two child controls. With lists
    /// of 3 and 2 elements, index 4 passes the first list (upperBound 3) and lands in the second
    /// (upperBound 5) at list[4 - 3] = list[1]. Index 5 gives Controls[0], 6 gives Controls[1], and
    /// 7 or more gives null.
    /// </summary>
    protected virtual AccessibleObject GetChildCore( int index )
    {
      // Negative indices, such as the one produced by moving Previous from the first child, return
      // null.
      if( index < 0 )
        return null;

      MasterGrid masterGrid = this.Owner.RootGrid;

      IStructuredList list = masterGrid.GetFirstList( false, true );
      int upperBound = 0;
      int lowerBound = 0;

      while( list != null )
      {
        upperBound += list.Count;

        if( index < upperBound )
        {
          return ( (GridElement)list[ index - lowerBound ] ).AccessibilityObject;
        }

        list = masterGrid.GetNextList( list, false, true );
        // lowerBound holds the count of all earlier lists, turning the flat index into a position
        // within the current list.
        lowerBound = upperBound;
      }

      if( index < ( upperBound + 2 ) )
      {
        if( index == upperBound )
        {
          return this.Owner.Controls[ 0 ].AccessibilityObject;
        }

        return this.Owner.Controls[ 1 ].AccessibilityObject;
      }

      return null;
    }

    /// <summary>
    /// Inverse of GetChildCore: returns the flat index of a scrollbar, row or group accessible
    /// object, or -1 for anything else.
    /// </summary>
    private int GetChildIndex( AccessibleObject child )
    {
      IStructuredList containingList = null;
      int index = 0;
      MasterGrid rootGrid = this.Owner.RootGrid;
      WinScrollBar scrollBar = null;

      HorizontalScrollBarAccessibleObject hScrollBarAccessible = child as HorizontalScrollBarAccessibleObject;

      if( hScrollBarAccessible != null )
      {
        scrollBar = hScrollBarAccessible.Owner;
      }
      else
      {
        VerticalScrollBarAccessibleObject vScrollBarAccessible = child as VerticalScrollBarAccessibleObject;

        if( vScrollBarAccessible != null )
        {
          scrollBar = vScrollBarAccessible.Owner;
        }
      }

      if( scrollBar != null )
      {
        containingList = rootGrid.GetLastList( false, true );
        // The scrollbar's Controls position plus the last list's count; the loop below adds each
        // earlier list, so Controls[0] maps back to the same index GetChildCore uses for it.
        index = this.Owner.Controls.IndexOf( scrollBar ) + ( ( containingList != null ) ? containingList.Count : 0 );
      }
      else
      {
        GridElementAccessibleObject accessible = child as GridElementAccessibleObject;

        if( accessible == null )
          return -1;

        GridElement element = accessible.Owner;

        // Rows carry their own position in their list; groups are looked up with IndexOf.
        Row containingRow = element as Row;
        if( containingRow != null )
        {
          index = containingRow.ContainingListIndex;
          containingList = containingRow.ContainingList;
        }
        else
        {
          GroupBase childGroup = element as Group;

          if( childGroup != null )
          {
            containingList = childGroup.ContainingList;
            index = containingList.IndexOf( childGroup );
          }
        }
      }

      if( containingList == null )
        return -1;

      // Adds the size of every list before the containing one; e.g. a row at position 1 in the
      // second list, after a list of 3, gets index 4.
      containingList = rootGrid.GetPreviousList( containingList, false, true );

      while( containingList != null )
      {
        index += containingList.Count;
        containingList = rootGrid.GetPreviousList( containingList, false, true );
      }

      return index;
    }

    /// <summary>
    /// Up and Previous step to the previous flat index, Down and Next to the following one, so
    /// moving past the end of one list continues into the next and then onto the controls; other
    /// directions return null.
    /// </summary>
    AccessibleObject IAccessibleChildNavigationSupport.ChildNavigate( AccessibleObject child, AccessibleNavigation navdir )
    {
      switch( navdir )
      {
        case AccessibleNavigation.Up:
        case AccessibleNavigation.Previous:
          return GetChild( GetChildIndex( child ) - 1 );
        case AccessibleNavigation.Down:
        case AccessibleNavigation.Next:
          return GetChild( GetChildIndex( child ) + 1 );
      }

      return null;
    }

    public override AccessibleObject HitTest( int x, int y )
    {
      GridControl owner = this.Owner;

      if( ( owner != null ) && owner.InvokeRequired )
      {
        return (AccessibleObject)owner.Invoke( new IntIntDelegateAccessibleObject( this.GetHitTestCore ), new object[] { x, y } );
      }

      return this.GetHitTestCore( x, y );
    }

    private AccessibleObject GetHitTestCore( int x, int y )
    {
      // x and y arrive in screen coordinates; child controls and grid elements are located in
      // client coordinates, while Bounds is compared against the original screen point.
      Point pt = this.Owner.PointToClient( new Point( x, y ) );

      Control childControl = this.Owner.GetChildAtPoint( pt );

      // Child controls are checked before grid elements, so a control wins wherever the two
      // overlap.
      if( childControl != null )
        return childControl.AccessibilityObject;

      VisualGridElement childGridElement = this.Owner.GetVisualGridElementAtPoint( pt );

      if( childGridElement != null )
      {
        // An element without an accessibility object is reported as the grid itself.
        if( childGridElement.AccessibilityObject == null )
          return this;

        return childGridElement.AccessibilityObject;
      }

      if( this.Bounds.Contains( x, y ) )
        return this;

      return null;
    }
  }
}
