/*
 * Title sides ordered Left, Top, Right, Bottom, starting at 0.
 */
namespace Xceed.Document.NET
{
	public enum TitlePosition
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
