/*
 * Horizontal offset bases; None is 0, followed by Margin and Page, then column, character and
 * margin variants.
 */
namespace Xceed.Document.NET
{
    public enum WrappingHorizontalOffsetAlignmentFrom
    {
        None,
        Margin,
        Page,
        Column,
        Character,
        LeftMargin,
        RightMargin,
        InsideMargin,
        OutSideMargin
    }
}
