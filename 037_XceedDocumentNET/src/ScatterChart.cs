/*
 * Represents an XY scatter chart whose settings live in a c:scatterChart element and whose two
 * axes are both value axes. When axes are enabled, CreateChartAxis links the chart element to a
 * bottom and a left c:valAx that refer to each other's ids. Before data points are written,
 * ReplaceDataPoint passes each ScatterSeries through AdjustXml, which handles pictures, markers
 * and point XML in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO.Packaging;

namespace Xceed.Document.NET
{
    /// <summary>
    /// <para>A scatter chart shows numeric values on two value axes (XY).</para>
    /// Implements the <see cref = "Xceed.Document.NET.BaseChart" />
    /// </summary>
    /// <seealso cref = "Xceed.Document.NET.BaseChart" />
    public class ScatterChart : BaseChart
    {
        /// <summary>
        /// Gets the Values axises of this Chart.
        /// </summary>
        public List<ValueAxis> ValuesAxis
        {
            // Builds a new list on each call, with one ValueAxis per c:valAx found anywhere in the
            // chart XML, so adding to or removing from the returned list does not change the
            // chart.
            get
            {
                List<ValueAxis> valueAxises = new List<ValueAxis>();

                foreach (XElement axis in this.ExternalXml.Descendants(XName.Get("valAx", Document.c.NamespaceName)))
                {
                    valueAxises.Add(new ValueAxis(axis));
                }

                return valueAxises;
            }
        }

        protected override BaseSeries CreateSeries(XElement element)
        {
            return new ScatterSeries(element);
        }

        protected override Type AllowedSeriesType
        {
            get { return typeof(ScatterSeries); }
        }

        [Obsolete("ScatterChart() is obsolete. Use Document.AddChart<ScatterChart>() instead.")]
        public ScatterChart()
        {
            Licenser.VerifyLicense();
        }

        internal ScatterChart(Paragraph parentParagraph, PackageRelationship _packageRelationship, PackagePart packagePart, XDocument chartDocument, XElement plotArea) : base(parentParagraph, _packageRelationship, packagePart, chartDocument, plotArea)
        {
        }

        /// <summary>
        /// The template uses the smoothMarker scatter style with varied colours.
        /// </summary>
        protected override XElement CreateExternalChartXml()
        {
            XElement externalChartXml = XElement.Parse(
                @"<c:scatterChart xmlns:c=""http://schemas.openxmlformats.org/drawingml/2006/chart"">
                <c:scatterStyle val=""smoothMarker""/>
                <c:varyColors val=""1""/>
              </c:scatterChart>");

            return externalChartXml;
        }

        protected override XElement GetChartTypeXElement()
        {
            if (ExternalXml == null) return null;

            // SingleOrDefault gives null when no scatterChart element exists and throws if there
            // are several.
            return ExternalXml.Descendants().Where(chartElement => chartElement.Name.LocalName == "scatterChart").SingleOrDefault();
        }

        protected override string GetChartTypeXmlName()
        {
            return ExternalXml?.Descendants().FirstOrDefault(element => element.Name.LocalName == "scatterChart")?.Name.LocalName;
        }

        /// <summary>
        /// Skipped when the chart has no axes. Two fresh ids are generated and each is added to the
        /// chart element as c:axId; each c:valAx gets its own id and the other's id as its last
        /// argument, so the bottom axis and the left axis refer to each other.
        /// </summary>
        protected override void CreateChartAxis(XElement chartXml, XElement plotAreaXml)
        {
            if (IsAxisExist)
            {
                string axisId1 = Axis.GenerateAxisPositionId();
                string axisId2 = Axis.GenerateAxisPositionId();

                XElement axis1 = XElement.Parse(string.Format("<c:axId val=\"{0}\" xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\"/>", axisId1));
                XElement axis2 = XElement.Parse(string.Format("<c:axId val=\"{0}\" xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\"/>", axisId2));

                XElement valAx1 = ValueAxis.CreateValAxXml(axisId1, ValueAxis.BottomAxPos, axisId2);
                XElement valAx2 = ValueAxis.CreateValAxXml(axisId2, ValueAxis.LeftAxPos, axisId1);

                chartXml.Add(axis1);
                chartXml.Add(axis2);

                plotAreaXml.Add(valAx1);
                plotAreaXml.Add(valAx2);
            }
        }

        /// <summary>
        /// Series that are not ScatterSeries are skipped here.
        /// </summary>
        internal override void ReplaceDataPoint()
        {
            foreach (var serie in Series)
            {
                ScatterSeries scatter = serie as ScatterSeries;
                if (scatter != null)
                {
                    AdjustXml(scatter);
                }
            }
        }

        internal override void AdjustXml(BaseSeries serie)
        {
            ScatterSeries scatter = serie as ScatterSeries;
            if (scatter != null)
            {

                // The series picture is appended only when the chart already has a package part;
                // otherwise this step is skipped and the later steps still run.
                if (scatter.IsPicture() && PackagePart != null)
                {
                    scatter.AppendPicture();
                }
                // Marker, data point pictures and data point XML are then written in this order
                // for every scatter series.
                scatter.AddMarker();
                scatter.DataPointsPicture(this);
                scatter.AddDataPointXml();

            }
            else
            {
                // Other series types use the base chart's handling.
                base.AdjustXml(serie);
            }
        }
    }
}
