/*
 * Wraps a chart title element and exposes its text, text properties, fill colour, outline colour
 * and overlay flag by reading and editing the element's children in place. The colour getters walk
 * down the spPr, solidFill and srgbClr chain and return null at the first level that is missing.
 * The setters create missing containers in schema order through InsertBefore and clear the
 * previous fill through RemoveFill. When a value is cleared, the setters drop any container they
 * leave empty. Title and TextProperties cache their wrappers on the first successful read. The
 * parameterless constructor builds a default title, and the other constructor wraps existing XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
    public class ChartTitle
    {
        /// <summary>
        /// This is the c:title element that every member edits. The setters and the Title and
        /// TextProperties getters dereference it without a null check, while the SolidFill,
        /// OutlineColor and Overlay getters return null for a null Xml.
        /// </summary>
        internal XElement Xml { get; set; }

        /// <summary>
        /// Cached wrapper for c:tx. Once it is set, later replacement of c:tx inside Xml is not
        /// seen through Title.
        /// </summary>
        private ChartText _title;
        public ChartText Title
        {
            get
            {
                if (this._title is not null)
                    return this._title;

                // A missing c:tx returns null without caching anything, so the next read looks
                // again and picks up a c:tx added in the meantime.
                var tx = this.Xml.Element(XName.Get("tx", Document.mainChartNs.NamespaceName));
                if (tx is null)
                    return null;

                this._title = new ChartText(tx);
                return this._title;
            }
        }

        private TextProperties _textProperties;
        public TextProperties TextProperties
        {
            get
            {
                if (this._textProperties is not null)
                    return this._textProperties;

                // Same lazy pattern as Title, for c:txPr.
                var tx = this.Xml.Element(XName.Get("txPr", Document.mainChartNs.NamespaceName));
                if (tx is null)
                    return null;

                this._textProperties = new TextProperties(tx);
                return this._textProperties;
            }
        }

        /// <summary>
        /// Only an explicit srgbClr colour is reported. The default XML from CreateChartTitleXml
        /// fills spPr with a:schemeClr, so a fresh ChartTitle returns null here even though it has
        /// a fill.
        /// </summary>
        public Color? SolidFill
        {
            get
            {
                if (this.Xml == null)
                {
                    return null;
                }

                var spPrElement = this.Xml.Element(XName.Get("spPr", Document.mainChartNs.NamespaceName));
                if (spPrElement == null)
                {
                    return null;
                }

                var solidFillElement = spPrElement.Element(XName.Get("solidFill", Document.drawingNs.NamespaceName));
                if (solidFillElement == null)
                {
                    return null;
                }

                var srgbClrElement = solidFillElement.Element(XName.Get("srgbClr", Document.drawingNs.NamespaceName));
                if (srgbClrElement == null)
                {
                    return null;
                }

                var val = srgbClrElement.GetAttribute(XName.Get("val"), "");
                // Any '#' in the stored value is removed before it reaches Color.Parse.
                return Color.Parse(val?.Replace("#", ""));
            }
            set
            {
                var spPrElement = this.Xml.Element(XName.Get("spPr", Document.mainChartNs.NamespaceName));
                // A new spPr is created only when a colour is being set. Assigning null to a title
                // without spPr leaves the XML untouched.
                if (spPrElement == null && value.HasValue)
                {
                    // create the spPr element
                    this.InsertBefore(new XElement(XName.Get("spPr", Document.mainChartNs.NamespaceName)), "txPr", "extLst");
                    // The element is looked up again after insertion. InsertBefore puts it before
                    // c:txPr, otherwise before c:extLst, otherwise at the end of the title.
                    spPrElement = this.Xml.Element(XName.Get("spPr", Document.mainChartNs.NamespaceName));
                }

                if (spPrElement != null)
                {
                    // Clears whatever fill spPr already had, so the new solidFill is the only fill
                    // choice. On the default title this drops the schemeClr solidFill.
                    this.RemoveFill(spPrElement);

                    // When clearing, the fill is removed, but spPr is kept if anything else
                    // remains in it. The default title's spPr still holds ln and effectLst after
                    // SolidFill = null, so it stays in place.
                    if (value.HasValue)
                    {
                        var solidFillElement = new XElement(XName.Get("solidFill", Document.drawingNs.NamespaceName));
                        var srgbClrElement = new XElement(XName.Get("srgbClr", Document.drawingNs.NamespaceName));
                        srgbClrElement.SetAttributeValue(XName.Get("val"), value.Value.ToHex());
                        solidFillElement.Add(srgbClrElement);
                        // AddFirst places the fill ahead of ln and effectLst inside spPr.
                        spPrElement.AddFirst(solidFillElement);
                    }
                    else
                    {
                        // remove the added node
                        if (!spPrElement.HasElements)
                            spPrElement.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SolidFill, one level deeper, under spPr/ln. A schemeClr outline, as in the
        /// default title, reads as null.
        /// </summary>
        public Color? OutlineColor
        {
            get
            {
                var spPrElement = this.Xml?.Element(XName.Get("spPr", Document.mainChartNs.NamespaceName));
                if (spPrElement == null)
                {
                    return null;
                }

                var lnElement = spPrElement.Element(XName.Get("ln", Document.drawingNs.NamespaceName));
                if (lnElement == null)
                {
                    return null;
                }

                var solidFillElement = lnElement.Element(XName.Get("solidFill", Document.drawingNs.NamespaceName));
                if (solidFillElement == null)
                {
                    return null;
                }

                var srgbClrElement = solidFillElement.Element(XName.Get("srgbClr", Document.drawingNs.NamespaceName));
                if (srgbClrElement == null)
                {
                    return null;
                }

                return Color.Parse(srgbClrElement.GetAttribute(XName.Get("val"), "")?.Replace("#", ""));
            }
            set
            {
                var spPrElement = this.Xml.Element(XName.Get("spPr", Document.mainChartNs.NamespaceName));
                // Setting a colour creates spPr first, in the same position SolidFill uses.
                // Clearing a colour never creates anything.
                if (spPrElement == null && value.HasValue)
                {
                    // create the spPr element
                    this.InsertBefore(new XElement(XName.Get("spPr", Document.mainChartNs.NamespaceName)), "txPr", "extLst");
                    spPrElement = this.Xml.Element(XName.Get("spPr", Document.mainChartNs.NamespaceName));
                }

                if (spPrElement != null)
                {
                    var lnElement = spPrElement.Element(XName.Get("ln", Document.drawingNs.NamespaceName));
                    // A newly created ln is appended as the last child of spPr.
                    if (lnElement == null && value.HasValue)
                    {
                        // create the ln element
                        spPrElement.Add(new XElement(XName.Get("ln", Document.drawingNs.NamespaceName)));
                        lnElement = spPrElement.Element(XName.Get("ln", Document.drawingNs.NamespaceName));
                    }

                    if (lnElement != null)
                    {
                        // Drops any existing line fill so that exactly one fill choice remains
                        // inside ln.
                        this.RemoveFill(lnElement);

                        // Clearing removes ln only when it has no other children. The surrounding
                        // spPr is not touched.
                        if (value.HasValue)
                        {
                            var solidFillElement = new XElement(XName.Get("solidFill", Document.drawingNs.NamespaceName));
                            var srgbClrElement = new XElement(XName.Get("srgbClr", Document.drawingNs.NamespaceName), new XAttribute("val", value.Value.ToHex()));
                            solidFillElement.Add(srgbClrElement);
                            lnElement.AddFirst(solidFillElement);
                        }
                        else
                        {
                            // remove the added node
                            if (!lnElement.HasElements)
                                lnElement.Remove();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for the text "1". Any other value, such as "0", is false. A missing
        /// overlay element or val attribute gives null.
        /// </summary>
        public bool? Overlay
        {
            get
            {
                var overlayElement = this.Xml?.Element(XName.Get("overlay", Document.mainChartNs.NamespaceName));
                if (overlayElement == null)
                {
                    return null;
                }

                var val = overlayElement.Attribute("val");
                if (val == null)
                {
                    return null;
                }

                return val.Value == "1";
            }
            set
            {
                var overlayElement = this.Xml.Element(XName.Get("overlay", Document.mainChartNs.NamespaceName));
                // On a title without overlay, setting null does nothing, and setting a value
                // creates the element already holding "1" or "0".
                if (overlayElement == null && value.HasValue)
                {
                    // create the overlay element
                    overlayElement = new XElement(XName.Get("overlay", Document.mainChartNs.NamespaceName));
                    overlayElement.SetAttributeValue("val", value.Value ? "1" : "0");
                    // A new overlay element is placed before spPr, txPr or extLst if present.
                    this.InsertBefore(overlayElement, "spPr", "txPr", "extLst");
                }
                else if (overlayElement != null)
                {
                    // An existing overlay element is rewritten in place, or removed when the value
                    // is null.
                    if (value.HasValue)
                    {
                        overlayElement.SetAttributeValue("val", value.Value ? "1" : "0");
                    }
                    else
                    {
                        // remove the node
                        overlayElement.Remove();
                    }
                }
            }
        }

        public ChartTitle()
        {
            // A new title starts from the default markup rather than an empty element, so Title
            // and TextProperties are non-null right away.
            this.Xml = CreateChartTitleXml();
        }

        public ChartTitle(XElement xml)
        {
            // The given element is stored as is, so every change made through this object lands in
            // the caller's XML tree.
            this.Xml = xml;
        }

        private static XElement CreateChartTitleXml()
        {
            // The children come in the order tx, overlay, spPr, txPr, which InsertBefore's name
            // lists depend on. The lang attributes take the current culture's name at the moment
            // of the call, so the output varies with the thread culture.
            return XElement.Parse($@"<c:title xmlns:c=""{Document.mainChartNs.NamespaceName}"" xmlns:a=""{Document.drawingNs.NamespaceName}"">
              <c:tx>
                <c:rich>
                  <a:bodyPr rot=""0"" spcFirstLastPara=""1"" vertOverflow=""ellipsis"" vert=""horz"" wrap=""square"" anchor=""ctr"" anchorCtr=""1""/>
                  <a:lstStyle/>
                  <a:p>
                    <a:pPr algn=""l"">
                      <a:defRPr sz=""1400"" b=""0"" i=""0"" u=""none"" strike=""noStrike"" kern=""1200"" spc=""0"" baseline=""0"">
                        <a:solidFill>
                          <a:schemeClr val=""tx1"">
                            <a:lumMod val=""65000""/>
                            <a:lumOff val=""35000""/>
                          </a:schemeClr>
                        </a:solidFill>
                        <a:latin typeface=""+mn-lt""/>
                        <a:ea typeface=""+mn-ea""/>
                        <a:cs typeface=""+mn-cs""/>
                      </a:defRPr>
                    </a:pPr>
                    <a:r>
                      <a:rPr lang=""{CultureInfo.CurrentCulture.Name}""/>
                      <a:t>Chart Title</a:t>
                    </a:r>
                  </a:p>
                </c:rich>
              </c:tx>
              <c:overlay val=""0""/>
              <c:spPr>
                <a:solidFill>
                  <a:schemeClr val=""tx2"">
                    <a:lumMod val=""25000""/>
                    <a:lumOff val=""75000""/>
                  </a:schemeClr>
                </a:solidFill>
                <a:ln>
                  <a:solidFill>
                    <a:schemeClr val=""accent1""/>
                  </a:solidFill>
                </a:ln>
                <a:effectLst/>
              </c:spPr>
              <c:txPr>
                <a:bodyPr rot=""0"" spcFirstLastPara=""1"" vertOverflow=""ellipsis"" vert=""horz"" wrap=""square"" anchor=""ctr"" anchorCtr=""1""/>
                <a:lstStyle/>
                <a:p>
                  <a:pPr algn=""l"">
                    <a:defRPr sz=""1400"" b=""0"" i=""0"" u=""none"" strike=""noStrike"" kern=""1200"" spc=""0"" baseline=""0"">
                      <a:solidFill>
                        <a:schemeClr val=""tx1"">
                          <a:lumMod val=""65000""/>
                          <a:lumOff val=""35000""/>
                        </a:schemeClr>
                      </a:solidFill>
                      <a:latin typeface=""+mn-lt""/>
                      <a:ea typeface=""+mn-ea""/>
                      <a:cs typeface=""+mn-cs""/>
                    </a:defRPr>
                  </a:pPr>
                  <a:endParaRPr lang=""{CultureInfo.CurrentCulture.Name}""/>
                </a:p>
              </c:txPr>
            </c:title>");
        }

        private void RemoveFill(XElement element)
        {
            // Each lookup finds only the first child with that name, so one call removes at most
            // one element of each of the five fill kinds.
            var noFill = element.Element(XName.Get("noFill", Document.drawingNs.NamespaceName));
            if (noFill != null)
            {
                noFill.Remove();
            }

            var solidFill = element.Element(XName.Get("solidFill", Document.drawingNs.NamespaceName));
            if (solidFill != null)
            {
                solidFill.Remove();
            }

            var gradFill = element.Element(XName.Get("gradFill", Document.drawingNs.NamespaceName));
            if (gradFill != null)
            {
                gradFill.Remove();
            }

            var pattFill = element.Element(XName.Get("pattFill", Document.drawingNs.NamespaceName));
            if (pattFill != null)
            {
                pattFill.Remove();
            }

            var blipFill = element.Element(XName.Get("blipFill", Document.drawingNs.NamespaceName));
            if (blipFill != null)
            {
                blipFill.Remove();
            }
        }

        /// <summary>
        /// The names are tried in the order given, and the element goes before the first one found.
        /// For example, Overlay passes spPr, txPr, extLst; on a title holding only tx and txPr, the
        /// new overlay lands before txPr. If none is found, it is appended.
        /// </summary>
        private void InsertBefore(XElement element, params string[] followingNames)
        {
            foreach (var name in followingNames)
            {
                var next = this.Xml.Element(XName.Get(name, Document.mainChartNs.NamespaceName));
                if (next != null)
                {
                    next.AddBeforeSelf(element);
                    // Returning here keeps the element from also being appended at the end.
                    return;
                }
            }

            this.Xml.Add(element);
        }
    }
}
