/*
 * Title sides ordered Left, Top, Right, Bottom, starting at 0.
 */
namespace Xceed.Document.NET
{
    public enum SunburstTitlePosition
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
