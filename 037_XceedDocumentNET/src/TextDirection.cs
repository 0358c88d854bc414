/*
 * Two values: btLr is 0 and right is 1.
 */
namespace Xceed.Document.NET
{
    public enum TextDirection
    {
        btLr,
        right
    }
}
