/*
 * Nine preset rectangle shape names, with values following declaration order.
 */
namespace Xceed.Document.NET
{
	public enum RectangleShapes
    {
        rect, roundRect, snip1Rect, snip2SameRect, snip2DiagRect
            , snipRoundRect, round1Rect, round2SameRect, round2DiagRect
    }
}
