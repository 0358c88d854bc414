/*
 * Wraps a chart marker element (c:marker) and reads or writes its symbol, size, fill colour,
 * outline colour and picture directly in that XML, so each property read reflects the element's
 * current children. The fill, outline and picture setters share the c:spPr child and call
 * RemoveFill before writing, so a new fill replaces whichever fill kind was there. An image set
 * through Image is only held in memory until AppendPicture is called with the chart's package
 * part. That call adds the image relationship and writes the blip reference, and it expects Image
 * and c:spPr to be present already, as the Image setter leaves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xceed.Document.NET;
using System.IO.Packaging;
using Xceed.Drawing;


namespace Xceed.Document.NET
{
    /// <summary>
    /// Represent a different marker for each point plotted on a chart.
    /// <example>
    /// <code>
    /// marker = new Marker();
    /// marker.SymbolType = MarkerSymbolType.CIRCLE;
    /// marker.Size = 10;
    /// marker.OutlineColor = Color.Blue;
    /// marker.SolidFill = Color.Red;
    /// chart.Marker = marker;
    /// </code>
    /// </example>
    /// </summary>
	public class Marker
    {
        /// <summary>
        /// Image chosen for a picture marker; it is held only here until AppendPicture writes a
        /// relationship to it into the chart part.
        /// </summary>
        private Image _pictureMarker;
        /// <summary>
        /// The type of marker for this data point.       
        /// </summary>
        public MarkerSymbolType? SymbolType 
        {
            // Maps the val attribute of c:symbol back to the enum by comparing each member's
            // lower-cased name with it. A missing marker element or symbol child yields null, but
            // a val that matches no member yields the enum's default value, because FirstOrDefault
            // over a value type gives default rather than null.
            get
            {
                if (Xml == null)
                    return null;

                var symbol = Xml.Element(XName.Get("symbol", Document.c.NamespaceName));
                if (symbol == null)
                    return null;               
                            
                return Enum.GetValues(typeof(MarkerSymbolType)).Cast<MarkerSymbolType>().
                    FirstOrDefault(x => x.ToString().ToLower().Equals(symbol.GetAttribute(XName.Get("val").ToString(), "")));        
            }

            // Appends c:symbol to the marker when needed, removes it when given null, and
            // otherwise stores the member name in lower case, the form the getter compares
            // against.
            set
            {
                var symbol = Xml.Element(XName.Get("symbol", Document.c.NamespaceName));

                if (symbol == null && value.HasValue)
                {
                    Xml.Add(new XElement(XName.Get("symbol", Document.c.NamespaceName)));
                    symbol = Xml.Element(XName.Get("symbol", Document.c.NamespaceName));
                }

                if (!value.HasValue)
                {
                    if (symbol != null)
                        symbol.Remove();
                    return;
                }

                symbol.SetAttributeValue(XName.Get("val"), value.ToString().ToLower());
            }
        }

        /// <summary>
        /// The size of this marker data point.
        /// </summary>
        public int? Size 
        {
            // Reads the val of c:size as an integer; missing marker XML or a missing size element
            // gives null, and a non-numeric val makes Convert.ToInt32 throw.
            get
            {
                if (Xml == null)
                    return null;

                var size = Xml.Element(XName.Get("size", Document.c.NamespaceName));

                if (size == null)
                    return null;

                return Convert.ToInt32(size.GetAttribute(XName.Get("val"), ""));
            }

            // Same add-if-missing, remove-on-null pattern as SymbolType; the number is written as
            // the attribute text, e.g. 10 becomes val="10".
            set
            { 
                var size = Xml.Element(XName.Get("size", Document.c.NamespaceName));

                if (size == null && value.HasValue)
                {
                    Xml.Add(new XElement(XName.Get("size", Document.c.NamespaceName)));
                    size = Xml.Element(XName.Get("size", Document.c.NamespaceName));
                }

                if (!value.HasValue)
                {
                    if (size != null)
                        size.Remove();
                    return;
                }

                size.SetAttributeValue(XName.Get("val"), value);
            }
        }

       
        /// <summary>
        /// The color for this marker data point.
        /// </summary>
        public Color? SolidFill 
        {
            // Follows c:spPr, then a:solidFill, then a:srgbClr; any missing step returns null.
            get
            {
                if (Xml == null)
                    return null;

                var spPr = Xml.Element(XName.Get("spPr", Document.c.NamespaceName));

                if (spPr == null)
                    return null;

                var solidFill = spPr.Element(XName.Get("solidFill", Document.a.NamespaceName));
                if (solidFill == null)
                    return null;                   

                // Reads srgbClr inside solidFill, giving null for other colour kinds; a leading
                // '#' is stripped before parsing.
                var srgbClr = solidFill.Element(XName.Get("srgbClr", Document.a.NamespaceName));
                if (srgbClr == null)
                    return null;

                return Color.Parse(srgbClr.GetAttribute(XName.Get("val"), "").Replace("#", ""));
            }

            // A pending image is cleared first, and a Picture symbol is removed, so a colour turns
            // the marker back into a plain filled shape.
            set
            {
                if (Image != null)
                {
                    Image = null;

                    if(SymbolType == MarkerSymbolType.Picture)
                    {
                        SymbolType = null;
                    }
                }

                var spPr = Xml.Element(XName.Get("spPr", Document.c.NamespaceName));

                if (spPr == null)
                {
                    Xml.Add(new XElement(XName.Get("spPr", Document.c.NamespaceName)));
                    spPr = Xml.Element(XName.Get("spPr", Document.c.NamespaceName));
                }
                // Strips the existing no, solid, gradient, pattern and picture fill from c:spPr,
                // so a solid fill is rebuilt below whenever a colour is given.
                RemoveFill(spPr);

                var solidFill = spPr.Element(XName.Get("solidFill", Document.a.NamespaceName));

                // The new a:solidFill goes right after a:prstGeom when that geometry element
                // exists, otherwise it becomes the first child of c:spPr, ahead of siblings such
                // as a:ln.
                if(solidFill == null && value.HasValue)
                {
                    var prstGeom = spPr.Element(XName.Get("prstGeom", Document.a.NamespaceName));

                    if (prstGeom != null)
                    {
                        prstGeom.AddAfterSelf(new XElement(XName.Get("solidFill", Document.a.NamespaceName)));
                    }
                    else
                    {
                        spPr.AddFirst(new XElement(XName.Get("solidFill", Document.a.NamespaceName)));
                    }                    
                    solidFill = spPr.Element(XName.Get("solidFill", Document.a.NamespaceName));
                }

                if (!value.HasValue)
                {
                    if (solidFill != null)
                    {
                        solidFill.Remove();
                        
                        // If there are no other elements in spPr, then remove spPr too
                        if (spPr.Elements().Count() == 0)
                        {
                            spPr.Remove();
                            return;
                        }
                    }
                }
                else
                {                     
                    // Any previous colour child is dropped before one a:srgbClr holding the
                    // colour's hex text is added, so the fill carries exactly one colour.
                    solidFill.Elements().Remove(); // Remove other elements to avoid error
                    var pictureSrgbClr = new XElement(XName.Get("srgbClr", Document.a.NamespaceName));
                    pictureSrgbClr.SetAttributeValue(XName.Get("val"), value.Value.ToHex());
                    solidFill.Add(pictureSrgbClr);
                }
            }
        }

        /// <summary>
        /// Only the setter is public; the getter is internal, used by the colour setter and by
        /// AppendPicture.
        /// </summary>
        public Image Image
        {
            internal get
            {
                return _pictureMarker;
            }

            set
            {
                // An existing solid colour is cleared through the SolidFill setter so the picture
                // takes its place as the marker's fill.
                Color? currentSolidFill = SolidFill;
                // Setting a new image overrides fill color
                if (currentSolidFill != null)
                {
                    currentSolidFill = null;
                    SolidFill = currentSolidFill;
                }

                // A marker with no symbol is given the Picture symbol; a symbol already chosen is
                // left as it is.
                if (SymbolType == null)
                {
                    SymbolType = MarkerSymbolType.Picture;
                }

                var spPr = Xml.Element(XName.Get("spPr", Document.c.NamespaceName));

                if (spPr == null)
                {
                    Xml.Add(new XElement(XName.Get("spPr", Document.c.NamespaceName)));
                    spPr = Xml.Element(XName.Get("spPr", Document.c.NamespaceName));
                }
                // Fills are removed, but no a:blipFill is written yet; that waits for
                // AppendPicture, which needs the package part.
                RemoveFill(spPr);

                _pictureMarker = value;               
            }
        }

        /// <summary>
        /// The color for the outline of the marker.
        /// </summary>
        public Color? OutlineColor
        {
            // Walks c:spPr, a:ln, a:solidFill and a:srgbClr in turn and returns null at the first
            // level that is missing.
            get
            {
                var spPr = Xml.Element(XName.Get("spPr", Document.c.NamespaceName));

                if (spPr == null)
                    return null;

                var markerShadeProperties = spPr.Element(XName.Get("ln", Document.a.NamespaceName));
                if (markerShadeProperties == null)
                    return null;

                var solidFill = markerShadeProperties.Element(XName.Get("solidFill", Document.a.NamespaceName));
                if (solidFill == null)
                    return null;

                var srgbClr = solidFill.Element(XName.Get("srgbClr", Document.a.NamespaceName));
                if (srgbClr == null)
                    return null;

                return Color.Parse(srgbClr.GetAttribute(XName.Get("val"), "").Replace("#",""));
            }

            // Builds c:spPr and its a:ln line element when missing, then clears the line's fills.
            // A null value therefore leaves an empty a:ln, and a colour is inserted as an
            // a:solidFill holding one a:srgbClr, placed first inside a:ln.
            set
            {
                var spPr = Xml.Element(XName.Get("spPr", Document.c.NamespaceName));


                // If SpPr is missing then create it
                if (spPr == null)
                {
                    Xml.Add(new XElement(XName.Get("spPr", Document.c.NamespaceName)));
                    spPr = Xml.Element(XName.Get("spPr", Document.c.NamespaceName));
                }

                var markerShadeProperties = spPr.Element(XName.Get("ln", Document.a.NamespaceName));

                // If MarkerShadeProperties is missing then create it
                if (markerShadeProperties == null)
                {
                    spPr.Add(new XElement(XName.Get("ln", Document.a.NamespaceName)));
                    markerShadeProperties = spPr.Element(XName.Get("ln", Document.a.NamespaceName));
                }
                RemoveFill(markerShadeProperties);

                if (value.HasValue)
                {
                    var xSolidFill = new XElement(XName.Get("solidFill", Document.a.NamespaceName));
                    var xSrgbClr = new XElement(XName.Get("srgbClr", Document.a.NamespaceName), new XAttribute("val", value.Value.ToHex()));
                    xSolidFill.Add(xSrgbClr);
                    markerShadeProperties.AddFirst(xSolidFill);

                }
            }
        }

        internal XElement Xml { get; set; }

        /// <summary>
        /// Checks the licence, then starts from an empty c:marker element that the property setters
        /// fill in.
        /// </summary>
        public Marker()
        {
            Licenser.VerifyLicense();

            Xml = new XElement(XName.Get("marker", Document.c.NamespaceName));
        }

        /// <summary>
        /// Wraps a marker element that already sits in a chart, so edits go straight into that
        /// document.
        /// </summary>
        internal Marker(XElement xml)
        {
            Xml = xml;
        }

        /// <summary>
        /// Links the stored image to the chart part and points the marker's picture fill at it. It
        /// requires Image to be set and c:spPr to exist, as the Image setter leaves them.
        /// </summary>
        internal void AppendPicture(PackagePart packagePart)
        {
            // Derives the relationships part path from the chart part's path, e.g.
            // /word/charts/chart1.xml becomes /word/charts/_rels/chart1.xml.rels, and creates that
            // part when the package lacks it.
            var t = packagePart.Uri.OriginalString.Replace("/word/charts/", "");

            Uri uri = new Uri("/word/charts/_rels/" + t + ".rels", UriKind.Relative);
            if (!packagePart.Package.PartExists(uri))
            {
                HelperFunctions.CreateRelsPackagePart(packagePart.Package, uri);
            }
            
            // Reuses or adds an internal image relationship to the image's target and gets its id
            // for the r:embed attribute.
            var imageId = HelperFunctions.GetOrGenerateRel(Image._pr.TargetUri, packagePart, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image");

            var spPr = Xml.Element(XName.Get("spPr", Document.c.NamespaceName));
            var blipFill = spPr.Element(XName.Get("blipFill", Document.a.NamespaceName));

            if (blipFill == null)
            {
                // a:blipFill is placed first in c:spPr and given an a:blip child when missing; on
                // later calls only the embed attribute is rewritten.
                spPr.AddFirst(new XElement(XName.Get("blipFill", Document.a.NamespaceName)));
                blipFill = spPr.Element(XName.Get("blipFill", Document.a.NamespaceName));
            }
            var blip = blipFill.Element(XName.Get("blip", Document.a.NamespaceName));
            if (blip == null)
            {
                blipFill.Add(new XElement(XName.Get("blip", Document.a.NamespaceName)));
                blip = blipFill.Element(XName.Get("blip", Document.a.NamespaceName));
            }
            blip.SetAttributeValue(XName.Get("embed", Document.r.NamespaceName), imageId);
        }

        /// <summary>
        /// Removes the first a:noFill, a:solidFill, a:gradFill, a:pattFill and a:blipFill child of
        /// the given element, whichever exist, so one fill can replace another; other children such
        /// as a:ln stay.
        /// </summary>
        internal void RemoveFill(XElement element)
        {
            var noFill = element.Element(XName.Get("noFill", Document.a.NamespaceName));
            if (noFill != null)
            {
                noFill.Remove();
            }

            var solidFill = element.Element(XName.Get("solidFill", Document.a.NamespaceName));
            if (solidFill != null)
            {
                solidFill.Remove();
            }

            var gradFill = element.Element(XName.Get("gradFill", Document.a.NamespaceName));
            if (gradFill != null)
            {
                gradFill.Remove();
            }

            var pattFill = element.Element(XName.Get("pattFill", Document.a.NamespaceName));
            if (pattFill != null)
            {
                pattFill.Remove();
            }

            var blipFill = element.Element(XName.Get("blipFill", Document.a.NamespaceName));
            if (blipFill != null)
            {
                blipFill.Remove();
            }
        }


        /// <summary>
        /// Rebinds this marker to another element; later reads and writes go to that element
        /// instead.
        /// </summary>
        internal void MarkerXml(XElement xml)
        {
            Xml = xml;
        }
    }
}
