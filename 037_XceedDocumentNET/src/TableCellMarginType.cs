/*
 * Declared left, right, bottom, top, so values differ from border enums.
 */
namespace Xceed.Document.NET
{
    public enum TableCellMarginType
    {
        left,right,bottom,top
    }
}
