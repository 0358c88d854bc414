/*
 * Five text anchors; Top is 0, so it is the default.
 */
namespace Xceed.Document.NET
{
    public enum TextAnchorType
    {
        Top,
        Center,
        Bottom,
        Justified,
        Distributed
    }
}
