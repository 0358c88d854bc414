/*
 * Models a pie-of-pie or bar-of-pie chart whose settings live in the c:ofPieChart element of the
 * chart XML, found through GetChartTypeXElement. A new chart starts from the template in
 * CreateExternalChartXml, which already holds the ofPieType, gapWidth and secondPieSize elements.
 * The property setters only rewrite the val attribute of those existing elements, and the getters
 * fall back to the template values when an element is missing. Series are created as PieSeries,
 * one at most is allowed, and no axis is used.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO.Packaging;
using System.Globalization;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Chart that represents a pie of pie or a bar of pie chart.
    /// </summary>
    /// <seealso cref = "Xceed.Document.NET.Chart" />
    public class OfPieChart : Chart
    {
        /// <summary>
        /// Each series element read from the chart XML is wrapped as a PieSeries.
        /// </summary>
        protected override BaseSeries CreateSeries(XElement element)
        {
            return new PieSeries(element);
        }

        /// <summary>
        /// Return false, axis does not exist for this kind of chart.
        /// </summary>
        public override bool IsAxisExist
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Return the max series count for this kind of chart.
        /// </summary>
        public override short MaxSeriesCount
        {
            get
            {
                // Only one series is allowed in this chart type.
                return 1;
            }
        }
        /// <summary>
        /// Specifies whether the chart is a Pie of Pie or a Bar of Pie chart.
        /// </summary>
        public OfPieTypeValues OfPieType
        {
            // Only the exact text "bar" gives Bar; "pie", any other text, or a missing element or
            // attribute gives Pie.
            get
            {
                string ofPieTypeString = GetChartTypeXElement()
                    .Element(XName.Get("ofPieType", Document.c.NamespaceName))?.Attribute(XName.Get("val"))?.Value;

                if (ofPieTypeString == "bar")
                    return OfPieTypeValues.Bar;
                else
                    return OfPieTypeValues.Pie;
            }
            // Writes "bar" or "pie" into the existing c:ofPieType val; when the element or
            // attribute is missing, the null-conditional chain makes the call do nothing.
            set
            {
                string ofPieTypeString = value == OfPieTypeValues.Bar ? "bar" : "pie";

                GetChartTypeXElement()
                    .Element(XName.Get("ofPieType", Document.c.NamespaceName))?
                    .Attribute(XName.Get("val"))?
                    .SetValue(ofPieTypeString);
            }
        }

        /// <summary>
        /// Specifies the gap width (distance between the first pie and the second pie or bar), between 0% and 500%.
        /// </summary>
        public int GapWidth
        {
            // A missing element or attribute reads as 100, the template default; e.g. val="150"
            // returns 150.
            get
            {
                return Convert.ToInt32(GetChartTypeXElement()
                    .Element(XName.Get("gapWidth", Document.c.NamespaceName))?.Attribute(XName.Get("val"))?.Value ?? "100");

            }
            // Values outside 0 to 500 throw before any XML is touched; a valid value is written
            // with the invariant culture into an existing c:gapWidth only.
            set
            {
                if (value < 0 || value > 500)
                {
                    throw new ArgumentException("GapWidth must be between 0% and 500%!");
                }

                GetChartTypeXElement()
                    .Element(XName.Get("gapWidth", Document.c.NamespaceName))?
                    .Attribute(XName.Get("val"))?
                    .SetValue(value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        ///Specifies the second pie size, between 5% and 200%.
        /// </summary>
        public int SecondPieSize
        {
            // Falls back to 75, the template default, when c:secondPieSize or its val is absent.
            get
            {
                return Convert.ToInt32(GetChartTypeXElement()
                    .Element(XName.Get("secondPieSize", Document.c.NamespaceName))?.Attribute(XName.Get("val"))?.Value ?? "75");
            }
            // The range 5 to 200 is checked first; like GapWidth, nothing is added when the
            // element is missing.
            set
            {
                if (value < 5 || value > 200)
                {
                    throw new ArgumentException("SecondPieSize must be between 5% and 200%!");
                }

                GetChartTypeXElement()
                    .Element(XName.Get("secondPieSize", Document.c.NamespaceName))?
                    .Attribute(XName.Get("val"))?
                    .SetValue(value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// <para>The series type allowed in this Chart.</para>
        /// Always Type = PieSeries.
        /// </summary>
        protected override Type AllowedSeriesType
        {
            get { return typeof(PieSeries); }
        }

        [Obsolete("OfPieChart() is obsolete. Use Document.AddChart<OfPieChart>() instead.")]
        public OfPieChart()
        {
        }

        internal OfPieChart(Paragraph parentParagraph, PackageRelationship packageRelationship, PackagePart packagePart, XDocument chartDocument, XElement plotArea) : base(parentParagraph, packageRelationship, packagePart, chartDocument, plotArea)
        {
        }

        /// <summary>
        /// Default markup: a pie-of-pie with varied colours, gap width 100, second pie size 75, and
        /// series lines styled from the tx1 scheme colour.
        /// </summary>
        protected override XElement CreateExternalChartXml()
        {
            return XElement.Parse(
                @"<c:ofPieChart xmlns:c=""http://schemas.openxmlformats.org/drawingml/2006/chart"" xmlns:a=""http://schemas.openxmlformats.org/drawingml/2006/main"">
                <c:ofPieType val=""pie""/>
                <c:varyColors val=""1""/>
                <c:gapWidth val=""100""/>
                <c:secondPieSize val=""75""/>
                <c:serLines>
                  <c:spPr>
                    <a:ln w=""9525"" cap=""flat"" cmpd=""sng"" algn=""ctr"">
                      <a:solidFill>
                        <a:schemeClr val=""tx1"">
                        <a:lumMod val=""35000""/>
                        <a:lumOff val=""65000""/>
                        </a:schemeClr>
                      </a:solidFill>
                      <a:round/>
                    </a:ln>
                    <a:effectLst/>
                  </c:spPr>
                </c:serLines>
            </c:ofPieChart>");
        }

        /// <summary>
        /// Searches all descendants of the chart XML for the first element named ofPieChart in any
        /// namespace; returns null when no chart XML is loaded.
        /// </summary>
        protected override XElement GetChartTypeXElement()
        {
            var xml = ExternalXml;

            if (xml == null) return null;

            return xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "ofPieChart");
        }

        protected override string GetChartTypeXmlName()
        {
            return "ofPieChart";
        }
    }
}
