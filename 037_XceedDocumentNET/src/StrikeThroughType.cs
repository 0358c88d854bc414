/*
 * Strike kinds; NoStrike is 0, the default value.
 */
namespace Xceed.Document.NET
{
    public enum StrikeThroughType
    {
        NoStrike,
        SingleStrike,
        DoubleStrike
    }
}
