/*
 * Two table wrap options: WrapNone is 0 and WrapAround is 1.
 */
namespace Xceed.Document.NET
{
	public enum TableWrapStyle
    {
        WrapNone, WrapAround
    }
}
