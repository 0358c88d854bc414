/*
 * Overflow handling; Overflow is 0, then Clip and Ellipsis.
 */
namespace Xceed.Document.NET
{
	public enum VerticalOverflowType
    {
        Overflow,
        Clip,
        Ellipsis
    }
}
