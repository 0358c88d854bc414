/*
 * Builds and edits one series of a waterfall chart. The series XML holds the name, shape styling,
 * data labels, layout and a dataId, while categories and values live in separate strDim and numDim
 * elements gathered under ExternalXml, a cx:data element keyed by the same id. A new series
 * creates both trees itself; one loaded from XML finds its data by walking up to the enclosing
 * chartSpace and matching chartData/data on the dataId. Bind writes to the dimension elements and
 * rebuilds the cached point list, which DataPoints otherwise builds lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xceed.Drawing;
using System.Globalization;

namespace Xceed.Document.NET
{
	public class WaterfallSeries : BaseSeries
	{
		/// <summary>
		/// Dimension elements; Categories, Values and SetFormula edit them in place, and they sit
		/// inside ExternalXml.
		/// </summary>
		private XElement _strDim;
		private XElement _numDim;
		/// <summary>
		/// Cached points; null until DataPoints is first read or Bind runs, either of which fills
		/// it.
		/// </summary>
		private List<WaterfallDataPoint> _points;
		private int _dataId;

		public override float Width
		{
			get
			{
				var spPr = Xml.Element(Document.cx + "spPr");
				if (spPr != null)
				{
					var ln = spPr.Element(Document.a + "ln");
					if (ln != null)
					{
						var w = ln.Attribute("w");
						if (w != null)
						{
							// Line width is stored in EMUs, 12700 per point, so w="25400" reads
							// back as 2.
							return float.Parse(w.Value, NumberStyles.Float, CultureInfo.InvariantCulture) / 12700f;
						}
					}
				}

				return DefaultWidth;
			}
			set
			{
				// Converts points to EMUs before the range check against MaxWidth, so 1.5 becomes
				// 19050.
				var widthEMU = value * 12700f;

				if (widthEMU < 0 || widthEMU > MaxWidth)
				{
					throw new ArgumentOutOfRangeException(nameof(Width), "Argument is outside the allowable range of values.");
				}

				// Only the line's w attribute is touched; existing spPr and ln elements are reused
				// and created when absent.
				var spPr = Xml.Element(Document.cx + "spPr");
				if (spPr != null)
				{
					var ln = spPr.Element(Document.a + "ln");
					if (ln != null)
					{
						var w = ln.Attribute("w");
						if (w != null)
						{
							w.SetValue(widthEMU.ToString(CultureInfo.InvariantCulture));
						}
						else
						{
							ln.Add(new XAttribute("w", widthEMU.ToString(CultureInfo.InvariantCulture)));
						}
					}
					else
					{
						spPr.Add(new XElement(Document.a + "ln", new XAttribute("w", widthEMU.ToString(CultureInfo.InvariantCulture))));
					}
				}
				else
				{
					var newSpPr = new XElement(Document.cx + "spPr",
						new XElement(Document.a + "ln", new XAttribute("w", widthEMU.ToString(CultureInfo.InvariantCulture))));
					AddSpPr(newSpPr);
				}
			}
		}

		public override Color Color
		{
			get
			{
				var spPr = Xml.Element(Document.cx + "spPr");
				if (spPr == null)
					return Color.Transparent;

				// Takes the first srgbClr in document order anywhere under spPr, whether in a fill
				// or a line.
				var srgbClr = spPr.Descendants(Document.a + "srgbClr").FirstOrDefault();
				if (srgbClr != null)
				{
					var val = srgbClr.Attribute("val");
					if (val != null && !string.IsNullOrEmpty(val.Value))
					{
						return Color.Parse(val.Value);
					}
				}

				return Color.Transparent;
			}
			set
			{
				// Remove any existing fill
				var spPr = Xml.Element(Document.cx + "spPr");
				// The whole spPr is replaced, keeping only the line width; any other styling in it
				// is discarded.
				string lnWidth = null;
				if (spPr != null)
				{
					var ln = spPr.Element(Document.a + "ln");
					if (ln != null)
					{
						var wAttr = ln.Attribute("w");
						if (wAttr != null)
						{
							lnWidth = wAttr.Value;
						}
					}
					spPr.Remove();
				}

				// Create new spPr with fill
				var newSpPr = new XElement(Document.cx + "spPr");

				var solidFill = new XElement(Document.a + "solidFill",
					new XElement(Document.a + "srgbClr", new XAttribute("val", value.ToHex())));
				newSpPr.Add(solidFill);

				// The preserved width is re-added as a bare ln element after the fill.
				if (!string.IsNullOrEmpty(lnWidth))
				{
					var ln = new XElement(Document.a + "ln", new XAttribute("w", lnWidth));
					newSpPr.Add(ln);
				}

				AddSpPr(newSpPr);
			}
		}

		public IList<string> Categories
		{
			get
			{
				var categories = new List<string>();
				var lvl = _strDim.Element(Document.cx + "lvl");
				if (lvl != null)
				{
					foreach (var pt in lvl.Elements(Document.cx + "pt"))
					{
						categories.Add(pt.Value);
					}
				}
				return categories;
			}
			set
			{
				var type = _strDim.Attribute("type");
				// RemoveAll also strips attributes and any f formula, so only the type attribute
				// is restored; set formulas after assigning categories.
				_strDim.RemoveAll();
				if (type != null)
				{
					_strDim.Add(type);
				}

				if (value != null && value.Count > 0)
				{
					var lvl = new XElement(Document.cx + "lvl", new XAttribute("ptCount", value.Count));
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

		public IList<double> Values
		{
			get
			{
				var values = new List<double>();
				var lvl = _numDim.Element(Document.cx + "lvl");
				if (lvl != null)
				{
					foreach (var pt in lvl.Elements(Document.cx + "pt"))
					{
						double value;
						// Points whose text does not parse with the invariant culture are skipped,
						// so the result can be shorter than ptCount.
						if (double.TryParse(pt.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
						{
							values.Add(value);
						}
					}
				}
				return values;
			}
			set
			{
				var type = _numDim.Attribute("type");
				_numDim.RemoveAll();
				if (type != null)
				{
					_numDim.Add(type);
				}

				// Values are written as invariant-culture text, e.g. 1234.5 stays "1234.5"
				// regardless of locale, under a General number format.
				if (value != null && value.Count > 0)
				{
					var lvl = new XElement(Document.cx + "lvl",
						new XAttribute("ptCount", value.Count),
						new XAttribute("formatCode", "General"));
					for (int i = 0; i < value.Count; i++)
					{
						var pt = new XElement(Document.cx + "pt",
							new XAttribute("idx", i),
							value[i].ToString(CultureInfo.InvariantCulture));
						lvl.Add(pt);
					}
					_numDim.Add(lvl);
				}
			}
		}

		public WaterfallLayoutProperties LayoutProperties
		{
			get
			{
				// Each read wraps the live layoutPr element, so edits through the returned object
				// change this series directly.
				var layoutPr = Xml.Element(Document.cx + "layoutPr");
				if (layoutPr == null)
					return null;
				return new WaterfallLayoutProperties(layoutPr);
			}
			set
			{
				// The old layoutPr is removed first, so at most one stays; null just removes it.
				var layoutPr = Xml.Element(Document.cx + "layoutPr");
				if (layoutPr != null)
				{
					layoutPr.Remove();
				}

				if (value != null)
				{
					Xml.Add(value.Xml);
				}
			}
		}

		public ExtensionDataLabels ExtensionDataLabels
		{
			get
			{
				var dataLabelsElement = Xml?.Element(Document.cx + "dataLabels");
				if (dataLabelsElement == null) { return null; }
				return new ExtensionDataLabels(dataLabelsElement, Document.cx);
			}
			set
			{
				var existing = Xml?.Element(Document.cx + "dataLabels");
				// Any existing dataLabels is removed; a value whose Xml is null therefore leaves
				// the series without labels.
				if (value != null)
				{
					existing?.Remove();
					if (value.Xml != null) { Xml?.Add(value.Xml); }
				}
				else { existing?.Remove(); }
			}
		}

		public List<WaterfallDataPoint> DataPoints
		{
			get
			{
				// Built once from the dimension elements and then cached; later edits through
				// Categories or Values do not refresh it until Bind runs.
				if (_points == null)
				{
					_points = new List<WaterfallDataPoint>();
					var cats = Categories;
					var vals = Values;
					// Points are only created when the counts match; e.g. three categories and two
					// values give an empty list.
					if (cats != null && vals != null && cats.Count == vals.Count)
					{
						for (int i = 0; i < cats.Count; i++)
						{
							_points.Add(new WaterfallDataPoint(i)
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

		internal XElement ExternalXml { get; private set; }

		internal override System.IO.Packaging.PackagePart PackagePart
		{
			get { return _packagePart; }
			set
			{
				_packagePart = value;
				if (_points != null)
				{
					foreach (var item in _points)
					{
						item.PackagePart = value;
					}
				}
			}
		}

		public WaterfallSeries(string name): base(name)
		{
			InitializeDimensions();
			CreateSeriesXml(name);
		}

		internal WaterfallSeries(XElement xml) : base(xml)
		{
			InitializeDimensions();
			SetXml(xml);

			// A missing or unparsable dataId leaves _dataId at 0, which then matches a data
			// element with id "0".
			var dataIdElement = xml.Element(Document.cx + "dataId");
			if (dataIdElement != null)
			{
				int parsedId;
				if (int.TryParse(dataIdElement.Attribute("val")?.Value, out parsedId))
				{
					_dataId = parsedId;
				}
			}

			// Only found when the series XML already sits inside a chartSpace tree; otherwise the
			// default dimensions stay in use.
			var chartData = GetChartData();
			if (chartData != null)
			{
				var dataElement = chartData.Elements(Document.cx + "data")
					.FirstOrDefault(d => d.Attribute("id")?.Value == _dataId.ToString());
				if (dataElement != null)
				{
					// Children that already have a parent are copied when added, so ExternalXml
					// and the dimensions become copies detached from chartData; edits do not reach
					// the original data element.
					ExternalXml = new XElement(Document.cx + "data",
						new XAttribute("id", _dataId),
						dataElement.Elements());
					_strDim = ExternalXml.Element(Document.cx + "strDim") ?? _strDim;
					_numDim = ExternalXml.Element(Document.cx + "numDim") ?? _numDim;
				}
			}
		}

		private void InitializeDimensions()
		{
			_strDim = new XElement(Document.cx + "strDim", new XAttribute("type", "cat"));
			_numDim = new XElement(Document.cx + "numDim", new XAttribute("type", "val"));
		}

		private void CreateSeriesXml(string name)
		{
			var layoutId = GenerateUniqueId();
			// New series show only values as labels, placed at the outer end, and reference their
			// data through dataId.
			var serXml =
				new XElement(Document.cx + "series",
					new XAttribute("layoutId", "waterfall"),
					new XAttribute("uniqueId", layoutId),
					new XElement(Document.cx + "tx",
						new XElement(Document.cx + "txData",
							new XElement(Document.cx + "f", string.Empty),
							new XElement(Document.cx + "v", name))),
					new XElement(Document.cx + "dataLabels",
						new XAttribute("pos", "outEnd"),
						new XElement(Document.cx + "visibility",
							new XAttribute("seriesName", "0"),
							new XAttribute("categoryName", "0"),
							new XAttribute("value", "1"))),
					new XElement(Document.cx + "dataId",
						new XAttribute("val", _dataId.ToString())));

			SetXml(serXml);

			// The dimension elements have no parent yet, so they are added as-is and later edits
			// to them show up in ExternalXml.
			ExternalXml = new XElement(Document.cx + "data",
				new XAttribute("id", _dataId.ToString()),
				_strDim,
				_numDim);
		}

		public void Bind(IList<string> categories, IList<double> values)
		{
			// Both lists are required and must be the same length; the XML is left untouched when
			// this throws.
			if (categories == null || values == null || categories.Count != values.Count)
			{
				throw new ArgumentException("Categories and values must have the same number of elements.");
			}

			Categories = categories;
			Values = values;

			// Cached points are discarded and rebuilt from the inputs, one per index.
			InitializeDataPoint();
			for (var i = 0; i < categories.Count; i++)
			{
				var dataPoint = new WaterfallDataPoint(i) { Category = categories[i], Value = values[i] };
				InsertDataPoint(dataPoint);
			}
		}

		public void SetFormula(string categoryFormula, string valueFormula)
		{
			// A null or empty formula leaves that dimension's existing f element alone.
			if (!string.IsNullOrEmpty(categoryFormula))
			{
				var existing = _strDim.Element(Document.cx + "f");
				if (existing != null)
				{
					existing.Remove();
				}
				_strDim.AddFirst(new XElement(Document.cx + "f", categoryFormula));
			}

			if (!string.IsNullOrEmpty(valueFormula))
			{
				var existing = _numDim.Element(Document.cx + "f");
				if (existing != null)
				{
					existing.Remove();
				}
				_numDim.AddFirst(new XElement(Document.cx + "f", valueFormula));
			}
		}

		/// <summary>
		/// Updates the field, the series dataId element and the ExternalXml id together so they
		/// keep referring to one another.
		/// </summary>
		internal void SetDataId(int dataId)
		{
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
			var formattable = Guid.NewGuid().ToString("B");
			return formattable.ToUpper();
		}

		private XElement GetChartData()
		{
			// Walks up from the series element; null when it is not attached under a chartSpace.
			var chartSpace = Xml?.Ancestors(Document.cx + "chartSpace").FirstOrDefault();
			return chartSpace?.Element(Document.cx + "chartData");
		}

		protected override void InitializeDataPoint()
		{
			_points = new List<WaterfallDataPoint>();
		}

		protected override void InsertDataPoint(DataPointBase dataPoint)
		{
			// Ignored before InitializeDataPoint has created the list; any point type other than
			// WaterfallDataPoint fails the cast.
			if (dataPoint != null && _points != null)
			{
				_points.Add((WaterfallDataPoint)dataPoint);
			}
		}
	}
}
