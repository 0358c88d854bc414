/*
 * Writes a parsed table's dimensions into a table's XML: the table width, the column grid, row
 * heights and then each cell's width. The actual XML edits are done by HtmlTableXmlApplier, and
 * this code decides which values go where. Cell widths are assigned by walking each row's cells
 * and advancing a logical grid column by each cell's gridSpan, which is read back from the cell's
 * own tcPr.
 */
using System.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Extension methods for table operations using the dimension handler system
    /// </summary>
    internal static class HtmlTableDimensionExtensions
    {
        /// <summary>
        /// Applies computed dimensions to an edited table
        /// </summary>
        internal static void ApplyComputedDimensions(this Table table, ParsedTableStructure structure, HtmlTableUnitConverter converter)
        {
            // Apply Table width
            HtmlTableXmlApplier.ApplyTableWidth(table, structure, converter);

            // Apply table grid
            if (structure.ColumnWidthsTwips.Count > 0)
            {
                // Skipped when there are no column widths, so an existing tblGrid is left alone
                // rather than replaced by an empty one.
                HtmlTableXmlApplier.ApplyTableGrid(table, structure);
            }

            // Apply row heights
            for (int i = 0; i < table.Rows.Count && i < structure.RowHeightsTwips.Count; i++)
            {
                int heightTwips = structure.RowHeightsTwips[i];
                // Read with the same index as RowHeightsTwips, so the two lists must be the same
                // length; AnalyzeRowHeights adds to both together.
                bool isExact = structure.IsRowHeightExact[i];

                // A zero height marks an auto row, so no trHeight is written for it.
                if (heightTwips > 0)
                {
                    HtmlTableXmlApplier.ApplyRowHeight(table.Rows[i], heightTwips, isExact);
                }
            }

            ApplyCellWidthsToTable(table, structure, converter);
        }

        /// <summary>
        /// Applies cell widths to all cells in a table
        /// </summary>
        private static void ApplyCellWidthsToTable(Table table, ParsedTableStructure structure, HtmlTableUnitConverter converter)
        {
            foreach (var row in table.Rows)
            {
                // Grid column position, which can differ from the cell index. For example, a first
                // cell spanning 2 makes the second cell start at column 2.
                int currentCol = 0;

                foreach (var cell in row.Cells)
                {
                    // Cells past the known column widths keep whatever width they already had.
                    if (currentCol >= structure.ColumnWidthsTwips.Count)
                        break;

                    // Get colspan for this cell
                    int colspan = GetCellGridSpan(cell);

                    // Apply cell width
                    if (colspan > 1)
                    {
                        // A cell at column 1 spanning 2 gets the combined widths of columns 1 and
                        // 2.
                        HtmlTableXmlApplier.ApplyCellWidthForColspan(cell, structure, currentCol, colspan, converter);
                    }
                    else
                    {
                        int widthTwips = structure.ColumnWidthsTwips[currentCol];
                        bool isPercentage = structure.IsColumnWidthPercentage[currentCol];
                        double percentage = structure.ColumnWidthsPercentage[currentCol];

                        HtmlTableXmlApplier.ApplyCellWidth(cell, widthTwips, isPercentage, percentage, converter);
                    }

                    // Advance position
                    currentCol += colspan;
                }
            }
        }

        /// <summary>
        /// Gets the gridSpan value from a cell
        /// </summary>
        private static int GetCellGridSpan(Cell cell)
        {
            var tcPr = cell.Xml.Element(Document.w + "tcPr");
            if (tcPr != null)
            {
                var gridSpan = tcPr.Element(Document.w + "gridSpan");
                if (gridSpan != null)
                {
                    var val = gridSpan.Attribute(Document.w + "val");
                    if (val != null && int.TryParse(val.Value, out int span) && span > 0)
                    {
                        return span;
                    }
                }
            }
            // Missing, unparsable or non-positive spans count as 1, so currentCol always advances.
            return 1;
        }
    }
}
