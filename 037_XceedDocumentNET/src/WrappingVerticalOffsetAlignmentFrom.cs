/*
 * Vertical offset bases; None is 0, followed by Margin and Page, then paragraph, line and margin
 * variants.
 */
namespace Xceed.Document.NET
{
    public enum WrappingVerticalOffsetAlignmentFrom
    {
        None,
        Margin,
        Page,
        Paragraph,
        Line,
        TopMargin,
        BottomMargin,
        InsideMargin,
        OutSideMargin
    }
}
