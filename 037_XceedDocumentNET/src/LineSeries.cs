using System;
using System.Xml;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Represent a series of values data over a same category.Implements the <see cref = "Xceed.Document.NET.BaseSeries" />
    /// </summary>
    /// <seealso cref = "Xceed.Document.NET.BaseSeries" />
    public class LineSeries : Series
    {
        /// <summary>
        /// Creates a new series with the given name, to be added to a chart.
        /// </summary>
        public LineSeries(string name) : base(name)
        {
        }
        /// <summary>
        /// Wraps an existing c:ser element read from a chart, so property changes edit that
        /// element.
        /// </summary>
        internal LineSeries(XElement xml) : base(xml)
        {

        }

        /// <summary>
        /// Specifies whether a smooth line shall be used to connect the data points on the data series. A smooth line is approximated using Bezier interpolation through the plotted points on the chart.
        /// If the value of this property is dependant on on the Bar or Line3D chart types (barChart, bar3DChart, line3DChart, lineChart), then the smooth setting is ignored.
        /// <example>
        /// chart.Smooth = true;
        /// </example>
        /// </summary>
        public bool Smooth
        {
            get
            {
                var smooth = Xml.Element(XName.Get("smooth", Document.c.NamespaceName));

                // With no smooth element the series reports smoothing as on.
                if (smooth == null) return true;

                var val = smooth.Attribute(XName.Get("val"));

                if (val == null) return true;

                // Both "1" and "true" in any case count as on; any other value reads as false.
                return val.Value == "1" || val.Value.ToLowerInvariant() == "true";
            }

            set
            {
                var smooth = Xml.Element(XName.Get("smooth", Document.c.NamespaceName));

                if (smooth == null)
                {
                    smooth = new XElement(XName.Get("smooth", Document.c.NamespaceName));
                    // The new smooth element goes right after c:val when there is one, so it
                    // follows the values in the series' child order; otherwise it is appended
                    // last.
                    var val = Xml.Element(XName.Get("val", Document.c.NamespaceName));

                    if (val != null)
                    {
                        val.AddAfterSelf(smooth);
                    }
                    else
                    {
                        Xml.Add(smooth);
                    }
                }

                smooth.SetAttributeValue(XName.Get("val"), value ? "1" : "0");
            }
        }

        protected override XElement GetSpPrElement(XElement colorData, string widthValue = null)
        {
            // Without a width the line properties hold only the colour; with one the base class
            // builds them.
            if (string.IsNullOrEmpty(widthValue))
            {
                return new XElement(XName.Get("spPr", Document.c.NamespaceName),
                    new XElement(XName.Get("ln", Document.a.NamespaceName),
                    colorData));
            }
            else
            {
                return base.GetSpPrElement(colorData, widthValue);
            }
        }
    }
}
