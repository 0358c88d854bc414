/*
 * Exposes a cell row to accessibility clients as a flat list of children: the row selector at
 * index 0, then one cell per visible column position. Left and right navigation moves by that same
 * index.
 */
using System.Windows.Forms;

namespace Xceed.Grid
{
  internal class CellRowAccessibleObject : RowAccessibleObject,
                                           IAccessibleChildNavigationSupport
  {
    public CellRowAccessibleObject( CellRow cellRowOwner )
      : base( cellRowOwner )
    {
    }

    /// <summary>
    /// Counts the selector plus one slot per column. A row with no parent grid has only the
    /// selector, so the count is 1.
    /// </summary>
    protected override int GetChildCountCore()
    {
      CellRow cellRow = this.Owner as CellRow;
      DetailGrid grid = cellRow.ParentGrid;
      int childCount = 1; //RowSelector is always there.

      // Count in the columns if the row is currently attached to a DetailGrid.
      if( grid != null )
        childCount += grid.Columns.Count;

      return childCount;
    }

    protected override AccessibleObject GetChildCore( int index )
    {
      CellRow cellRow = this.Owner as CellRow;
      DetailGrid grid = cellRow.ParentGrid;
      int childCount = 1; //RowSelector is always there.

      // Count in the columns if the row is currently attached to a DetailGrid.
      if( grid != null )
        childCount += grid.Columns.Count;

      RowSelector rowSelector = cellRow.RowSelector;

      // With no parent grid only index 0 passes this check, so grid is never read while null.
      if( ( index < 0 ) || ( index >= childCount ) )
        return null;

      if( index == 0 )
        return rowSelector.AccessibilityObject;

      // Shift past the selector slot: child index 3 becomes visible column index 2.
      index--;

      Column column = grid.Columns.GetColumnAtVisibleIndex( index );

      if( column == null )
        return null;

      // The cell is found by the column's field name, not by its position.
      return cellRow.Cells[ column.FieldName ].AccessibilityObject;
    }

    /// <summary>
    /// Reverses GetChildCore's mapping: a cell maps to its column's visible index plus one, a cell
    /// with no column to -1, and anything else (the selector) to 0.
    /// </summary>
    protected virtual int GetChildIndex( GridElementAccessibleObject child )
    {
      GridElement representedElement = child.Owner;

      if( representedElement is Cell )
      {
        Column column = ( representedElement as Cell ).ParentColumn;

        if( column == null )
          return -1;

        //Add One to shift for the RowSelector
        return column.VisibleIndex + 1;
      }
      else
        return 0;
    }

    AccessibleObject IAccessibleChildNavigationSupport.ChildNavigate( AccessibleObject child, AccessibleNavigation navdir )
    {
      switch( navdir )
      {
        case AccessibleNavigation.Left:
        case AccessibleNavigation.Previous:
          // From the selector this asks for index -1, which GetChildCore answers with null, so
          // navigation stops at the row's edges.
          return this.GetChild( this.GetChildIndex( child as GridElementAccessibleObject ) - 1 );

        case AccessibleNavigation.Right:
        case AccessibleNavigation.Next:
          return this.GetChild( this.GetChildIndex( child as GridElementAccessibleObject ) + 1 );
      }

      return null;
    }
  }
}
