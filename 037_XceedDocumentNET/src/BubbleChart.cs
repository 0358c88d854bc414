/*
 * Manages a bubble chart whose c:bubbleChart element lives in ExternalXml. CreateExternalChartXml
 * supplies that element, BubbleScale reads and writes its bubbleScale child, and CreateChartAxis
 * adds two value axes. Only BubbleSeries are accepted, and CreateSeries wraps loaded series
 * elements as BubbleSeries. ReplaceDataPoint and AdjustXml write each bubble series' picture,
 * marker and data point XML.
 */
namespace Xceed.Document.NET
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.Linq;
    using System.IO.Packaging;
    using System.Globalization;

    /// <summary>
    /// Class for managing Bubble Chart.
    /// </summary>
    public class BubbleChart : BaseChart
    {
        /// <summary>
        /// Returned when bubbleScale is missing or unparsable; it matches the val of 100 in the
        /// CreateExternalChartXml template.
        /// </summary>
        private const int DefaultBubbleScale = 100;

        #region Public API

        /// <summary>
        /// Determines scaling of the bubbles in relation to their chart size. The more the number, the bigger the bubbles.
        /// </summary>
        /// <value>The <see cref="System.Int32"/>.</value>
        /// <exception cref="System.ArgumentException">BubbleScale must be between 0 and 300!</exception>
        public int BubbleScale
        {
            get
            {
                var bubbleScaleElement = GetChartTypeXElement()?.Element(Xceed.Document.NET.Document.c + "bubbleScale");
                if (bubbleScaleElement != null)
                {
                    var valAttr = bubbleScaleElement.Attribute("val");
                    if (valAttr != null && int.TryParse(valAttr.Value, out int scale))
                    {
                        return scale;
                    }
                }

                return DefaultBubbleScale;
            }
            set
            {
                // The range is inclusive, so 300 is accepted and 301 throws ArgumentException.
                if (value < 0 || value > 300)
                {
                    throw new ArgumentException("BubbleScale must be between 0 and 300!");
                }

                // With no chart-type element, as when ExternalXml is unset, the value is silently
                // dropped; otherwise the existing element is updated or a new one is appended.
                var chartTypeXml = GetChartTypeXElement();
                var bubbleScaleElement = chartTypeXml?.Element(Xceed.Document.NET.Document.c + "bubbleScale");

                if (bubbleScaleElement != null)
                {
                    bubbleScaleElement.SetAttributeValue("val", value.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    var newBubbleScale = new XElement(Xceed.Document.NET.Document.c + "bubbleScale");
                    newBubbleScale.SetAttributeValue("val", value.ToString(CultureInfo.InvariantCulture));
                    chartTypeXml?.Add(newBubbleScale);
                }
            }
        }

        /// <summary>
        /// Gets the values axis.
        /// </summary>
        public List<ValueAxis> ValuesAxis
        {
            get
            {
                var valueAxis = new List<ValueAxis>();

                // Collects every valAx below ExternalXml, which includes both axes made by
                // CreateChartAxis since both are value axes. Throws NullReferenceException when
                // ExternalXml is null.
                foreach (var valueAxee in ExternalXml.Descendants(Xceed.Document.NET.Document.c + "valAx"))
                {
                    valueAxis.Add(new ValueAxis(valueAxee));
                }

                return valueAxis;
            }
        }

        #endregion Public API

        #region Internal Methods and Properties

        /// <summary>
        /// Creates the series.
        /// </summary>
        protected override BaseSeries CreateSeries(XElement element)
        {
            return new BubbleSeries(element);
        }

        /// <summary>
        /// Gets the type of the series.
        /// </summary>
        protected override Type AllowedSeriesType
        {
            get
            {
                return typeof(BubbleSeries);
            }
        }

        #endregion Internal Methods and Properties

        #region D3 Methods and Properties

        [Obsolete("BubbleChart() is obsolete. Use Document.AddChart<BubbleChart>() instead.")]
        public BubbleChart() : base()
        {
            // Every instance created through this obsolete constructor runs the license check.
            Licenser.VerifyLicense();
        }

        /// <summary>
        /// Takes the chart parts and XML and passes them unchanged to BaseChart.
        /// </summary>
        internal BubbleChart(Paragraph parentParagraph,
            PackageRelationship _packageRelationship,
            PackagePart packagePart,
            XDocument chartDocument,
            XElement plotArea) : base(parentParagraph, _packageRelationship, packagePart, chartDocument, plotArea) { }

        #endregion D3 Methods and Properties

        protected override XElement CreateExternalChartXml()
        {
            var tmp = @"<c:bubbleChart xmlns:c=""http://schemas.openxmlformats.org/drawingml/2006/chart"">
                <c:varyColors val=""1""/>
                <c:bubbleScale val=""100""/>
              </c:bubbleChart>";

            return XElement.Parse(tmp);
        }

        protected override XElement GetChartTypeXElement()
        {
            if (ExternalXml == null)
            {
                return null;
            }
            // Matches by local name only; SingleOrDefault throws InvalidOperationException if more
            // than one bubbleChart element exists.
            return ExternalXml
                .Descendants()
                .Where(chartElement => chartElement.Name.LocalName == "bubbleChart")
                .SingleOrDefault();
        }

        protected override string GetChartTypeXmlName()
        {
            // Yields "bubbleChart" when such an element exists, otherwise null.
            return ExternalXml?
                .Descendants()
                .FirstOrDefault(element => element.Name.LocalName == "bubbleChart")?.Name.LocalName;
        }

        protected override void CreateChartAxis(XElement chartXml, XElement plotAreaXml)
        {
            // Both axes are built with CreateValAxXml, each given the two generated ids in swapped
            // order so each refers to the other; nothing is added when IsAxisExist is false.
            if (IsAxisExist)
            {
                var catAxisID = Axis.GenerateAxisPositionId();
                var valAxisID = Axis.GenerateAxisPositionId();

                var catAxisIDXml = XElement.Parse(string.Format(@"<c:axId val='{0}' xmlns:c=""http://schemas.openxmlformats.org/drawingml/2006/chart""/>", catAxisID));
                var valAxisIDXml = XElement.Parse(string.Format(@"<c:axId val='{0}' xmlns:c=""http://schemas.openxmlformats.org/drawingml/2006/chart""/>", valAxisID));

                var valAxisXml = ValueAxis.CreateValAxXml(catAxisID, ValueAxis.BottomAxPos, valAxisID);
                var catAxisXml = ValueAxis.CreateValAxXml(valAxisID, ValueAxis.LeftAxPos, catAxisID);

                // The axId elements go into chartXml in the same category-then-value order in
                // which the axes are added to the plot area.
                chartXml.Add(catAxisIDXml);
                chartXml.Add(valAxisIDXml);
                plotAreaXml.Add(valAxisXml);
                plotAreaXml.Add(catAxisXml);
            }
        }

        internal override void ReplaceDataPoint()
        {
            // Series that are not BubbleSeries are skipped.
            foreach (var serie in Series)
            {
                var bubbleSerie = serie as BubbleSeries;

                if (bubbleSerie != null)
                {
                    AdjustXml(bubbleSerie);
                }
            }
        }

        internal override void AdjustXml(BaseSeries serie)
        {
            var bubbleSerie = serie as BubbleSeries;

            if (bubbleSerie != null)
            {
                // A picture is appended only when the chart has a package part. The marker, the
                // data point picture and the data point XML are then written in that order.
                if (bubbleSerie.IsPicture() && PackagePart != null)
                {
                    bubbleSerie.AppendPicture();
                }

                bubbleSerie.AddMarker();
                bubbleSerie.DataPointsPicture(this);
                bubbleSerie.AddDataPointXml();
            }
            else
            {
                // Other series types fall back to the base chart's handling.
                base.AdjustXml(serie);
            }
        }
    }
}
