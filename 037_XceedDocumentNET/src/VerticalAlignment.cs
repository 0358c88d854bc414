/*
 * Same order as the internal SemanticVerticalAlignment: Top, Center, Bottom.
 */
namespace Xceed.Document.NET
{
	public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
