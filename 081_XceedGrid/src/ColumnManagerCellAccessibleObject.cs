/*
 * Presents a column manager cell as a column header whose default action sorts its column, after
 * trying to give the grid focus.
 */
namespace Xceed.Grid
{
  internal class ColumnManagerCellAccessibleObject : CellAccessibleObject
  {
    public ColumnManagerCellAccessibleObject( ColumnManagerCell columnManagerCellOwner )
      : base( columnManagerCellOwner )
    {
    }

    protected override System.Windows.Forms.AccessibleRole GetRoleCore()
    {
      return System.Windows.Forms.AccessibleRole.ColumnHeader;
    }

    protected override void DoDefaultActionCore()
    {
      ColumnManagerCell columnManagerCell = ( ColumnManagerCell )this.Owner;
      Column column = columnManagerCell.ParentColumn;
      if( column != null )
      {
        //IAccessible::DoDefaultAction can be made on columns that can't be sorted but
        //nothing happens.
        if( column.CanBeSorted )
        {
          GridControl grid = column.GridControl;
          if( grid != null )
          {
            bool focused = grid.ContainsFocus;
            bool canFocus = grid.CanFocus && grid.CanSelect;

            // Sorting happens only if the grid already has focus, takes it now, or cannot take
            // focus at all; a failed Focus call leaves the column unsorted.
            if( !focused && canFocus )
              focused = grid.Focus();

            if( !canFocus || focused )
            {
              columnManagerCell.SortColumn();
            }
          }
        }
      }
    }
  }
}
