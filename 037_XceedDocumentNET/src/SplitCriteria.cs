/*
 * Six criteria for splitting a document, from Headings to ColumnBreaks.
 */
namespace Xceed.Document.NET
{
	public enum SplitCriteria
    {
        Headings,
        Sections,
        Bookmarks,
        Placeholders,
        PageBreaks,
        ColumnBreaks,
    }
}
