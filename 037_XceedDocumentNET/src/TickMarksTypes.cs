/*
 * Tick mark kinds; none is last, so the default is cross.
 */
namespace Xceed.Document.NET
{
	public enum TickMarksTypes
    {
        cross,
        inside,
        outside,
        none
    }
}
