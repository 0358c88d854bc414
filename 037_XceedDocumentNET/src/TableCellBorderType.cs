/*
 * The first six match TableBorderType's order and values; two diagonals follow.
 */
namespace Xceed.Document.NET
{
    public enum TableCellBorderType
    {
        Top,
        Bottom,
        Left,
        Right,
        InsideH,
        InsideV,
        TopLeftToBottomRight,
        TopRightToBottomLeft,
    }
}
