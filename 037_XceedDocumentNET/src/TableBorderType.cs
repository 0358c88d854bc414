/*
 * Six table border sides; TableCellBorderType shares this order.
 */
namespace Xceed.Document.NET
{
    public enum TableBorderType
    {
        Top,
        Bottom,
        Left,
        Right,
        InsideH,
        InsideV
    }
}
