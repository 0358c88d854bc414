/*
 * Keyboard handling for the grid control. OnKeyDown, OnKeyPress and OnKeyUp pass each key first to
 * the base control, then (for KeyDown only) to built-in handlers for arrows, page, home, end, tab
 * and space keys, then to the current cell, and finally to the current row, stopping as soon as
 * the key is marked handled. The navigation helpers choose a new current cell by paint index;
 * fixed and scrolling columns each have their own index range starting at 0, so moves that cross
 * the boundary jump between the two ranges. The *AndScroll wrappers then scroll or bring the new
 * cell into view. All of this reads and changes the current row, cell and column kept by
 * m_rootGrid, and the page moves also use pixel geometry from m_paintManager. The grid also
 * implements ICellEditor, so it can serve as a cell editor whose value is SelectedValue; that
 * requires a non-empty ValueMember.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.UI;
using Xceed.Grid.Editors;

namespace Xceed.Grid
{
    public partial class GridControl : ThemedControl, System.ComponentModel.ISupportInitialize, ICellEditor, ICloneable
    {
        /// <summary>
        /// Detects a failed move by comparing references: if the current cell is the same object
        /// before and after MoveToNextCell, no cell further right could become current, so the view
        /// scrolls to the rightmost page instead. In both cases whatever cell is current afterwards
        /// is brought into view.
        /// </summary>
        private void MoveToNextCellAndScroll()
        {
            var r_activeCell = m_rootGrid.CurrentCell;
            this.MoveToNextCell();

            // The non-null check keeps a grid with no current cell from scrolling; only an
            // unchanged, existing cell triggers the page scroll.
            if( ( m_rootGrid.CurrentCell != null ) && ( r_activeCell == m_rootGrid.CurrentCell ) )
            {
                this.Scroll( ScrollDirection.RightmostPage );
            }

            if( m_rootGrid.CurrentCell != null )
            {
                m_rootGrid.CurrentCell.BringIntoView();
            }
        }

        /// <summary>
        /// Picks the column one paint index to the right of the current cell's column and makes a
        /// currentable cell from it current. It returns without change when the current row is not
        /// a CellRow, the row disallows cell navigation, or there is no current grid or cell. When
        /// no column exists further right, the active column itself is handed to
        /// GetCurrentableCell, which may then return the active cell.
        /// </summary>
        private void MoveToNextCell()
        {
            CellRow rowCell = m_rootGrid.CurrentRow as CellRow;

            if( rowCell == null )
                return;

            if( !rowCell.AllowCellNavigation )
                return;

            DetailGrid grid = m_rootGrid.CurrentGrid;

            if( grid == null )
                return;

            Cell activeCell = m_rootGrid.CurrentCell;

            if( activeCell == null )
                return;

            int nNbPaintableScrollingColumns = grid.Columns.PaintableScrollingColumnCount;
            int nNbPaintableFixedColumns = grid.Columns.PaintableFixedColumnCount;
            Column column = activeCell.ParentColumn;
            Cell nextCell = null;

            // Example: active cell on fixed paint index 1 with two paintable fixed columns gives
            // 2, which fails the "< 2" test below, so the move goes to scrolling paint index 0 if
            // any scrolling column is paintable.
            int nPaintIndexToMoveTo = activeCell.ParentColumn.PaintIndex + 1;

            // If we're on a fixed column, we need to move to the
            // next column. If we're at the rightmost one, we have
            // to move to the first scrolling column (if scrolling 
            // columns exist).
            if( column.Fixed )
            {
                if( nPaintIndexToMoveTo < nNbPaintableFixedColumns )
                {
                    column = grid.Columns.GetFixedColumnFromPaintIndex( nPaintIndexToMoveTo );
                }
                else if( nNbPaintableScrollingColumns > 0 )
                {
                    column = grid.Columns.GetScrollingColumnFromPaintIndex( 0 );
                }
            }
            // If we're on a scrolling column, we need to move to the
            // next column, if it doesn't exists, keep moving to the
            // right-most scrolling column of the current page.
            else
            {
                // On the last scrolling column the target index equals the count, so the column is
                // left unchanged rather than wrapping.
                if( nPaintIndexToMoveTo < nNbPaintableScrollingColumns )
                {
                    column = grid.Columns.GetScrollingColumnFromPaintIndex( nPaintIndexToMoveTo );
                }
            }

            // Passes true as the third argument here, while MoveToPreviousCell passes false for
            // the leftward move.
            nextCell = this.GetCurrentableCell( column, rowCell, true );

            // We're on the last scrolling column without any column on the right. 
            // Let's go back in the fixed set of columns.
            if( ( nextCell == activeCell ) && ( activeCell.ParentColumn.Fixed ) && ( nNbPaintableScrollingColumns > 0 ) )
            {
                column = grid.Columns.GetScrollingColumnFromPaintIndex( 0 );
                nextCell = this.GetCurrentableCell( column, rowCell, true );
            }

            // With no candidate the current cell is left as is, and MoveToNextCellAndScroll then
            // sees the unchanged reference and scrolls.
            if( nextCell != null )
            {
                m_rootGrid.SetCurrentCell( nextCell, true );
            }
        }

        /// <summary>
        /// Mirror of MoveToNextCellAndScroll: when MoveToPreviousCell leaves the same cell current,
        /// the view scrolls to the leftmost page, and the resulting current cell is then brought
        /// into view.
        /// </summary>
        private void MoveToPreviousCellAndScroll()
        {
            var r_activeCell = m_rootGrid.CurrentCell;
            this.MoveToPreviousCell();

            if( ( m_rootGrid.CurrentCell != null ) && ( r_activeCell == m_rootGrid.CurrentCell ) )
            {
                this.Scroll( ScrollDirection.LeftmostPage );
            }

            if( m_rootGrid.CurrentCell != null )
            {
                m_rootGrid.CurrentCell.BringIntoView();
            }
        }

        /// <summary>
        /// Leftward counterpart of MoveToNextCell with the same early returns. From a scrolling
        /// column at paint index 0 it crosses into the rightmost paintable fixed column. From fixed
        /// paint index 0 it keeps the active column, because nothing lies to its left.
        /// </summary>
        private void MoveToPreviousCell()
        {
            CellRow rowCell = m_rootGrid.CurrentRow as CellRow;

            if( rowCell == null )
                return;

            if( !rowCell.AllowCellNavigation )
                return;

            DetailGrid grid = m_rootGrid.CurrentGrid;

            if( grid == null )
                return;

            Cell activeCell = m_rootGrid.CurrentCell;

            if( activeCell == null )
                return;

            int nNbPaintableScrollingColumns = grid.Columns.PaintableScrollingColumnCount;
            int nNbPaintableFixedColumns = grid.Columns.PaintableFixedColumnCount;
            Column column = activeCell.ParentColumn;
            Cell nextCell = null;

            // Example: a scrolling column at paint index 0 gives -1, so the move goes to fixed
            // paint index count - 1 when fixed columns exist, e.g. index 2 with three paintable
            // fixed columns.
            int nPaintIndexToMoveTo = activeCell.ParentColumn.PaintIndex - 1;

            // If we're on a fixed column, we need to move to the
            // previous column (if any).
            if( column.Fixed )
            {
                if( nPaintIndexToMoveTo >= 0 )
                {
                    column = grid.Columns.GetFixedColumnFromPaintIndex( nPaintIndexToMoveTo );
                }
            }
            // If we're on a scrolling column, we need to move to the
            // previous column, if it doesn't exist, keep moving to the
            // left-most scrolling column of the current page.
            // If there's no previous scrolling column, move to the last 
            // fixed column (if any).
            else
            {
                if( nPaintIndexToMoveTo >= 0 )
                {
                    column = grid.Columns.GetScrollingColumnFromPaintIndex( nPaintIndexToMoveTo );
                }
                else if( nNbPaintableFixedColumns > 0 )
                {
                    column = grid.Columns.GetFixedColumnFromPaintIndex( nNbPaintableFixedColumns - 1 );
                }
            }

            // False asks GetCurrentableCell for the leftward case, the opposite of the true passed
            // by MoveToNextCell.
            nextCell = this.GetCurrentableCell( column, rowCell, false );

            // We're on the first scrolling column without any column on 
            // the left. Let's go to the last fixed column.
            if( ( nextCell == activeCell ) && ( !activeCell.ParentColumn.Fixed ) && ( nNbPaintableFixedColumns > 0 ) )
            {
                // Retries from the rightmost fixed column only when the active cell is in a
                // scrolling column and at least one fixed column is paintable.
                column = grid.Columns.GetFixedColumnFromPaintIndex( nNbPaintableFixedColumns - 1 );
                nextCell = this.GetCurrentableCell( column, rowCell, false );
            }

            if( nextCell != null )
            {
                m_rootGrid.SetCurrentCell( nextCell, true );
            }
        }

        /// <summary>
        /// Moves the current cell about one visible page to the left. On a fixed column it jumps to
        /// fixed paint index 0 and walks right to the first cell that can be current and is
        /// paintable. On a scrolling column it turns the body width into a column offset via the
        /// paint manager, walks right from that target, and if that lands on the active cell it
        /// walks left from it instead, finally falling back to the rightmost fixed column.
        /// </summary>
        private void MoveToPreviousCellSidePage()
        {
            Rectangle visibleRect = m_paintManager.GridBodyRectangle;

            CellRow rowCell = m_rootGrid.CurrentRow as CellRow;
            Cell activeCell = m_rootGrid.CurrentCell;

            // A body with no width, a missing current cell or a current row that is not a CellRow
            // leaves everything unchanged.
            if( ( visibleRect.Width <= 0 ) || ( activeCell == null ) || ( rowCell == null ) )
                return;

            DetailGrid grid = activeCell.ParentGrid;
            Column column = activeCell.ParentColumn;
            Cell nextCell;

            if( column.Fixed )
            {
                // The current column is a fixed column
                column = grid.Columns.GetFixedColumnFromPaintIndex( 0 );
                // A missing column yields a null cell, so the loop below is skipped and nothing
                // becomes current.
                nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];

                // Skips cells that cannot be current or are not paintable, advancing through
                // GetNextPaintableColumn until one qualifies or the columns run out, in which case
                // nextCell becomes null.
                while( ( nextCell != null ) && ( ( !nextCell.CanBeCurrent ) || ( !nextCell.GetPaintableAssumingParentIsPaintable() ) ) )
                {
                    column = column.GetNextPaintableColumn();
                    nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];
                }

                if( nextCell != null )
                    m_rootGrid.SetCurrentCell( nextCell, true );

                return;
            }

            // The current column is a scrolling column

            // 1) Start from the paintindex of the current scrolling column
            int nPaintIndex = column.PaintIndex;

            // 2) Calc the pixel-based offset from the left side of the grid
            int nLeftOffset = m_paintManager.FirstScrollingColumnLeftPosition( grid ) - visibleRect.Right;

            // 3) Calc the horizontal scroll offset based on the pixel-based offset calculate 
            //    in step 2.
            int nHScrollOffset = m_paintManager.GetHorizontalScrollOffsetFromPixelOffset( grid, ref nLeftOffset, nPaintIndex );

            nPaintIndex += nHScrollOffset;

            // If the pixel offset converts to no whole column, the target still moves one paint
            // index left so the key has an effect, except at index 0; e.g. paint index 3 with
            // offset 0 becomes 2.
            if( ( nHScrollOffset == 0 ) && ( nPaintIndex > 0 ) )
                nPaintIndex--;

            column = grid.Columns.GetScrollingColumnFromPaintIndex( nPaintIndex );

            // Cells are indexed by the column's Index, not by its paint index, in this lookup and
            // in every one below.
            nextCell = rowCell.Cells[ column.Index ];

            // The search walks rightwards from the target, so it can end on the active cell
            // itself, which the next block handles.
            while( ( nextCell != null ) && ( ( !nextCell.CanBeCurrent ) || ( !nextCell.GetPaintableAssumingParentIsPaintable() ) ) )
            {
                column = column.GetNextPaintableColumn();
                nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];
            }

            // The target cell is the one that already has the focus, se we need
            // to move to the previous cell.
            if( nextCell == activeCell )
            {
                // Starts from the nearest paintable column left of the active one and keeps
                // walking left past cells that cannot be current or are not paintable.
                column = activeCell.ParentColumn.GetPreviousPaintableColumn();
                nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];

                while( ( nextCell != null ) && ( ( !nextCell.CanBeCurrent ) || ( !nextCell.GetPaintableAssumingParentIsPaintable() ) ) )
                {
                    column = column.GetPreviousPaintableColumn();
                    nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];
                }

                // We're already at the leftmost column, so move to the
                // last fixed column (if available).
                if( ( nextCell == null ) && ( m_rootGrid.Columns.PaintableFixedColumnCount > 0 ) )
                {
                    // The count comes from m_rootGrid.Columns while the column lookup uses
                    // grid.Columns; from that fixed column the walk goes leftward with the same
                    // acceptance test.
                    column = grid.Columns.GetFixedColumnFromPaintIndex( m_rootGrid.Columns.PaintableFixedColumnCount - 1 );
                    nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];

                    while( ( nextCell != null ) && ( ( !nextCell.CanBeCurrent ) || ( !nextCell.GetPaintableAssumingParentIsPaintable() ) ) )
                    {
                        column = column.GetPreviousPaintableColumn();
                        nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];
                    }
                }
            }

            // If every fallback produced null, the current cell stays where it was.
            if( nextCell != null )
                m_rootGrid.SetCurrentCell( nextCell, true );
        }

        /// <summary>
        /// Moves the current cell about one visible page to the right, mirroring
        /// MoveToPreviousCellSidePage. A fixed current column goes to the rightmost paintable fixed
        /// column, walking left to an acceptable cell, and continues into the scrolling columns
        /// from index 0 if that lands on the active cell. A scrolling column converts the body
        /// width into a column offset, walks left from the target, and if that gives the active
        /// cell it walks right from it.
        /// </summary>
        private void MoveToNextCellSidePage()
        {
            Rectangle visibleRect = m_paintManager.GridBodyRectangle;

            CellRow rowCell = m_rootGrid.CurrentRow as CellRow;
            Cell activeCell = m_rootGrid.CurrentCell;

            if( ( visibleRect.Width <= 0 ) || ( activeCell == null ) || ( rowCell == null ) )
                return;

            DetailGrid grid = activeCell.ParentGrid;
            Column column;
            Cell nextCell;

            if( activeCell.ParentColumn.Fixed )
            {
                // The current column is a fixed column
                column = grid.Columns.GetFixedColumnFromPaintIndex( m_rootGrid.Columns.PaintableFixedColumnCount - 1 );
                nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];

                while( ( nextCell != null ) && ( ( !nextCell.CanBeCurrent ) || ( !nextCell.GetPaintableAssumingParentIsPaintable() ) ) )
                {
                    column = column.GetPreviousPaintableColumn();
                    nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];
                }

                // We're already at the right-most fixed column, so move to leftmost 
                // scrolling column (if any).
                if( ( nextCell == activeCell ) && ( grid.Columns.PaintableFixedColumnCount > 0 ) )
                {
                    column = grid.Columns.GetScrollingColumnFromPaintIndex( 0 );
                    nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];

                    while( ( nextCell != null ) && ( ( !nextCell.CanBeCurrent ) || ( !nextCell.GetPaintableAssumingParentIsPaintable() ) ) )
                    {
                        column = column.GetNextPaintableColumn();
                        nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];
                    }
                }

                if( nextCell != null )
                    m_rootGrid.SetCurrentCell( nextCell, true );

                return;
            }

            // The current column is a scrolling column

            // 1) Start from the paintindex of the current scrolling column
            int nPaintIndex = activeCell.ParentColumn.PaintIndex;

            // 2) Calc the pixel-based offset from the left side of the grid
            int nLeftOffset = visibleRect.Right - m_paintManager.FirstScrollingColumnLeftPosition( grid );

            // 3) Calc the horizontal scroll offset based on the pixel-based offset calculate 
            //    in step 2.
            int nHScrollOffset = m_paintManager.GetHorizontalScrollOffsetFromPixelOffset( grid, ref nLeftOffset, nPaintIndex );

            nPaintIndex += nHScrollOffset;

            // With no whole-column offset the target still advances one paint index, but only
            // while another scrolling column exists; e.g. index 3 with five scrolling columns
            // becomes 4, while index 4 stays.
            if( ( nHScrollOffset == 0 ) && ( ( nPaintIndex + 1 ) < grid.Columns.PaintableScrollingColumnCount ) )
                nPaintIndex++;

            column = grid.Columns.GetScrollingColumnFromPaintIndex( nPaintIndex );

            nextCell = rowCell.Cells[ column.Index ];

            // This loop and the one below test GetPaintable, whereas the fixed-column branch and
            // the leftward page move test GetPaintableAssumingParentIsPaintable.
            while( ( nextCell != null ) && ( ( !nextCell.CanBeCurrent ) || ( !nextCell.GetPaintable() ) ) )
            {
                column = column.GetPreviousPaintableColumn();
                nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];
            }

            // The target cell is the one that already has the focus, se we need
            // to move to the next cell.
            if( nextCell == activeCell )
            {
                // Falls back to the nearest acceptable column right of the active one; if none
                // exists nextCell ends null and nothing changes.
                column = activeCell.ParentColumn.GetNextPaintableColumn();
                nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];

                while( ( nextCell != null ) && ( ( !nextCell.CanBeCurrent ) || ( !nextCell.GetPaintable() ) ) )
                {
                    column = column.GetNextPaintableColumn();
                    nextCell = ( column == null ) ? null : rowCell.Cells[ column.Index ];
                }
            }

            if( nextCell != null )
                m_rootGrid.SetCurrentCell( nextCell, true );
        }

        /// <summary>
        /// Timer tick for error blinking. It walks m_blinkingElement from the end toward the start,
        /// so removing entry i through RemoveBlinkingErrorElement does not shift entries still to
        /// be visited. Each Cell, RowSelector or CellRow has its ErrorBlinkingRemaining counter
        /// lowered by one. Elements of any other type are left untouched.
        /// </summary>
        private void ErrorBlinkingElement_Tick( object sender, EventArgs e )
        {
            for( int i = m_blinkingElement.Count - 1; i > 0; i-- )
            {
                object element = m_blinkingElement[ i ];
                Cell cell = element as Cell;

                if( cell != null )
                {
                    // Example: a remaining count of 3 becomes 2 and is stored with a repaint; a
                    // count of 1 becomes 0 and the element is removed instead of repainted.
                    int remainingTimes = cell.ErrorBlinkingRemaining - 1;

                    // An element whose GridControl is no longer this control is removed at once,
                    // whatever its remaining count.
                    if( ( remainingTimes == 0 ) || ( cell.GridControl != this ) )
                    {
                        this.RemoveBlinkingErrorElement( i );
                    }
                    else
                    {
                        cell.ErrorBlinkingRemaining = remainingTimes;
                        cell.Invalidate();
                        // Update paints the invalidated area right away, so each tick's state
                        // shows on that tick rather than when queued paint messages arrive.
                        this.Update();
                    }
                }
                else
                {
                    RowSelector selector = element as RowSelector;

                    if( selector != null )
                    {
                        int remainingTimes = selector.ErrorBlinkingRemaining - 1;

                        if( ( remainingTimes == 0 ) || ( selector.GridControl != this ) )
                        {
                            this.RemoveBlinkingErrorElement( i );
                        }
                        else
                        {
                            selector.ErrorBlinkingRemaining = remainingTimes;
                            selector.Invalidate();
                            this.Update();
                        }
                    }
                    else
                    {
                        CellRow cellRow = element as CellRow;

                        if( cellRow != null )
                        {
                            int remainingTimes = cellRow.ErrorBlinkingRemaining - 1;

                            if( ( remainingTimes == 0 ) || ( cellRow.GridControl != this ) )
                            {
                                this.RemoveBlinkingErrorElement( i );
                            }
                            else
                            {
                                cellRow.ErrorBlinkingRemaining = remainingTimes;
                                cellRow.Invalidate();
                                this.Update();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One-shot Application.Idle handler. It unsubscribes itself first so it runs once per
        /// subscription, then, if the editor manager has a focused editor, gives focus to that
        /// editor's control after pending messages have been processed.
        /// </summary>
        private void IdleResetFocusOnEditor( object sender, EventArgs e )
        {
            Application.Idle -= new EventHandler( this.IdleResetFocusOnEditor );

            if( m_rootGrid != null )
            {
                EditorContainer focusedEditor = m_rootGrid.CellEditorManagerCore.FocusedEditor;

                if( focusedEditor != null )
                    focusedEditor.Control.Focus();
            }
        }

        /// <summary>
        /// Each timer tick scrolls one step in m_autoScrollDirection, whose value is set outside
        /// this method.
        /// </summary>
        private void AutoScrollTimer_Tick( object source, System.EventArgs e )
        {
            this.Scroll( m_autoScrollDirection );
        }

        /// <summary>
        /// Reacts when a scrolling column's paintable state changes. If the affected column is
        /// current and has become unpaintable or fixed, a replacement is chosen in this order: the
        /// scrolling column now at its old paint index, then the scrolling column one to its left
        /// (clamped to the last one), then the rightmost fixed column, and otherwise null. If no
        /// column is current and the grid is not in batch initialization, the first paintable
        /// column becomes current.
        /// </summary>
        private void PaintManager_ScrollingColumnPaintableStateChanged( object sender, ColumnPaintableStateChangedEventArgs e )
        {
            Column column = e.Column;
            Column currentColumn = m_rootGrid.CurrentColumn;

            // The column that changed state was the current one.
            if( column == currentColumn )
            {
                // The property PaintableAssumingParentIsPaintable could have changed 
                // because the column disappeared or because it is now behind a fixed one.
                // PaintableAssumingParentIsPaintable is used because we are currently
                // handling the PaintableStateChanged of the parent.
                // Note: If the column is fixed, we cannot trust the PaintableAssumingParentIsPaintable
                // because the column could have become fixed after it changed its Visible state.
                if( ( column.GetPaintableAssumingParentIsPaintable() == false ) || ( column.Fixed == true ) )
                {
                    // The column was hidden. We need to make another current
                    // or make none and set the focus to the first paintable column.
                    int nPaintIndex = e.OldPaintIndex;
                    Column newCurrentColumn = null;
                    DetailGrid grid = e.Grid;

                    int nPaintableScrollingColumnCount = grid.Columns.PaintableScrollingColumnCount;

                    // Was a paintable scrolling column
                    if( nPaintIndex < nPaintableScrollingColumnCount )
                    {
                        newCurrentColumn = grid.Columns.GetScrollingColumnFromPaintIndex( nPaintIndex );
                    }

                    // Was not the leftmost paintable scrolling column
                    if( ( newCurrentColumn == null ) && ( nPaintIndex > 0 ) )
                    {
                        // Try to find the last paintable scrolling column
                        int nNewPaintIndex = System.Math.Min( nPaintableScrollingColumnCount - 1, e.OldPaintIndex - 1 );

                        if( nNewPaintIndex != -1 )
                        {
                            newCurrentColumn = grid.Columns.GetScrollingColumnFromPaintIndex( nNewPaintIndex );
                        }
                    }

                    int nPaintableFixedColumnCount = grid.Columns.PaintableFixedColumnCount;

                    // There aren't any paintable scrolling column. 
                    // Let's use the rightmost paintable fixed column.
                    if( ( newCurrentColumn == null ) && ( nPaintableFixedColumnCount > 0 ) )
                    {
                        newCurrentColumn = grid.Columns.GetFixedColumnFromPaintIndex( nPaintableFixedColumnCount - 1 );
                    }

                    // newCurrentColumn is still null here when neither a scrolling nor a fixed
                    // column is paintable.
                    m_rootGrid.SetCurrentColumn( newCurrentColumn, true );
                }
            }
            else if( ( currentColumn == null ) && ( !m_rootGrid.InBatchInitialization ) )
            {
                // If no cell is current, set the focus on the first
                // one available.
                this.ResetCurrentColumnToFirstPaintableColumn();
                // The current column is reset first because the current cell is then derived from
                // it.
                m_rootGrid.SetCurrentCellToCurrentColumn();
            }
        }

        /// <summary>
        /// Alt+Up is ignored and left unhandled. Otherwise it moves to the previous row, and any
        /// exception from the move is swallowed so the selection refresh and Handled still happen.
        /// RefreshSelectionAfterMove gets the row that was current before the move along with the
        /// pressed modifiers.
        /// </summary>
        private void HandleKey_Up( KeyEventArgs e )
        {
            if( e.Alt )
                return;

            var r_oldCurrentRow = m_rootGrid.CurrentRow;

            try
            {
                this.MoveToPreviousRowAndScroll();
            }
            catch
            {
            }

            m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.None, r_oldCurrentRow );
            e.Handled = true;
        }

        /// <summary>
        /// Same pattern as HandleKey_Up, moving to the next row.
        /// </summary>
        private void HandleKey_Down( KeyEventArgs e )
        {
            if( e.Alt )
                return;

            var r_oldCurrentRow = m_rootGrid.CurrentRow;

            try
            {
                this.MoveToNextRowAndScroll();
            }
            catch
            {
            }

            m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.None, r_oldCurrentRow );
            e.Handled = true;
        }

        /// <summary>
        /// Cell navigation is allowed by the row's own AllowCellNavigation, or, when the current
        /// row is not a CellRow (including no row), by the grid's AllowCellNavigation. Otherwise
        /// the view scrolls one step left. Unlike the row moves, the selection refresh receives the
        /// row that is current after the move.
        /// </summary>
        private void HandleKey_Left( KeyEventArgs e )
        {
            if( e.Alt )
                return;

            CellRow row = m_rootGrid.CurrentRow as CellRow;

            if( ( ( row == null ) && ( m_rootGrid.AllowCellNavigation ) )
                || ( ( row != null ) && ( row.AllowCellNavigation ) ) )
            {
                try
                {
                    this.MoveToPreviousCellAndScroll();
                }
                catch
                {
                }
            }
            else
            {
                this.Scroll( ScrollDirection.Left );
            }

            m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.None, m_rootGrid.CurrentRow );
            e.Handled = true;
        }

        /// <summary>
        /// Rightward mirror of HandleKey_Left, scrolling one step right when cell navigation is not
        /// allowed.
        /// </summary>
        private void HandleKey_Right( KeyEventArgs e )
        {
            if( e.Alt )
                return;

            CellRow row = m_rootGrid.CurrentRow as CellRow;

            if( ( ( row == null ) && ( m_rootGrid.AllowCellNavigation ) )
                || ( ( row != null ) && ( row.AllowCellNavigation ) ) )
            {
                try
                {
                    this.MoveToNextCellAndScroll();
                }
                catch
                {
                }
            }
            else
            {
                this.Scroll( ScrollDirection.Right );
            }

            m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.None, m_rootGrid.CurrentRow );
            e.Handled = true;
        }

        /// <summary>
        /// Ctrl+PageUp jumps to the first row and passes Keys.Control as the second argument of the
        /// selection refresh; plain PageUp moves one page up and passes Keys.None.
        /// </summary>
        private void HandleKey_PageUp( KeyEventArgs e )
        {
            if( e.Alt )
                return;

            var r_oldCurrentRow = m_rootGrid.CurrentRow;

            if( e.Control )
            {
                try
                {
                    this.MoveToFirstRowAndScroll();
                }
                catch
                {
                }

                m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.Control, r_oldCurrentRow );
            }
            else
            {
                try
                {
                    this.MoveToPreviousPageAndScroll();
                }
                catch
                {
                }

                m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.None, r_oldCurrentRow );
            }

            e.Handled = true;
        }

        /// <summary>
        /// Mirror of HandleKey_PageUp: Ctrl goes to the last row, otherwise one page down.
        /// </summary>
        private void HandleKey_PageDown( KeyEventArgs e )
        {
            if( e.Alt )
                return;

            var r_oldCurrentRow = m_rootGrid.CurrentRow;

            if( e.Control )
            {
                try
                {
                    this.MoveToLastRowAndScroll();
                }
                catch
                {
                }

                m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.Control, r_oldCurrentRow );
            }
            else
            {
                try
                {
                    this.MoveToNextPageAndScroll();
                }
                catch
                {
                }

                m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.None, r_oldCurrentRow );
            }

            e.Handled = true;
        }

        /// <summary>
        /// Ctrl+Home moves to the first row and then to its first column's cell; the row move must
        /// come first so the column move applies to the new row. Plain Home only acts when a row is
        /// current; otherwise Handled stays false and OnKeyDown passes the key on to the current
        /// cell and row.
        /// </summary>
        private void HandleKey_Home( KeyEventArgs e )
        {
            if( e.Alt )
                return;

            var r_oldCurrentRow = m_rootGrid.CurrentRow;

            if( e.Control )
            {
                try
                {
                    this.MoveToFirstRowAndScroll();
                    this.MoveToFirstColumnCellAndScroll();
                }
                catch
                {
                }

                m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.Control, r_oldCurrentRow );

                e.Handled = true;
            }
            else
            {
                if( m_rootGrid.CurrentRow != null )
                {
                    try
                    {
                        this.MoveToFirstColumnCellAndScroll();
                    }
                    catch
                    {
                    }

                    m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.None, r_oldCurrentRow );

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Mirror of HandleKey_Home: Ctrl+End goes to the last row and its last column cell, and
        /// plain End only moves to the last column cell of an existing current row.
        /// </summary>
        private void HandleKey_End( KeyEventArgs e )
        {
            if( e.Alt )
                return;

            var r_oldCurrentRow = m_rootGrid.CurrentRow;

            if( e.Control )
            {
                try
                {
                    this.MoveToLastRowAndScroll();
                    this.MoveToLastColumnCellAndScroll();
                }
                catch
                {
                }

                m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.Control, r_oldCurrentRow );

                e.Handled = true;
            }
            else
            {
                if( m_rootGrid.CurrentRow != null )
                {
                    try
                    {
                        this.MoveToLastColumnCellAndScroll();
                    }
                    catch
                    {
                    }

                    m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, Keys.None, r_oldCurrentRow );

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Ctrl+Tab and Alt+Tab are ignored. Tab moves forward and Shift+Tab backward, but only
        /// when a cell is current and its row allows cell navigation; otherwise the key stays
        /// unhandled and continues down the OnKeyDown chain.
        /// </summary>
        private void HandleKey_Tab( KeyEventArgs e )
        {
            if( e.Control || e.Alt )
                return;

            var r_oldCurrentRow = m_rootGrid.CurrentRow;

            // If a Cell is Current and its parent Row's AllowCellNavigation is true,
			// move to the next or previous Cell.
			// This allows the Cell to jump to the next or previous Row.
            if( ( m_rootGrid.CurrentCell != null )
                    && ( m_rootGrid.CurrentCell.ParentRow.AllowCellNavigation ) )
            {
                Cell activeCell = m_rootGrid.CurrentCell;

                try
                {
                    if( e.Shift )
                    {
                        this.MoveToPreviousCellAndScroll();
                    }
                    else
                    {
                        this.MoveToNextCellAndScroll();
                    }

                    // We can stay on the same cell if the Tab was not processed by any of the Edtior's inner child's.
                    // If this is the case and no more cell can be focused, execute the LastCellAndScroll, if Shift is pressed,
                    // or the FirstCellAndScroll if Shift is not pressed. This will result in losing the focus of the entire grid.
                    if( m_rootGrid.CurrentCell == activeCell )
                    {
                        if( e.Shift )
                        {
                            this.MoveToLastCellAndScroll();
                        }
                        else
                        {
                            this.MoveToFirstCellAndScroll();
                        }
                    }
                }
                catch
                {
                }

                    // The Shift bit alone is passed as the second argument: Keys.Shift for
                    // Shift+Tab and Keys.None for Tab.
                    m_rootGrid.RefreshSelectionAfterMove( e.Modifiers, ( e.Modifiers & Keys.Shift ), r_oldCurrentRow );
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Space toggles the current row's selection only if a row is current and it can be
        /// selected. In MultiSimple mode it toggles whatever the modifiers; in MultiExtended mode
        /// only exactly Ctrl+Space toggles. None and One leave the key unhandled, and any other
        /// SelectionMode value throws GridInternalException.
        /// </summary>
        private void HandleKey_Space( KeyEventArgs e )
        {
            if( ( m_rootGrid.CurrentRow != null ) && ( m_rootGrid.CurrentRow.CanBeSelected ) )
            {
                switch( m_rootGrid.SelectionMode )
                {
                    case SelectionMode.None:
                        {
                            return;
                        }
                    case SelectionMode.One:
                        {
                            return;
                        }
                    case SelectionMode.MultiExtended:
                        {
                            if( e.Modifiers == Keys.Control )
                            {
                                m_rootGrid.CurrentRow.IsSelected = !m_rootGrid.CurrentRow.IsSelected;
                                e.Handled = true;
                            }
                            return;
                        }
                    case SelectionMode.MultiSimple:
                        {
                            m_rootGrid.CurrentRow.IsSelected = !m_rootGrid.CurrentRow.IsSelected;
                            e.Handled = true;
                            return;
                        }
                    default:
                        {
                            throw new GridInternalException( "The value of the SelectionMode property is set to an unexpected value : " + m_rootGrid.SelectionMode.ToString() + "." );
                        }
                }
            }
        }

        /// <summary>
        /// The current cell is asked first, then the current row; the key counts as input if either
        /// claims it.
        /// </summary>
        private bool IsInputKeyForCurrentElement( Keys keyData )
        {
            if( ( m_rootGrid.CurrentCell != null ) && ( m_rootGrid.CurrentCell.IsInputKey( keyData ) ) )
                return true;

            if( ( m_rootGrid.CurrentRow != null ) && ( m_rootGrid.CurrentRow.IsInputKey( keyData ) ) )
                return true;

            return false;
        }

        /// <summary>
        /// Same cell-then-row check as IsInputKeyForCurrentElement, for characters.
        /// </summary>
        private bool IsInputCharForCurrentElement( char charCode )
        {
            if( ( m_rootGrid.CurrentCell != null ) && ( m_rootGrid.CurrentCell.IsInputChar( charCode ) ) )
                return true;

            if( ( m_rootGrid.CurrentRow != null ) && ( m_rootGrid.CurrentRow.IsInputChar( charCode ) ) )
                return true;

            return false;
        }

        /// <summary>
        /// Windows Forms calls IsInputKey to decide whether keys such as arrows and Tab reach this
        /// control's key events instead of being used for dialog navigation. A true result here
        /// therefore routes the key to OnKeyDown.
        /// </summary>
        protected override bool IsInputKey( Keys keyData )
        {
            // *** PERFORMANCE ***
            // Processing all key is consuming a lot of CPU.
            // Process only key related to navigation.

            // Keys combined with ALT are not handled as navigation keys
            if( ( (int)keyData & (int)Keys.Alt ) == 0 )
            {
                // Masking with KeyCode drops Ctrl and Shift, so combinations such as Shift+Down or
                // Ctrl+Home also qualify.
                switch( keyData & Keys.KeyCode )
                {
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.PageDown:
                    case Keys.PageUp:
                    case Keys.Home:
                    case Keys.End:
                    {
                        return true;
                    }
                }

                // Exact comparison: Ctrl+Space qualifies, but Ctrl+Shift+Space does not pass this
                // test.
                if( keyData == ( Keys.Control | Keys.Space ) )
                {
                    return true;
                }
            }
            
            if( this.IsInputKeyForCurrentElement( keyData ) )
            {
                return true;
            }
            
            // Tab and Shift+Tab count as input only while the current CellRow is being edited; in
            // every other case this returns false without consulting the base class.
            if( keyData == Keys.Tab || keyData == ( Keys.Shift | Keys.Tab ) )
            {
                CellRow row = m_rootGrid.CurrentRow as CellRow;

                return ( ( row != null ) && ( row.IsBeingEdited ) );
            }

            return base.IsInputKey( keyData );
        }

        /// <summary>
        /// The current cell or row can claim a character before the base decision is used.
        /// </summary>
        protected override bool IsInputChar( char charCode )
        {
            if( this.IsInputCharForCurrentElement( charCode ) )
                return true;

            return base.IsInputChar( charCode );
        }

        /// <summary>
        /// The base call raises the KeyDown event first, so user handlers can mark the key handled
        /// before the built-in behaviour runs. After that come the built-in handlers, then the
        /// current cell's OnKeyDown, then the current row's, each only while Handled is false. A
        /// GridValidationException from any step is swallowed so it does not leave the key event. A
        /// disposing or disposed control only runs the base call.
        /// </summary>
        protected override void OnKeyDown( KeyEventArgs e )
        {
            if( this.IsDisposed || this.Disposing )
            {
                base.OnKeyDown( e );
                return;
            }

            try
            {
                base.OnKeyDown( e );

                if( !e.Handled )
                {
                    // If the current element takes the input, do not execute any
                    // built-in commands since the shortcut Key and Code may already
                    // have been used to edit data.
                    // Ex.: If the mask is 'yyyy-mm-dd', if we catch the 'd'
                    // key here, we will move the focus to the next cell. Otherwise,
                    // the key down is sent to the editor and process probably.
                    if( !this.IsInputKeyForCurrentElement( e.KeyData ) )
                    {
                        // Now, let's verify the specific needs to the control itself.
                        switch( e.KeyCode )
                        {
                            case Keys.Up:
                                {
                                    this.HandleKey_Up( e );
                                    break;
                                }
                            case Keys.Down:
                                {
                                    this.HandleKey_Down( e );
                                    break;
                                }

                            case Keys.Left:
                                {
                                    this.HandleKey_Left( e );
                                    break;
                                }
                            case Keys.Right:
                                {
                                    this.HandleKey_Right( e );
                                    break;
                                }
                            case Keys.PageDown:
                                {
                                    this.HandleKey_PageDown( e );
                                    break;
                                }
                            case Keys.PageUp:
                                {
                                    this.HandleKey_PageUp( e );
                                    break;
                                }
                            case Keys.Home:
                                {
                                    this.HandleKey_Home( e );
                                    break;
                                }
                            case Keys.End:
                                {
                                    this.HandleKey_End( e );
                                    break;
                                }

                            case Keys.Tab:
                                {
                                    this.HandleKey_Tab( e );
                                    break;
                                }

                            case Keys.Space:
                                {
                                    this.HandleKey_Space( e );
                                    break;
                                }
                        }
                    }
                }

                // If the key was not handled...
                if( !e.Handled )
                {
                    // Let the current cell do its work if it wants to
                    if( m_rootGrid.CurrentCell != null )
                    {
                        // The current cell and current row are read again at this point, after any
                        // navigation above may have changed them.
                        m_rootGrid.CurrentCell.OnKeyDown( e );
                    }
                }

                // If the key was not handled...
                if( !e.Handled )
                {
                    // Let the row do its work if it wants to
                    if( m_rootGrid.CurrentRow != null )
                    {
                        m_rootGrid.CurrentRow.OnKeyDown( e );
                    }
                }
            }
            catch( GridValidationException )
            {
            }
        }

        /// <summary>
        /// Same chain as OnKeyDown without built-in commands: base, then current cell, then current
        /// row, stopping once the key press is handled.
        /// </summary>
        protected override void OnKeyPress( KeyPressEventArgs e )
        {
            if( this.IsDisposed || this.Disposing )
            {
                base.OnKeyPress( e );
                return;
            }

            try
            {
                base.OnKeyPress( e );

                // If the key was not handled...
                if( !e.Handled )
                {
                    // Let the current cell do its work if it wants to
                    if( m_rootGrid.CurrentCell != null )
                    {
                        m_rootGrid.CurrentCell.OnKeyPress( e );
                    }
                }

                // If the key was not handled...
                if( !e.Handled )
                {
                    // Let the row do its work if it wants to
                    if( m_rootGrid.CurrentRow != null )
                    {
                        m_rootGrid.CurrentRow.OnKeyPress( e );
                    }
                }
            }
            catch( GridValidationException )
            {
            }
        }

        /// <summary>
        /// Same base, cell, then row chain for key releases, with GridValidationException
        /// swallowed.
        /// </summary>
        protected override void OnKeyUp( KeyEventArgs e )
        {
            if( this.IsDisposed || this.Disposing )
            {
                base.OnKeyUp( e );
                return;
            }

            try
            {
                base.OnKeyUp( e );

                // If the key was not handled...
                if( !e.Handled )
                {
                    // Let the current cell do its work if it wants to
                    if( m_rootGrid.CurrentCell != null )
                    {
                        m_rootGrid.CurrentCell.OnKeyUp( e );
                    }
                }

                // If the key was not handled...
                if( !e.Handled )
                {
                    // Let the row do its work if it wants to
                    if( m_rootGrid.CurrentRow != null )
                    {
                        m_rootGrid.CurrentRow.OnKeyUp( e );
                    }
                }
            }
            catch( GridValidationException )
            {
            }
        }


        /// <summary>
        /// ProcessCmdKey runs while the message is preprocessed, before key events are raised. If
        /// the focused editor's CellEditorManager claims the key as input, this defers entirely to
        /// the base. Otherwise it handles unmodified Enter (ending a row edit) and Escape (ending a
        /// cell edit or cancelling a row edit), then replays grid input keys through OnKeyDown
        /// while a cell is being edited. Returning true marks the key as processed, so it goes no
        /// further.
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute( System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode )]
        [System.Security.Permissions.SecurityPermissionAttribute( System.Security.Permissions.SecurityAction.InheritanceDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode )]
        protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
        {
            if( this.IsDisposed || this.Disposing )
                return base.ProcessCmdKey( ref msg, keyData );

            CellEditorManagerCore focusedCellEditorManager = ( m_rootGrid == null ) ? null : m_rootGrid.CellEditorManagerCore;

            if( focusedCellEditorManager != null )
            {
                // First, see if the CellEditorManager of the editing control have some
                // interest at processing this key
                EditorContainer editingContainer = focusedCellEditorManager.FocusedEditor;

                // Deferring here lets the editor control receive keys it uses, such as arrows
                // inside a text box, without the grid moving.
                if( ( editingContainer != null ) && ( editingContainer.CellEditorManager.IsInputKey( editingContainer.Control, editingContainer.Cell, keyData ) ) )
                {
                    return base.ProcessCmdKey( ref msg, keyData );
                }
            }

            bool handled = false;

            try
            {
                switch( keyData & Keys.KeyCode )
                {
                    case Keys.Return :
                    {
                        if( ( keyData & Keys.Modifiers ) == Keys.None )
                        {
                            // The row current before EndEdit is kept so the selection can be
                            // refreshed in finally if ending the edit changed the current row,
                            // even when EndEdit throws.
                            Row r_cancelMoveToRow = m_rootGrid.CurrentRow;

                            try
                            {
                                InsertionRow row = m_rootGrid.CurrentRow as InsertionRow;

                                if( row != null )
                                {
                                    // Enter on an insertion row that is not being edited leaves
                                    // handled false, so the key falls through to the base
                                    // ProcessCmdKey.
                                    if( row.IsBeingEdited )
                                    {
                                        handled = true;
                                        // EndEdit adds the insertion row's values as a new data row.
                                        row.EndEdit();
                                    }
                                }
                                else
                                {
                                    CellRow cellRow = m_rootGrid.CurrentRow as CellRow;

                                    if( ( cellRow != null ) && ( cellRow.IsBeingEdited ) )
                                    {
                                        handled = true;
                                        cellRow.EndEdit();
                                    }
                                }
                            }
                            finally
                            {
                                if( r_cancelMoveToRow != m_rootGrid.CurrentRow )
                                {
                                    m_rootGrid.RefreshSelectionAfterMove( Keys.None, Keys.None, r_cancelMoveToRow );
                                }
                            }
                        }
                        break;
                    }

                    case Keys.Escape :
                    {
                        if( ( keyData & Keys.Modifiers ) == Keys.None )
                        {
                            // A cell being edited takes priority: its edit is ended through the
                            // editor manager with false, and the row's CancelEdit is only reached
                            // when no cell is editing.
                            if( m_rootGrid.EditingCell != null )
                            {
                                // handled is set even when there is no editor manager, so Escape
                                // is still consumed.
                                handled = true;

                                if( focusedCellEditorManager != null )
                                {
                                    focusedCellEditorManager.EndEdit( false );
                                }
                            }
                            else
                            {
                                CellRow cellRow = m_rootGrid.CurrentRow as CellRow;

                                if( ( cellRow != null ) && ( cellRow.IsBeingEdited ) )
                                {
                                    handled = true;
                                    cellRow.CancelEdit();
                                }
                            }
                        }
                        break;
                    }
                }

                // If we're editing, we need to determine if one of the keys
                // processed by OnKeyDown can perform some command or navigation
                // in the grid instead of the native form behavior.
                if( ( m_rootGrid.EditingCell != null ) && ( this.IsInputKey( keyData ) ) )
                {
                    // The synthetic event's Handled result is not checked; the key is treated as
                    // processed once OnKeyDown has run.
                    KeyEventArgs e = new KeyEventArgs( keyData );
                    this.OnKeyDown( e );

                    handled = true;
                }
            }
            catch( GridValidationException )
            {
            }

            // Example: if EndEdit on Enter throws GridValidationException after handled was set to
            // true, the exception is swallowed and the method still returns true, so the key is
            // consumed.
            if( handled )
                return true;
            else
                return base.ProcessCmdKey( ref msg, keyData );
        }


        /// <summary>
        /// Requires a non-empty ValueMember and throws InvalidOperationException otherwise. Both
        /// null and DBNull.Value map to a SelectedValue of null; any other value is assigned as is.
        /// </summary>
        void 
            ICellEditor.SetControlValue( object value, IFormatProvider customFormatProvider )
        {
            if( this.ValueMember.Length == 0 )
            {
                throw new System.InvalidOperationException
                    ( "An attempt was made to use the grid as a cell editor without a valid value in its ValueMember property." );
            }

            if( ( value == null ) || ( value == DBNull.Value ) )
            {
                this.SelectedValue = null;
                return;
            }

            this.SelectedValue = value;
        }

        /// <summary>
        /// Has the same ValueMember precondition as SetControlValue and returns SelectedValue
        /// unchanged.
        /// </summary>
        object
            ICellEditor.GetControlValue()
        {
            if( this.ValueMember.Length > 0 )
                return this.SelectedValue;
            else
                throw new System.InvalidOperationException
                    ( "An attempt was made to use the grid as a cell editor without a valid value in its ValueMember property." ); 
        }

        /// <summary>
        /// Activation needs no setup, so the cell argument is ignored.
        /// </summary>
        void
            ICellEditor.ActivateControl( Cell cell )
        {
        }

        /// <summary>
        /// The editor control handed to the cell editor infrastructure is the grid itself.
        /// </summary>
        System.Windows.Forms.Control
            ICellEditor.Control
        {
            get
            {
                return this;
            }
        }

        bool
            ICellEditor.InPlace
        {
            get
            {
                return false;
            }
        }

        bool
            ICellEditor.HandleActivationClick
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Array.IndexOf compares whole key values, so a key matches only if its modifiers also
        /// equal one of the ActivationKeys entries exactly.
        /// </summary>
        bool
            ICellEditor.IsActivationKey( Keys keyData )
        {
            return ( Array.IndexOf( ActivationKeys, keyData ) != -1 );
        }
        

        /// <summary>
        /// No character ever activates the grid as an editor.
        /// </summary>
        bool
            ICellEditor.IsActivationChar( char charCode )
        {
            return false;
        }

        /// <summary>
        /// Delegates to the IsInputKey override, so the editor interface reports the same input
        /// keys as the control's own key routing.
        /// </summary>
        bool
            ICellEditor.IsInputKey( Keys keyData )
        {
            return this.IsInputKey( keyData );
        }

        bool
            ICellEditor.IsInputChar( char charCode )
        {
            return this.IsInputChar( charCode );
        } 

        /// <summary>
        /// Both fitted-size queries return -1 whatever AutoHeightMode is passed; nothing is
        /// measured from the grid's content.
        /// </summary>
        int
            ICellEditor.GetFittedWidth()
        {
            return -1;
        }

        int
            ICellEditor.GetFittedHeight( AutoHeightMode mode )
        {
            return -1;
        }
    }
}
