using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Holds pre-parsed structural information about a table for dimension application
    /// Works with ANY HTML table structure - no predefined assumptions
    /// </summary>
    internal class ParsedTableStructure
    {
        #region Properties

        /// <summary>
        /// Table width in twips
        /// </summary>
        internal int TableWidthTwips { get; set; }

        /// <summary>
        /// Table height in twips (if specified)
        /// </summary>
        internal int TableHeightTwips { get; set; }

        /// <summary>
        /// Whether table width is percentage-based
        /// </summary>
        internal bool IsTableWidthPercentage { get; set; }

        /// <summary>
        /// Table width percentage (0-100)
        /// </summary>
        internal double TableWidthPercentage { get; set; }

        /// <summary>
        /// Whether table width is auto
        /// </summary>
        internal bool IsTableWidthAuto { get; set; }

        /// <summary>
        /// Whether table has border
        /// </summary>
        internal bool HasBorder { get; set; }

        /// <summary>
        /// Border collapse setting
        /// </summary>
        internal string BorderCollapse { get; set; }

        /// <summary>
        /// Column widths in twips (indexed by column position)
        /// </summary>
        internal List<int> ColumnWidthsTwips { get; set; } = new List<int>();

        /// <summary>
        /// Column widths as percentages (indexed by column position)
        /// </summary>
        internal List<double> ColumnWidthsPercentage { get; set; } = new List<double>();

        /// <summary>
        /// Whether column widths are percentage-based
        /// </summary>
        internal List<bool> IsColumnWidthPercentage { get; set; } = new List<bool>();

        /// <summary>
        /// Total number of columns in the table
        /// </summary>
        internal int ColumnCount { get; set; }

        /// <summary>
        /// Row heights in twips (indexed by row position)
        /// </summary>
        internal List<int> RowHeightsTwips { get; set; } = new List<int>();

        /// <summary>
        /// Whether row heights are exact (hRule="exact") vs atLeast
        /// </summary>
        internal List<bool> IsRowHeightExact { get; set; } = new List<bool>();

        /// <summary>
        /// Table indentation from left in twips
        /// </summary>
        internal int TableIndentationTwips { get; set; } = 30;

        #endregion
        #region Methods

        /// <summary>
        /// Analyzes a table tag and extracts all dimensional information
        /// </summary>
        /// <param name="tableTag">The table HTML tag</param>
        /// <param name="rows">All row tags in the table</param>
        /// <param name="gridColumnCount">Actual column count from grid analysis</param>
        /// <param name="converter">Unit converter for CSS values</param>
        internal void AnalyzeTable(HtmlTag tableTag, List<HtmlTag> rows, int gridColumnCount, HtmlTableUnitConverter converter)
        {
            // ColumnCount bounds every column loop below, so it must be set before colgroup, cell
            // and auto-width analysis run; later steps index the three column lists up to this
            // count.
            ColumnCount = gridColumnCount;

            // Initialize column widths arrays with the known column count
            for (int i = 0; i < gridColumnCount; i++)
            {
                // The three column lists are kept the same length and indexed in parallel; a zero
                // width marks a column with no width yet, which DistributeAutoWidths later fills.
                ColumnWidthsTwips.Add(0);
                ColumnWidthsPercentage.Add(0);
                IsColumnWidthPercentage.Add(false);
            }

            // Get table CSS properties
            CSSManager.BuildElementProperties(tableTag);
            // Attributes are merged into the CSS properties before reading them, so an HTML width
            // attribute and a style width both land under the same "width" key.
            CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(tableTag);

            var tableProperties = HTMLHelperFunctions.MergeProperties(tableTag);

            // Extract table width
            ParseTableWidth(tableProperties, converter);

            // Extract table height
            ParseTableHeight(tableProperties, converter);

            // Extract border info
            HasBorder = tableProperties.ContainsKey("border") ||
                        (tableTag.NonInheritedAttributesProperties != null && tableTag.NonInheritedAttributesProperties.ContainsKey("border"));

            // BorderCollapse stays null when the property is absent.
            if (tableProperties.TryGetValue("border-collapse", out string borderCollapse))
            {
                BorderCollapse = borderCollapse;
            }

            // Analyze column definitions (DEFINITIVE source of column widths)
            AnalyzeColGroups(tableTag, converter);

            // Analyze cells in the rows (secondary source of column widths)
            if (rows != null && rows.Count > 0)
            {
                // Cell widths run after AnalyzeColGroups so columns already sized by col or
                // colgroup can be detected by a width above zero and left alone.
                AnalyzeColumnWidthsFromCells(rows, gridColumnCount, converter);

                // Analyze row heights
                AnalyzeRowHeights(rows, converter);
            }

            // Fill in missing column widths by distributing remaining width
            DistributeAutoWidths();
        }

        /// <summary>
        /// Analyzes a table tag and extracts all dimensional information (legacy overload)
        /// </summary>
        internal void AnalyzeTable(HtmlTag tableTag, List<HtmlTag> rows, HtmlTableUnitConverter converter)
        {
            // Without a grid count, the widest row by summed colspan decides the column count;
            // rowspans from earlier rows are not counted here.
            int maxColumns = CalculateMaxColumns(rows);
            AnalyzeTable(tableTag, rows, maxColumns, converter);
        }

        /// <summary>
        /// Calculates the maximum number of columns in the table
        /// </summary>
        private int CalculateMaxColumns(List<HtmlTag> rows)
        {
            // An empty row list gives zero columns, so every column list stays empty.
            int maxColumns = 0;

            foreach (var rowTag in rows)
            {
                int colCount = 0;

                foreach (var child in rowTag.Children)
                {
                    if (child is HtmlTag cellTag)
                    {
                        string tagName = cellTag.TagName.ToLowerInvariant();
                        if (tagName == "td" || tagName == "th")
                        {
                            // A missing or invalid colspan counts as 1, so each td or th adds at
                            // least one column.
                            colCount += GetSpanAttribute(cellTag, "colspan");
                        }
                    }
                }

                if (colCount > maxColumns)
                    maxColumns = colCount;
            }

            return maxColumns;
        }

        /// <summary>
        /// Parses table width from CSS properties
        /// </summary>
        private void ParseTableWidth(Dictionary<string, string> cssProperties, HtmlTableUnitConverter converter)
        {
            if (cssProperties.TryGetValue("width", out string width))
            {
                if (converter.IsAuto(width))
                {
                    IsTableWidthAuto = true;
                    // An auto or missing width still gets the page width in twips, so percentage
                    // columns and leftover sharing have a base to work from.
                    TableWidthTwips = (int)converter.PageWidthInTwips;
                }
                else if (converter.IsPercentage(width))
                {
                    IsTableWidthPercentage = true;
                    // If the percentage cannot be read, 100 is assumed.
                    TableWidthPercentage = converter.ExtractPercentage(width) ?? 100;
                    TableWidthTwips = converter.ConvertToTwips(width);
                }
                else
                {
                    TableWidthTwips = converter.ConvertToTwips(width);
                }
            }
            else
            {
                IsTableWidthAuto = true;
                TableWidthTwips = (int)converter.PageWidthInTwips;
            }
        }

        /// <summary>
        /// Parses table height from CSS properties
        /// </summary>
        private void ParseTableHeight(Dictionary<string, string> cssProperties, HtmlTableUnitConverter converter)
        {
            if (cssProperties.TryGetValue("height", out string height))
            {
                // A missing height leaves TableHeightTwips at zero.
                TableHeightTwips = converter.ConvertToTwips(height, isHeight: true);
            }
        }

        /// <summary>
        /// Analyzes colgroup and col elements to extract explicit column widths
        /// </summary>
        private void AnalyzeColGroups(HtmlTag tableTag, HtmlTableUnitConverter converter)
        {
            int columnIndex = 0;

            foreach (var child in tableTag.Children)
            {
                if (child is HtmlTag childTag)
                {
                    string tagName = childTag.TagName.ToLowerInvariant();

                    if (tagName == "colgroup")
                    {
                        // Column positions run on across all col and colgroup children in document
                        // order, so a second colgroup starts where the first ended.
                        columnIndex = ProcessColGroup(childTag, columnIndex, converter);
                    }
                    else if (tagName == "col")
                    {
                        columnIndex = ProcessCol(childTag, columnIndex, converter);
                    }
                }
            }
        }

        /// <summary>
        /// Processes a colgroup element
        /// </summary>
        private int ProcessColGroup(HtmlTag colGroupTag, int startIndex, HtmlTableUnitConverter converter)
        {
            int currentIndex = startIndex;
            // Tracks whether the colgroup had any col children; without any, its own span and
            // width apply to the columns.
            bool hasChildCols = false;

            CSSManager.BuildElementProperties(colGroupTag);
            CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(colGroupTag);

            var cssProps = HTMLHelperFunctions.MergeProperties(colGroupTag);
            // The colgroup width may be null; child cols without their own width inherit it.
            cssProps.TryGetValue("width", out string colGroupWidth);

            foreach (var child in colGroupTag.Children)
            {
                if (child is HtmlTag colTag && colTag.TagName.ToLowerInvariant() == "col")
                {
                    hasChildCols = true;
                    currentIndex = ProcessCol(colTag, currentIndex, converter, colGroupWidth);
                }
            }

            // If no child col elements, apply colgroup width directly
            if (!hasChildCols)
            {
                int span = GetSpanAttribute(colGroupTag, "span");
                // Columns past ColumnCount are dropped, so a span larger than the grid cannot
                // index out of range.
                for (int i = 0; i < span && currentIndex < ColumnCount; i++, currentIndex++)
                {
                    ApplyColumnWidth(currentIndex, colGroupWidth, converter, isFromColGroup: true);
                }
            }

            // The returned index is the first column after this group, used as the start of the
            // next col or colgroup.
            return currentIndex;
        }

        /// <summary>
        /// Processes a col element
        /// </summary>
        private int ProcessCol(HtmlTag colTag, int startIndex, HtmlTableUnitConverter converter, string inheritedWidth = null)
        {
            CSSManager.BuildElementProperties(colTag);
            CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(colTag);

            var cssProps = HTMLHelperFunctions.MergeProperties(colTag);
            int span = GetSpanAttribute(colTag, "span");

            if (!cssProps.TryGetValue("width", out string width) || string.IsNullOrEmpty(width))
            {
                // A col with no width of its own takes the enclosing colgroup's width, or null
                // when there is none.
                width = inheritedWidth;
            }

            int currentIndex = startIndex;
            for (int i = 0; i < span && currentIndex < ColumnCount; i++, currentIndex++)
            {
                // The index still advances by the full span even when width is null, because
                // ApplyColumnWidth ignores a null width.
                ApplyColumnWidth(currentIndex, width, converter, isFromColGroup: true);
            }

            return currentIndex;
        }

        /// <summary>
        /// Applies width to a column index, with override control
        /// </summary>
        private void ApplyColumnWidth(int colIndex, string widthValue, HtmlTableUnitConverter converter, bool isFromColGroup)
        {
            // A null or empty width leaves the column untouched; it stays at zero and counts as
            // auto.
            if (colIndex >= ColumnCount || string.IsNullOrEmpty(widthValue))
                return;

            // Don't override explicit definitions (from colgroup/col) with cell-derived values
            if (ColumnWidthsTwips[colIndex] > 0 && !isFromColGroup)
                return;

            // Don't apply auto widths
            if (converter.IsAuto(widthValue))
                return;

            if (converter.IsPercentage(widthValue))
            {
                // An unreadable percentage becomes 0, which still marks the column as
                // percentage-based.
                double percentage = converter.ExtractPercentage(widthValue) ?? 0;
                IsColumnWidthPercentage[colIndex] = true;
                ColumnWidthsPercentage[colIndex] = percentage;

                // Calculate twips based on percentage of the table width
                if (TableWidthTwips > 0)
                {
                    // For example, 25% of a 9000-twip table gives 2250 twips.
                    ColumnWidthsTwips[colIndex] = (int)Math.Round((percentage / 100.0) * TableWidthTwips);
                }
                else
                {
                    // With no table width to scale against, the converter's own reading of the
                    // percentage is used.
                    ColumnWidthsTwips[colIndex] = converter.ConvertToTwips(widthValue);
                }
            }
            else
            {
                int twips = converter.ConvertToTwips(widthValue);
                ColumnWidthsTwips[colIndex] = twips;
                // For example, 1440 twips in a 9000-twip table is stored as 16%.
                IsColumnWidthPercentage[colIndex] = false;

                if (TableWidthTwips > 0)
                    ColumnWidthsPercentage[colIndex] = (twips * 100.0) / TableWidthTwips;
            }
        }

        /// <summary>
        /// Analyzes cell widths from the rows to determine column widths
        /// Handles ANY table structure using logical column tracking
        /// </summary>
        private void AnalyzeColumnWidthsFromCells(List<HtmlTag> rows, int gridColumnCount, HtmlTableUnitConverter converter)
        {
            // Track which columns are already set by colgroup/col
            bool[] colsSetByDefinition = new bool[gridColumnCount];
            // A column counts as already set when a col or colgroup gave it a width above zero.
            for (int i = 0; i < gridColumnCount; i++)
            {
                colsSetByDefinition[i] = ColumnWidthsTwips[i] > 0;
            }

            foreach (var rowTag in rows)
            {
                // Column positions are counted per row from the cells' colspans only; cells pushed
                // aside by a rowspan above are not skipped.
                int columnPosition = 0;

                foreach (var child in rowTag.Children)
                {
                    if (child is HtmlTag cellTag)
                    {
                        string tagName = cellTag.TagName.ToLowerInvariant();
                        if (tagName != "td" && tagName != "th")
                            continue;

                        // Cells beyond the grid width are ignored for the rest of this row.
                        if (columnPosition >= gridColumnCount)
                            break;

                        // Get cell properties
                        CSSManager.BuildElementProperties(cellTag);
                        CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(cellTag);

                        var cssProperties = HTMLHelperFunctions.MergeProperties(cellTag);
                        int colspan = GetSpanAttribute(cellTag, "colspan");

                        // Extract cell width
                        cssProperties.TryGetValue("width", out string cellWidth);

                        // Only apply to columns not set yet
                        if (!colsSetByDefinition[columnPosition] && !string.IsNullOrEmpty(cellWidth))
                        {
                            // Only the first row that gives a width to a column counts; the column
                            // is then marked so later rows do not change it.
                            if (colspan == 1)
                            {
                                // Single-column cell: apply directly to this column
                                ApplyColumnWidth(columnPosition, cellWidth, converter, isFromColGroup: false);
                                // Marked even when ApplyColumnWidth returned without setting
                                // anything, for example for an auto width, so later rows can no
                                // longer size this column.
                                colsSetByDefinition[columnPosition] = true;
                            }
                            else
                            {
                                // Multi-column cell: only apply proportionally, don't override explicit column widths
                                int cellTwips = converter.ConvertToTwips(cellWidth);
                                // The percentage is null for non-percentage widths, which makes
                                // percentagePerColumn 0 below.
                                double? cellPercentage = converter.ExtractPercentage(cellWidth);

                                // A zero or unreadable width for a spanning cell sets none of its
                                // columns, so they stay auto.
                                if (cellTwips > 0)
                                {
                                    // Integer division: 1000 twips over 3 columns gives 333 each,
                                    // so up to colspan-1 twips are lost.
                                    int twipsPerColumn = cellTwips / colspan;
                                    double percentagePerColumn = cellPercentage.HasValue ? cellPercentage.Value / colspan : 0;

                                    for (int i = 0; i < colspan && columnPosition + i < gridColumnCount; i++)
                                    {
                                        // Only apply if not already set by col element
                                        if (!colsSetByDefinition[columnPosition + i])
                                        {
                                            ColumnWidthsTwips[columnPosition + i] = twipsPerColumn;

                                            if (converter.IsPercentage(cellWidth))
                                            {
                                                IsColumnWidthPercentage[columnPosition + i] = true;
                                                ColumnWidthsPercentage[columnPosition + i] = percentagePerColumn;
                                            }
                                            colsSetByDefinition[columnPosition + i] = true;
                                        }
                                    }
                                }
                            }
                        }

                        // The position moves by the full colspan even when no width was taken from
                        // this cell.
                        columnPosition += colspan;
                    }
                }
            }
        }

        /// <summary>
        /// Distributes remaining width to columns without explicit widths
        /// </summary>
        private void DistributeAutoWidths()
        {
            // A column still at zero width at this point has no width from any source and counts
            // as auto.
            int autoColumnCount = 0;
            int totalExplicitTwips = 0;

            for (int i = 0; i < ColumnCount; i++)
            {
                if (ColumnWidthsTwips[i] > 0)
                {
                    totalExplicitTwips += ColumnWidthsTwips[i];
                }
                else
                {
                    autoColumnCount++;
                }
            }

            // When every column has a width, their sum may differ from the table width; nothing is
            // rescaled.
            if (autoColumnCount == 0)
                return;

            // Calculate remaining width
            int remainingTwips = TableWidthTwips - totalExplicitTwips;
            // If explicit widths already fill or pass the table width, each auto column gets 720
            // twips (half an inch).
            if (remainingTwips <= 0)
                remainingTwips = 720 * autoColumnCount; // Minimum 0.5 inch per column

            // For example, 9000 twips of table with 5000 explicit and 2 auto columns gives 2000
            // each; any remainder from the division is dropped.
            int autoColumnWidth = remainingTwips / autoColumnCount;

            // Apply to auto columns
            for (int i = 0; i < ColumnCount; i++)
            {
                if (ColumnWidthsTwips[i] == 0)
                {
                    ColumnWidthsTwips[i] = autoColumnWidth;
                    // The percentage is kept in step so cell widths can use either form later.
                    if (TableWidthTwips > 0)
                        ColumnWidthsPercentage[i] = (autoColumnWidth * 100.0) / TableWidthTwips;
                }
            }
        }

        /// <summary>
        /// Analyzes row heights from tr elements
        /// </summary>
        private void AnalyzeRowHeights(List<HtmlTag> rows, HtmlTableUnitConverter converter)
        {
            // One entry is added per row, in order, so row heights line up with row indexes.
            foreach (var rowTag in rows)
            {
                CSSManager.BuildElementProperties(rowTag);
                CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(rowTag);

                var cssProperties = HTMLHelperFunctions.MergeProperties(rowTag);

                // Check for height
                cssProperties.TryGetValue("height", out string height);

                if (!string.IsNullOrEmpty(height) && !converter.IsAuto(height))
                {
                    // Each non-auto height is marked as exact.
                    int heightTwips = converter.ConvertToTwips(height, isHeight: true);
                    RowHeightsTwips.Add(heightTwips);

                    // Assume all heights from HTML are exact to be safe
                    IsRowHeightExact.Add(true);
                }
                else
                {
                    // Zero means auto height; the row is skipped when heights are applied.
                    RowHeightsTwips.Add(0); // Auto height
                    IsRowHeightExact.Add(false);
                }
            }
        }

        /// <summary>
        /// Gets the span attribute value from a tag, checking both inherited and non-inherited properties.
        /// HTML attributes like colspan and rowspan are often categorized as inherited by the CSS manager,
        /// so we need to check both property dictionaries.
        /// </summary>
        private int GetSpanAttribute(HtmlTag tag, string attrName = "span")
        {
            // The non-inherited attributes come first; the inherited ones are only checked when
            // that value is null or empty.
            string value = null;

            // First check non-inherited properties (direct HTML attributes)
            if (tag.NonInheritedAttributesProperties != null)
            {
                tag.NonInheritedAttributesProperties.TryGetValue(attrName, out value);
            }

            // If not found, check inherited properties
            if (string.IsNullOrEmpty(value) && tag.InheritedAttributesProperties != null)
            {
                tag.InheritedAttributesProperties.TryGetValue(attrName, out value);
            }

            // Parse and validate
            if (!string.IsNullOrEmpty(value) && int.TryParse(value, out int span) && span > 0)
            {
                // Only positive whole numbers are taken; zero, negative or unparsable spans all
                // become 1.
                return span;
            }

            return 1;
        }

        #endregion
    }
}
