/*
 * Six vertical text modes; Horizontal is 0, the default value.
 */
namespace Xceed.Document.NET
{
	public enum TextVerticalType
    {
        Horizontal, Vertical, Vertical270, WordArtVertical, EastAsianVertical, MongolianVertical
    }
}
