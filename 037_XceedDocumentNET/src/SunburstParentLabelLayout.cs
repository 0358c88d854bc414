/*
 * Parent label layouts; None is 0, the default value.
 */
namespace Xceed.Document.NET
{
    public enum SunburstParentLabelLayout
    {
        None,
        Banner,
        Overlapping
    }
}
