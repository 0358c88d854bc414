using System.Xml.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Represent a series of values data over a same category.Implements the <see cref = "Xceed.Document.NET.BaseSeries" />
    /// </summary>
    /// <seealso cref = "Xceed.Document.NET.BaseSeries" />
    public class PieSeries : Series
    {
        /// <summary>
        /// Creates a new series with the given name, for a pie of pie or bar of pie chart.
        /// </summary>
        public PieSeries(string name) : base(name)
        {
        }

        /// <summary>
        /// Wraps an existing c:ser element read from the chart XML.
        /// </summary>
        internal PieSeries(XElement xml) : base(xml)
        {

        }
    }
}
