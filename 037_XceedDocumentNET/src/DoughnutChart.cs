using System;
using System.Globalization;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Represents a doughnut chart with a hole in the center.
    /// Single series only - use multiple DoughnutCharts for multiple series.
    /// </summary>
    public class DoughnutChart : Chart
    {
        /// <summary>
        /// Creates a new PieSeries (doughnut charts use PieSeries).
        /// </summary>
        protected override BaseSeries CreateSeries(XElement element)
        {
            return new PieSeries(element);
        }

        /// <summary>
        /// Gets whether the chart has axes (false for doughnut charts).
        /// </summary>
        public override bool IsAxisExist
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the maximum number of series allowed on this chart type.
        /// Doughnut charts are limited to a single series to avoid overlapping rings.
        /// </summary>
        public override short MaxSeriesCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets or sets the angle of the first slice in degrees (0-360).
        /// </summary>
        public int FirstSliceAngle
        {
            get
            {
                var angleElement = GetChartTypeXElement().Element(XName.Get("firstSliceAng", Document.mainChartNs.NamespaceName));
                // When firstSliceAng is absent, 0 is reported.
                return Convert.ToInt32(angleElement?.Attribute(XName.Get("val"))?.Value ?? "0");
            }
            set
            {
                // Both ends are inclusive, so 360 is accepted.
                if (value < 0 || value > 360)
                    throw new ArgumentException("FirstSliceAngle must be between 0 and 360 degrees!");

                var angleElement = GetChartTypeXElement().Element(XName.Get("firstSliceAng", Document.mainChartNs.NamespaceName));
                // Does nothing when firstSliceAng or its val is absent; the value is not created.
                angleElement?.Attribute(XName.Get("val"))?.SetValue(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Gets or sets the size of the hole in the center as a percentage (10-90).
        /// Default is 75%.
        /// </summary>
        public int HoleSize
        {
            get
            {
                var holeElement = GetChartTypeXElement().Element(XName.Get("holeSize", Document.mainChartNs.NamespaceName));
                // Falls back to 75, the default written by CreateExternalChartXml.
                return Convert.ToInt32(holeElement?.Attribute(XName.Get("val"))?.Value ?? "75");
            }
            set
            {
                if (value < 10 || value > 90)
                    throw new ArgumentException("HoleSize must be between 10% and 90%!");

                var holeElement = GetChartTypeXElement().Element(XName.Get("holeSize", Document.mainChartNs.NamespaceName));
                // As with FirstSliceAngle, a missing holeSize element is silently left unset.
                holeElement?.Attribute(XName.Get("val"))?.SetValue(value.ToString(CultureInfo.InvariantCulture));
            }
        }


        protected override Type AllowedSeriesType => typeof(PieSeries);

        [Obsolete("DoughnutChart() is obsolete. Use Document.AddChart<DoughnutChart>() instead.", error: false)]
        public DoughnutChart() {
            Licenser.VerifyLicense();
        }

        internal DoughnutChart(Paragraph parentParagraph, PackageRelationship packageRelationship, PackagePart packagePart, XDocument chartDocument, XElement plotArea)
            : base(parentParagraph, packageRelationship, packagePart, chartDocument, plotArea)
        {
        }

        protected override XElement CreateExternalChartXml()
        {
            return XElement.Parse(@"<c:doughnutChart xmlns:c=""http://schemas.openxmlformats.org/drawingml/2006/chart"">
                <c:varyColors val=""1""/>
                <c:firstSliceAng val=""0""/>
                <c:holeSize val=""75""/>
            </c:doughnutChart>");
        }

        protected override XElement GetChartTypeXElement()
        {
            var external = ExternalXml;
            if (external == null)
                return null;

            // Matches on local name only, ignoring namespace, and takes the first doughnutChart
            // found.
            return external.Descendants()
                .FirstOrDefault(e => e.Name.LocalName == "doughnutChart");
        }

        protected override string GetChartTypeXmlName()
        {
            return "doughnutChart";
        }
    }
}
