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
		private XElement _numCacheX;
		private XElement _numCacheY;
		private XElement _numCacheBubbleSize;
		private List<BubbleDataPoint> _bubblePoints;

		public IList XValues
		{
			get
			{
				List<object> list = new List<object>();
				// The getter returns the stored text of each value, not doubles. It throws if this
				// series was loaded from XML without an xVal numCache.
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
				XElement element = _numCacheX.Element(XName.Get("formatCode", Document.c.NamespaceName));
				// The old formatCode is read before the cache is cleared so it survives the
				// rewrite. "General" is used only when none existed.
				_numCacheX.RemoveAll();
				if (value == null)
				{
					// Clearing the point list makes DataPoints rebuild from the XML on the next
					// read. Styling set on previously returned point objects is then only kept if
					// it was already written as dPt.
					_bubblePoints = null;
					return;
				}

				XElement formatPtCount = element
					?? new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General");

				_numCacheX.Add(formatPtCount);
				_numCacheX.Add(
						new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(XName.Get("val"), value.Count))
					);
				int num = 0;
				foreach (object item in value)
				{
					// Each item must be convertible to double or the setter throws partway, after
					// the old points are already removed. The idx values run 0 to Count - 1 in
					// enumeration order.
					double value2 = Convert.ToDouble(item, CultureInfo.InvariantCulture);
					XElement content = new XElement(
								XName.Get("pt", Document.c.NamespaceName),
								new XAttribute(XName.Get("idx"), num),
								new XElement(XName.Get("v", Document.c.NamespaceName), value2)
							);
					_numCacheX.Add(content);
					num++;
				}

				_bubblePoints = null;
			}
		}

		public IList YValues
		{
			get
			{
				List<object> list = new List<object>();
				// The getter returns text values, not doubles, and throws if no yVal numCache was
				// found on load.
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
				XElement element = _numCacheY.Element(XName.Get("formatCode", Document.c.NamespaceName));
				_numCacheY.RemoveAll();
				if (value == null)
				{
					_bubblePoints = null;
					return;
				}

				XElement formatPtCount = element
					?? new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General");

				_numCacheY.Add(formatPtCount);
				_numCacheY.Add(
						new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(
							XName.Get("val"), value.Count))
					);
				int num = 0;
				foreach (object item in value)
				{
					double value2 = Convert.ToDouble(item, CultureInfo.InvariantCulture);
					XElement content = new XElement(XName.Get("pt", Document.c.NamespaceName),
							new XAttribute(XName.Get("idx"), num),
							new XElement(XName.Get("v", Document.c.NamespaceName), value2)
						);
					_numCacheY.Add(content);
					num++;
				}

				_bubblePoints = null;
			}
		}

		public IList BubbleSizes
		{
			get
			{
				List<object> list = new List<object>();
				// The getter returns text values and throws if no bubbleSize numCache was found on
				// load.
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
				XElement element = _numCacheBubbleSize.Element(XName.Get("formatCode", Document.c.NamespaceName));
				_numCacheBubbleSize.RemoveAll();
				if (value == null)
				{
					_bubblePoints = null;
					return;
				}

				XElement formatPtCount = element
					?? new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General");

				_numCacheBubbleSize.Add(formatPtCount);
				_numCacheBubbleSize.Add(
						new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(
							XName.Get("val"), value.Count))
					);
				int num = 0;
				foreach (object item in value)
				{
					double value2 = Convert.ToDouble(item, CultureInfo.InvariantCulture);
					XElement content = new XElement(XName.Get("pt", Document.c.NamespaceName),
							new XAttribute(XName.Get("idx"), num),
							new XElement(XName.Get("v", Document.c.NamespaceName), value2)
						);
					_numCacheBubbleSize.Add(content);
					num++;
				}

				_bubblePoints = null;
			}
		}

		public bool View3D
		{
			get
			{
				// Only a val of exactly "1" reads as true. A missing element or attribute, or no
				// Xml, gives false.
				bool flag = false;
				if (Xml != null)
				{
					XElement xElement = Xml.Element(XName.Get("bubble3D", Document.c.NamespaceName));
					if (xElement != null)
					{
						XAttribute xAttribute = xElement.Attribute(XName.Get("val"));
						if (xAttribute != null)
						{
							flag = xAttribute != null && xAttribute.Value == "1";
						}
					}
				}

				return flag;
			}
			set
			{
				// When Xml is null the setter does nothing.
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
				if (_bubblePoints == null)
				{
					_bubblePoints = new List<BubbleDataPoint>();
					List<XElement> list = Xml.Element(
						XName.Get("xVal", Document.c.NamespaceName))
						?.Element(XName.Get("numRef", Document.c.NamespaceName))
						?.Element(XName.Get("numCache", Document.c.NamespaceName))
						?.Elements(XName.Get("pt", Document.c.NamespaceName))
						?.ToList();
					List<XElement> list2 = Xml.Element(
						XName.Get("yVal", Document.c.NamespaceName))
						?.Element(XName.Get("numRef", Document.c.NamespaceName))
						?.Element(XName.Get("numCache", Document.c.NamespaceName))
						?.Elements(XName.Get("pt", Document.c.NamespaceName))
						?.ToList();
					List<XElement> list3 = Xml.Element(XName.Get("bubbleSize", Document.c.NamespaceName))
						?.Element(XName.Get("numRef", Document.c.NamespaceName))
						?.Element(XName.Get("numCache", Document.c.NamespaceName))
						?.Elements(XName.Get("pt", Document.c.NamespaceName))
						?.ToList();

					// All three caches must exist, be non-empty and hold the same number of
					// points. Otherwise the whole read throws rather than returning a partial
					// series.
					if (list == null || list2 == null || list3 == null || list.Count == 0 || list2.Count == 0 || list3.Count == 0 || list.Count != list2.Count || list.Count != list3.Count)
					{
						throw new Exception("Inconsistent or missing data point bindings for bubble chart.");
					}

					for (int i = 0; i < list.Count; i++)
					{
						// A point is added only if all three values and the X point's idx parse.
						// Any failure drops that point silently, so the list can be shorter than
						// the caches. The index always comes from the X cache.
						if (double.TryParse(list[i].Element(XName.Get("v", Document.c.NamespaceName))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var x) && double.TryParse(list2[i].Element(XName.Get("v", Document.c.NamespaceName))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var y) && double.TryParse(list3[i].Element(XName.Get("v", Document.c.NamespaceName))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) && int.TryParse(list[i].Attribute(XName.Get("idx"))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result2))
						{
							BubbleDataPoint bubbleDataPoint = new BubbleDataPoint(result2, x, y, result);
							bubbleDataPoint.PackagePart = PackagePart;
							_bubblePoints.Add(bubbleDataPoint);
						}
					}

					List<XElement> list4 = Xml.Elements(XName.Get("dPt", Document.c.NamespaceName))
						.ToList();
					// Elements(...).ToList() never returns null, so this check always passes.
					if (list4 != null)
					{
						foreach (XElement item in list4)
						{
							// Each existing dPt is attached to the point with the same idx, so its
							// styling is kept. A dPt with no matching point is left in the XML but
							// ignored.
							if (int.TryParse(item.Element(XName.Get("idx", Document.c.NamespaceName))?.Attribute(XName.Get("val"))?.Value, out var index))
							{
								BubbleDataPoint bubbleDataPoint2 = _bubblePoints.FirstOrDefault((BubbleDataPoint bp) => bp.Idx == index);
								if (bubbleDataPoint2 != null)
								{
									bubbleDataPoint2.Xml = item;
									bubbleDataPoint2.MarkerXml();
								}
							}
						}
					}
				}

				return _bubblePoints;
			}
		}

		protected override IEnumerable<DataPointBase> LoadedDataPoints => _bubblePoints;

		public BubbleSeries(string name) : base(name)
		{
			_numCacheX = new XElement(XName.Get("numCache", Document.c.NamespaceName));
			_numCacheY = new XElement(XName.Get("numCache", Document.c.NamespaceName));
			_numCacheBubbleSize = new XElement(XName.Get("numCache", Document.c.NamespaceName));
			// The three numCache fields are placed inside this tree, so later writes to them
			// change the series XML directly.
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
			// Any cache whose xVal, yVal or bubbleSize path is absent stays null.
			XElement xElement = xml.Element(XName.Get("xVal", Document.c.NamespaceName));
			if (xElement != null)
			{
				XElement xElement2 = xElement.Descendants(XName.Get("numRef", Document.c.NamespaceName)).FirstOrDefault();
				if (xElement2 != null)
				{
					_numCacheX = xElement2.Descendants(XName.Get("numCache", Document.c.NamespaceName)).FirstOrDefault();
				}
			}
			xElement = xml.Element(XName.Get("yVal", Document.c.NamespaceName));
			if (xElement != null)
			{
				XElement xElement3 = xElement.Descendants(XName.Get("numRef", Document.c.NamespaceName)).FirstOrDefault();
				if (xElement3 != null)
				{
					_numCacheY = xElement3.Descendants(XName.Get("numCache", Document.c.NamespaceName)).FirstOrDefault();
				}
			}
			xElement = xml.Element(XName.Get("bubbleSize", Document.c.NamespaceName));
			if (xElement != null)
			{
				XElement xElement4 = xElement.Descendants(XName.Get("numRef", Document.c.NamespaceName)).FirstOrDefault();
				if (xElement4 != null)
				{
					_numCacheBubbleSize = xElement4.Descendants(XName.Get("numCache", Document.c.NamespaceName)).FirstOrDefault();
				}
			}
			MarkerXml();
		}

		public void Bind(ICollection list, string xValuePropertyName, string yValuePropertyName, string bubbleSizePropertyName)
		{
			XElement content = new XElement(XName.Get("ptCount", Document.c.NamespaceName), new XAttribute(XName.Get("val"), list.Count));
			XElement content2 = new XElement(XName.Get("formatCode", Document.c.NamespaceName), "General");
			_numCacheX.RemoveAll();
			_numCacheY.RemoveAll();
			_numCacheBubbleSize.RemoveAll();
			// The same ptCount and formatCode elements are added to three caches. LINQ to XML
			// copies an element that already has a parent, so each cache gets its own copy.
			_numCacheX.Add(content2);
			_numCacheX.Add(content);
			_numCacheY.Add(content2);
			_numCacheY.Add(content);
			_numCacheBubbleSize.Add(content2);
			_numCacheBubbleSize.Add(content);
			// The point list is reset and filled directly from the bound objects. DataPoints
			// therefore skips parsing the XML until a setter clears it again.
			InitializeDataPoint();
			int num = 0;
			foreach (object item in list)
			{
				double num2 = Convert.ToDouble(item.GetType().GetProperty(xValuePropertyName).GetValue(item, null));
				XElement content3 = new XElement(XName.Get("pt", Document.c.NamespaceName),
						new XAttribute(XName.Get("idx"), num),
						new XElement(XName.Get("v", Document.c.NamespaceName), num2)
					);
				_numCacheX.Add(content3);
				double num3 = Convert.ToDouble(item.GetType().GetProperty(yValuePropertyName).GetValue(item, null));
				content3 = new XElement(XName.Get("pt", Document.c.NamespaceName),
						new XAttribute(XName.Get("idx"), num),
						new XElement(XName.Get("v", Document.c.NamespaceName), num3)
					);
				_numCacheY.Add(content3);
				double num4 = Convert.ToDouble(item.GetType().GetProperty(bubbleSizePropertyName).GetValue(item, null));
				content3 = new XElement(XName.Get("pt", Document.c.NamespaceName),
						new XAttribute(XName.Get("idx"), num),
						new XElement(XName.Get("v", Document.c.NamespaceName), num4)
					);

				_numCacheBubbleSize.Add(content3);
				InsertDataPoint(new BubbleDataPoint(num, num2, num3, num4));
				num++;
			}
		}

		protected override XElement GetSpPrElement(XElement colorData, string widthValue = null)
		{
			// The given colorData goes first, followed by a line with no fill. widthValue is not
			// used.
			XElement xElement = new XElement(XName.Get("spPr", Document.c.NamespaceName),
				colorData,
				new XElement(XName.Get("ln", Document.a.NamespaceName),
					new XElement(XName.Get("noFill", Document.a.NamespaceName))
				),
				new XElement(XName.Get("effectLst", Document.a.NamespaceName)));

			return xElement;
		}

		internal override void DataPointsPicture(BaseChart chart)
		{
			foreach (BubbleDataPoint dataPoint in DataPoints)
			{
				if (dataPoint.IsPicture())
				{
					// The point needs a package part before its picture can be appended, so it
					// inherits the series' part when it has none.
					if (dataPoint.PackagePart == null)
					{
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
				if (dataPoint.Marker != null)
				{
					dataPoint.CheckMarker();
					IEnumerable<XElement> source = Xml.Elements(XName.Get("dPt", Document.c.NamespaceName));
					if (source.Any())
					{
						// A point's dPt is appended only when no dPt with the same idx exists yet,
						// which avoids duplicates on repeated calls. Convert.ToInt32 turns a
						// missing idx into 0, so a dPt without idx counts as index 0.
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
			// A point is dropped when the list has not been initialized. Anything other than a
			// BubbleDataPoint makes the cast throw.
			if (dataPoint != null && _bubblePoints != null)
			{
				_bubblePoints.Add((BubbleDataPoint)dataPoint);
			}
		}
	}
}
