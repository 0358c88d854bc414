/*
 * Models one box-and-whisker series as two XML pieces. The first is the cx:series element, which
 * holds the name, the dataId link, layoutPr and spPr styling. The second is a separate cx:data
 * element, ExternalXml, which holds a category dimension and a value dimension. Categories and
 * Values rewrite those dimension elements, Bind sets both and rebuilds the cached point list, and
 * SetFormula inserts cell references into them. The series dataId val and the ExternalXml id
 * attribute must hold the same number, which SetDataId keeps aligned.
 */
namespace Xceed.Document.NET
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.IO.Packaging;
    using System.Globalization;

    /// <summary>
    /// Box and Whisker Series - supports data and chart styling
    /// </summary>
    public class BoxWhiskerSeries : BaseSeries
    {
        /// <summary>
        /// The category and value dimension elements; for a new series they are children of
        /// ExternalXml, so edits to them land in the data element.
        /// </summary>
        private XElement _strDim;
        private XElement _numDim;
        /// <summary>
        /// Lazily built point cache; it stays null until DataPoints, Bind or InitializeDataPoint
        /// creates it, and it is not refreshed when Categories or Values alone change.
        /// </summary>
        private List<BoxWhiskerDataPoint> _points;
        /// <summary>
        /// Number linking the series cx:dataId to the cx:data id; it stays 0 unless read from XML
        /// or set by SetDataId.
        /// </summary>
        private int _dataId;

        /// <summary>
        /// Creates a new BoxWhiskerSeries.
        /// </summary>
        /// <param name="name">The name to give this series</param>
        public BoxWhiskerSeries(string name) : base(name)
        {
            // The dimensions must exist before CreateSeriesXml, which places these same instances
            // inside ExternalXml; reversing the calls would leave the data element empty and the
            // dimension fields null.
            InitializeDimensions();
            CreateSeriesXml(name);
        }

        /// <summary>
        /// Constructor for existing BoxWhiskerSeries from XML.
        /// </summary>
        internal BoxWhiskerSeries(XElement xml) : base(xml)
        {
            SetXml(xml);
            
            // A missing dataId element or an unparsable val leaves _dataId at 0, so the lookup
            // below then matches a data element with id "0".
            var dataIdElement = xml.Element(Document.cx + "dataId");
            if (dataIdElement != null)
            {
                var dataIdAttr = dataIdElement.Attribute("val");
                if (dataIdAttr != null && int.TryParse(dataIdAttr.Value, out int dataId))
                {
                    _dataId = dataId;
                }
            }

            // GetChartData finds chartData only when the series XML already sits inside a
            // cx:chartSpace element; otherwise ExternalXml is not set here.
            var chartData = GetChartData();
            if (chartData != null)
            {
                var dataXml = chartData.Elements(Document.cx + "data")
                    .FirstOrDefault(d => d.Attribute("id")?.Value == _dataId.ToString());
                
                // Passing elements that already have a parent to the XElement constructor copies
                // them. As a result, the _strDim and _numDim taken below are copies, and
                // Categories, Values and SetFormula change ExternalXml rather than the elements
                // under chartData.
                if (dataXml != null)
                {
                    // Builds a new wrapper around the found children, so the dimensions are shared
                    // with the document; _strDim and _numDim are taken from it below.
                    ExternalXml = new XElement(Document.cx + "data",
                        new XAttribute("id", _dataId),
                        dataXml.Elements());
                }
            }

            // When ExternalXml is null or lacks a dimension, the fallback element is created with
            // no parent, so later Categories or Values writes are held in no data element.
            _strDim = ExternalXml?.Element(Document.cx + "strDim") ?? new XElement(Document.cx + "strDim", new XAttribute("type", "cat"));
            _numDim = ExternalXml?.Element(Document.cx + "numDim") ?? new XElement(Document.cx + "numDim", new XAttribute("type", "val"));
        }

        private void InitializeDimensions()
        {
            _strDim = new XElement(Document.cx + "strDim", new XAttribute("type", "cat"));
            _numDim = new XElement(Document.cx + "numDim", new XAttribute("type", "val"));
        }

        /// <summary>
        /// Puts the name in tx/txData/v with an empty formula, uses the current _dataId, and writes
        /// the same default visibility and quartile settings as the BoxWhiskerLayoutProperties
        /// default constructor.
        /// </summary>
        private void CreateSeriesXml(string name)
        {
            var guid = GenerateUniqueId();

            var seriesXml = new XElement(Document.cx + "series",
                new XAttribute("layoutId", "boxWhisker"),
                new XAttribute("uniqueId", guid),
                new XElement(Document.cx + "tx",
                    new XElement(Document.cx + "txData",
                        new XElement(Document.cx + "f", ""),
                        new XElement(Document.cx + "v", name)
                    )
                ),
                new XElement(Document.cx + "dataId", new XAttribute("val", _dataId.ToString())),
                new XElement(Document.cx + "layoutPr",
                    new XElement(Document.cx + "visibility",
                        new XAttribute("meanLine", "0"),
                        new XAttribute("meanMarker", "1"),
                        new XAttribute("nonoutliers", "0"),
                        new XAttribute("outliers", "1")
                    ),
                    new XElement(Document.cx + "statistics", new XAttribute("quartileMethod", "exclusive"))
                )
            );

            SetXml(seriesXml);

            // The dimension instances have no parent yet, so they are added as they are and remain
            // the live children edited by Categories, Values and SetFormula.
            ExternalXml = new XElement(Document.cx + "data",
                new XAttribute("id", _dataId.ToString()),
                _strDim,
                _numDim);
        }

        #region Public API

        /// <summary>
        /// Convenience method for setting Box and Whisker data. Also then adds Series to Chart.
        /// <para>The <paramref name="categories"/> and <paramref name="values"/> count must be the same</para>.
        /// </summary>
        /// <param name="categories">The categories.</param>
        /// <param name="values">The values.</param>
        /// <exception cref="System.ArgumentException">Categories and values must have the same number of elements.</exception>
        public void Bind(IList<string> categories, IList<double> values)
        {
            // Null lists or unequal counts throw; two empty lists pass, which clears both
            // dimensions and leaves an empty point list.
            if (categories == null || values == null || categories.Count != values.Count)
            {
                throw new ArgumentException("Categories and values must have the same number of elements.");
            }
            Categories = categories;
            Values = values;

            // Resets the cache so the points added below replace earlier ones. Index i matches the
            // pt idx written by the setters; for example, categories ["A","B"] with values [1.5,
            // 3] give points 0:A/1.5 and 1:B/3.
            InitializeDataPoint();
            for (int i = 0; i < categories.Count; i++)
            {
                InsertDataPoint(new BoxWhiskerDataPoint(i)
                {
                    Category = categories[i],
                    Value = values[i]
                });
            }
        }

        /// <summary>
        /// Sets the formulas directly, so that when Chart is opened in Excel, it behaves as if the chart was generated by Excel.
        /// </summary>
        /// <param name="categoryFormula">Category formula, eg: Sheet1!$A$2:$A$17</param>
        /// <param name="valueFormula">Value formula, eg: Sheet1!$B$2:$B$17</param>
        public void SetFormula(string categoryFormula, string valueFormula)
        {
            // A null or empty formula leaves that dimension unchanged, while a given one replaces
            // any earlier cx:f and is placed first. The Categories and Values setters remove all
            // children, including cx:f, so call this after Bind.
            if (!string.IsNullOrEmpty(categoryFormula))
            {
                var oldF = _strDim.Element(Document.cx + "f");
                if (oldF != null)
                {
                    oldF.Remove();
                }
                _strDim.AddFirst(new XElement(Document.cx + "f", categoryFormula));
            }

            if (!string.IsNullOrEmpty(valueFormula))
            {
                var oldF = _numDim.Element(Document.cx + "f");
                if (oldF != null)
                {
                    oldF.Remove();
                }
                _numDim.AddFirst(new XElement(Document.cx + "f", valueFormula));
            }
        }

        #endregion Public API

        #region Internal Methods and Properties

        /// <summary>
        /// Sets the data ID for linking with external data
        /// </summary>
        internal void SetDataId(int dataId)
        {
            // Updates the field and both XML copies of the id so the series keeps pointing at its
            // data element; any element missing here is skipped.
            _dataId = dataId;
            var dataIdElement = Xml.Element(Document.cx + "dataId");
            if (dataIdElement != null)
            {
                dataIdElement.SetAttributeValue("val", dataId.ToString());
            }
            if (ExternalXml != null)
            {
                ExternalXml.SetAttributeValue("id", dataId.ToString());
            }
        }

        private static string GenerateUniqueId()
        {
            // Format "B" gives the GUID in braces with hyphens, which is upper-cased here and
            // written to the uniqueId attribute.
            return Guid.NewGuid().ToString("B").ToUpper();
        }

        private XElement GetChartData()
        {
            // Returns null when Xml is unset, when it is not inside a chartSpace, or when the
            // chartSpace has no chartData.
            var chartSpace = Xml?.Ancestors(Document.cx + "chartSpace").FirstOrDefault();
            return chartSpace?.Element(Document.cx + "chartData");
        }

        #endregion Internal methods and Properties

        #region Styling Implementation

        /// <summary>
        /// Gets or sets the line width of the series, in points.
        /// </summary>
        public override float Width
        {
            get
            {
                // When no explicit width is set, return the default width.
                var spPr = Xml.Element(Document.cx + "spPr");
                // Returns DefaultWidth unless spPr/a:ln/@w exists. The stored EMU value is divided
                // by 12700, so w="25400" gives 2 points, and a non-numeric w makes float.Parse
                // throw.
                if (spPr != null)
                {
                    var lnElement = spPr.Element(Document.a + "ln");
                    if (lnElement != null)
                    {
                        var widthAttribute = lnElement.Attribute("w");
                        if (widthAttribute != null)
                        {
                            // Convert the EMU value back to points (12700 EMU = 1 point)
                            return float.Parse(widthAttribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture) / 12700f;
                        }
                    }
                }
                return DefaultWidth;
            }
            set
            {
                // For example, 1.5 points become 19050 EMU. The range test is made on this EMU
                // value, so MaxWidth is compared in EMU, and a negative width throws.
                var widthEmu = value * 12700f; // Convert from pt to EMUs
                if (widthEmu < 0 || widthEmu > MaxWidth)
                {
                    throw new ArgumentOutOfRangeException(nameof(Width), "Argument is outside the allowable range of values.");
                }

                // Updates w in place or adds the missing ln or spPr, leaving any other styling
                // already in spPr untouched.
                var spPr = Xml.Element(Document.cx + "spPr");
                if (spPr != null)
                {
                    var lnElement = spPr.Element(Document.a + "ln");
                    if (lnElement != null)
                    {
                        var widthAttribute = lnElement.Attribute("w");
                        if (widthAttribute != null)
                        {
                            widthAttribute.SetValue(widthEmu.ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            lnElement.Add(new XAttribute("w", widthEmu.ToString(CultureInfo.InvariantCulture)));
                        }
                    }
                    else
                    {
                        // Create the ln, if missing.
                        spPr.Add(new XElement(Document.a + "ln", new XAttribute("w", widthEmu.ToString(CultureInfo.InvariantCulture))));
                    }
                }
                else
                {
                    // Create spPr and ln, if missing.
                    var newSpPr = new XElement(Document.cx + "spPr",
                        new XElement(Document.a + "ln", new XAttribute("w", widthEmu.ToString(CultureInfo.InvariantCulture))));
                    AddSpPr(newSpPr);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the line. If missing, returns Color.Transparent.
        /// </summary>
        public override Xceed.Drawing.Color Color
        {
            get
            {
                var spPr = Xml.Element(Document.cx + "spPr");
                if (spPr == null)
                    return Xceed.Drawing.Color.Transparent;

                // Search for either a direct solidFill or one nested within a line (ln)
                var colorElement = spPr.Descendants(Document.a + "srgbClr").FirstOrDefault();
                // The first srgbClr in document order wins, so a fill colour is reported ahead of
                // a line colour. If spPr holds only other colour forms, such as scheme colours,
                // the result is Transparent.
                if (colorElement != null)
                {
                    var rgbAttr = colorElement.Attribute("val");
                    if (rgbAttr != null && !string.IsNullOrEmpty(rgbAttr.Value))
                    {
                        return Xceed.Drawing.Color.Parse(rgbAttr.Value);
                    }
                }
                return Xceed.Drawing.Color.Transparent;
            }
            set
            {
                // Save the current width before clearing spPr.
                var spPrCurrent = Xml.Element(Document.cx + "spPr");
                // Only the ln width survives the rebuild; every other child of the old spPr is
                // dropped.
                string currentWidth = null;
                if (spPrCurrent != null)
                {
                    var lnElement = spPrCurrent.Element(Document.a + "ln");
                    if (lnElement != null && lnElement.Attribute("w") != null)
                    {
                        currentWidth = lnElement.Attribute("w").Value;
                    }
                    // Clear the existing spPr so that new styles can be applied.
                    spPrCurrent.Remove();
                }

                // Create a new spPr element.
                XElement spPr = new XElement(Document.cx + "spPr");

                // Append the new color.
                XElement solidFill = new XElement(Document.a + "solidFill",
                    new XElement(Document.a + "srgbClr",
                        new XAttribute("val", value.ToHex())));
                // The solid fill goes before ln, as the schema requires.
                spPr.Add(solidFill);

                // Reapply the width, if it was set.
                if (!string.IsNullOrEmpty(currentWidth))
                {
                    XElement ln = new XElement(Document.a + "ln",
                        new XAttribute("w", currentWidth));
                    spPr.Add(ln);
                }

                // Add the new spPr back to the series XML.
                AddSpPr(spPr);
            }
        }

        #endregion Styling Implementation

        #region New Box and Whisker Implementation

        /// <summary>
        /// Gets the Box and Whisker categories
        /// </summary>
        public IList<string> Categories
        {
            get
            {
                // Reads every pt under the first lvl in document order, ignoring idx and ptCount;
                // with no lvl the result is an empty list, never null.
                var result = new List<string>();
                var lvl = _strDim.Element(Document.cx + "lvl");
                if (lvl != null)
                {
                    foreach (var pt in lvl.Elements(Document.cx + "pt"))
                    {
                        result.Add(pt.Value);
                    }
                }
                return result;
            }
            // RemoveAll strips all attributes and children, including any cx:f from SetFormula,
            // and only the type attribute is put back. Null or empty input leaves just that
            // attribute, and ["A", null] gives a lvl with ptCount=2, pt idx 0 "A" and idx 1 empty.
            set
            {
                // Save attribute
                var type = _strDim.Attribute("type");

                // Remove all elements
                _strDim.RemoveAll();

                // Add attribute
                if (type != null)
                {
                    _strDim.Add(type);
                }

                if (value != null)
                {
                    if (value.Count != 0)
                    {
                        // Add lvl
                        var lvl = new XElement(Document.cx + "lvl", new XAttribute("ptCount", value.Count));

                        // Add points
                        for (int i = 0; i < value.Count; i++)
                        {
                            var pt = new XElement(Document.cx + "pt",
                                new XAttribute("idx", i),
                                value[i] ?? string.Empty);
                            lvl.Add(pt);
                        }

                        _strDim.Add(lvl);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Box and Whisker values
        /// </summary>
        public IList<double> Values
        {
            get
            {
                // Points whose text does not parse as an invariant-culture double are skipped, so
                // this list can be shorter than Categories, which then makes DataPoints come out
                // empty.
                var result = new List<double>();
                var lvl = _numDim.Element(Document.cx + "lvl");
                if (lvl != null)
                {
                    foreach (var pt in lvl.Elements(Document.cx + "pt"))
                    {
                        if (double.TryParse(pt.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double val))
                        {
                            result.Add(val);
                        }
                    }
                }
                return result;
            }
            // Performs the same rebuild as Categories. Values are written under a lvl with
            // formatCode General using the invariant culture, so 2.5 is stored as "2.5" whatever
            // the current culture.
            set
            {
                // Save attribute
                var type = _numDim.Attribute("type");

                // Remove all elements
                _numDim.RemoveAll();

                // Add attribute
                if (type != null)
                {
                    _numDim.Add(type);
                }

                if (value != null)
                {
                    if (value.Count != 0)
                    {
                        // Add lvl
                        var lvl = new XElement(Document.cx + "lvl",
                            new XAttribute("ptCount", value.Count),
                            new XAttribute("formatCode", "General"));

                        // Add points
                        for (int i = 0; i < value.Count; i++)
                        {
                            var pt = new XElement(Document.cx + "pt",
                                new XAttribute("idx", i),
                                value[i].ToString(NumberFormatInfo.InvariantInfo));
                            lvl.Add(pt);
                        }

                        _numDim.Add(lvl);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the layout properties for box and whisker chart
        /// </summary>
        public BoxWhiskerLayoutProperties LayoutProperties
        {
            // Each call returns a new wrapper over the live layoutPr, so its setters edit the
            // series directly; returns null when the series has no layoutPr.
            get
            {
                var layoutPr = Xml.Element(Document.cx + "layoutPr");
                if (layoutPr == null)
                    return null;
                return new BoxWhiskerLayoutProperties(layoutPr);
            }
            // The replacement is appended after all other children, so layoutPr can end up behind
            // spPr. Add copies an element that already has a parent, and changes made through that
            // object would then not reach the series.
            set
            {
                var existing = Xml.Element(Document.cx + "layoutPr");
                if (existing != null)
                    existing.Remove();
                
                if (value != null)
                    Xml.Add(value.Xml);
            }
        }

        /// <summary>
        /// Gets the Box and Whisker series data points
        /// </summary>
        public List<BoxWhiskerDataPoint> DataPoints
        {
            get
            {
                // Built once from Categories and Values, and only when their counts match. Later
                // dimension edits are not picked up until Bind resets the cache.
                if (_points == null)
                {
                    _points = new List<BoxWhiskerDataPoint>();
                    var cats = Categories;
                    var vals = Values;
                    if (cats != null && vals != null && cats.Count == vals.Count)
                    {
                        for (int i = 0; i < cats.Count; i++)
                        {
                            _points.Add(new BoxWhiskerDataPoint(i)
                            {
                                PackagePart = PackagePart,
                                Category = cats[i],
                                Value = vals[i]
                            });
                        }
                    }
                }
                return _points;
            }
        }

        #endregion New Box and Whisker Implementation

        #region Internal Methods and Properties (Partial)

        /// <summary>
        /// The cx:data element holding both dimensions; its id attribute must match the series
        /// dataId val.
        /// </summary>
        internal XElement ExternalXml { get; private set; }
        
        protected override void InitializeDataPoint()
        {
            _points = new List<BoxWhiskerDataPoint>();
        }
        
        protected override void InsertDataPoint(DataPointBase dataPoint)
        {
            // Does nothing before InitializeDataPoint has created the list, and any other
            // DataPointBase type makes the cast throw InvalidCastException.
            if (dataPoint != null && _points != null)
            {
                _points.Add((BoxWhiskerDataPoint)dataPoint);
            }
        }

        #pragma warning disable S3253
        internal override System.IO.Packaging.PackagePart PackagePart
        {
            get
            {
                return _packagePart;
            }
            set
            {
                // Also pushes the new part to every point already in the cache.
                _packagePart = value;

                // Update all data points with new package part
                if (_points != null)
                {
                    foreach (var dp in _points)
                    {
                        dp.PackagePart = value;
                    }
                }
            }
        }
        #pragma warning restore S3253

        #endregion Internal methods and Properties (Partial)
    }
}
