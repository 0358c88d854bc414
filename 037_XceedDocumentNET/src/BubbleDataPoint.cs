/*
 * Holds one bubble's X value, Y value and size alongside the index passed to the DataPoint base;
 * the constructor sets all three from its arguments.
 */
namespace Xceed.Document.NET
{
    public class BubbleDataPoint : DataPoint
    {
        public double XValue { get; set; }
        public double YValue { get; set; }
        public double BubbleSize { get; set; }

        internal BubbleDataPoint(int idx, double xValue, double yValue, double bubbleSize) : base(idx)
        {
            XValue = xValue;
            YValue = yValue;
            BubbleSize = bubbleSize;
        }
    }
}
