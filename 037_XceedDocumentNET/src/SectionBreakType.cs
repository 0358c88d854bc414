/*
 * Section break kinds; defaultNextPage is 0, which makes it the default value.
 */
namespace Xceed.Document.NET
{
    public enum SectionBreakType
    {
		defaultNextPage,
		evenPage,
		oddPage,
		continuous
    }
}
