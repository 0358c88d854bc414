/*
 * Models one sunburst series of a chartex (cx) chart as two pieces of XML: a series element with
 * its name, data labels and a dataId, and a separate chartData/data element (ExternalXml) that
 * holds a strDim of category levels and a numDim of sizes. Width and Color read and write the line
 * width and solid fill inside the series' spPr. Categories and Sizes edit the shared _strDim and
 * _numDim directly. Bind walks a tree of objects by reflection and fills both dims at once, with
 * one point per leaf and the deepest level stored first. DataPoints lazily builds a point list
 * from the data XML, adding parent points for category prefixes, unless Bind has already filled it
 * through InitializeDataPoint and InsertDataPoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
    public class SunburstSeries : BaseSeries
    {
        /// <summary>
        /// Category levels inside ExternalXml; Categories and Bind write here, so it has to be the
        /// same element that sits under the data element.
        /// </summary>
        private XElement _strDim;
        /// <summary>
        /// Sizes inside ExternalXml; it holds a single lvl of numbers indexed like the leaf level
        /// of _strDim.
        /// </summary>
        private XElement _numDim;
        /// <summary>
        /// Cached points; stays null until DataPoints builds it or Bind resets it through
        /// InitializeDataPoint.
        /// </summary>
        private List<SunburstDataPoint> _points;

        public override float Width
        {
            // Reads the a:ln width in EMUs and converts it to points at 12700 EMUs per point, so
            // w="25400" gives 2; a missing spPr, ln or w falls back to DefaultWidth.
            get
            {
                XElement spPr = Xml.Element(Document.cx + "spPr");
                if (spPr != null)
                {
                    XElement ln = spPr.Element(Document.a + "ln");
                    if (ln != null)
                    {
                        XAttribute w = ln.Attribute("w");
                        if (w != null)
                        {
                            return float.Parse(w.Value, NumberStyles.Float, CultureInfo.InvariantCulture) / 12700f;
                        }
                    }
                }
                return DefaultWidth;
            }
            set
            {
                // The conversion to EMUs comes before the range check, so MaxWidth is compared in
                // EMUs; 2.5 points becomes 31750.
                float size = value * 12700f;
                if (size < 0 || size > MaxWidth)
                {
                    throw new ArgumentOutOfRangeException("Width", "Argument is outside the allowable range of values.");
                }

                XElement spPr = Xml.Element(Document.cx + "spPr");

                if (spPr != null)
                {
                    XElement ln = spPr.Element(Document.a + "ln");
                    if (ln != null)
                    {
                        XAttribute w = ln.Attribute("w");
                        if (w != null)
                        {
                            w.SetValue(size.ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            ln.Add(new XAttribute("w", size.ToString(CultureInfo.InvariantCulture)));
                        }
                    }
                    else
                    {
                        // A new ln element is placed after any transform, geometry and fill
                        // children and before the rest, so every existing child is kept.
                        XElement next = spPr.Elements().FirstOrDefault(e => e.Name.LocalName != "xfrm"
                            && !e.Name.LocalName.EndsWith("Geom") && !e.Name.LocalName.EndsWith("Fill"));
                        XElement newLn = new XElement(Document.a + "ln", new XAttribute("w", size.ToString(CultureInfo.InvariantCulture)));
                        if (next != null)
                        {
                            next.AddBeforeSelf(newLn);
                        }
                        else
                        {
                            spPr.Add(newLn);
                        }
                    }
                }
                else
                {
                    // With no spPr at all, a new one holding only the line is handed to AddSpPr to
                    // be placed in the series.
                    XElement newspPr = new XElement(Document.cx + "spPr",
                        new XElement(Document.a + "ln", new XAttribute("w", size.ToString(CultureInfo.InvariantCulture)))
                    );
                    AddSpPr(newspPr);
                }
            }
        }

        public override Color Color
        {
            get
            {
                XElement spPr = Xml.Element(Document.cx + "spPr");

                if (spPr == null)
                {
                    // Both a missing spPr and a missing or empty srgbClr report Transparent.
                    return Color.Transparent;
                }

                // Extract the color from the first 'a:srgbClr' element.
                XElement srgbClr = spPr.Descendants(Document.a + "srgbClr").FirstOrDefault();
                // Descendants searches the whole of spPr, so an srgbClr nested in a:ln is used if
                // it comes before the fill's in document order.
                if (srgbClr != null)
                {
                    XAttribute val = srgbClr.Attribute("val");
                    if (val != null && !string.IsNullOrEmpty(val.Value))
                    {
                        return Color.Parse(val.Value);
                    }
                }

                return Color.Transparent;
            }
            set
            {
                // Only the line width is saved from the old spPr before it is removed; every other
                // fill, geometry or line setting in it is dropped by the rebuild.
                XElement spPr = Xml.Element(Document.cx + "spPr");
                string width = null;
                if (spPr != null)
                {
                    XElement ln = spPr.Element(Document.a + "ln");
                    if (ln != null)
                    {
                        XAttribute w = ln.Attribute("w");
                        if (w != null)
                        {
                            width = w.Value;
                        }
                    }

                    spPr.Remove();
                }

                XElement newspPr = new XElement(Document.cx + "spPr");

                XElement solideFill = new XElement(Document.a + "solidFill", new XElement(Document.a + "srgbClr", new XAttribute("val", value.ToHex())));

                newspPr.Add(solideFill);

                // ln is added after solidFill, as the schema requires inside the rebuilt spPr.
                if (!string.IsNullOrEmpty(width))
                {
                    XElement ln = new XElement(Document.a + "ln", new XAttribute("w", width));

                    newspPr.Add(ln);
                }

                // AddSpPr decides where the rebuilt element goes in the series.
                AddSpPr(newspPr);
            }
        }

        public IList<IList> Categories
        {
            get
            {
                // Returns one list per lvl in stored order, each holding the pt texts as strings;
                // when levels are stored deepest first, as Bind writes them, the first list is the
                // leaf level.
                List<IList> categories = new List<IList>();
                IEnumerable<XElement> lvls = _strDim.Elements(Document.cx + "lvl");
                if (lvls != null)
                {
                    foreach (XElement lvl in lvls)
                    {
                        List<object> levelValues = new List<object>();
                        IEnumerable<XElement> pts = lvl.Elements(Document.cx + "pt");
                        foreach (XElement pt in pts)
                        {
                            levelValues.Add(pt.Value);
                        }
                        categories.Add(levelValues);
                    }
                }
                return categories;
            }
            set
            {
                // XElement.RemoveAll clears attributes as well as children, so strDim also loses
                // its type attribute here and keeps only the lvl elements added below; a null
                // value leaves it empty.
                _strDim.RemoveAll();
                if (value != null)
                {
                    foreach (IList categories in value)
                    {
                        XElement lvl = new XElement(Document.cx + "lvl", new XAttribute("ptCount", categories.Count));
                        for (int i = 0; i < categories.Count; i++)
                        {
                            // idx is the item's position in its level list, and a null item is
                            // written as empty text.
                            XElement pt = new XElement(Document.cx + "pt", new XAttribute("idx", i), categories[i]?.ToString() ?? string.Empty);
                            lvl.Add(pt);
                        }
                        _strDim.Add(lvl);
                    }
                }
            }
        }

        public IList Sizes
        {
            get
            {
                // Values come back as the raw pt text strings, not parsed numbers.
                List<object> sizes = new List<object>();
                XElement lvl = _numDim.Element(Document.cx + "lvl");
                if (lvl != null)
                {
                    IEnumerable<XElement> pts = lvl.Elements(Document.cx + "pt");
                    foreach (XElement pt in pts)
                    {
                        sizes.Add(pt.Value);
                    }
                }
                return sizes;
            }
            set
            {
                // An existing formatCode is carried over the rewrite; without one, "Standard" is
                // used.
                string formatCode = "Standard";
                XElement lvl = _numDim.Element(Document.cx + "lvl");
                if (lvl != null)
                {
                    XAttribute format = lvl.Attribute("formatCode");
                    if (format != null)
                    {
                        formatCode = format.Value;
                    }
                }

                // As with Categories, RemoveAll also drops numDim's attributes before the new lvl
                // is added.
                _numDim.RemoveAll();
                if (value != null)
                {
                    XElement level = new XElement(Document.cx + "lvl", new XAttribute("ptCount", value.Count), new XAttribute("formatCode", formatCode));
                    for (int i = 0; i < value.Count; i++)
                    {
                        XElement pt = new XElement(Document.cx + "pt", new XAttribute("idx", i), value[i]?.ToString() ?? string.Empty);
                        level.Add(pt);
                    }
                    _numDim.Add(level);
                }
            }
        }

        /// <summary>
        /// Gets the formatting of the specific data points within the series.
        /// </summary>
        public List<SunburstDataPoint> DataPoints
        {
            get
            {
                // Built once; later calls return the same list until InitializeDataPoint replaces
                // it.
                if (_points == null)
                {
                    _points = new List<SunburstDataPoint>();

                    if (ExternalXml != null)
                    {
                        XElement data = ExternalXml.Element(Document.cx + "data");
                        if (data != null)
                        {
                            XElement strDim = data.Element(Document.cx + "strDim");
                            XElement numDim = data.Element(Document.cx + "numDim");
                            if (strDim != null && numDim != null)
                            {
                                var catLevels = strDim.Elements(Document.cx + "lvl")?.ToList();
                                var numLevel = numDim?.Element(Document.cx + "lvl");
                                // Both dims exist here, so this throws when either has no lvl
                                // child.
                                if (catLevels == null || catLevels.Count == 0 || numLevel == null)
                                {
                                    throw new Exception("Inconsistent or missing data point bindings for sunburst chart.");
                                }

                                // The point count comes from the first lvl, which is the leaf
                                // level when levels are stored deepest first.
                                var pointsCount = catLevels.First().Elements(Document.cx + "pt").Count();
                                for (int i = 0; i < pointsCount; i++)
                                {
                                    var point = new SunburstDataPoint(i);
                                    point.PackagePart = PackagePart;
                                    // The levels are reversed so categories run from root to leaf,
                                    // the pt with the same idx is looked up on each level, and
                                    // missing or empty texts are dropped. With levels [A1, A2,
                                    // empty] then [A, A, B], idx 0 gives {A, A1} and idx 2 gives
                                    // {B}.
                                    point.Categories = catLevels.AsEnumerable().Reverse()
                                        .Select(level => level.Elements(Document.cx + "pt")
                                            .FirstOrDefault(pt => (string)pt.Attribute("idx") == i.ToString())?.Value)
                                        .Where(c => !string.IsNullOrEmpty(c))
                                        .ToArray();

                                    var sizeElement = numLevel?.Elements(Document.cx + "pt")
                                        .FirstOrDefault(pt => (string)pt.Attribute("idx") == i.ToString());
                                    // A missing size, or one that fails to parse, leaves Size
                                    // unset.
                                    if (sizeElement != null && double.TryParse(sizeElement.Value, out double size))
                                    {
                                        point.Size = size;
                                    }

                                    _points.Add(point);

                                    // Every proper prefix becomes a sizeless parent point unless
                                    // one already exists: {A, A1} adds {A}, and idx 1 {A, A2} then
                                    // finds {A} and adds nothing. A new parent takes _points.Count
                                    // as its index.
                                    for (int j = 0; j < point.Categories.Length - 1; j++)
                                    {
                                        var intermediateCategories = point.Categories
                                            .Take(j + 1).ToArray();

                                        if (!_points.Any(p => p.Categories.SequenceEqual(intermediateCategories) && p.Size == null))
                                        {
                                            _points.Add(new SunburstDataPoint(_points.Count)
                                            {
                                                PackagePart = PackagePart,
                                                Categories = intermediateCategories
                                            });
                                        }
                                    }
                                }

                                // Every pt text on every level, leaf names included, also gets a
                                // one-category sizeless point if none exists yet.
                                foreach (var level in catLevels)
                                {
                                    foreach (var pt in level.Elements(Document.cx + "pt"))
                                    {
                                        var category = pt.Value;
                                        if (!_points.Any(p => p.Categories.Length == 1 && p.Categories[0] == category && p.Size == null))
                                        {
                                            this._points.Add(new SunburstDataPoint(_points.Count) { PackagePart = PackagePart, Categories = new[] { category } });
                                        }
                                    }
                                }

                                // Filter duplicated points (due to the repetition of the root category)
                                _points = _points.GroupBy(p => string.Join("|", p.Categories) + "|" + p.Size)
                                    .Select(g => g.First()) // Only the parent or the complete series remains
                                    .ToList();

                                // The grouping key joins the categories and the size with "|", so
                                // a sizeless {A} keys as "A|" and a leaf {B} of size 5 as "B|5".
                                // Sorting by Idx uses a stable OrderBy, so points with equal Idx
                                // keep their list order.
                                _points = _points.OrderBy(p => p.Idx).ToList();
                            }
                        }
                    }
                }
                return _points;
            }
        }

        /// <summary>
        /// Specifies a particular set of data label properties which were necessary to define
        /// the layout of labels for chartex series.
        /// </summary>
        public ExtensionDataLabels ExtensionDataLabels
        {
            get
            {
                // A null Xml or no dataLabels gives null; otherwise each get wraps the live
                // element in a new ExtensionDataLabels.
                XElement dataLabels = Xml?.Element(Document.cx + "dataLabels");
                if (dataLabels == null)
                {
                    return null;
                }
                return new ExtensionDataLabels(dataLabels, Document.cx);
            }
            set
            {
                XElement dataLabels = Xml?.Element(Document.cx + "dataLabels");
                // A non-null value replaces the old labels, and its Xml is inserted before dataId
                // so that dataLabels precedes it, or appended when there is no dataId. A value
                // whose Xml is null only removes the old labels.
                if (value != null)
                {
                    dataLabels?.Remove();
                    
                    if (value.Xml != null)
                    {
                        XElement dataId = Xml?.Element(Document.cx + "dataId");
                        if (dataId != null)
                        {
                            dataId.AddBeforeSelf(value.Xml);
                        }
                        else
                        {
                            Xml?.Add(value.Xml);
                        }
                    }
                }
                else
                {
                    dataLabels?.Remove();
                }
            }
        }

        /// <summary>
        /// Linq element containing the data for this series.
        /// </summary>
        internal XElement ExternalXml { get; private set; }

        /// <summary>
        /// A enumerable collection of loaded data points.
        /// </summary>
        protected override IEnumerable<DataPointBase> LoadedDataPoints => _points;

        public SunburstSeries(string name) : base(name)
        {
            // Category strings are tagged type "cat" and sizes type "size".
            _strDim = new XElement(Document.cx + "strDim", new XAttribute("type", "cat"));
            _numDim = new XElement(Document.cx + "numDim", new XAttribute("type", "size"));

            // The data id "0" matches the dataId val "0" written in the series below, which links
            // the series to this data.
            ExternalXml = new XElement(Document.cx + "chartData",
                           new XElement(Document.cx + "data", new XAttribute("id", "0"),
                               _strDim,
                               _numDim
                           )
                       );

            // Gives the series a new GUID in braces with upper-case hex digits.
            string id = GenerateUniqueId();
            var series = new XElement(Document.cx + "series",
                           new XAttribute("layoutId", "sunburst"),
                           new XAttribute("uniqueId", id),
                           new XElement(Document.cx + "tx",
                               new XElement(Document.cx + "txData",
                                   new XElement(Document.cx + "f", ""),
                                   new XElement(Document.cx + "v", name)
                               )
                           ),
                           new XElement(Document.cx + "dataLabels", new XAttribute("pos", "ctr"),
                               new XElement(Document.cx + "visibility",
                                   new XAttribute("seriesName", "0"),
                                   new XAttribute("categoryName", "1"),
                                   new XAttribute("value", "0")
                               )
                           ),
                           new XElement(Document.cx + "dataId", new XAttribute("val", "0"))
                       );
            SetXml(series);
        }

        internal SunburstSeries(XElement xml) : base(xml)
        {
            this.SetXml(xml);

            XElement data = ExternalXml.Element(Document.cx + "data");
            if (data != null)
            {
                // Pointing the fields at the loaded strDim and numDim lets Categories, Sizes and
                // Bind edit that XML in place.
                _strDim = data.Descendants(Document.cx + "strDim").FirstOrDefault();
                _numDim = data.Descendants(Document.cx + "numDim").FirstOrDefault();
            }
        }

        /// <summary>
        /// Binds a colletion of items to the sunburst series.
        /// The collection must implement <see cref="IEnumerable"/> and its items must have a cildren collection, a category property
        /// and a value property. The <see cref="IEnumerable"/> must use the property names used below (Children, categoryPropertyName and
        /// valuePropertyName parameters).
        /// </summary>
        /// <param name="list"></param>
        /// <param name="categoryPropertyName"></param>
        /// <param name="valuePropertyName"></param>
        public void Bind(ICollection list, string categoryPropertyName, string valuePropertyName)
        {
            // Sizes are collected from leaves only, in depth-first order. If any leaf size is
            // null, nothing in the XML changes.
            List<double?> levelsSizes = this.GetSunburstLevelsSizes(list, valuePropertyName);
            int totalLevels = GetMaxDepth(list);
            List<List<string>> levels = new List<List<string>>();
            for (int i = 0; i < totalLevels; i++)
            {
                levels.Add(new List<string>());
            }
            // Example: A with children A1=2 and A2=3, then a leaf B=5, gives totalLevels 2, sizes
            // [2, 3, 5], levels[0] [A, A, B] and levels[1] [A1, A2, ""].
            this.GetSunburstLevelsCategories(list, levels, 0, categoryPropertyName);


            if (!levelsSizes.Any(n => !n.HasValue))
            {
                // Elements().Remove keeps the type attributes of both dims, unlike the Categories
                // and Sizes setters.
                this._strDim.Elements().Remove();
                this._numDim.Elements().Remove();
                this.CreateSunburstCatLevels(this._strDim, levelsSizes, totalLevels, levels);
                this.CreateSunburstSizesLevels(_numDim, levelsSizes);
            }
        }

        private void CreateSunburstCatLevels(XElement strDimXElement, List<double?> levelsSizes, int totalLevels, List<List<string>> levels)
        {
            // count is the number of leaves; every levels[j] must hold that many entries, which
            // the padding in GetSunburstLevelsCategories provides.
            int count = levelsSizes.Count;
            List<XElement> xLevels = new List<XElement>();
            for (int i = 0; i < totalLevels; i++)
            {
                xLevels.Add(new XElement(Document.cx + "lvl", new XAttribute("ptCount", count)));
            }

            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < totalLevels; j++)
                {
                    string category = levels[j][i];
                    xLevels[j].Add(new XElement(Document.cx + "pt",
                        new XAttribute("idx", i),
                        !String.IsNullOrEmpty(category) ? new XText(category) : null));
                }
            }
            // Levels are appended deepest first, so for the example the [A1, A2, empty] level
            // precedes [A, A, B].
            for (int i = xLevels.Count - 1; i >= 0; i--)
            {
                XElement xLevel = xLevels[i];
                strDimXElement.Add(xLevel);
            }
        }

        private void CreateSunburstSizesLevels(XElement numDimXElement, List<double?> levelsSizes)
        {
            XElement xlevel = new XElement(Document.cx + "lvl", new XAttribute("ptCount", levelsSizes.Count), new XAttribute("formatCode", "Standard"));
            int index = 0;

            // Resetting _points here means DataPoints returns just these leaf points instead of
            // rebuilding from the XML.
            this.InitializeDataPoint();

            foreach (var size in levelsSizes)
            {
                // size.Value cannot throw here, because Bind calls this only when no size is null.
                XElement xpt = new XElement(Document.cx + "pt", new XAttribute("idx", index), size.Value);
                xlevel.Add(xpt);
                this.InsertDataPoint(new SunburstDataPoint(index));
                index++;
            }
            numDimXElement.Add(xlevel);
        }

        private int GetSunburstLevelsCategories(ICollection list, List<List<string>> levels, int depth, string categoryPropertyName)
        {
            // Returns the number of leaves under list; a parent's category is repeated once per
            // leaf below it, so every level stays aligned by leaf index.
            int count = 0;
            foreach (var item in list)
            {
                var type = item.GetType();
                PropertyInfo categoryProperty = type.GetProperty(categoryPropertyName);
                // Every item must expose a public Children property; otherwise GetProperty returns
                // null and the GetValue call throws a NullReferenceException.
                var children = type.GetProperty("Children").GetValue(item, null) as ICollection;
                var numberOfPoints = 1;
                if (children != null && children.OfType<object>().Any())
                {
                    numberOfPoints = this.GetSunburstLevelsCategories(children, levels, depth + 1, categoryPropertyName);
                }
                else if(depth + 1 < levels.Count)
                {
                    // A leaf above the deepest level pads each deeper level with "" so every level
                    // keeps the same length.
                    for (int i = depth + 1; i < levels.Count; i++)
                    {
                        levels[i].Add("");
                    }
                }
                for (int i = 0; i < numberOfPoints; i++)
                {
                    // A category value that is not a string becomes null through the as cast.
                    string category = categoryProperty.GetValue(item, null) as string;
                    levels[depth].Add(category);
                }
                count += numberOfPoints;
            }
            return count;
        }

        private int GetMaxDepth(ICollection list)
        {
            // An empty list or a list of leaves gives 1; A with children A1 and A2 gives 2.
            var depth = 1;
            foreach (object item in list)
            {
                Type type = item.GetType();
                if (type != null)
                {
                    var children = type.GetProperty("Children").GetValue(item, null) as ICollection;
                    if (children != null && children.OfType<object>().Any())
                    {
                        depth = Math.Max(depth, 1 + this.GetMaxDepth(children));
                    }
                }
            }
            return depth;
        }

        private List<double?> GetSunburstLevelsSizes(ICollection list, string valuePropertyName)
        {
            var sizesLevels = new List<double?>();
            foreach (var i in list)
            {
                var type = i.GetType();
                if (type != null)
                {
                    PropertyInfo valueProperty = type.GetProperty(valuePropertyName);
                    var children = type.GetProperty("Children").GetValue(i, null) as ICollection;
                    if (children != null && children.OfType<object>().Any())
                    {
                        // A parent contributes its leaves' sizes, never its own value.
                        sizesLevels.AddRange(this.GetSunburstLevelsSizes(children, valuePropertyName));
                    }
                    else if (valueProperty != null)
                    {
                        // The value must be a double or null; a boxed int would make this unboxing
                        // cast throw. A leaf without the value property adds no entry.
                        sizesLevels.Add((double?)valueProperty.GetValue(i, null));
                    }
                }
            }
            return sizesLevels;
        }

        private static string GenerateUniqueId()
        {
            return System.Guid.NewGuid().ToString("B").ToUpper();
        }

        protected override void InitializeDataPoint()
        {
            // Drops any existing points so InsertDataPoint starts from an empty list.
            _points = new List<SunburstDataPoint>();
        }

        protected override void InsertDataPoint(DataPointBase dataPoint)
        {
            // Ignored when dataPoint is null or before InitializeDataPoint has created the list;
            // any type other than SunburstDataPoint makes the cast throw.
            if(dataPoint != null && _points != null)
            {
                _points.Add((SunburstDataPoint)dataPoint);
            }
        }
    }
}
