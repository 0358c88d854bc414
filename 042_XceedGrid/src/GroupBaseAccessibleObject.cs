/*
 * Accessibility object for a GroupBase, presented as an outline item whose children are the
 * elements of the group's lists in GetFirstList/GetNextList order. Name, description and default
 * action come from the group's own accessibility properties. Help text and help topic pass through
 * the group's OnQueryAccessibilityHelp so a handler can change them. The group also hosts sibling
 * navigation for its rows and subgroups: GetChildIndex and GetChildCore convert between an element
 * and its flat index over the same list walk. The default action toggles the collapsed state.
 */
using System;
using System.Windows.Forms;
using Xceed.Grid.Collections;
using System.Globalization;

namespace Xceed.Grid
{
  internal class GroupBaseAccessibleObject : GridElementAccessibleObject, IAccessibleChildNavigationSupport
  {
    public GroupBaseAccessibleObject( GroupBase groupOwner )
      : base( groupOwner )
    {
    }

    protected override string GetDescriptionCore()
    {
      return ( (GroupBase)this.Owner ).AccessibleDescription;
    }

    protected override string GetHelpCore()
    {
      string helpString = base.GetHelpCore();

      // The event args start with the inherited help string, and whatever HelpString the handler
      // leaves is returned.
      QueryAccessibilityHelpEventArgs helpE = new QueryAccessibilityHelpEventArgs( "", helpString, "" );
      ( (GroupBase)this.Owner ).OnQueryAccessibilityHelp( helpE );

      return helpE.HelpString;
    }

    protected override string GetNameCore()
    {
      return ( (GroupBase)this.Owner ).AccessibleName;
    }

    protected override void SetNameCore( string name )
    {
      ( (GroupBase)this.Owner ).AccessibleName = name;
    }

    protected override string GetDefaultActionCore()
    {
      return ( (GroupBase)this.Owner ).AccessibleDefaultActionDescription;
    }

    protected override void GetHelpTopicCore( StringIntRef fileNameTopicIDRef )
    {
      base.GetHelpTopicCore( fileNameTopicIDRef );

      string helpNamespace = fileNameTopicIDRef.StringValue;
      int helpTopicID = fileNameTopicIDRef.IntValue;

      // The namespace travels as the file name and the topic id as a keyword string, formatted in
      // invariant culture.
      QueryAccessibilityHelpEventArgs helpE = new QueryAccessibilityHelpEventArgs( helpNamespace, "", helpTopicID.ToString( CultureInfo.InvariantCulture ) );
      ( (GroupBase)this.Owner ).OnQueryAccessibilityHelp( helpE );
      helpNamespace = helpE.HelpNamespace;

      // If the handler leaves a keyword that does not parse as an integer, the exception is
      // swallowed and the topic id from the base call is kept; the namespace is taken from the
      // event either way.
      try
      {
        helpTopicID = int.Parse( helpE.HelpKeyword, CultureInfo.InvariantCulture );
      }
      catch
      {
      }

      fileNameTopicIDRef.StringValue = helpNamespace;
      fileNameTopicIDRef.IntValue = helpTopicID;
    }

    /// <summary>
    /// Collapsed or Expanded is chosen by InternalCollapsed, and ReadOnly is always added whatever
    /// the base returned.
    /// </summary>
    protected override AccessibleStates GetStateCore()
    {
      AccessibleStates rValue = base.GetStateCore();

      if( ( this.Owner as GroupBase ).InternalCollapsed )
        rValue |= AccessibleStates.Collapsed;
      else
        rValue |= AccessibleStates.Expanded;

      rValue |= AccessibleStates.ReadOnly;

      return rValue;
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.OutlineItem;
    }

    protected override int GetChildCountCore()
    {
      GroupBase group = this.Owner as GroupBase;

      // Counts every element across the group's lists; e.g. lists of 4 and 3 give 7.
      IStructuredList list = group.GetFirstList( false, true );
      int count = 0;

      while( list != null )
      {
        count += list.Count;
        list = group.GetNextList( list, false, true );
      }

      return count;
    }

    /// <summary>
    /// Same flat mapping as the grid control's, without the two control slots: with lists of 4 and
    /// 3, index 5 returns the second list's element at 5 - 4 = 1, and index 7 returns null.
    /// </summary>
    protected override AccessibleObject GetChildCore( int index )
    {
      if( index < 0 )
        return null;

      GroupBase group = this.Owner as GroupBase;

      IStructuredList list = group.GetFirstList( false, true );
      int upperBound = 0;
      int lowerBound = 0;

      while( list != null )
      {
        upperBound += list.Count;

        if( index < upperBound )
        {
          return ( (GridElement)list[ index - lowerBound ] ).AccessibilityObject;
        }

        list = group.GetNextList( list, false, true );
        lowerBound = upperBound;
      }

      return null;
    }

    protected override AccessibleObject GetParentCore()
    {
      GroupBase parentGroup = ( (GroupBase)base.Owner ).ParentGroup;

      if( parentGroup == null )
        return null;


      // When the parent is the MasterGrid, the grid control's accessibility object is returned, so
      // groups at the top level navigate through the control.
      if( parentGroup is MasterGrid )
      {
        return ( (Control)parentGroup.GridControl ).AccessibilityObject;
      }

      return parentGroup.AccessibilityObject;
    }

    protected override void DoDefaultActionCore()
    {
      GroupBase group = this.Owner as GroupBase;

      GridControl grid = group.GridControl;

      // Without a grid the action does nothing.
      if( null != grid )
      {
        bool containsFocus = grid.ContainsFocus;
        bool canSetFocus = ( ( grid.CanFocus ) && ( grid.CanSelect ) );

        // Focus is requested only when the grid does not already hold it and can take it.
        if( !containsFocus && canSetFocus )
          containsFocus = grid.Focus();

        // Toggles when focus is held or was obtained, or when the grid cannot take focus at all; a
        // failed Focus call on a focusable grid leaves the group unchanged.
        if( !canSetFocus || containsFocus )
        {
          group.Collapsed = !group.Collapsed;
        }
      }
    }

    /// <summary>
    /// Returns the flat index of a child row or group within this group's lists, or -1 when it is
    /// neither. For example, a row at ContainingListIndex 2 in the third list, after lists of 4 and
    /// 3, gets 2 + 3 + 4 = 9.
    /// </summary>
    private int GetChildIndex( GridElementAccessibleObject child )
    {
      GridElement childElement = child.Owner;
      IStructuredList containingList = null;
      int index = 0;

      Row containingRow = childElement as Row;

      if( containingRow != null )
      {
        index = containingRow.ContainingListIndex;
        containingList = containingRow.ContainingList;
      }
      else
      {
        Group childGroup = childElement as Group;

        if( childGroup != null )
        {
          containingList = childGroup.ContainingList;
          index = containingList.IndexOf( childGroup );
        }
      }

      if( containingList == null )
        return -1;

      GroupBase group = this.Owner as GroupBase;
      containingList = group.GetPreviousList( containingList, false, true );

      while( containingList != null )
      {
        index += containingList.Count;
        containingList = group.GetPreviousList( containingList, false, true );
      }

      return index;
    }

    #region Members from IAccessibleChildNavigationSupport

    /// <summary>
    /// Previous and Up step to index - 1, Next and Down to index + 1, through GetChild, which
    /// returns null past either end of the lists.
    /// </summary>
    AccessibleObject IAccessibleChildNavigationSupport.ChildNavigate( AccessibleObject child, AccessibleNavigation navdir )
    {
      switch( navdir )
      {
        case AccessibleNavigation.Up:
        case AccessibleNavigation.Previous:
          return GetChild( GetChildIndex( child as GridElementAccessibleObject ) - 1 );
        case AccessibleNavigation.Down:
        case AccessibleNavigation.Next:
          return GetChild( GetChildIndex( child as GridElementAccessibleObject ) + 1 );
      }

      return null;
    }

    #endregion
  }
}
