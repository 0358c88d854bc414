namespace Xceed.Document.NET
{
    /// <summary>
    /// Represents a parsed table cell with its content, tag info, and dimensions.
    /// </summary>
    internal class ParsedCell
    {
        internal HtmlTag Tag { get; set; }
        internal HtmlTag RowTag { get; set; }
        internal int RowSpan { get; set; }
        internal int ColSpan { get; set; }
        internal bool IsHeader { get; set; }
        internal string Content { get; set; }
        /// <summary>
        /// GridRow and GridCol hold the cell's top-left slot after spans of earlier cells are
        /// skipped.
        /// </summary>
        internal int GridRow { get; set; }
        internal int GridCol { get; set; }

        internal ParsedCell()
        {
            // Spans default to 1, meaning the cell covers only its own grid slot.
            RowSpan = 1;
            ColSpan = 1;
            IsHeader = false;
            // Content starts empty rather than null, so callers can read it without a null check.
            Content = string.Empty;
            GridRow = 0;
            GridCol = 0;
        }
    }
}
