/*
 * Models a chart data point element identified by its idx child, with an optional marker and an
 * explicit solid fill colour edited directly in the XML. The base class builds a point holding
 * only idx and parses Idx back from it. DataPoint rebuilds the same element and adds marker and
 * colour handling. Setting Marker swaps the marker element, but skips writing it for picture
 * markers, whose XML AddMarker or CheckMarker can add afterwards. The colour setter creates spPr
 * in schema position and replaces any existing fill choice.
 */
using System.IO.Packaging;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
    public abstract class DataPointBase
    {
        /// <summary>
        /// AppendPicture does nothing while this is null.
        /// </summary>
        internal XElement Xml { get; set; }
        internal PackagePart PackagePart { get; set; }
        internal virtual int Idx
        {
            get
            {
                // Throws if idx or its val attribute is missing, and Convert.ToInt32 throws on a
                // non-numeric value.
                return System.Convert.ToInt32(this.Xml.Element(XName.Get("idx", Document.mainChartNs.NamespaceName)).Attribute(XName.Get("val")).Value);
            }
        }

        internal DataPointBase(int idx)
        {
            this.Xml = new XElement(XName.Get("dPt", Document.mainChartNs.NamespaceName),
                                new XElement(XName.Get("idx", Document.mainChartNs.NamespaceName),
                                    new XAttribute(XName.Get("val"), idx.ToString())
                                )
                            );
        }
    }

    public class DataPoint : DataPointBase
    {
        /// <summary>
        /// Caches the wrapper for the marker element. It is null until the first read that finds
        /// one, or until a value is assigned.
        /// </summary>
        private Marker _marker = null;
        public Marker Marker {
            get {
                if (this._marker is not null)
                    return this._marker;

                // No wrapper is cached when the element is missing, so each later read checks the
                // XML again.
                var markerElement = this.Xml.Element(XName.Get("marker", Document.mainChartNs.NamespaceName));
                if (markerElement is not null) {
                    this._marker = new Marker(markerElement);
                    return this._marker;
                }

                return null;
            }
            set {
                // The old element is removed first, so assigning a marker does not leave two
                // marker children from one assignment.
                var markerElement = this.Xml.Element(XName.Get("marker", Document.mainChartNs.NamespaceName));
                if (markerElement is not null) {
                    markerElement.Remove();
                }

                // The cache is updated before the check below because IsPicture reads Marker and
                // must see the new value. A picture marker is therefore not inserted here.
                this._marker = value;

                if (value is not null && !IsPicture()) {
                    InsertMarkerXml(value.Xml);
                }
            }
        }

        // add marker before the elements that the schema places after it
        private void InsertMarkerXml(XElement markerXml)
        {
            var chartNs = Document.mainChartNs.NamespaceName;
            // The first sibling found in this priority order becomes the insertion point. In a
            // point holding idx and spPr, the marker lands between them. In a point holding only
            // idx, it is appended.
            var nextElement = this.Xml.Element(XName.Get("bubble3D", chartNs))
                ?? this.Xml.Element(XName.Get("explosion", chartNs))
                ?? this.Xml.Element(XName.Get("spPr", chartNs))
                ?? this.Xml.Element(XName.Get("pictureOptions", chartNs))
                ?? this.Xml.Element(XName.Get("extLst", chartNs));
            if (nextElement != null)
                nextElement.AddBeforeSelf(markerXml);
            else
                Xml.Add(markerXml);
        }

        public Color? Color
        {
            get
            {
                var spPr = this.Xml.Element(XName.Get("spPr", Document.mainChartNs.NamespaceName));
                var solidFillElement = spPr?.Element(XName.Get("solidFill", Document.drawingNs.NamespaceName));
                var colorString = solidFillElement?.Element(XName.Get("srgbClr", Document.drawingNs.NamespaceName))?.Attribute(XName.Get("val"))?.Value;

                // A missing or empty srgbClr value, or a fill that uses a scheme colour, returns
                // null. The stored hex is parsed as it is.
                if (!string.IsNullOrEmpty(colorString))
                {
                    return Xceed.Drawing.Color.Parse(colorString);
                }

                return null;
            }
            set
            {
                // Clearing removes only the first solidFill. spPr and any other fill kinds are
                // left in place.
                if (!value.HasValue)
                {
                    var spPr = this.Xml.Element(XName.Get("spPr", Document.mainChartNs.NamespaceName));
                    var solidFillElement = spPr?.Element(XName.Get("solidFill", Document.drawingNs.NamespaceName));
                    solidFillElement?.Remove();
                    return;
                }

                var spPrElement = GetOrCreateShapeProperties();
                string[] fillElementNames =
                [
                    "noFill", "solidFill", "gradFill",
                    "pattFill", "blipFill", "grpFill"
                ];

                // Elements().Remove() drops every child of each fill kind, including grpFill, so
                // the new solidFill is the only fill.
                foreach (var name in fillElementNames)
                {
                    spPrElement.Elements(XName.Get(name, Document.drawingNs.NamespaceName)).Remove();
                }

                var fillElement = new XElement(
                    XName.Get("solidFill", Document.drawingNs.NamespaceName),
                    new XElement(
                        XName.Get("srgbClr", Document.drawingNs.NamespaceName),
                        new XAttribute(XName.Get("val"),
                        value.Value.ToHex())));

                // The fill is placed before ln when an outline exists, and otherwise becomes the
                // first child of spPr.
                var outlineElement = spPrElement.Element(XName.Get("ln", Document.drawingNs.NamespaceName));
                if (outlineElement != null)
                    outlineElement.AddBeforeSelf(fillElement);
                else
                    spPrElement.AddFirst(fillElement);
            }
        }

        internal override int Idx
        {
            get
            {
                return System.Convert.ToInt32(this.Xml.Element(XName.Get("idx", Document.mainChartNs.NamespaceName)).Attribute(XName.Get("val")).Value);
            }
        }

        /// <summary>
        /// True for any solidFill, including a scheme colour that the Color getter reports as null.
        /// </summary>
        internal bool HasFill
        {
            get
            {
                var spPrElement = this.Xml.Element(XName.Get("spPr", Document.mainChartNs.NamespaceName));
                var solidFillElement = spPrElement?.Element(XName.Get("solidFill", Document.drawingNs.NamespaceName));
                return solidFillElement is not null;
            }
        }

        internal DataPoint(int idx) : base(idx)
        {
            // Replaces the element built by the base constructor with an identical one, so Xml
            // holds a fresh dPt with only idx.
            this.Xml = new XElement(XName.Get("dPt", Document.mainChartNs.NamespaceName),
                            new XElement(XName.Get("idx", Document.mainChartNs.NamespaceName),
                                new XAttribute(XName.Get("val"), idx.ToString())));
        }

        internal bool AddMarker()
        {
            // Returns whether a marker is present. Reading Marker here can wrap a marker element
            // that is already in the XML.
            if (this.Marker is not null)
            {
                // A marker element that the Marker setter already placed is kept, so the marker is
                // never duplicated; a picture marker is placed in schema order.
                if (this.Xml.Element(XName.Get("marker", Document.mainChartNs.NamespaceName)) is null)
                    InsertMarkerXml(this.Marker.Xml);
                return true;
            }

            return false;
        }

        internal bool IsPicture()
        {
            // A point without a marker is never a picture point.
            if (this.Marker is null)
                return false;
            return this.Marker.Image is not null;
        }

        internal void AppendPicture()
        {
            // Marker is dereferenced without a check, so when PackagePart is set a marker must
            // exist.
            if (this.PackagePart is not null) {
                this.Marker.AppendPicture(this.PackagePart);
            }
        }

        internal void MarkerXml()
        {
            var markerElement = this.Xml.Element(XName.Get("marker", Document.mainChartNs.NamespaceName));
            if (markerElement is not null)
            {
                if (this.Marker is null)
                    this.Marker = new Marker();
                // Hands the found element to the Marker object through Marker.MarkerXml.
                this.Marker.MarkerXml(markerElement);
            }
        }

        internal void CheckMarker()
        {
            var markerElement = this.Xml.Element(XName.Get("marker", Document.mainChartNs.NamespaceName));
            // Unlike InsertMarkerXml, this appends at the end of the point rather than in schema
            // position. It dereferences Marker, so a marker must already be assigned.
            if (markerElement == null)
            {
                // add marker to the end of the dPt element
                this.Xml.Add(this.Marker.Xml);
            }
        }

        /// <summary>
        /// Gets the existing spPr element or creates a new one in the correct position according to the schema
        /// </summary>
        /// <returns>The spPr XElement</returns>
        private XElement GetOrCreateShapeProperties()
        {
            var chartNs = Document.mainChartNs.NamespaceName;
            var spPrElement = this.Xml.Element(XName.Get("spPr", chartNs));

            if (spPrElement != null)
                return spPrElement;

            // create a new spPr element
            spPrElement = new XElement(XName.Get("spPr", chartNs));

            // Insert spPr in correct position according to CT_DPt schema
            // The schema order is: idx, invertIfNegative, marker, bubble3D, explosion, spPr, extLst
            // spPr must go after marker (if present) but before pictureOptions and extLst
            var pictureOptionsElement = this.Xml.Element(XName.Get("pictureOptions", chartNs));
            var extLstElement = this.Xml.Element(XName.Get("extLst", chartNs));

            // pictureOptions is preferred over extLst as the anchor. A point holding idx and
            // marker gets spPr appended after the marker.
            if (pictureOptionsElement != null)
            {
                pictureOptionsElement.AddBeforeSelf(spPrElement);
            }
            else if (extLstElement != null)
            {
                extLstElement.AddBeforeSelf(spPrElement);
            }
            else
            {
                this.Xml.Add(spPrElement);
            }

            // The element returned is the one now attached under Xml, so callers edit the point's
            // XML directly.
            return spPrElement;
        }
    }
}
