/*
 * Legend sides in the same order as SunburstTitlePosition and TitlePosition.
 */
namespace Xceed.Document.NET
{
	public enum SunburstLegendPosition
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
