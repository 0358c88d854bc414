/*
 * Represents one bubble-chart series as a ser element in the chart namespace, whose xVal, yVal and
 * bubbleSize branches each hold a numCache of pt/v values. The three cache fields point at live
 * nodes inside that element, so the XValues, YValues and BubbleSizes setters and Bind rewrite the
 * series XML in place and then drop or rebuild the cached BubbleDataPoint list. DataPoints parses
 * that list lazily from the XML, pairs values by position and attaches any matching dPt overrides.
 * AddDataPointXml and DataPointsPicture write marker and picture data back for each point. The
 * public constructor builds a fresh series, while the internal one wraps XML loaded from an
 * existing chart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;
using Xceed.Drawing;
using Xceed.Pdf;

namespace Xceed.Document.NET
{
	public class BubbleSeries : CommonSeries
	{
		/// <summary>
		/// The numCache elements under xVal, yVal and bubbleSize. In a new series they are the very
		/// nodes placed in the ser tree. In a loaded one the internal constructor locates them, and
		/// a field stays null when its branch is missing.
		/// </summary>
		private XElement _numCacheX;
		private XElement _numCacheY;
		private XElement _numCacheBubbleSize;
		/// <summary>
		/// A lazily built view of the points. It is set to null whenever a value cache is
		/// rewritten, so the next DataPoints read re-parses the XML.
		/// </summary>
		private List<BubbleDataPoint> _bubblePoints;

		public IList XValues
		{
			// Returns each v element's text as a string rather than a double, in document order. A
			// pt without a v is skipped, so the list can be shorter than ptCount.
			get
			{
				List<object> list = new List<object>();
				foreach (XElement node in _numCacheX.Elements(XName.Get("pt", Document.c.NamespaceName)))
				{
					XElement xElement = node.Element(XName.Get("v", Document.c.NamespaceName));
					if (xElement != null)
					{
						list.Add(xElement.Value);
					}
				}

				return list;
			}
			set
			{
				// The existing formatCode is captured before RemoveAll strips every child and
				// attribute, so a custom number format survives a rewrite; otherwise General is
				// used.
				XElement oldFormatCode = _numCacheX.Element(XName.Get("formatCode", Document.c.NamespaceName));
				_numCacheX.RemoveAll();
				// A null list leaves the cache completely empty, with no formatCode or ptCount.
				if (value == null)
				{
					_bubblePoints = null;
					return;
				}

				XElement formatCode = oldFormatCode
					?? new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General");

				_numCacheX.Add(formatCode);
				_numCacheX.Add(
						new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(XName.Get("val"), value.Count))
					);
				// Points are numbered from zero in list order. For { 4, 7 } the cache gets ptCount
				// 2, then pt idx 0 with v 4 and pt idx 1 with v 7.
				int index = 0;
				foreach (object item in value)
				{
					// Items are converted with the invariant culture, so the string "1.5" gives
					// 1.5 whatever the thread culture. An item that cannot be converted throws,
					// leaving the cache holding only the points written before it.
					double number = Convert.ToDouble(item, CultureInfo.InvariantCulture);
					XElement point = new XElement(
								XName.Get("pt", Document.c.NamespaceName),
								new XAttribute(XName.Get("idx"), index),
								new XElement(XName.Get("v", Document.c.NamespaceName), number)
							);
					_numCacheX.Add(point);
					index++;
				}

				_bubblePoints = null;
			}
		}

		public IList YValues
		{
			// Same as the XValues getter, reading the y cache.
			get
			{
				List<object> list = new List<object>();
				foreach (XElement node in _numCacheY.Elements(XName.Get("pt", Document.c.NamespaceName)))
				{
					XElement xElement = node.Element(XName.Get("v", Document.c.NamespaceName));
					if (xElement != null)
					{
						list.Add(xElement.Value);
					}
				}

				return list;
			}
			set
			{
				// Same rebuild as XValues, applied to the y cache, with the format code preserved
				// the same way.
				XElement oldFormatCode = _numCacheY.Element(XName.Get("formatCode", Document.c.NamespaceName));
				_numCacheY.RemoveAll();
				if (value == null)
				{
					_bubblePoints = null;
					return;
				}

				XElement formatCode = oldFormatCode
					?? new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General");

				_numCacheY.Add(formatCode);
				_numCacheY.Add(
						new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(
							XName.Get("val"), value.Count))
					);
				int index = 0;
				foreach (object item in value)
				{
					double number = Convert.ToDouble(item, CultureInfo.InvariantCulture);
					XElement point = new XElement(XName.Get("pt", Document.c.NamespaceName),
							new XAttribute(XName.Get("idx"), index),
							new XElement(XName.Get("v", Document.c.NamespaceName), number)
						);
					_numCacheY.Add(point);
					index++;
				}

				_bubblePoints = null;
			}
		}

		public IList BubbleSizes
		{
			get
			{
				// Same as the XValues getter, reading the bubble-size cache.
				List<object> list = new List<object>();
				foreach (XElement node in _numCacheBubbleSize.Elements(XName.Get("pt", Document.c.NamespaceName)))
				{
					XElement xElement = node.Element(XName.Get("v", Document.c.NamespaceName));
					if (xElement != null)
					{
						list.Add(xElement.Value);
					}
				}

				return list;
			}
			set
			{
				// Same rebuild as XValues, applied to the bubble-size cache.
				XElement oldFormatCode = _numCacheBubbleSize.Element(XName.Get("formatCode", Document.c.NamespaceName));
				_numCacheBubbleSize.RemoveAll();
				if (value == null)
				{
					_bubblePoints = null;
					return;
				}

				XElement formatCode = oldFormatCode
					?? new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General");

				_numCacheBubbleSize.Add(formatCode);
				_numCacheBubbleSize.Add(
						new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(
							XName.Get("val"), value.Count))
					);
				int index = 0;
				foreach (object item in value)
				{
					double number = Convert.ToDouble(item, CultureInfo.InvariantCulture);
					XElement point = new XElement(XName.Get("pt", Document.c.NamespaceName),
							new XAttribute(XName.Get("idx"), index),
							new XElement(XName.Get("v", Document.c.NamespaceName), number)
						);
					_numCacheBubbleSize.Add(point);
					index++;
				}

				_bubblePoints = null;
			}
		}

		public bool View3D
		{
			get
			{
				// Only a val of exactly "1" reads as true. A missing Xml, bubble3D element or val
				// attribute, or any other text such as "true", yields false.
				bool view3D = false;
				if (Xml != null)
				{
					XElement xElement = Xml.Element(XName.Get("bubble3D", Document.c.NamespaceName));
					if (xElement != null)
					{
						XAttribute xAttribute = xElement.Attribute(XName.Get("val"));
						if (xAttribute != null)
						{
							view3D = xAttribute != null && xAttribute.Value == "1";
						}
					}
				}

				return view3D;
			}
			set
			{
				// When Xml is null the assignment is ignored. Otherwise an absent bubble3D element
				// is appended at the end of the series element.
				if (Xml != null)
				{
					XElement xElement = Xml.Element(XName.Get("bubble3D", Document.c.NamespaceName));
					if (xElement == null)
					{
						xElement = new XElement(XName.Get("bubble3D", Document.c.NamespaceName),
								new XAttribute("val", value ? "1" : "0")
							);
						Xml.Add(xElement);
					}
					else
					{
						xElement.SetAttributeValue("val", value ? "1" : "0");
					}
				}
			}
		}

		public List<BubbleDataPoint> DataPoints
		{
			get
			{
				// The list is parsed once and reused until a setter or Bind replaces it.
				if (_bubblePoints == null)
				{
					_bubblePoints = new List<BubbleDataPoint>();
					// These paths are read from Xml rather than from the cache fields, so the
					// result reflects whichever numCache actually sits under each branch.
					List<XElement> xPoints = Xml.Element(
						XName.Get("xVal", Document.c.NamespaceName))
						?.Element(XName.Get("numRef", Document.c.NamespaceName))
						?.Element(XName.Get("numCache", Document.c.NamespaceName))
						?.Elements(XName.Get("pt", Document.c.NamespaceName))
						?.ToList();
					List<XElement> yPoints = Xml.Element(
						XName.Get("yVal", Document.c.NamespaceName))
						?.Element(XName.Get("numRef", Document.c.NamespaceName))
						?.Element(XName.Get("numCache", Document.c.NamespaceName))
						?.Elements(XName.Get("pt", Document.c.NamespaceName))
						?.ToList();
					List<XElement> sizePoints = Xml.Element(XName.Get("bubbleSize", Document.c.NamespaceName))
						?.Element(XName.Get("numRef", Document.c.NamespaceName))
						?.Element(XName.Get("numCache", Document.c.NamespaceName))
						?.Elements(XName.Get("pt", Document.c.NamespaceName))
						?.ToList();

					// Any missing branch, empty cache or length mismatch throws. For example,
					// three x points, three y points and two sizes fail here rather than yielding
					// two bubbles.
					if (xPoints == null || yPoints == null || sizePoints == null || xPoints.Count == 0 || yPoints.Count == 0 || sizePoints.Count == 0 || xPoints.Count != yPoints.Count || xPoints.Count != sizePoints.Count)
					{
						throw new Exception("Inconsistent or missing data point bindings for bubble chart.");
					}

					for (int i = 0; i < xPoints.Count; i++)
					{
						// A point is added only if its x, y and size values and its idx attribute
						// all parse; otherwise it is dropped without error, so the list can hold
						// fewer points than the caches. The idx comes from the x point alone, and
						// y and size are paired with it by position, not by their own idx.
						if (double.TryParse(xPoints[i].Element(XName.Get("v", Document.c.NamespaceName))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var x) && double.TryParse(yPoints[i].Element(XName.Get("v", Document.c.NamespaceName))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var y) && double.TryParse(sizePoints[i].Element(XName.Get("v", Document.c.NamespaceName))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var size) && int.TryParse(xPoints[i].Attribute(XName.Get("idx"))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var idx))
						{
							BubbleDataPoint bubbleDataPoint = new BubbleDataPoint(idx, x, y, size);
							bubbleDataPoint.PackagePart = PackagePart;
							_bubblePoints.Add(bubbleDataPoint);
						}
					}

					// Each dPt holds per-point formatting keyed by its idx child's val. A dPt
					// whose index matches a parsed point becomes that point's Xml, and one with no
					// matching point is ignored. If two dPt share an index, the later one wins.
					List<XElement> dPts = Xml.Elements(XName.Get("dPt", Document.c.NamespaceName))
						.ToList();
					if (dPts != null)
					{
						foreach (XElement dPt in dPts)
						{
							if (int.TryParse(dPt.Element(XName.Get("idx", Document.c.NamespaceName))?.Attribute(XName.Get("val"))?.Value, out var index))
							{
								BubbleDataPoint matchingPoint = _bubblePoints.FirstOrDefault((BubbleDataPoint bp) => bp.Idx == index);
								if (matchingPoint != null)
								{
									matchingPoint.Xml = dPt;
									matchingPoint.MarkerXml();
								}
							}
						}
					}
				}

				return _bubblePoints;
			}
		}

		/// <summary>
		/// Returns the field directly, so it does not trigger the lazy parse in DataPoints. It is
		/// null until that getter, Bind or InitializeDataPoint has created the list.
		/// </summary>
		protected override IEnumerable<DataPointBase> LoadedDataPoints => _bubblePoints;

		public BubbleSeries(string name) : base(name)
		{
			// These three nodes are inserted into the ser tree below, so later edits through the
			// fields change the series XML itself.
			_numCacheX = new XElement(XName.Get("numCache", Document.c.NamespaceName));
			_numCacheY = new XElement(XName.Get("numCache", Document.c.NamespaceName));
			_numCacheBubbleSize = new XElement(XName.Get("numCache", Document.c.NamespaceName));
			// The series name goes into the text cache as point idx 0. Every f formula element is
			// left empty, so the values exist only in the caches.
			XElement ser = new XElement(XName.Get("ser", Document.c.NamespaceName),
					new XElement(XName.Get("tx", Document.c.NamespaceName),
						new XElement(XName.Get("strRef", Document.c.NamespaceName),
							new XElement(XName.Get("f", Document.c.NamespaceName), ""),
							new XElement(XName.Get("strCache", Document.c.NamespaceName),
								new XElement(XName.Get("pt", Document.c.NamespaceName),
									new XAttribute(XName.Get("idx"), "0"),
									new XElement(XName.Get("v", Document.c.NamespaceName), name)))
							)
						),
					new XElement(XName.Get("spPr", Document.c.NamespaceName),
						new XElement(XName.Get("ln", Document.a.NamespaceName),
							new XElement(XName.Get("noFill", Document.a.NamespaceName))
						),
						new XElement(XName.Get("effectLst", Document.a.NamespaceName))),
					new XElement(XName.Get("invertIfNegative", Document.c.NamespaceName), new XAttribute("val", "0")),
					new XElement(XName.Get("xVal", Document.c.NamespaceName),
						new XElement(XName.Get("numRef", Document.c.NamespaceName),
							new XElement(XName.Get("f", Document.c.NamespaceName), ""),
							_numCacheX)),
					new XElement(XName.Get("yVal", Document.c.NamespaceName),
						new XElement(XName.Get("numRef", Document.c.NamespaceName),
							new XElement(XName.Get("f", Document.c.NamespaceName), ""),
							_numCacheY)),
					new XElement(XName.Get("bubbleSize", Document.c.NamespaceName),
						new XElement(XName.Get("numRef", Document.c.NamespaceName),
							new XElement(XName.Get("f", Document.c.NamespaceName), ""),
							_numCacheBubbleSize)),
					new XElement(XName.Get("bubble3D", Document.c.NamespaceName), new XAttribute("val", "0")));
			SetXml(ser);
		}

		internal BubbleSeries(XElement xml) : base(xml)
		{
			SetXml(xml);
			// Each cache field is taken from the first numCache below the first numRef under its
			// branch.
			XElement values = xml.Element(XName.Get("xVal", Document.c.NamespaceName));
			if (values != null)
			{
				XElement numRef = values.Descendants(XName.Get("numRef", Document.c.NamespaceName)).FirstOrDefault();
				if (numRef != null)
				{
					_numCacheX = numRef.Descendants(XName.Get("numCache", Document.c.NamespaceName)).FirstOrDefault();
				}
			}
			values = xml.Element(XName.Get("yVal", Document.c.NamespaceName));
			if (values != null)
			{
				XElement numRef = values.Descendants(XName.Get("numRef", Document.c.NamespaceName)).FirstOrDefault();
				if (numRef != null)
				{
					_numCacheY = numRef.Descendants(XName.Get("numCache", Document.c.NamespaceName)).FirstOrDefault();
				}
			}
			values = xml.Element(XName.Get("bubbleSize", Document.c.NamespaceName));
			if (values != null)
			{
				XElement numRef = values.Descendants(XName.Get("numRef", Document.c.NamespaceName)).FirstOrDefault();
				if (numRef != null)
				{
					_numCacheBubbleSize = numRef.Descendants(XName.Get("numCache", Document.c.NamespaceName)).FirstOrDefault();
				}
			}
			MarkerXml();
		}

		public void Bind(ICollection list, string xValuePropertyName, string yValuePropertyName, string bubbleSizePropertyName)
		{
			// One formatCode and one ptCount are added to all three caches. LINQ to XML clones
			// content that already has a parent, so each cache receives its own copy.
			XElement ptCount = new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(XName.Get("val"), list.Count));
			XElement formatCode = new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General");
			_numCacheX.RemoveAll();
			_numCacheY.RemoveAll();
			_numCacheBubbleSize.RemoveAll();
			_numCacheX.Add(formatCode);
			_numCacheX.Add(ptCount);
			_numCacheY.Add(formatCode);
			_numCacheY.Add(ptCount);
			_numCacheBubbleSize.Add(formatCode);
			_numCacheBubbleSize.Add(ptCount);
			// Resets the point list so that each item appended below becomes a fresh
			// BubbleDataPoint, replacing any previously parsed points.
			InitializeDataPoint();
			int index = 0;
			foreach (object item in list)
			{
				// Property values are read by reflection and converted with the current culture. A
				// misspelled property name gives a null PropertyInfo and the call throws, as does
				// a value that cannot become a double. For an item with X = 1, Y = 2 and Size = 5
				// at position 0, the three caches get pt idx 0 with v 1, 2 and 5 respectively.
				double x = Convert.ToDouble(item.GetType().GetProperty(xValuePropertyName).GetValue(item, null));
				XElement point = new XElement(XName.Get("pt", Document.c.NamespaceName),
						new XAttribute(XName.Get("idx"), index),
						new XElement(XName.Get("v", Document.c.NamespaceName), x)
					);
				_numCacheX.Add(point);
				double y = Convert.ToDouble(item.GetType().GetProperty(yValuePropertyName).GetValue(item, null));
				point = new XElement(XName.Get("pt", Document.c.NamespaceName),
						new XAttribute(XName.Get("idx"), index),
						new XElement(XName.Get("v", Document.c.NamespaceName), y)
					);
				_numCacheY.Add(point);
				double size = Convert.ToDouble(item.GetType().GetProperty(bubbleSizePropertyName).GetValue(item, null));
				point = new XElement(XName.Get("pt", Document.c.NamespaceName),
						new XAttribute(XName.Get("idx"), index),
						new XElement(XName.Get("v", Document.c.NamespaceName), size)
					);

				_numCacheBubbleSize.Add(point);
				// Points built here are not given the series PackagePart; DataPointsPicture
				// assigns it later when a point holds a picture.
				InsertDataPoint(new BubbleDataPoint(index, x, y, size));
				index++;
			}
		}

		protected override XElement GetSpPrElement(XElement colorData, string widthValue = null)
		{
			// The fill passed in is kept, but the outline is always noFill, so bubbles are drawn
			// without a border.
			return new XElement(XName.Get("spPr", Document.c.NamespaceName),
				colorData,
				new XElement(XName.Get("ln", Document.a.NamespaceName),
					new XElement(XName.Get("noFill", Document.a.NamespaceName))
				),
				new XElement(XName.Get("effectLst", Document.a.NamespaceName)));
		}

		internal override void DataPointsPicture(BaseChart chart)
		{
			// Reading DataPoints may parse the XML, and it throws if the caches are inconsistent.
			foreach (BubbleDataPoint dataPoint in DataPoints)
			{
				if (dataPoint.IsPicture())
				{
					if (dataPoint.PackagePart == null)
					{
						// A point lacking a package part borrows the series' part before its
						// picture is written.
						dataPoint.PackagePart = PackagePart;
					}

					dataPoint.AppendPicture();
				}
			}
		}

		internal override void AddDataPointXml()
		{
			foreach (BubbleDataPoint dataPoint in DataPoints)
			{
				// Only points with a marker are written back. Their Xml is appended unless a dPt
				// with the same idx is already present.
				if (dataPoint.Marker != null)
				{
					dataPoint.CheckMarker();
					IEnumerable<XElement> source = Xml.Elements(XName.Get("dPt", Document.c.NamespaceName));
					if (source.Any())
					{
						// Convert.ToInt32 turns a missing idx value into 0, so a dPt without an
						// idx counts as index 0 and prevents point 0 from being added.
						if (source.FirstOrDefault(idx => dataPoint.Idx == Convert.ToInt32(idx.Element(XName.Get("idx", Document.c.NamespaceName))?.Attribute(XName.Get("val"))?.Value)) == null)
						{
							Xml.Add(dataPoint.Xml);
						}
					}
					else
					{
						Xml.Add(dataPoint.Xml);
					}
				}
			}
		}

		protected override void InitializeDataPoint()
		{
			_bubblePoints = new List<BubbleDataPoint>();
		}

		protected override void InsertDataPoint(DataPointBase dataPoint)
		{
			// Null points are ignored, as are calls made before the list exists. A point of
			// another DataPointBase type fails the cast and throws.
			if (dataPoint != null && _bubblePoints != null)
			{
				_bubblePoints.Add((BubbleDataPoint)dataPoint);
			}
		}
	}
}
