/*
 * Accessibility object for a Row, with role Row and a single child, the row selector. Name,
 * description, default action and help come from the row and its OnQueryAccessibilityHelp event,
 * as for groups. State reflects the grid's selection mode, the current row and cell, and the row's
 * own selection. Selection requests are mapped onto the grid's SelectedRows collection, and focus
 * requests make the row current. The default action replays a left double-click on the row once
 * the grid has focus.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

namespace Xceed.Grid
{
  internal class RowAccessibleObject : VisualGridElementAccessibleObject, IAccessibleChildNavigationSupport
  {
    public RowAccessibleObject( Row ownerRow )
      : base( ownerRow )
    {
    }

    protected override string GetDescriptionCore()
    {
      return ( (Row)this.Owner ).AccessibleDescription;
    }

    protected override string GetHelpCore()
    {
      string helpString = base.GetHelpCore();

      // The handler may replace the inherited help string, and its HelpString is returned.
      QueryAccessibilityHelpEventArgs helpE = new QueryAccessibilityHelpEventArgs( "", helpString, "" );
      ( (Row)this.Owner ).OnQueryAccessibilityHelp( helpE );

      return helpE.HelpString;
    }

    protected override string GetNameCore()
    {
      return ( (Row)this.Owner ).AccessibleName;
    }

    protected override void SetNameCore( string name )
    {
      ( (Row)this.Owner ).AccessibleName = name;
    }

    protected override string GetDefaultActionCore()
    {
       return ( (Row)this.Owner ).AccessibleDefaultActionDescription;
    }

    protected override void GetHelpTopicCore( StringIntRef fileNameTopicIDRef )
    {
      base.GetHelpTopicCore( fileNameTopicIDRef );

      string helpNamespace = fileNameTopicIDRef.StringValue;
      int helpTopicID = fileNameTopicIDRef.IntValue;

      QueryAccessibilityHelpEventArgs helpE = new QueryAccessibilityHelpEventArgs( helpNamespace, "", helpTopicID.ToString( CultureInfo.InvariantCulture ) );
      ( (Row)this.Owner ).OnQueryAccessibilityHelp( helpE );
      helpNamespace = helpE.HelpNamespace;

      // A keyword that fails to parse keeps the topic id from the base call.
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

    protected override AccessibleStates GetStateCore()
    {
      AccessibleStates states = base.GetStateCore();

      Row row = this.Owner as Row;
      GridControl grid = row.GridControl;

      bool multiSimpleMode = false;
      bool multiExtendedMode = false;
      bool selectStateEnabled = false;
      // Without a grid the selection flags stay clear and a current row is still reported Focused.
      bool syncCurrentCellState = true;

      if( grid != null )
      {
        multiSimpleMode = ( grid.SelectionMode == SelectionMode.MultiSimple );
        multiExtendedMode = ( grid.SelectionMode == SelectionMode.MultiExtended );
        selectStateEnabled = ( grid.SelectionMode != SelectionMode.None );
        // A current row is reported Focused only while the grid has no current cell.
        syncCurrentCellState = ( grid.CurrentCell == null );
      }

      if( row.CanBeCurrent )
        states |= AccessibleStates.Focusable;

      if( row.IsCurrent && syncCurrentCellState )
        states |= AccessibleStates.Focused;

      // Selectable needs a selection mode other than None. MultiSimple adds MultiSelectable;
      // MultiExtended adds MultiSelectable and ExtSelectable; One adds neither.
      if( row.CanBeSelected && selectStateEnabled )
      {
        states |= AccessibleStates.Selectable;

        if( multiSimpleMode )
        {
          states |= AccessibleStates.MultiSelectable;
        }
        else
          if( multiExtendedMode )
          {
            states |= AccessibleStates.MultiSelectable;
            states |= AccessibleStates.ExtSelectable;
          }
      }

      // Selected depends only on the row, not on the selection mode.
      if( row.IsSelected )
        states |= AccessibleStates.Selected;

      return states;
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.Row;
    }

    /// <summary>
    /// Exactly one child, the row selector; GetChildCore accepts index 0 only.
    /// </summary>
    protected override int GetChildCountCore()
    {
      return 1;
    }

    protected override AccessibleObject GetChildCore( int index )
    {
      if( ( index < 0 ) || ( index >= 1 ) )
        return null;

      Row row = this.Owner as Row;

      return row.RowSelector.AccessibilityObject;
    }

    protected override AccessibleObject GetParentCore()
    {
      GroupBase parentGroup = ( (Row)base.Owner ).ParentGroup;

      if( parentGroup == null )
        return null;

      // Rows directly under the MasterGrid report the grid control's accessibility object as
      // parent.
      if( parentGroup is MasterGrid )
      {
        return ( (Control)parentGroup.GridControl ).AccessibilityObject;
      }


      return parentGroup.AccessibilityObject;
    }

    /// <summary>
    /// Without a grid nothing happens. Selection flags count only when the root grid's selection
    /// mode is not None and the row can be selected; TakeFocus is handled afterwards either way.
    /// </summary>
    protected override void SelectCore( AccessibleSelection flags )
    {
      Row row = this.Owner as Row;
      GridControl grid = row.GridControl;

      if( grid == null )
        return;

      SelectionMode selectionMode = grid.RootGrid.SelectionMode;

      if( ( selectionMode != SelectionMode.None ) && row.CanBeSelected )
      {
        // TakeSelection replaces the whole selection with this row and skips the other selection
        // flags.
        if( ( (int)flags & (int)AccessibleSelection.TakeSelection ) != 0 )
        {
          grid.SelectedRows.ResetTo( row );
        }
        else
        {
          // Extend, Add and Remove are applied in that order, so Add combined with Remove leaves
          // the row unselected.
          if( ( (int)flags & (int)AccessibleSelection.ExtendSelection ) != 0 )
          {
            // In One mode, extending just makes this row the only selection.
            if( selectionMode == SelectionMode.One )
            {
              grid.SelectedRows.ResetTo( row );
            }
            else
            {
              Row currentRow = grid.CurrentRow;

              // Extends from the current row to this row; with no current row nothing is added.
              if( currentRow != null )
              {
                grid.SelectedRows.InternalAddRange( currentRow, row, false );
              }
            }
          }

          if( ( (int)flags & (int)AccessibleSelection.AddSelection ) != 0 )
          {
            // In One mode, adding also makes this row the only selection.
            if( selectionMode == SelectionMode.One )
            {
              grid.SelectedRows.ResetTo( row );
            }
            else
            {
              grid.SelectedRows.Add( row );
            }
          }

          if( ( (int)flags & (int)AccessibleSelection.RemoveSelection ) != 0 )
          {
            grid.SelectedRows.Remove( row );
          }
        }
      }

      if( ( (int)flags & (int)AccessibleSelection.TakeFocus ) != 0 )
      {
        if( row.CanBeCurrent )
        {
          // The current cell is cleared before the row is made current, so GetStateCore afterwards
          // reports the row Focused; the row's paint index goes with it.
          grid.RootGrid.SetCurrentCell( null, true );
          grid.RootGrid.SetCurrentRow( row, grid.PaintManager.GetRowPaintIndex( row, true ), false );
        }
      }
    }

    protected override void DoDefaultActionCore()
    {
      Row row = this.Owner as Row;

      GridControl grid = row.GridControl;

      if( null != grid )
      {
        bool containsFocus = grid.ContainsFocus;
        bool canSetFocus = ( ( grid.CanFocus ) && ( grid.CanSelect ) );

        if( !containsFocus && canSetFocus )
          containsFocus = grid.Focus();

        if( !canSetFocus || containsFocus )
        {
          // A synthetic left-button event with a click count of 2 at 0,0 is raised on the row.
          row.OnDoubleClick( new MouseEventArgs( MouseButtons.Left, 2, 0, 0, 0 ) );
        }
      }
    }

    #region Members from IAccessibleChildNavigationSupport

    /// <summary>
    /// GetChildIndex gives 0, the selector's only index, so Previous asks for GetChild(-1) and Next
    /// for GetChild(1), and both return null.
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

    private int GetChildIndex( GridElementAccessibleObject child )
    {
      return 0;
    }

    #endregion

  }
}
