/*
 * Wraps a cx:layoutPr element and exposes its subtotal point positions as integers read from and
 * written to cx:subtotals/cx:idx children.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
	public class WaterfallLayoutProperties
	{
		public XElement Xml { get; private set; }

		public IList<int> SubtotalIndices
		{
			get
			{
				// A fresh list is built on each read, so changes to it are not written back;
				// assign a list instead.
				var indices = new List<int>();
				var subtotals = Xml.Element(Document.cx + "subtotals");
				if (subtotals != null)
				{
					foreach (var idx in subtotals.Elements(Document.cx + "idx"))
					{
						int val;
						// idx entries whose val is missing or not an integer are skipped.
						if (int.TryParse(idx.Attribute("val")?.Value, out val))
						{
							indices.Add(val);
						}
					}
				}
				return indices;
			}
			set
			{
				var subtotals = Xml.Element(Document.cx + "subtotals");
				if (subtotals == null)
				{
					subtotals = new XElement(Document.cx + "subtotals");
					Xml.Add(subtotals);
				}
				else
				{
					subtotals.RemoveAll();
				}

				if (value != null)
				{
					foreach (var index in value)
					{
						subtotals.Add(new XElement(Document.cx + "idx", new XAttribute("val", index.ToString())));
					}
				}
			}
		}

		public WaterfallLayoutProperties()
		{
			Xml = new XElement(Document.cx + "layoutPr");
		}

		internal WaterfallLayoutProperties(XElement xml)
		{
			Xml = xml;
		}
	}
}
