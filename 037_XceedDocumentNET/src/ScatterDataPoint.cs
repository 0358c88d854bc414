using System.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Represent a single point on a scattered xy chart.Inherits from <see cref = "Xceed.Document.NET.DataPoint" />
    /// </summary>
    /// <seealso cref = "Xceed.Document.NET.DataPoint" />
    public class ScatterDataPoint : DataPoint
    {
        /// <summary>
        /// Both coordinates are numbers, unlike a point on a category chart.
        /// </summary>
        public double XValue { get; set; }
        public double YValue { get; set; }

        /// <summary>
        /// The index is passed to the base class; the values are stored as given.
        /// </summary>
        internal ScatterDataPoint(int idx, double xValue, double yValue) : base(idx)
        {
            XValue = xValue;
            YValue = yValue;
        }
    }
}
