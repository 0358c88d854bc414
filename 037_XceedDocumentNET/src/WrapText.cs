/*
 * Four wrap sides; PictureWrapText lists the same members in the same order.
 */
namespace Xceed.Document.NET
{
	public enum WrapText
    {
        bothSides, left, right, largest
    }
}
