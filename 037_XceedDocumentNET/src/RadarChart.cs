/*
 * Represents a radar chart whose settings live in a c:radarChart element. New charts start from a
 * template with the marker radar style and varied colours, and each series element is read as a
 * RadarSeries.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO.Packaging;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Represents a Radar chart. Implements the <see cref = "Xceed.Document.NET.BaseChart" />
    /// related with https://support.office.com/en-us/article/Create-a-radar-chart-62258F5B-65E9-482A-BFD7-23A8D8B66A78
    /// </summary>
    /// <seealso cref = "Xceed.Document.NET.BaseChart" />
	public class RadarChart : BaseChart
	{
        protected override BaseSeries CreateSeries(XElement element)
        {
            return new RadarSeries(element);
        }

        protected override Type AllowedSeriesType
        {
            get { return typeof(RadarSeries); }
        }

        [Obsolete("RadarChart() is obsolete. Use Document.AddChart<RadarChart>() instead.")]
        public RadarChart() 
		{
            // The public constructor checks the licence before anything else.
            Licenser.VerifyLicense();
        }

		internal RadarChart(Paragraph parentParagraph, PackageRelationship packageRelationship, PackagePart packagePart, XDocument chartDocument, XElement plotArea) : base(parentParagraph, packageRelationship, packagePart, chartDocument, plotArea)
		{
		}

        protected override XElement CreateExternalChartXml()
        {
            XElement externalChartXml = XElement.Parse(
                @"<c:radarChart xmlns:c=""http://schemas.openxmlformats.org/drawingml/2006/chart"">
                <c:radarStyle val=""marker""/>
                <c:varyColors val=""1""/>
              </c:radarChart>");

            return externalChartXml;
        }

        protected override XElement GetChartTypeXElement()
        {
            if (ExternalXml == null) return null;

            // SingleOrDefault returns null when no radarChart element exists and throws if more
            // than one does.
            return ExternalXml.Descendants().Where(chartElement => chartElement.Name.LocalName == "radarChart").SingleOrDefault();
        }

        protected override string GetChartTypeXmlName()
        {
            // Returns the literal name "radarChart" when such an element is present, otherwise
            // null, including when no chart XML is loaded.
            return ExternalXml?.Descendants().FirstOrDefault(element => element.Name.LocalName == "radarChart")?.Name.LocalName;
        }
    }
}
