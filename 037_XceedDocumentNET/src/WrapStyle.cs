/*
 * Seven wrap styles plus None, which is last with value 7.
 */
namespace Xceed.Document.NET
{
    public enum WrapStyle
    {
        WrapInLineWithText,
        WrapTopAndBottom,
        WrapSquare,
        WrapTight,
        WrapThrough,
        WrapBehindText,
        WrapInFrontOfText,
        None
    }
}
