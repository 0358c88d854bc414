using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// An accessible object whose children can navigate among themselves.
  /// </summary>
  internal interface IAccessibleChildNavigationSupport
  {
    AccessibleObject ChildNavigate( AccessibleObject child, AccessibleNavigation navigation );
  }

  /// <summary>
  /// Accessibility of a visual grid element: its bounds on the screen, and the selected/focused
  /// states of its row.
  /// </summary>
  internal abstract class VisualGridElementAccessibleObject : GridElementAccessibleObject
  {
    protected VisualGridElementAccessibleObject( VisualGridElement owner )
      : base( owner )
    {
    }

    protected override Rectangle GetBoundsCore()
    {
      VisualGridElement element = this.Owner as VisualGridElement;
      GridControl grid = ( element == null ) ? null : element.GridControl;

      if( ( grid == null ) || !grid.IsHandleCreated )
        return Rectangle.Empty;

      Rectangle bounds = element.Bounds;
      return bounds.IsEmpty ? Rectangle.Empty : grid.RectangleToScreen( bounds );
    }
  }

  /// <summary>
  /// Accessibility of a cell: its value, its column's title as name, its row as parent.
  /// </summary>
  internal class CellAccessibleObject : VisualGridElementAccessibleObject
  {
    public CellAccessibleObject( Cell owner )
      : base( owner )
    {
    }

    private Cell Cell
    {
      get { return ( Cell )this.Owner; }
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.Cell;
    }

    protected override AccessibleObject GetParentCore()
    {
      CellRow row = this.Cell.ParentRow;
      return ( row == null ) ? null : row.AccessibilityObject;
    }

    protected override string GetNameCore()
    {
      Column column = this.Cell.ParentColumn;
      return ( column == null ) ? this.Cell.FieldName : column.Title;
    }

    protected override void SetNameCore( string name )
    {
    }

    protected override string GetDescriptionCore()
    {
      return this.Cell.AccessibleDescription;
    }

    protected override string GetDefaultActionCore()
    {
      return this.Cell.AccessibleDefaultActionDescription;
    }

    protected override string GetValueCore()
    {
      string text = this.Cell.GetDisplayTextCore();
      return ( text == null ) ? string.Empty : text;
    }

    protected override AccessibleStates GetStateCore()
    {
      AccessibleStates states = base.GetStateCore();
      Cell cell = this.Cell;

      if( cell.CanBeCurrent )
        states |= AccessibleStates.Focusable;

      if( cell.IsCurrent )
        states |= AccessibleStates.Focused;

      if( cell.ReadOnly )
        states |= AccessibleStates.ReadOnly;

      return states;
    }

    protected override void DoDefaultActionCore()
    {
      Cell cell = this.Cell;
      MasterGrid rootGrid = cell.GetRootGrid();

      if( ( rootGrid != null ) && cell.CanBeCurrent && ( cell.ParentRow != null ) && cell.ParentRow.CanBeCurrent )
        rootGrid.SetCurrentCell( cell, true );
    }
  }

  /// <summary>
  /// Raised when a value cannot be given to a cell (conversion or validation failed).
  /// </summary>
  public class GridValidationException : GridException
  {
    public GridValidationException( string message )
      : base( message )
    {
    }
  }
}

namespace Xceed.Grid.Stats
{
  /// <summary>
  /// A statistic that compares values (minimum, maximum) with a comparer.
  /// </summary>
  internal interface IComparisonFunction
  {
    System.Collections.IComparer DataComparer { get; set; }
  }
}
