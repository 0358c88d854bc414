/*
 * Two shading targets: Text is 0 and Paragraph is 1.
 */
namespace Xceed.Document.NET
{
	public enum ShadingType
    {
        Text,
        Paragraph
    }
}
