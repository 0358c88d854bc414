/*
 * Holds a data point's category label and numeric value, passing its index to the base class
 * constructor.
 */
namespace Xceed.Document.NET
{
    public class Surface3DDataPoint : DataPointBase
    {
        public string Category { get; set; }
        public double Value { get; set; }

        public Surface3DDataPoint(int idx, string category, double value)
            : base(idx)
        {
            Category = category;
            Value = value;
        }
    }
}
