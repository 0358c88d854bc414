/*
 * Lays out and paints a table of rows and cells. Measure places every cell row by row: it splits
 * the free width among percentage-width cells, stretches each row to its tallest cell, and then
 * calls UpdateVerticalMergedCellsHeight. That method extends each cell that restarts a vertical
 * merge over the rows continuing it, zeroes the continuation cells and moves later rows. Draw
 * relies on that result and skips zero-height cells. It clips to the table, paints all cell
 * backgrounds and content, then all cell borders, then the table frame. DropLayout clears the row
 * layout so Measure can run again.
 */
using System;
using System.Linq;

using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Table
{
    public class Table : Block
    {
        private Spacings _cellSpacings;
        private Borders _cellBorders;
        private Paddings _cellPaddings;
        private Color _cellColor;
        /// <summary>
        /// The layout code reads Buffer[0], Cells[0] and Max over each row's cells, so every row
        /// needs at least one cell; Max throws on an empty sequence.
        /// </summary>
        private RowCollection _rows;

        public Table()
        {
            _cellSpacings = new Spacings();
            _cellBorders = new Borders();
            _cellPaddings = new Paddings();
            _cellColor = Color.Transparent;
            _rows = new RowCollection();
        }

        public Spacings CellSpacings
        {
            get
            {
                return ( _cellSpacings );
            }
        }

        public float IndentFromLeft
        {
            get;
            set;
        }

        internal Borders CellBorders
        {
            get
            {
                return ( _cellBorders );
            }
        }

        public Paddings CellPaddings
        {
            get
            {
                return ( _cellPaddings );
            }
        }

        internal Color CellColor
        {
            get
            {
                return ( _cellColor );
            }
            set
            {
                _cellColor = value;
            }
        }

        public RowCollection Rows
        {
            get
            {
                return ( _rows );
            }
        }

        /// <summary>
        /// Sets the row's Table back-reference before appending it.
        /// </summary>
        public Row AddRow()
        {
            Row row = new Row();
            row.Table = this;
            _rows.Add( row );
            return ( row );
        }

        public override void Draw( Graphics graphics )
        {
            // The state captured here is assigned back after RestoreClip, at the very end of Draw.
            GraphicsState graphicsState = graphics.State;

            PointF point = this.ClientToView( 0, 0 );
            float x = point.X;
            float y = point.Y;

            // Clip the table.
            graphics.SaveClip( x, y, _width, _height );

            // Draw the background.
            Block.DrawBackground( graphics, x, y, _width, _height, _backColor );

            // Draw the cells' background and content.
            for( int i = 0, size1 = _rows.Size; i < size1; ++i )
            {
                CellCollection cells = _rows[ i ].Cells;

                for( int j = 0, size2 = cells.Size; j < size2; ++j )
                {
                    Cell cell = cells[ j ];
                    // A height of 0 marks the continuation cells of a vertical merge, so only the
                    // restart cell paints the merged area.
                    if( cell.Height != 0 )
                    {
                        cell.DrawBackground( graphics );
                        cell.DrawContent( graphics );
                    }
                }
            }

            // Cell borders are drawn apart, separately from the cell background. This ensures the background color
            // does not cover the top or left border of the next cell.
            for( int i = 0, size1 = _rows.Size; i < size1; ++i )
            {
                CellCollection cells = _rows[ i ].Cells;

                for( int j = 0, size2 = cells.Size; j < size2; ++j )
                {
                    Cell cell = cells[ j ];
                    if( cell.Height != 0 )
                    {
                        cell.DrawBorders( graphics );
                    }
                }
            }

            // Draw the borders.
            Block.DrawBorders( graphics, x, y, _width, _height, _borders );

            graphics.RestoreClip();
            graphics.State = graphicsState;
        }

        public override void Measure( Graphics graphics )
        {
            float x = 0;
            // For example, a top border of 2 and a top padding of 5 start y at 6.
            float y = _borders.Top.Width / 2 + _paddings.Top;

            // This is the usable inner width. For example, width 500, left and right borders of 2,
            // and paddings of 5 give 500 - 1 - 1 - 5 - 5 = 488.
            float rightX = _width - _borders.Left.Width / 2 - _borders.Right.Width / 2 - _paddings.Left - _paddings.Right;
            float cellHeight = 0;

            for( int i = 0; i < _rows.Size; i++ )
            {
                Row row = _rows[ i ];
                CellCollection cells = row.Cells;

                // A double left border reserves its full width plus 2 instead of half its width.
                x = _borders.Left.IsDouble ? _borders.Left.Width + 2 + _paddings.Left : _borders.Left.Width / 2 + _paddings.Left;

                y += row.TopSpacing;
                float indentedWidth = 0;
                float widthSum = 0;
                float percentageSum = 0;

                // The height of the row.
                float rowHeight = GetRowHeight(row);

                // First, for all cells in the row, determine the width.
                for( int j = 0, size1 = cells.Size; j < size1; ++j )
                {
                    Cell cell = cells[ j ];
                    widthSum += cell.Spacings.Left + cell.Spacings.Right;
                    if( cell.WidthIsFixed )
                    {
                        widthSum += cell.Width;
                    }
                    else
                    {
                        percentageSum += cell.WidthPercentage;
                    }
                }

                // This is the width left after fixed widths and all horizontal spacings. It is
                // clamped to 0 when fixed cells overflow.
                indentedWidth = rightX - widthSum;
                if( indentedWidth < 0 )
                {
                    indentedWidth = 0;
                }

                // Falls back to 100 to avoid dividing by zero.
                if( percentageSum <= 0 )
                {
                    percentageSum = 100;
                }

                // Then, use a second loop to set the Width of each cell and measure it,
                // that way we can determine the ideal Height for the entire Row.
                for( int j = 0, size1 = cells.Size; j < size1; ++j )
                {
                    Cell cell = cells[ j ];
                    x += cell.Spacings.Left;
                    cell.Left = x;
                    cell.Top = y + cell.Spacings.Top;

                    // Percentages are scaled by their sum. With 400 left and cells at 30 and 20,
                    // the widths are 400 / 50 × 30 = 240 and 160.
                    if( !cell.WidthIsFixed )
                    {
                        // The cell width will also be affect by the indentation.
                        cell.Width = ( indentedWidth / percentageSum ) * cell.WidthPercentage;
                    }

                    cell.Measure( graphics );

                    cellHeight = ( cell.Height + cell.Spacings.Top + cell.Spacings.Bottom );
                    // A cell that restarts a vertical merge does not grow the row, since its
                    // height is settled across the merged rows afterwards. A taller cell sets
                    // row.Height, and rowHeight is recomputed with the border allowance added
                    // again.
                    if( !row.HeightIsFixed && rowHeight < cellHeight && cell.VMerge != "restart" )
                    {
                        row.Height = cellHeight;
                        rowHeight = GetRowHeight(row);
                    }

                    x += cell.Width + cell.Spacings.Right;
                }

                for( int j = 0, size1 = cells.Size; j < size1; ++j )
                {
                    Cell cell = cells[ j ];
                    // Every cell in the row gets rowHeight minus its own vertical spacing before
                    // Align places its content.
                    cell.Height = rowHeight - cell.Spacings.Top - cell.Spacings.Bottom;
                    cell.Align();
                }

                // y advances by the tallest cell among the non-null buffer slots plus the bottom
                // spacing.
                y += cells.Buffer.Where( c => c != null ).Max( c => c.Height) + row.BottomSpacing;
            }

            // The bottom border, half the top border and the bottom padding are added. The total
            // becomes the height unless the height is fixed.
            y += _borders.Bottom.Width + _borders.Top.Width / 2 + _paddings.Bottom;

            if( !_heightIsFixed )
            {
                _height = y;
            }

            // We now have the height of all cells. Update the height of the cells with 
            // VMerge=restart
            UpdateVerticalMergedCellsHeight();
        }

        public override void DropLayout()
        {
            for( int i = 0, size1 = _rows.Size; i < size1; ++i )
            {
                _rows[ i ].DropLayout();
            }

            base.DropLayout(); // to reinitialize the _top of the table
        }

        /// <summary>
        /// Adds a border allowance to the row height: the largest half top border plus the largest
        /// half bottom border among the cells. For example, row.Height 20, top borders 2 and 4, and
        /// bottom border 2 give 20 + 2 + 1 = 23.
        /// </summary>
        public static float GetRowHeight( Row row, bool calculateContent = false )
        {
            var headerableCells = row.Cells.Buffer.Where( c => c != null );
            float borders = headerableCells.Max( c => c.Borders.Top.Width / 2 ) + headerableCells.Max( c => c.Borders.Bottom.Width / 2 );

            if( !calculateContent )
            {
                return row.Height + borders;
            }
            else
            {
                // we don't want to perform calculation for height fixed cells.
                if( row.HeightIsFixed )
                {
                    return row.Height + borders;
                }

                // we also don't calculate height fixed cells as they have no effect on the final height calculation
                var cells = headerableCells.Where( c => !c.HeightIsFixed );

                // Measure all cells of this row.
                float cellHeight = 0;

                // determine the height of the entire row, so that all content fits.
                foreach( Cell cell in cells )
                {
                    // This is a list of blocks.
                    var blocks = cell.Content?.Buffer?.Where( buffer => buffer != null );
                    // A cell with no content contributes no height.
                    cellHeight = Math.Max( cellHeight, blocks?.Select( block => block.Height ).DefaultIfEmpty( 0f ).Max() ?? 0f );
                }

                // The tallest content block of the non-fixed cells can raise the result. For
                // example, an allowance of 3 with a 40-high block gives max(23, 43) = 43.
                return Math.Max( row.Height + borders, cellHeight + borders );
            }
        }

        private void UpdateVerticalMergedCellsHeight()
        {
            bool updateHeight = false;
            for( int i = 0, rowCount = _rows.Size; i < rowCount; i++ )
            {
                Row currentRow = _rows[ i ];
                // This is the grid column where the current cell starts. Each earlier cell
                // advances it by its GridSpan, with a minimum of 1.
                int cellGridSpanOffset = 0;

                for( int j = 0; j < currentRow.Cells.Size; ++j )
                {
                    Cell cell = currentRow.Cells[ j ];
                    if( cell.VMerge == "restart" )
                    {
                        updateHeight = true;

                        int endIndex = i;
                        float substractHeight = GetRowHeight(currentRow);
                        // substractHeight collects the measured heights of the merged rows,
                        // starting with this one. addHeight is this row's content height, kept
                        // only while it exceeds that total.
                        float addHeight = GetRowHeight(currentRow, calculateContent: true);

                        if( addHeight < substractHeight )
                            addHeight = 0;

                        // We found a cell that starts a merge.
                        for( int k = i + 1; k < rowCount; ++k )
                        {
                            // This maps the grid column to a cell index in row k by subtracting
                            // earlier spans. For column 3 with cells spanning 2, 1 and 1, the
                            // first cell lowers it to 2, the loop then stops, and index 2 is used.
                            int cellActualColumn = cellGridSpanOffset;
                            int offsetFromGridSpan = 0;

                            // Hack to take the gridSpan into account when computing the offset
                            for( int c = 0; (c < Math.Min(cellGridSpanOffset, _rows[ k ].Cells.Size)); ++c )
                            {
                                if (c + offsetFromGridSpan >= cellGridSpanOffset)
                                    break;

                                int previousCellGridSpan = _rows[k].Cells[c].GridSpan;

                                int curOffset = ( previousCellGridSpan > 0 ) ? ( previousCellGridSpan - 1 ) : 0;
                                offsetFromGridSpan += curOffset;
                                    
                                cellActualColumn = Math.Max(0, cellActualColumn - curOffset);
                            }

                            Cell cellToWorkWith = cellActualColumn < _rows[k].Cells.Size ? 
                                                   _rows[k].Cells[cellActualColumn] : 
                                                   null;

                            // The merge stops at a missing cell or at a VMerge other than "" or
                            // "continue". A null VMerge also stops it.
                            if( cellToWorkWith == null || ( cellToWorkWith.VMerge != "" && cellToWorkWith.VMerge != "continue" ) )
                                break;

                            float heightToSubstract = GetRowHeight(_rows[k]);
                            float heightToAdd = GetRowHeight(_rows[k], calculateContent: true);

                            // Bigger row is the one to use.
                            heightToSubstract = Math.Max(heightToSubstract, heightToAdd);
                            // Each continued row contributes the larger of its measured height and
                            // its content height.
                            substractHeight += heightToSubstract;

                            if( addHeight > 0 && substractHeight >= addHeight)
                                addHeight = 0;

                            // Zeroing the height makes Draw skip this continuation cell.
                            cellToWorkWith.Height = 0;
                            endIndex = k;
                        }

                        // When the content still needs more than the merged rows supply, that
                        // content height is used.
                        if( addHeight > 0)
                            substractHeight = addHeight;

                        for( int l = 0; l < _rows[endIndex].Cells.Size; ++l )
                        {
                            Cell cellToModify = _rows[endIndex].Cells[l];

                            // Update the height of all non-merged cell in the last row of the merge.
                            if( l != cellGridSpanOffset && cellToModify.VMerge == null )
                            {
                                // Stretches the cells with a null VMerge in the last merged row so
                                // that their bottom meets the merged cell's bottom.
                                cellToModify.Height = cell.Top + substractHeight - cellToModify.Top;
                            }
                        }

                        // The restart cell never shrinks below its own measured height.
                        cell.Height = Math.Max( cell.Height, substractHeight );

                        // The Top of the cell following this merged cell must be recalculated
                        if( ( endIndex + 1 ) < _rows.Size )
                        {
                            // offset is the gap between the merged bottom and the next row's first
                            // Top, applied to all later cells. For example, 300 against 280 moves
                            // them down 20; a negative offset moves them up.
                            float offset = cell.Top + substractHeight - _rows[endIndex+1].Cells[0].Top;

                            for( int nextRowIndex = endIndex + 1; nextRowIndex < rowCount; ++nextRowIndex )
                            {
                                for( int x = 0; x < _rows[nextRowIndex].Cells.Size; ++x )
                                {
                                    _rows[nextRowIndex].Cells[x].Top += offset;
                                }
                            }
                        }

                        // Align
                        cell.Align();
                    }

                    cellGridSpanOffset += Math.Max(cell.GridSpan, 1);
                }
            }

            if (updateHeight)
            {
                // Recalculate the height of the table.
                float newHeight = 0;
                for (int k = 0; k < _rows.Size; ++k)
                {
                    // Sums the first cell of each row. A continuation cell in column 0 has height
                    // 0 while its restart cell holds the merged height, so a merged span is not
                    // counted twice.
                    newHeight += _rows[k].Cells.Buffer[0].Height;
                }

                this.Height = newHeight;
            }
        }
    }
}
