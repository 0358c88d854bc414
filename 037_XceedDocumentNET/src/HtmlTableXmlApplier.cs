using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Static utility class for applying parsed structure to actual Document.NET objects
    /// </summary>
    internal static class HtmlTableXmlApplier
    {
        #region Static fields

        /// <summary>
        /// Every element and attribute name here uses this namespace; a name without it would not
        /// match existing markup.
        /// </summary>
        private static readonly XNamespace w = Document.w;

        #endregion
        #region Methods

        /// <summary>
        /// Applies table width to the Table object
        /// </summary>
        internal static void ApplyTableWidth(Table table, ParsedTableStructure structure, HtmlTableUnitConverter converter)
        {
            var tblPr = GetOrCreateElement(table.Xml, "tblPr");
            var tblW = GetOrCreateElement(tblPr, "tblW");

            if (structure.IsTableWidthAuto)
            {
                // An auto width is written as type auto with w="0".
                tblW.SetAttributeValue(w + "type", "auto");
                tblW.SetAttributeValue(w + "w", "0");
            }
            else if (structure.IsTableWidthPercentage)
            {
                // The percentage is written in the converter's word-processing format, not as the
                // 0-100 value.
                int wordFormat = converter.ConvertPercentageToWordFormat(structure.TableWidthPercentage);
                tblW.SetAttributeValue(w + "type", "pct");
                tblW.SetAttributeValue(w + "w", wordFormat.ToString());
            }
            else if (structure.TableWidthTwips > 0)
            {
                // A fixed width of zero or less writes no type or w, leaving any existing tblW
                // values as they were.
                tblW.SetAttributeValue(w + "type", "dxa");
                tblW.SetAttributeValue(w + "w", structure.TableWidthTwips.ToString());
            }
        }

        /// <summary>
        /// Applies table indentation to the Table object
        /// </summary>
        internal static void ApplyTableIndentation(Table table, int indentationTwips)
        {
            var tblPr = GetOrCreateElement(table.Xml, "tblPr");
            var tblInd = GetOrCreateElement(tblPr, "tblInd");
            // The value is written as twips (dxa), with the same meaning as TableIndentationTwips.
            tblInd.SetAttributeValue(w + "w", indentationTwips.ToString());
            tblInd.SetAttributeValue(w + "type", "dxa");
        }

        /// <summary>
        /// Applies table grid to the Table object
        /// </summary>
        internal static void ApplyTableGrid(Table table, ParsedTableStructure structure)
        {
            // Find tblPr to ensure tblGrid is placed after it
            var tblPr = table.Xml.Element(w + "tblPr");

            // Remove existing tblGrid if present
            var existingGrid = table.Xml.Element(w + "tblGrid");
            // Any old grid is removed so the rebuilt one holds exactly one gridCol per parsed
            // column.
            existingGrid?.Remove();

            // Create new tblGrid with column widths in twips
            var tblGrid = new XElement(w + "tblGrid");

            for (int i = 0; i < structure.ColumnWidthsTwips.Count; i++)
            {
                int twips = structure.ColumnWidthsTwips[i];
                var gridCol = new XElement(w + "gridCol");

                // Only add width if we have a calculated value
                if (twips > 0)
                {
                    // Use twips
                    gridCol.SetAttributeValue(w + "w", twips.ToString());
                }
                // A gridCol is added even for a zero width, without a w attribute, so the grid
                // still has one entry per column.
                tblGrid.Add(gridCol);
            }
            // Place tblGrid after tblPr, or at beginning if no tblPr exists
            if (tblPr != null)
            {
                // tblGrid goes right after tblPr, since it must follow table properties and
                // precede the rows.
                tblPr.AddAfterSelf(tblGrid);
            }
            else
            {
                table.Xml.AddFirst(tblGrid);
            }
        }

        /// <summary>
        /// Applies row height to a Row object
        /// </summary>
        internal static void ApplyRowHeight(Row row, int heightTwips, bool isExact)
        {
            // Zero or negative heights write nothing, so the row keeps its current height rule.
            if (heightTwips <= 0)
                return;

            // Get or create trPr element
            var trPr = GetOrCreateElement(row.Xml, "trPr");

            // Find tc (table cell) element and make sure trPr is placed before it
            var tc = row.Xml.Element(w + "tc");
            if (tc != null)
            {
                // Property elements must come before the row's cells; a trPr found after a tc is
                // moved in front of it.
                var existingTrPr = row.Xml.Element(w + "trPr");
                if (existingTrPr != null)
                {
                    // Check if trPr exists after tc using element order
                    var allElements = row.Xml.Elements().ToList();
                    int trPrIndex = allElements.FindIndex(e => e.Name == w + "trPr");
                    int tcIndex = allElements.FindIndex(e => e.Name == w + "tc");

                    if (trPrIndex > tcIndex)
                    {
                        // Move trPr before tc
                        existingTrPr.Remove();
                        tc.AddBeforeSelf(existingTrPr);
                        // Later writes go to the element that was moved, not to a stale reference.
                        trPr = existingTrPr; // Update reference after move
                    }
                }
                else
                {
                    // Place trPr before tc
                    trPr.Remove();
                    // GetOrCreateElement already placed trPr first; it is detached and placed just
                    // before the first tc again.
                    tc.AddBeforeSelf(trPr);
                }
            }

            // Add trHeight element
            var trHeight = GetOrCreateElement(trPr, "trHeight");
            // isExact is not written, so no height rule attribute is set here.
            trHeight.SetAttributeValue(w + "val", ((uint)heightTwips).ToString());
        }

        /// <summary>
        /// Applies table-level exceptions to a row. Currently does nothing: the table properties
        /// (tblW, tblInd) apply to all rows consistently.
        /// </summary>
        internal static void ApplyRowTablePropertyExceptions(Row row, int tableWidthTwips, int tableIndentTwips)
        {
            // Writes nothing for any input; the parameters only keep the call shape.
            if (tableWidthTwips <= 0)
                return;
        }

        /// <summary>
        /// Applies width to a cell
        /// </summary>
        internal static void ApplyCellWidth(Cell cell, int widthTwips, bool isPercentage, double percentage, HtmlTableUnitConverter converter)
        {
            var tcPr = GetOrCreateElement(cell.Xml, "tcPr");
            var tcW = GetOrCreateElement(tcPr, "tcW");

            // The percentage form wins only when it is above zero; otherwise twips are used, and
            // auto is the fallback.
            if (isPercentage && percentage > 0)
            {
                // Convert percentage to Word format
                int wordFormat = converter.ConvertPercentageToWordFormat(percentage);
                tcW.SetAttributeValue(w + "type", "pct");
                tcW.SetAttributeValue(w + "w", wordFormat.ToString());
            }
            else if (widthTwips > 0)
            {
                tcW.SetAttributeValue(w + "type", "dxa");
                tcW.SetAttributeValue(w + "w", widthTwips.ToString());
            }
            else
            {
                // Zero or negative twips with no usable percentage give an auto-width cell.
                tcW.SetAttributeValue(w + "type", "auto");
                tcW.SetAttributeValue(w + "w", "0");
            }
        }

        /// <summary>
        /// Applies width to a cell that spans multiple columns (colspan)
        /// </summary>
        internal static void ApplyCellWidthForColspan(Cell cell, ParsedTableStructure structure, int startCol, int colspan, HtmlTableUnitConverter converter)
        {
            int totalTwips = 0;
            double totalPercentage = 0;
            bool allPercentage = true;

            // Columns past the grid end are left out, so a span overrunning the grid adds only the
            // columns that exist.
            for (int i = 0; i < colspan && startCol + i < structure.ColumnWidthsTwips.Count; i++)
            {
                int colIndex = startCol + i;
                totalTwips += structure.ColumnWidthsTwips[colIndex];
                totalPercentage += structure.ColumnWidthsPercentage[colIndex];

                if (!structure.IsColumnWidthPercentage[colIndex])
                    allPercentage = false;
            }

            // Use percentage if all columns are percentage-based
            ApplyCellWidth(cell, totalTwips, allPercentage, totalPercentage, converter);
        }

        /// <summary>
        /// Applies cell margins (padding)
        /// </summary>
        internal static void ApplyCellMargins(Cell cell, int topTwips, int rightTwips, int bottomTwips, int leftTwips)
        {
            var tcPr = GetOrCreateElement(cell.Xml, "tcPr");
            var tcMar = GetOrCreateElement(tcPr, "tcMar");

            // Each side is written only when above zero; a zero or negative value leaves that
            // side's existing margin in place.
            if (topTwips > 0)
            {
                var top = GetOrCreateElement(tcMar, "top");
                top.SetAttributeValue(w + "w", topTwips.ToString());
                top.SetAttributeValue(w + "type", "dxa");
            }

            if (rightTwips > 0)
            {
                var right = GetOrCreateElement(tcMar, "right");
                right.SetAttributeValue(w + "w", rightTwips.ToString());
                right.SetAttributeValue(w + "type", "dxa");
            }

            if (bottomTwips > 0)
            {
                var bottom = GetOrCreateElement(tcMar, "bottom");
                bottom.SetAttributeValue(w + "w", bottomTwips.ToString());
                bottom.SetAttributeValue(w + "type", "dxa");
            }

            if (leftTwips > 0)
            {
                var left = GetOrCreateElement(tcMar, "left");
                left.SetAttributeValue(w + "w", leftTwips.ToString());
                left.SetAttributeValue(w + "type", "dxa");
            }
        }

        /// <summary>
        /// Applies vertical alignment to cell
        /// </summary>
        internal static void ApplyCellVerticalAlignment(Cell cell, string alignment)
        {
            if (string.IsNullOrEmpty(alignment))
                return;

            var tcPr = GetOrCreateElement(cell.Xml, "tcPr");
            var vAlign = GetOrCreateElement(tcPr, "vAlign");

            // Map HTML values to Word values
            string wordAlign;
            // "middle" and "center" both map to center; any other value, including "top", becomes
            // top.
            switch (alignment.ToLowerInvariant())
            {
                case "middle":
                case "center":
                    wordAlign = "center";
                    break;
                case "bottom":
                    wordAlign = "bottom";
                    break;
                default:
                    wordAlign = "top";
                    break;
            }

            vAlign.SetAttributeValue(w + "val", wordAlign);
        }

        /// <summary>
        /// Applies no-wrap setting to cell
        /// </summary>
        internal static void ApplyCellNoWrap(Cell cell, bool noWrap)
        {
            var tcPr = GetOrCreateElement(cell.Xml, "tcPr");

            if (noWrap)
            {
                // The empty noWrap element turns no-wrap on; creating it twice is avoided by the
                // lookup.
                GetOrCreateElement(tcPr, "noWrap");
            }
            else
            {
                // Remove noWrap if set to false
                var existingNoWrap = tcPr.Element(w + "noWrap");
                existingNoWrap?.Remove();
            }
        }

        /// <summary>
        /// Applies hide mark (for empty cells)
        /// </summary>
        internal static void ApplyCellHideMark(Cell cell)
        {
            var tcPr = GetOrCreateElement(cell.Xml, "tcPr");
            GetOrCreateElement(tcPr, "hideMark");
        }

        /// <summary>
        /// Applies colspan to cell (gridSpan)
        /// </summary>
        internal static void ApplyCellGridSpan(Cell cell, int colspan)
        {
            // A span of 1 or less writes nothing, since one column is the default.
            if (colspan <= 1)
                return;

            var tcPr = GetOrCreateElement(cell.Xml, "tcPr");
            var gridSpan = GetOrCreateElement(tcPr, "gridSpan");
            gridSpan.SetAttributeValue(w + "val", colspan.ToString());
        }

        /// <summary>
        /// Gets or creates an XML element with the specified local name, ensuring proper element ordering
        /// </summary>
        private static XElement GetOrCreateElement(XElement parent, string localName)
        {
            var element = parent.Element(w + localName);
            if (element == null)
            {
                element = new XElement(w + localName);

                // Special handling for properties that MUST come before other content (like cell content)
                if (localName == "tcPr" || localName == "tblPr" || localName == "trPr")
                {
                    // Property elements are put first so they come before cell content or rows,
                    // which the document format requires.
                    var firstChild = parent.Elements().FirstOrDefault();
                    if (firstChild != null)
                    {
                        firstChild.AddBeforeSelf(element);
                    }
                    else
                    {
                        parent.Add(element);
                    }
                }
                else
                {
                    // Other elements are appended, so the order among siblings follows the order
                    // in which they are first created.
                    parent.Add(element);
                }
            }
            return element;
        }

        #endregion
    }
}
