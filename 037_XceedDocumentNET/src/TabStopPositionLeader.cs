/*
 * Tab leader kinds; none is 0, the default value.
 */
namespace Xceed.Document.NET
{
	public enum TabStopPositionLeader
    {
        none,dot,underscore,hyphen
    }
}
