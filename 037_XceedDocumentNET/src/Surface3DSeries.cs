/*
 * Keeps one series as an XML element whose categories sit in a string cache and whose numbers sit
 * in a number cache, each a run of pt elements carrying idx attributes. The Categories and Values
 * setters and Bind rewrite those caches. The setters clear the point list so DataPoints rebuilds
 * it from the XML on the next read, while Bind fills the list directly as it writes.
 * AddDataPointXml later appends each point's own XML to the series unless a dPt with the same
 * index is already there, and setting PackagePart passes the part on to points already built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
    public class Surface3DSeries : BaseSeries
    {
        /// <summary>
        /// Number cache under val/numRef; it stays null when a loaded series lacks that path, and
        /// the null guards then make the Values setter and Bind skip it.
        /// </summary>
        private XElement _numCache;
        /// <summary>
        /// String cache under cat/strRef; it is null under the same condition as the number cache.
        /// </summary>
        private XElement _strCache;

        /// <summary>
        /// Built on demand by DataPoints or filled by Bind; null means the next DataPoints read
        /// rebuilds it from the XML.
        /// </summary>
        private List<Surface3DDataPoint> _dataPoints;

        public IList Categories
        {
            // Collects the v text of each pt in document order and skips pt elements without v;
            // ptCount is never counted because only pt elements are selected. With no cache the
            // result is an empty list.
            get
            {
                var result = new List<object>();
                var pts = _strCache?.Elements(XName.Get("pt", Document.c.NamespaceName));
                if (pts != null)
                {
                    foreach (var x in pts)
                    {
                        var v = x.Element(XName.Get("v", Document.c.NamespaceName));
                        if (v != null)
                            result.Add(v.Value);
                    }
                }
                return result;
            }
            set
            {
                // RemoveAll drops children and attributes; a null value leaves the cache empty. A
                // string cache holds no formatCode.
                _strCache?.RemoveAll();
                if (value != null && _strCache != null)
                {
                    // ptCount records the item count, then pt elements get idx 0, 1, 2 in
                    // enumeration order; for ["A","B"] this writes ptCount val=2, then idx 0 with
                    // A and idx 1 with B.
                    _strCache.Add(new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(XName.Get("val"), value.Count)));
                    var idx = 0;
                    foreach (var x in value)
                    {
                        var pt = new XElement(XName.Get("pt", Document.c.NamespaceName), new XAttribute(XName.Get("idx"), idx),
                                    new XElement(XName.Get("v", Document.c.NamespaceName), x)
                                    );
                        _strCache.Add(pt);
                        idx++;
                    }
                }

                // Clearing the list makes DataPoints rebuild from the new XML; this runs even when
                // there is no cache to write.
                _dataPoints = null;
            }
        }

        public IList Values
        {
            // Returns the stored v text, so numbers come back as strings such as "2.5" rather than
            // doubles.
            get
            {
                var result = new List<object>();
                var pts = _numCache?.Elements(XName.Get("pt", Document.c.NamespaceName));
                if (pts != null)
                {
                    foreach (var x in pts)
                    {
                        var v = x.Element(XName.Get("v", Document.c.NamespaceName));
                        if (v != null)
                            result.Add(v.Value);
                    }
                }
                return result;
            }
            set
            {
                // The existing formatCode is captured before RemoveAll detaches it, so a custom
                // format survives the rewrite; when there is none, General is written.
                var formatCode = _numCache?.Element(XName.Get("formatCode", Document.c.NamespaceName));

                _numCache?.RemoveAll();
                if (value != null && _numCache != null)
                {
                    _numCache.Add(formatCode ?? new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General"));
                    _numCache.Add(new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(XName.Get("val"), value.Count)));
                    var idx = 0;
                    foreach (var x in value)
                    {
                        // Invariant culture makes the string "1.5" convert to 1.5 under any thread
                        // culture.
                        var v = Convert.ToDouble(x, CultureInfo.InvariantCulture);
                        var pt = new XElement(XName.Get("pt", Document.c.NamespaceName), new XAttribute(XName.Get("idx"), idx),
                                    new XElement(XName.Get("v", Document.c.NamespaceName), v)
                                    );
                        _numCache.Add(pt);
                        idx++;
                    }
                }

                _dataPoints = null;
            }
        }

        public List<Surface3DDataPoint> DataPoints
        {
            get
            {
                if (_dataPoints == null)
                {
                    _dataPoints = new List<Surface3DDataPoint>();
                    // Reads through the series XML rather than the cache fields; a missing element
                    // anywhere along the path gives null and leaves the list empty.
                    var categories = Xml.Element(XName.Get("cat", Document.c.NamespaceName))?
                                            .Element(XName.Get("strRef", Document.c.NamespaceName))?
                                            .Element(XName.Get("strCache", Document.c.NamespaceName))?
                                            .Elements(XName.Get("pt", Document.c.NamespaceName))?.ToList();
                    var values = Xml.Element(XName.Get("val", Document.c.NamespaceName))?
                                            .Element(XName.Get("numRef", Document.c.NamespaceName))?
                                            .Element(XName.Get("numCache", Document.c.NamespaceName))?
                                            .Elements(XName.Get("pt", Document.c.NamespaceName))?.ToList();
                    // Points are made only when both caches hold the same number of pt elements,
                    // and they are paired by position, not by their idx attributes.
                    if (categories != null && values != null && categories.Count == values.Count)
                    {
                        for (var i = 0; i < categories.Count; i++)
                        {
                            // A pt without v gives a null category; for the value, TryParse of
                            // null fails and that point is skipped.
                            var c = categories[i]?.Element(XName.Get("v", Document.c.NamespaceName))?.Value;
                            var v = values[i]?.Element(XName.Get("v", Document.c.NamespaceName))?.Value;
                            double doub;
                            // A value that fails to parse is skipped but i still advances, so the
                            // values "1", "x", "3" give points with idx 0 and 2.
                            if (double.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out doub))
                            {
                                var dp = new Surface3DDataPoint(i, c, doub);
                                // New points take the series' current part; later changes reach
                                // them through the PackagePart setter.
                                dp.PackagePart = PackagePart;
                                _dataPoints.Add(dp);
                            }
                        }
                    }
                }
                return _dataPoints;
            }
        }

        internal override PackagePart PackagePart
        {
            get
            {
                return _packagePart;
            }
            // Pushes the part to every point already in the list; when the list is null, points
            // built later by DataPoints pick up the current part there.
            set
            {
                _packagePart = value;
                if (_dataPoints != null)
                {
                    foreach (var dp in _dataPoints)
                    {
                        dp.PackagePart = value;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new series element: the name as the only text point of tx, an accent1 solid
        /// fill, and cat and val references with empty formulas wrapping the two cache fields.
        /// </summary>
        public Surface3DSeries(string name)
            : base(name)
        {
            _strCache = new XElement(XName.Get("strCache", Document.c.NamespaceName));
            _numCache = new XElement(XName.Get("numCache", Document.c.NamespaceName));
            var xml = new XElement(XName.Get("ser", Document.c.NamespaceName),
                            new XElement(XName.Get("tx", Document.c.NamespaceName), //Tx 
                                new XElement(XName.Get("strRef", Document.c.NamespaceName),
                                    new XElement(XName.Get("f", Document.c.NamespaceName), "")
                                , new XElement(XName.Get("strCache", Document.c.NamespaceName),
                                    new XElement(XName.Get("pt", Document.c.NamespaceName), new XAttribute(XName.Get("idx"), "0"), new XElement(XName.Get("v", Document.c.NamespaceName), name))
                                )
                            )),
                            new XElement(XName.Get("spPr", Document.c.NamespaceName),
                                new XElement(XName.Get("solidFill", Document.a.NamespaceName),
                                    new XElement(XName.Get("schemeClr", Document.a.NamespaceName), new XAttribute("val", "accent1"))),
                                new XElement(XName.Get("ln", Document.a.NamespaceName)),
                                new XElement(XName.Get("effectLst", Document.a.NamespaceName)),
                                new XElement(XName.Get("sp3d", Document.a.NamespaceName))),
                            new XElement(XName.Get("cat", Document.c.NamespaceName),
                                new XElement(XName.Get("strRef", Document.c.NamespaceName),
                                    new XElement(XName.Get("f", Document.c.NamespaceName), ""),
                                    _strCache
                                )
                            ),
                            new XElement(XName.Get("val", Document.c.NamespaceName),
                                new XElement(XName.Get("numRef", Document.c.NamespaceName),
                                    new XElement(XName.Get("f", Document.c.NamespaceName), ""),
                                    _numCache
                                )
                            )
                        );
            SetXml(xml);
        }

        internal Surface3DSeries(XElement xml)
            : base(xml)
        {
            // SetXml runs first, and then the caches are looked up in the given element; each
            // stays null where cat/strRef/strCache or val/numRef/numCache is missing.
            SetXml(xml);

            var cat = xml.Element(XName.Get("cat", Document.c.NamespaceName));
            if (cat != null)
            {
                var strRef = cat.Element(XName.Get("strRef", Document.c.NamespaceName));
                if (strRef != null)
                {
                    _strCache = strRef.Element(XName.Get("strCache", Document.c.NamespaceName));
                }
            }
            var val = xml.Element(XName.Get("val", Document.c.NamespaceName));
            if (val != null)
            {
                var numRef = val.Element(XName.Get("numRef", Document.c.NamespaceName));
                if (numRef != null)
                {
                    _numCache = numRef.Element(XName.Get("numCache", Document.c.NamespaceName));
                }
            }
        }

        public void Bind(ICollection list, string categoryPropertyName, string valuePropertyName)
        {
            // The count is taken once from list.Count. When this ptCount is added to the number
            // cache after already going into the string cache, LINQ to XML adds a copy, because
            // the element already has a parent.
            var ptCount = new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(XName.Get("val"), list.Count));

            // Both caches are emptied even for an empty list, which leaves ptCount val=0 plus the
            // number formatCode.
            _strCache?.RemoveAll();
            _numCache?.RemoveAll();
            _strCache?.Add(ptCount);

            if (_numCache != null)
            {
                // Any earlier formatCode was removed above, so Bind always writes General, placed
                // before ptCount as the Values setter does.
                _numCache.Add(new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General"));
                _numCache.Add(ptCount);
            }

            // The list must exist before InsertDataPoint, which ignores points while it is null.
            InitializeDataPoint();
            var idx = 0;
            foreach (var item in list)
            {
                var itemType = item.GetType();
                // Properties are looked up by name on each item's runtime type. A missing category
                // property gives null, which is written as an empty v element.
                var category = itemType.GetProperty(categoryPropertyName)?.GetValue(item, null)?.ToString();
                var value = Convert.ToDouble(itemType.GetProperty(valuePropertyName)?.GetValue(item, null));
                if (_strCache != null)
                {
                    var pt = new XElement(XName.Get("pt", Document.c.NamespaceName), new XAttribute(XName.Get("idx"), idx),
                                new XElement(XName.Get("v", Document.c.NamespaceName), category)
                                );
                    _strCache.Add(pt);
                }
                if (_numCache != null)
                {
                    var pt = new XElement(XName.Get("pt", Document.c.NamespaceName), new XAttribute(XName.Get("idx"), idx),
                                new XElement(XName.Get("v", Document.c.NamespaceName), value)
                                );
                    _numCache.Add(pt);
                }

                // The point keeps the idx written to both caches, so three items give points 0, 1
                // and 2.
                InsertDataPoint(new Surface3DDataPoint(idx, category, value));
                idx++;
            }
        }

        internal override void AddDataPointXml()
        {
            // Reading DataPoints here may first rebuild the list from the XML.
            foreach (var dataPoint in DataPoints)
            {
                if (dataPoint.Xml == null)
                    continue;
                // Skips a point when a dPt whose idx child has the same val already exists, so
                // calling this twice adds each point's XML only once.
                if (Xml.Elements(XName.Get("dPt", Document.c.NamespaceName)).Any(d =>
                        d.Element(XName.Get("idx", Document.c.NamespaceName))?.Attribute(XName.Get("val"))?.Value ==
                        dataPoint.Idx.ToString()))
                    continue;
                Xml.Add(dataPoint.Xml);
            }
        }

        protected override void InitializeDataPoint()
        {
            _dataPoints = new List<Surface3DDataPoint>();
        }

        protected override void InsertDataPoint(DataPointBase dataPoint)
        {
            // Inserts are ignored until InitializeDataPoint has created the list.
            if (dataPoint == null || _dataPoints == null)
                return;
            // Any other DataPointBase subtype makes this cast throw InvalidCastException.
            _dataPoints.Add((Surface3DDataPoint) dataPoint);
        }
    }
}
