/*
 * A column header cell for merged columns. Only cells whose column is a MergedColumn can resize,
 * and a resize drag spreads the horizontal change across the leaf columns beneath it. At drag
 * start the leaf widths are recorded depth-first into a list, and a canceled drag writes them back
 * in the same order. The cell is also a drop target that accepts other merged header cells from
 * the same row and context when the reorder rules allow the move.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using Xceed.Utils.Wpf.DragDrop;
using Xceed.Wpf.DataGrid.Automation;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class MergedColumnManagerCell : ColumnManagerCell, IDropTarget
  {
    /// <summary>
    /// Read cursor into m_originalWidths during a restore. The snapshot and the restore walk the
    /// children in the same depth-first order, so each position matches the same leaf column.
    /// </summary>
    int m_originalWidthsIndex;
    readonly List<double> m_originalWidths = new List<double>();

    public MergedColumnManagerCell()
    {
      // Removes any locally set Width, so the width comes from styles, bindings or inherited
      // values.
      this.ClearValue( WidthProperty );
    }

    protected internal override void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( MergedColumnManagerCell ), FrameworkElement.DefaultStyleKeyProperty );
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new MergedColumnManagerCellAutomationPeer( this );
    }

    internal override bool AllowResize
    {
      get
      {
        // Cells over ordinary columns never resize, whatever the base setting says.
        return ( this.ParentColumn is MergedColumn ) && base.AllowResize;
      }
    }

    internal override void OnColumnResizerThumbDragStarted( DragStartedEventArgs e )
    {
      MergedColumn? mergedColumn = this.ParentColumn as MergedColumn;
      if( mergedColumn == null )
        return;

      // Both the list and the cursor are reset before each snapshot; a stale index from an earlier
      // restore would read the wrong entries.
      m_originalWidths.Clear();
      m_originalWidthsIndex = 0;
      this.GetPreThumbResizingOriginalWidths( mergedColumn );

      var dataGridContext = this.DataGridContext;

      // Column stretching is turned off for this context only when RemoveColumnStretchingOnResize
      // is set on it, and this class does not turn it back on.
      if( TableView.GetRemoveColumnStretchingOnResize( dataGridContext ) )
      {
        dataGridContext.ColumnStretchingManager.DisableColumnStretching();
      }
    }

    internal override void OnColumnResizerThumbDragDelta( DragDeltaEventArgs e )
    {
      MergedColumn? mergedColumn = this.ParentColumn as MergedColumn;
      if( mergedColumn == null )
        return;

      // The drag distance is divided by the child column count. For example, two nested merged
      // columns with 2 and 3 leaves give a count of 5, so a drag of 50 adds 10 to each leaf.
      double horizontalChange = e.HorizontalChange / this.GetChildColumnsCount( mergedColumn );

      this.ProcessThumbResizing( horizontalChange, mergedColumn );
    }

    private void ProcessThumbResizing( double horizontalChange, MergedColumn parentColumn )
    {
      // Leaf columns get their current ActualWidth plus the share. A nested merged column with
      // HasFixedWidth is skipped along with all of its leaves.
      foreach( ColumnBase column in parentColumn.ChildColumns )
      {
        MergedColumn? mergedColumn = column as MergedColumn;

        if( mergedColumn == null )
        {
          this.DoResize( column.ActualWidth + horizontalChange, column );
        }
        else if( !mergedColumn.HasFixedWidth )
        {
          this.ProcessThumbResizing( horizontalChange, mergedColumn );
        }
      }
    }

    /// <summary>
    /// If any direct child is an ordinary column, returns the number of direct children. Otherwise
    /// it sums the counts returned by each nested merged column. For children [A, B] where both are
    /// plain, the result is 2.
    /// </summary>
    private int GetChildColumnsCount( MergedColumn parentColumn )
    {
      int result = 0;

      foreach( ColumnBase column in parentColumn.ChildColumns )
      {
        MergedColumn? mergedColumn = column as MergedColumn;

        if( mergedColumn == null )
        {
          return parentColumn.ChildColumns.Count;
        }

        result += this.GetChildColumnsCount( mergedColumn );
      }

      return result;
    }

    /// <summary>
    /// Records every leaf width, including leaves under fixed-width merged columns, so the restore
    /// covers the same columns.
    /// </summary>
    private void GetPreThumbResizingOriginalWidths( MergedColumn parentColumn )
    {
      foreach( ColumnBase column in parentColumn.ChildColumns )
      {
        MergedColumn? mergedColumn = column as MergedColumn;

        if( mergedColumn == null )
        {
          m_originalWidths.Add( column.ActualWidth );
        }
        else
        {
          this.GetPreThumbResizingOriginalWidths( mergedColumn );
        }
      }
    }

    private void SetPreThumbResizingOriginalWidths( MergedColumn parentColumn )
    {
      foreach( ColumnBase column in parentColumn.ChildColumns )
      {
        MergedColumn? mergedColumn = column as MergedColumn;

        if( mergedColumn == null )
        {
          // Indexes follow the same traversal order as the snapshot, and the cursor advances once
          // per leaf.
          column.Width = m_originalWidths[ m_originalWidthsIndex++ ];
        }
        else
        {
          this.SetPreThumbResizingOriginalWidths( mergedColumn );
        }
      }
    }

    internal override void OnColumnResizerThumbDragCompleted( DragCompletedEventArgs e )
    {
      // Only a canceled drag restores widths. A completed drag keeps whatever the delta steps
      // applied.
      if( !e.Canceled )
        return;

      MergedColumn? mergedColumn = this.ParentColumn as MergedColumn;
      if( mergedColumn == null )
        return;

      this.SetPreThumbResizingOriginalWidths( mergedColumn );
    }



    #region IDropTarget Members

    bool IDropTarget.CanDropElement( UIElement draggedElement, RelativePoint mousePosition )
    {
      MergedColumnManagerCell? draggedColumnManagerCell = draggedElement as MergedColumnManagerCell;

      // Only other merged header cells can be dropped here; a cell cannot be dropped on itself.
      if( ( draggedColumnManagerCell == null ) || ( this == draggedColumnManagerCell ) )
        return false;

      MergedColumnManagerRow? parentRow = this.ParentRow as MergedColumnManagerRow;
      // Both cells must share one MergedColumnManagerRow that allows column reorder.
      if( ( parentRow == null ) || !parentRow.AllowColumnReorder
        || ( parentRow != draggedColumnManagerCell.ParentRow ) )
        return false;

      DataGridContext draggedContext = draggedColumnManagerCell.DataGridContext;
      DataGridContext targetContext = this.DataGridContext;

      // Moves across detail configurations or group levels are refused.
      if( ( targetContext.SourceDetailConfiguration != draggedContext.SourceDetailConfiguration )
          || ( targetContext.GroupLevelDescriptions != draggedContext.GroupLevelDescriptions ) )
        return false;

      if( !CanMove( draggedColumnManagerCell ) )
        return false;

      ColumnReorderingDragSourceManager? columnReorderingDragSourceManager =
          draggedColumnManagerCell.DragSourceManager as ColumnReorderingDragSourceManager;

      // With animated reordering, the drag manager decides. Otherwise the cell is split in half:
      // for a cell 120 wide, a pointer at x 60 asks CanMoveBefore and one at x 61 asks
      // CanMoveAfter.
      if( ( columnReorderingDragSourceManager != null )
          && columnReorderingDragSourceManager.IsAnimatedColumnReorderingEnabled )
      {
        if( !columnReorderingDragSourceManager.CanReorder( draggedColumnManagerCell, this, mousePosition ) )
          return false;
      }
      else
      {
        if( mousePosition.GetPoint( this ).X <= ( this.ActualWidth / 2.0 ) )
        {
          if( !draggedColumnManagerCell.CanMoveBefore( this.ParentColumn ) )
            return false;
        }
        else
        {
          if( !draggedColumnManagerCell.CanMoveAfter( this.ParentColumn ) )
            return false;
        }
      }

      return true;
    }

    void IDropTarget.Drop( UIElement draggedElement, RelativePoint mousePosition )
    {
      // Elements that are not merged header cells are ignored; matching cells are handed to
      // ProcessDrop along with the pointer position.
      MergedColumnManagerCell? draggedColumnManagerCell = draggedElement as MergedColumnManagerCell;
      if( draggedColumnManagerCell == null )
        return;

      this.ProcessDrop( draggedColumnManagerCell, mousePosition );
    }

    #endregion
  }
}
