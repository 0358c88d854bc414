/*
 * Gives charts in the extended chartEx format their package wiring and a property layer over the
 * chart XML. AddColorAndStyle writes a colors part, then a style part, then a relationships part
 * that points at both, all keyed by the same chart index. The other members walk the tree reached
 * through ExternalXml. Title and legend live under the cx chart element, while series settings go
 * through GetTargetSeriesElement, which by default picks the first series of the first
 * plotAreaRegion. Getters return a default when an element or attribute is missing, and most
 * setters create missing parents at fixed positions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using Xceed.Drawing;
using Xceed.Document.NET;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Abstract base for chartEx charts that overrides the base chart's part URI, content type and
    /// relationship type with chartEx values. Derived classes can change which series is edited by
    /// overriding GetTargetSeriesElement.
    /// </summary>
    public abstract class ExtensionChart : BaseChart
    {
        protected ExtensionChart()
        {
        }

        /// <summary>
        /// Passes the owning paragraph, the package relationship and part, and the loaded chart
        /// document with its plot area straight to BaseChart; no chartEx-specific state is set
        /// here.
        /// </summary>
        internal ExtensionChart(
          Paragraph parentParagraph,
          PackageRelationship packageRelationship,
          PackagePart packagePart,
          XDocument chartDocument,
          XElement plotArea)
          : base(parentParagraph, packageRelationship, packagePart, chartDocument, plotArea)
        {
        }

        /// <summary>
        /// The index goes into the file name as is, so index 3 gives /word/charts/chartEx3.xml.
        /// AddChartRelations builds its .rels name from the same pattern, so the two must change
        /// together.
        /// </summary>
        internal override string GetChartUri(int chartIndex) => $"/word/charts/chartEx{chartIndex}.xml";

        internal override string GetContentType() => "application/vnd.ms-office.chartex+xml";

        internal override string GetRelashionshipType() => "http://schemas.microsoft.com/office/2014/relationships/chartEx";

        /// <summary>
        /// Series elements are matched by this name in the CxNs namespace.
        /// </summary>
        protected override XName SeriesElementName => XName.Get("series", ExtensionChart.CxNs);

        /// <summary>
        /// The order matters: the relationships part written last names colors{n}.xml and
        /// style{n}.xml as its targets, so both parts are created first with the same _chartIndex.
        /// </summary>
        internal override void AddColorAndStyle()
        {
            this.AddChartColorXml();
            this.AddChartStyleXml();
            // Package.CreatePart throws InvalidOperationException when a part with the URI already
            // exists, so a second call for the same chart index fails on the colors part.
            this.AddChartRelations();
        }

        private void AddChartColorXml()
        {
            // With _chartIndex 2 the part is /word/charts/colors2.xml, the same target that
            // AddChartRelations writes for the chartColorStyle relationship.
            Uri uri = new Uri(string.Format("/word/charts/colors{0}.xml", (object)this._chartIndex), UriKind.Relative);
            // The part is created and filled in one step; ColorXml is written unchanged, and
            // disposing the writer at the end of the using block flushes the text into the part.
            using (StreamWriter streamWriter = new StreamWriter(new PackagePartStream(this.Document._package.CreatePart(uri, "application/vnd.ms-office.chartcolorstyle+xml", CompressionOption.Normal).GetStream())))
                streamWriter.Write(ExtensionChart.ColorXml);
        }

        private void AddChartStyleXml()
        {
            // Mirrors AddChartColorXml with the chartstyle content type and StyleXml; with
            // _chartIndex 2 the part is /word/charts/style2.xml.
            Uri uri = new Uri(string.Format("/word/charts/style{0}.xml", (object)this._chartIndex), UriKind.Relative);
            using (StreamWriter streamWriter = new StreamWriter(new PackagePartStream(this.Document._package.CreatePart(uri, "application/vnd.ms-office.chartstyle+xml", CompressionOption.Normal).GetStream())))
                streamWriter.Write(ExtensionChart.StyleXml);
        }

        private void AddChartRelations()
        {
            // The index is read once, so the .rels file name and both Target values below agree.
            int chartIndex = this._chartIndex;
            // The .rels file sits in a _rels folder beside chartEx{n}.xml, so under packaging
            // rules its relative targets colors{n}.xml and style{n}.xml resolve inside
            // /word/charts.
            Uri uri = new Uri(string.Format("/word/charts/_rels/chartEx{0}.xml.rels", (object)chartIndex), UriKind.Relative);
            // The part is created only after the checks below, right before its content is written.
            PackagePart mainDocumentPart = HelperFunctions.GetMainDocumentPart(this.Document._package);
            // With no main document part, or with no relationships on it (checked below), the
            // method returns before creating the .rels part. The colors and style parts already
            // written then have no relationship part naming them.
            if (mainDocumentPart == null)
                return;
            PackageRelationshipCollection relationships = mainDocumentPart.GetRelationships();
            if (relationships == null || relationships.Count<PackageRelationship>() <= 0)
                return;
            Uri settingsUri = new Uri("/word/settings.xml", UriKind.Relative);
            Uri webSettingsUri = new Uri("/word/webSettings.xml", UriKind.Relative);
            // The Id values for the two new relationships are the Ids that the main document part
            // uses for settings.xml and webSettings.xml, when both are found.
            string settingsId = GetRelationshipIdByTargetUri(relationships, settingsUri);
            string webSettingsId = GetRelationshipIdByTargetUri(relationships, webSettingsUri);
            // An empty Id from either lookup makes both Ids fall back to local values, because a
            // Relationship element needs a non-empty Id.
            if (string.IsNullOrEmpty(settingsId) || string.IsNullOrEmpty(webSettingsId))
            {
                // The two fallback Ids differ, so both Relationship elements in this part still
                // carry distinct Ids.
                settingsId = "rId1";
                webSettingsId = "rId2";
            }
            // Placeholders {0} and {2} take the two Ids, and {1} and {3} take the same chart
            // index. For example, with Ids rId1 and rId2 and index 2, the targets become
            // colors2.xml and style2.xml.
            string content = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n                                            <Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">\r\n                                                <Relationship Id=\"{0}\" Type=\"http://schemas.microsoft.com/office/2011/relationships/chartColorStyle\" Target=\"colors{1}.xml\"/>\r\n                                                <Relationship Id=\"{2}\" Type=\"http://schemas.microsoft.com/office/2011/relationships/chartStyle\" Target=\"style{3}.xml\"/>\r\n                                            </Relationships>", (object)settingsId, (object)chartIndex, (object)webSettingsId, (object)chartIndex);
            // The relationships part is created only here, after every early return, and it is
            // written the same way as the colors and style parts.
            PackagePart part = this.Document._package.CreatePart(uri, "application/vnd.openxmlformats-package.relationships+xml", CompressionOption.Normal);
            using (StreamWriter streamWriter = new StreamWriter(new PackagePartStream(part.GetStream())))
                streamWriter.Write(content);
        }

        /// <summary>
        /// The run is parsed anew on each call, so each caller gets its own tree and can edit it
        /// without affecting what other calls return.
        /// </summary>
        protected XElement CreateExtensionDrawingXml() => XElement.Parse("<w:r xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">\r\n                <mc:AlternateContent xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\">\r\n                  <mc:Choice Requires=\"cx1\" xmlns:cx1=\"http://schemas.microsoft.com/office/drawing/2015/9/8/chartex\">\r\n                    <w:drawing xmlns=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">\r\n                      <wp:inline xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\">\r\n                        <wp:extent cx=\"5486400\" cy=\"3200400\"/>\r\n                        <wp:effectExtent l=\"0\" t=\"0\" r=\"19050\" b=\"19050\"/>\r\n                        <wp:docPr id=\"1\" name=\"chart\"/>\r\n                        <wp:cNvGraphicFramePr/>\r\n                        <a:graphic xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\">\r\n                          <a:graphicData uri=\"http://schemas.microsoft.com/office/drawing/2014/chartex\">\r\n                            <cx:chart xmlns:cx=\"http://schemas.microsoft.com/office/drawing/2014/chartex\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" r:id=\"rIdX\"/>\r\n                          </a:graphicData>\r\n                        </a:graphic>\r\n                      </wp:inline>\r\n                    </w:drawing>\r\n                  </mc:Choice>\r\n                </mc:AlternateContent>\r\n              </w:r>");

        /// <summary>
        /// Returns null when ExternalXml is null or has no direct chart child in CxNs; nearly every
        /// chart-level property below starts here.
        /// </summary>
        protected XElement GetCxChartElement() => this.ExternalXml?.Element(XName.Get("chart", ExtensionChart.CxNs));

        /// <summary>
        /// Uses Descendants rather than Element, so it finds the first plotAreaRegion in document
        /// order at any depth under ExternalXml.
        /// </summary>
        protected XElement GetPlotAreaRegionElement()
        {
            XElement externalXml = this.ExternalXml;
            return externalXml == null ? null : externalXml.Descendants(XName.Get("plotAreaRegion", ExtensionChart.CxNs)).FirstOrDefault<XElement>();
        }

        /// <summary>
        /// By default the target is the first series directly under that region. Every series-level
        /// member uses this method: data labels, layout, hidden, format index, shape properties and
        /// data points. An override therefore changes which series all of them edit. When this
        /// returns null, their getters fall back to defaults and their setters do nothing.
        /// </summary>
        protected virtual XElement GetTargetSeriesElement() => this.GetPlotAreaRegionElement()?.Element(XName.Get("series", ExtensionChart.CxNs));

        /// <summary>
        /// The legend setters call this so that setting a legend position, alignment or overlay
        /// first creates a legend with defaults instead of being ignored.
        /// </summary>
        private void EnsureLegend()
        {
            if (this.ShowLegend)
                return;
            this.ShowLegend = true;
        }

        /// <summary>
        /// Returns the target series' existing dataLabels or creates one; the result is null only
        /// when there is no target series.
        /// </summary>
        protected XElement EnsureDataLabels()
        {
            XElement targetSeriesElement = this.GetTargetSeriesElement();
            if (targetSeriesElement == null)
                return null;
            XElement dataLabels = targetSeriesElement.Element(XName.Get("dataLabels", ExtensionChart.CxNs));
            if (dataLabels == null)
            {
                dataLabels = new XElement(XName.Get("dataLabels", ExtensionChart.CxNs));
                // A new dataLabels is placed right before dataId so it stays ahead of it; with no
                // dataId it is appended at the end of the series.
                XElement dataId = targetSeriesElement.Element(XName.Get("dataId", ExtensionChart.CxNs));
                if (dataId != null)
                    dataId.AddBeforeSelf(dataLabels);
                else
                    targetSeriesElement.Add(dataLabels);
            }
            return dataLabels;
        }

        /// <summary>
        /// Reads one attribute of dataLabels/visibility. Any missing step yields null, which counts
        /// as false, and so does "0" or any value other than "1" or a case-insensitive "true".
        /// </summary>
        private bool GetDataLabelVisibility(string attributeName)
        {
            string attributeValue = this.GetTargetSeriesElement()?.Element(XName.Get("dataLabels", ExtensionChart.CxNs))?.Element(XName.Get("visibility", ExtensionChart.CxNs))?.Attribute(attributeName)?.Value;
            return attributeValue == "1" || string.Equals(attributeValue, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates dataLabels and visibility when they are missing, then writes "1" or "0"; other
        /// attributes already on visibility are left as they are.
        /// </summary>
        private void SetDataLabelVisibility(string attributeName, bool visible)
        {
            XElement dataLabels = this.EnsureDataLabels();
            if (dataLabels == null)
                return;
            XElement visibility = dataLabels.Element(XName.Get("visibility", ExtensionChart.CxNs));
            if (visibility == null)
            {
                visibility = new XElement(XName.Get("visibility", ExtensionChart.CxNs));
                // A new visibility element goes before separator when one exists; otherwise it is
                // appended.
                XElement separator = dataLabels.Element(XName.Get("separator", ExtensionChart.CxNs));
                if (separator != null)
                    separator.AddBeforeSelf(visibility);
                else
                    dataLabels.Add(visibility);
            }
            visibility.SetAttributeValue(attributeName, visible ? "1" : "0");
        }

        /// <summary>
        /// Maps a numeric position value: 0 gives l, 1 gives t, 2 gives r, 3 gives b, and anything
        /// else gives t. Callers cast TitlePosition and LegendPosition to int. A value therefore
        /// survives a set-then-get round trip only when those enums' numeric values follow this l,
        /// t, r, b order.
        /// </summary>
        private static string SidePosToString(int ordinal)
        {
            switch (ordinal)
            {
                case 0: return "l";
                case 1: return "t";
                case 2: return "r";
                case 3: return "b";
                default: return "t";
            }
        }

        /// <summary>
        /// Unknown or missing text, null included, returns the caller's fallback; both callers pass
        /// Center.
        /// </summary>
        private static ElementAlignment ParsePosAlign(string value, ElementAlignment fallback)
        {
            switch (value)
            {
                case "min": return ElementAlignment.Min;
                case "max": return ElementAlignment.Max;
                case "ctr": return ElementAlignment.Center;
                default: return fallback;
            }
        }

        /// <summary>
        /// Every value other than Min and Max is written as "ctr".
        /// </summary>
        private static string PosAlignToString(ElementAlignment align)
        {
            switch (align)
            {
                case ElementAlignment.Min: return "min";
                case ElementAlignment.Max: return "max";
                default: return "ctr";
            }
        }

        /// <summary>
        /// Wraps the title's tx element; the result is null when there is no chart element, no
        /// title or no tx.
        /// </summary>
        public ExtensionChartTitle ExtensionChartTitle
        {
            get
            {
                XElement tx = this.GetCxChartElement()?.Element(XName.Get("title", ExtensionChart.CxNs))?.Element(XName.Get("tx", ExtensionChart.CxNs));
                return tx == null ? null : new ExtensionChartTitle(tx);
            }
            set
            {
                // When no title exists, the setter builds one with pos t, align ctr and overlay 0.
                // It does this even when value is null, so assigning null still leaves an empty
                // title element.
                XElement cxChartElement = this.GetCxChartElement();
                if (cxChartElement == null)
                    return;
                XElement title = cxChartElement.Element(XName.Get("title", ExtensionChart.CxNs));
                if (title == null)
                {
                    title = new XElement(XName.Get("title", ExtensionChart.CxNs), new object[3]
                    {
            new XAttribute("pos", "t"),
            new XAttribute("align", "ctr"),
            new XAttribute("overlay", "0")
                    });
                    XElement plotArea = cxChartElement.Element(XName.Get("plotArea", ExtensionChart.CxNs));
                    if (plotArea != null)
                        plotArea.AddBeforeSelf(title);
                    else
                        cxChartElement.AddFirst(title);
                }
                // Any old tx is removed first, so a new value replaces the text rather than adding
                // to it; value.Xml is appended after the title's other children.
                title.Element(XName.Get("tx", ExtensionChart.CxNs))?.Remove();
                if (value == null || value.Xml == null)
                    return;
                title.Add(value.Xml);
            }
        }

        /// <summary>
        /// Reads the plain text at title/tx/txData/v; a tx without txData or v reads as null.
        /// </summary>
        public string Title
        {
            get
            {
                XElement title = this.GetCxChartElement()?.Element(XName.Get("title", ExtensionChart.CxNs));
                return title == null ? null : title.Element(XName.Get("tx", ExtensionChart.CxNs))?.Element(XName.Get("txData", ExtensionChart.CxNs))?.Element(XName.Get("v", ExtensionChart.CxNs))?.Value;
            }
            set
            {
                XElement cxChartElement = this.GetCxChartElement();
                if (cxChartElement == null)
                    return;
                XElement title = cxChartElement.Element(XName.Get("title", ExtensionChart.CxNs));
                // Null removes the whole title, including its pos, align and overlay. After that,
                // the TitlePosition, TitleAlignment and TitleOverlay setters do nothing until a
                // title is set again. An empty string is not null and writes an empty v.
                if (value == null)
                {
                    title?.Remove();
                }
                else
                {
                    if (title == null)
                    {
                        title = new XElement(XName.Get("title", ExtensionChart.CxNs), new object[3]
                        {
              new XAttribute("pos", "t"),
              new XAttribute("align", "ctr"),
              new XAttribute("overlay", "0")
                        });
                        // A new title is placed before plotArea; without a plotArea it becomes the
                        // first child of the chart element.
                        XElement plotArea = cxChartElement.Element(XName.Get("plotArea", ExtensionChart.CxNs));
                        if (plotArea != null)
                            plotArea.AddBeforeSelf(title);
                        else
                            cxChartElement.AddFirst(title);
                    }
                    else
                    {
                        // An existing title keeps its attribute values; only missing attributes
                        // are filled with the defaults a new title gets.
                        if (title.Attribute("pos") == null)
                            title.Add(new XAttribute("pos", "t"));
                        if (title.Attribute("align") == null)
                            title.Add(new XAttribute("align", "ctr"));
                        if (title.Attribute("overlay") == null)
                            title.Add(new XAttribute("overlay", "0"));
                    }
                    XElement tx = title.Element(XName.Get("tx", ExtensionChart.CxNs));
                    if (tx == null)
                    {
                        tx = new XElement(XName.Get("tx", ExtensionChart.CxNs));
                        // tx goes first in the title, ahead of any other child, while txData and v
                        // are appended inside it.
                        title.AddFirst(tx);
                    }
                    XElement txData = tx.Element(XName.Get("txData", ExtensionChart.CxNs));
                    if (txData == null)
                    {
                        txData = new XElement(XName.Get("txData", ExtensionChart.CxNs));
                        tx.Add(txData);
                    }
                    XElement v = txData.Element(XName.Get("v", ExtensionChart.CxNs));
                    if (v == null)
                        txData.Add(new XElement(XName.Get("v", ExtensionChart.CxNs), value));
                    else
                        v.Value = value;
                }
            }
        }

        public TitlePosition TitlePosition
        {
            get
            {
                // A missing title, a missing pos attribute, or text other than l, t, r or b reads
                // as Top.
                return (this.GetCxChartElement()?.Element(XName.Get("title", ExtensionChart.CxNs))?.Attribute("pos")?.Value) switch
                {
                    "l" => TitlePosition.Left,
                    "t" => TitlePosition.Top,
                    "r" => TitlePosition.Right,
                    "b" => TitlePosition.Bottom,
                    _ => TitlePosition.Top,
                };
            }
            set
            {
                // Unlike the legend setters, this does not create a title. Set Title or
                // ExtensionChartTitle first, or the value is dropped.
                XElement title = this.GetCxChartElement()?.Element(XName.Get("title", ExtensionChart.CxNs));
                if (title == null)
                    return;
                string pos = ExtensionChart.SidePosToString((int)value);
                title.SetAttributeValue("pos", pos);
            }
        }

        public ElementAlignment TitleAlignment
        {
            // A missing title or attribute, or unknown text, reads as Center.
            get => ExtensionChart.ParsePosAlign(this.GetCxChartElement()?.Element(XName.Get("title", ExtensionChart.CxNs))?.Attribute("align")?.Value, ElementAlignment.Center);
            set
            {
                XElement title = this.GetCxChartElement()?.Element(XName.Get("title", ExtensionChart.CxNs));
                if (title == null)
                    return;
                title.SetAttributeValue("align", ExtensionChart.PosAlignToString(value));
            }
        }

        public bool TitleOverlay
        {
            get
            {
                // Only "1" or a case-insensitive "true" is true; an absent title or attribute
                // reads false, matching the overlay 0 that a new title gets.
                string overlay = this.GetCxChartElement()?.Element(XName.Get("title", ExtensionChart.CxNs))?.Attribute("overlay")?.Value;
                return overlay == "1" || string.Equals(overlay, "true", StringComparison.OrdinalIgnoreCase);
            }
            set
            {
                XElement title = this.GetCxChartElement()?.Element(XName.Get("title", ExtensionChart.CxNs));
                if (title == null)
                    return;
                title.SetAttributeValue("overlay", value ? "1" : "0");
            }
        }

        /// <summary>
        /// Visibility is just the presence of a legend element under the chart element; its
        /// attributes play no part.
        /// </summary>
        public bool ShowLegend
        {
            get => this.GetCxChartElement()?.Element(XName.Get("legend", ExtensionChart.CxNs)) != null;
            set
            {
                XElement cxChartElement = this.GetCxChartElement();
                if (cxChartElement == null)
                    return;
                XElement legend = cxChartElement.Element(XName.Get("legend", ExtensionChart.CxNs));
                if (value)
                {
                    // An existing legend is kept with its attributes; a new one is appended at the
                    // end of the chart element with pos r, align ctr and overlay 0.
                    if (legend != null)
                        return;
                    cxChartElement.Add(new XElement(XName.Get("legend", ExtensionChart.CxNs), new object[3]
                    {
            new XAttribute("pos", "r"),
            new XAttribute("align", "ctr"),
            new XAttribute("overlay", "0")
                    }));
                }
                else
                {
                    // Hiding removes the element, so its position, alignment and overlay are lost;
                    // showing it again restores only the defaults.
                    legend?.Remove();
                }
            }
        }

        public LegendPosition LegendPosition
        {
            get
            {
                // Unlike the title getter, a missing or unknown pos, including a missing legend,
                // reads as Right, the side a new legend gets.
                return (this.GetCxChartElement()?.Element(XName.Get("legend", ExtensionChart.CxNs))?.Attribute("pos")?.Value) switch
                {
                    "l" => LegendPosition.Left,
                    "t" => LegendPosition.Top,
                    "b" => LegendPosition.Bottom,
                    _ => LegendPosition.Right,
                };
            }
            set
            {
                // EnsureLegend runs first, so this setter also makes the legend visible; the null
                // check below only covers a missing chart element.
                this.EnsureLegend();
                XElement legend = this.GetCxChartElement()?.Element(XName.Get("legend", ExtensionChart.CxNs));
                if (legend == null)
                    return;
                string pos = ExtensionChart.SidePosToString((int)value);
                legend.SetAttributeValue("pos", pos);
            }
        }

        public ElementAlignment LegendAlignment
        {
            // A missing legend or attribute, or unknown text, reads as Center.
            get => ExtensionChart.ParsePosAlign(this.GetCxChartElement()?.Element(XName.Get("legend", ExtensionChart.CxNs))?.Attribute("align")?.Value, ElementAlignment.Center);
            set
            {
                // As with LegendPosition, setting the alignment creates the legend when it is
                // absent.
                this.EnsureLegend();
                XElement legend = this.GetCxChartElement()?.Element(XName.Get("legend", ExtensionChart.CxNs));
                if (legend == null)
                    return;
                legend.SetAttributeValue("align", ExtensionChart.PosAlignToString(value));
            }
        }

        public bool LegendOverlay
        {
            get
            {
                string overlay = this.GetCxChartElement()?.Element(XName.Get("legend", ExtensionChart.CxNs))?.Attribute("overlay")?.Value;
                return overlay == "1" || string.Equals(overlay, "true", StringComparison.OrdinalIgnoreCase);
            }
            set
            {
                // Setting the overlay also shows the legend, and false writes "0" rather than
                // removing the attribute.
                this.EnsureLegend();
                XElement legend = this.GetCxChartElement()?.Element(XName.Get("legend", ExtensionChart.CxNs));
                if (legend == null)
                    return;
                legend.SetAttributeValue("overlay", value ? "1" : "0");
            }
        }

        public ParentLabelLayout ParentLabelLayout
        {
            get
            {
                // A missing layoutPr, parentLabelLayout or val, or any text other than none or
                // overlapping, reads as Banner.
                string layout = this.GetTargetSeriesElement()?.Element(XName.Get("layoutPr", ExtensionChart.CxNs))?.Element(XName.Get("parentLabelLayout", ExtensionChart.CxNs))?.Attribute("val")?.Value;
                if (layout == "none")
                    return ParentLabelLayout.None;
                return layout == "overlapping" ? ParentLabelLayout.Overlapping : ParentLabelLayout.Banner;
            }
            set
            {
                XElement targetSeriesElement = this.GetTargetSeriesElement();
                if (targetSeriesElement == null)
                    return;
                XElement layoutPr = targetSeriesElement.Element(XName.Get("layoutPr", ExtensionChart.CxNs));
                if (layoutPr == null)
                {
                    // A new layoutPr goes after dataId, or at the end of the series when there is
                    // no dataId.
                    layoutPr = new XElement(XName.Get("layoutPr", ExtensionChart.CxNs));
                    XElement dataId = targetSeriesElement.Element(XName.Get("dataId", ExtensionChart.CxNs));
                    if (dataId != null)
                        dataId.AddAfterSelf(layoutPr);
                    else
                        targetSeriesElement.Add(layoutPr);
                }
                XElement parentLabelLayout = layoutPr.Element(XName.Get("parentLabelLayout", ExtensionChart.CxNs));
                if (parentLabelLayout == null)
                {
                    parentLabelLayout = new XElement(XName.Get("parentLabelLayout", ExtensionChart.CxNs));
                    // parentLabelLayout is placed first inside layoutPr, and any other children
                    // already there stay after it.
                    layoutPr.AddFirst(parentLabelLayout);
                }
                string layout;
                switch (value)
                {
                    case ParentLabelLayout.None:
                        layout = "none";
                        break;
                    case ParentLabelLayout.Overlapping:
                        layout = "overlapping";
                        break;
                    // Banner, and any value outside the named cases, is written as "banner".
                    default:
                        layout = "banner";
                        break;
                }
                parentLabelLayout.SetAttributeValue("val", layout);
            }
        }

        /// <summary>
        /// These three properties share one visibility element, and each one sets only its own
        /// attribute on it.
        /// </summary>
        public bool DataLabelsShowSeriesName
        {
            get => this.GetDataLabelVisibility("seriesName");
            set => this.SetDataLabelVisibility("seriesName", value);
        }

        public bool DataLabelsShowCategoryName
        {
            get => this.GetDataLabelVisibility("categoryName");
            set => this.SetDataLabelVisibility("categoryName", value);
        }

        public bool DataLabelsShowValue
        {
            get => this.GetDataLabelVisibility("value");
            set => this.SetDataLabelVisibility("value", value);
        }

        public string DataLabelsNumberFormat
        {
            // Returns null when the series, dataLabels, numFmt or formatCode is missing.
            get => this.GetTargetSeriesElement()?.Element(XName.Get("dataLabels", ExtensionChart.CxNs))?.Element(XName.Get("numFmt", ExtensionChart.CxNs))?.Attribute("formatCode")?.Value;
            set
            {
                XElement dataLabels = this.EnsureDataLabels();
                if (dataLabels == null)
                    return;
                XElement numFmt = dataLabels.Element(XName.Get("numFmt", ExtensionChart.CxNs));
                // Null or empty removes numFmt entirely, which also drops its sourceLinked
                // attribute, so DataLabelsNumberFormatLinked then reads true again.
                if (string.IsNullOrEmpty(value))
                {
                    numFmt?.Remove();
                }
                else
                {
                    if (numFmt == null)
                    {
                        numFmt = new XElement(XName.Get("numFmt", ExtensionChart.CxNs));
                        // A new numFmt is placed first in dataLabels; an existing one keeps its
                        // place and its sourceLinked value.
                        dataLabels.AddFirst(numFmt);
                    }
                    numFmt.SetAttributeValue("formatCode", value);
                }
            }
        }

        public bool DataLabelsNumberFormatLinked
        {
            get
            {
                string sourceLinked = this.GetTargetSeriesElement()?.Element(XName.Get("dataLabels", ExtensionChart.CxNs))?.Element(XName.Get("numFmt", ExtensionChart.CxNs))?.Attribute("sourceLinked")?.Value;
                // A missing numFmt or sourceLinked reads as true, so only "0" or other text that
                // is neither "1" nor "true" gives false.
                return sourceLinked == null || sourceLinked == "1" || string.Equals(sourceLinked, "true", StringComparison.OrdinalIgnoreCase);
            }
            set
            {
                XElement dataLabels = this.EnsureDataLabels();
                if (dataLabels == null)
                    return;
                XElement numFmt = dataLabels.Element(XName.Get("numFmt", ExtensionChart.CxNs));
                if (numFmt == null)
                {
                    // Because the flag lives on numFmt, setting it on labels that have no number
                    // format creates numFmt with formatCode General.
                    numFmt = new XElement(XName.Get("numFmt", ExtensionChart.CxNs), new XAttribute("formatCode", "General"));
                    dataLabels.AddFirst(numFmt);
                }
                numFmt.SetAttributeValue("sourceLinked", value ? "1" : "0");
            }
        }

        public string DataLabelsSeparator
        {
            // An absent separator reads as ", ", so the getter returns that text even though
            // nothing is stored.
            get => this.GetTargetSeriesElement()?.Element(XName.Get("dataLabels", ExtensionChart.CxNs))?.Element(XName.Get("separator", ExtensionChart.CxNs))?.Value ?? ", ";
            set
            {
                XElement dataLabels = this.EnsureDataLabels();
                if (dataLabels == null)
                    return;
                XElement separator = dataLabels.Element(XName.Get("separator", ExtensionChart.CxNs));
                // Null or empty removes the separator, after which the getter reports ", " again;
                // a new separator is appended last in dataLabels.
                if (string.IsNullOrEmpty(value))
                {
                    separator?.Remove();
                }
                else
                {
                    if (separator == null)
                    {
                        separator = new XElement(XName.Get("separator", ExtensionChart.CxNs));
                        dataLabels.Add(separator);
                    }
                    separator.Value = value;
                }
            }
        }

        public bool SeriesHidden
        {
            get
            {
                // Only "1" or a case-insensitive "true" counts as hidden; the setter writes "0"
                // for false instead of removing the attribute.
                string hidden = this.GetTargetSeriesElement()?.Attribute("hidden")?.Value;
                return hidden == "1" || string.Equals(hidden, "true", StringComparison.OrdinalIgnoreCase);
            }
            set
            {
                XElement targetSeriesElement = this.GetTargetSeriesElement();
                if (targetSeriesElement == null)
                    return;
                targetSeriesElement.SetAttributeValue("hidden", value ? "1" : "0");
            }
        }

        public string PlotSurfaceShapePropertiesXml
        {
            // Returns the spPr element serialized as XML text, or null when any step is missing.
            get => this.GetPlotAreaRegionElement()?.Element(XName.Get("plotSurface", ExtensionChart.CxNs))?.Element(XName.Get("spPr", "http://schemas.openxmlformats.org/drawingml/2006/main"))?.ToString();
            set
            {
                XElement regionElement = this.GetPlotAreaRegionElement();
                if (regionElement == null)
                    return;
                XElement plotSurface = regionElement.Element(XName.Get("plotSurface", ExtensionChart.CxNs));
                if (plotSurface == null)
                {
                    // A new plotSurface is placed before the region's first series, or first in
                    // the region when there is no series.
                    plotSurface = new XElement(XName.Get("plotSurface", ExtensionChart.CxNs));
                    XElement series = regionElement.Element(XName.Get("series", ExtensionChart.CxNs));
                    if (series != null)
                        series.AddBeforeSelf(plotSurface);
                    else
                        regionElement.AddFirst(plotSurface);
                }
                XName name = XName.Get("spPr", "http://schemas.openxmlformats.org/drawingml/2006/main");
                // The old spPr is removed before the whitespace check, so null, empty or
                // whitespace clears the properties but keeps plotSurface. Any other text must be
                // one well-formed element, or XElement.Parse throws after the old spPr is already
                // gone. The parsed element must be spPr in the DrawingML main namespace for the
                // getter to find it.
                plotSurface.Element(name)?.Remove();
                if (string.IsNullOrWhiteSpace(value))
                    return;
                plotSurface.Add(XElement.Parse(value));
            }
        }

        public string ChartSpaceShapePropertiesXml
        {
            // Reads the spPr placed directly under ExternalXml, as a sibling of the cx chart
            // element rather than inside it.
            get => this.ExternalXml?.Element(XName.Get("spPr", "http://schemas.openxmlformats.org/drawingml/2006/main"))?.ToString();
            set
            {
                if (this.ExternalXml == null)
                    return;
                XName name = XName.Get("spPr", "http://schemas.openxmlformats.org/drawingml/2006/main");
                this.ExternalXml.Element(name)?.Remove();
                if (string.IsNullOrWhiteSpace(value))
                    return;
                XElement spPr = XElement.Parse(value);
                // The new spPr goes right after the chart element, or at the end of ExternalXml
                // when there is no chart element.
                XElement cxChartElement = this.ExternalXml.Element(XName.Get("chart", ExtensionChart.CxNs));
                if (cxChartElement != null)
                    cxChartElement.AddAfterSelf(spPr);
                else
                    this.ExternalXml.Add(spPr);
            }
        }

        public string SeriesShapePropertiesXml
        {
            // Series shape properties are the spPr directly under the target series.
            get => this.GetTargetSeriesElement()?.Element(XName.Get("spPr", "http://schemas.openxmlformats.org/drawingml/2006/main"))?.ToString();
            set
            {
                XElement targetSeriesElement = this.GetTargetSeriesElement();
                if (targetSeriesElement == null)
                    return;
                XName name = XName.Get("spPr", "http://schemas.openxmlformats.org/drawingml/2006/main");
                targetSeriesElement.Element(name)?.Remove();
                if (string.IsNullOrWhiteSpace(value))
                    return;
                XElement spPr = XElement.Parse(value);
                // The new spPr goes after the series tx when one exists; otherwise it becomes the
                // first child of the series.
                XElement tx = targetSeriesElement.Element(XName.Get("tx", ExtensionChart.CxNs));
                if (tx != null)
                    tx.AddAfterSelf(spPr);
                else
                    targetSeriesElement.AddFirst(spPr);
            }
        }

        /// <summary>
        /// Points are matched by comparing the idx attribute text with pointIndex.ToString(). An
        /// idx written as "05" therefore does not match point 5, and a second dataPt would be
        /// created.
        /// </summary>
        public void SetDataPointShapeProperties(uint pointIndex, string spPrXml)
        {
            XElement targetSeriesElement = this.GetTargetSeriesElement();
            if (targetSeriesElement == null)
                return;
            XElement dataPt = targetSeriesElement.Elements(XName.Get("dataPt", ExtensionChart.CxNs)).FirstOrDefault<XElement>(e => (string)e.Attribute("idx") == pointIndex.ToString());
            // Null, empty or whitespace removes the whole dataPt for that index, with every child
            // it holds, not just its spPr.
            if (string.IsNullOrWhiteSpace(spPrXml))
            {
                dataPt?.Remove();
            }
            else
            {
                if (dataPt == null)
                {
                    dataPt = new XElement(XName.Get("dataPt", ExtensionChart.CxNs), new XAttribute("idx", (object) pointIndex));
                    // The new dataPt goes before dataLabels, else before dataId, else before the
                    // last existing dataPt, else at the end. For example, in a series holding only
                    // tx and dataPt idx 2, point 5 is inserted before idx 2, so points are not
                    // kept sorted by index.
                    if ((targetSeriesElement.Element(XName.Get("dataLabels", ExtensionChart.CxNs)) ?? targetSeriesElement.Element(XName.Get("dataId", ExtensionChart.CxNs)) ?? targetSeriesElement.Elements(XName.Get("dataPt", ExtensionChart.CxNs)).LastOrDefault<XElement>()) is XElement anchor)
                        anchor.AddBeforeSelf(dataPt);
                    else
                        targetSeriesElement.Add(dataPt);
                }
                XName name = XName.Get("spPr", "http://schemas.openxmlformats.org/drawingml/2006/main");
                dataPt.Element(name)?.Remove();
                // Any old spPr of the point is dropped and the parsed one appended. A malformed
                // string throws from XElement.Parse, by which point a new dataPt may already have
                // been inserted.
                dataPt.Add(XElement.Parse(spPrXml));
            }
        }

        /// <summary>
        /// Same as passing null to SetDataPointShapeProperties, which removes the point's whole
        /// dataPt element.
        /// </summary>
        public void ClearDataPointShapeProperties(uint pointIndex) => this.SetDataPointShapeProperties(pointIndex, null);

        public uint? SeriesFormatIndex
        {
            get
            {
                uint result;
                // A missing series or attribute, or text that is not a valid unsigned integer,
                // gives null.
                return uint.TryParse(this.GetTargetSeriesElement()?.Attribute("formatIdx")?.Value, out result) ? new uint?(result) : new uint?();
            }
            set
            {
                XElement targetSeriesElement = this.GetTargetSeriesElement();
                if (targetSeriesElement == null)
                    return;
                // Null removes formatIdx; any other value is written as its decimal text.
                if (value.HasValue)
                    targetSeriesElement.SetAttributeValue("formatIdx", (object) value.Value);
                else
                    targetSeriesElement.Attribute("formatIdx")?.Remove();
            }
        }

        /// <summary>
        /// Every chartEx element name in this class is built in this namespace; spPr alone uses the
        /// DrawingML main namespace.
        /// </summary>
        protected static readonly string CxNs = "http://schemas.microsoft.com/office/drawing/2014/chartex";
    }
}
