/*
 * Three sunburst alignments: Min is 0, Center 1, Max 2.
 */
namespace Xceed.Document.NET
{
    public enum SunburstAlignment
    {
        Min,
        Center,
        Max
    }
}
