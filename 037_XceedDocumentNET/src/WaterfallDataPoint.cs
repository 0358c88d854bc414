/*
 * Holds one waterfall point's category and value, with a cx:dPt element recording its zero-based
 * position in the idx child.
 */
using System.Xml.Linq;

namespace Xceed.Document.NET
{
	public class WaterfallDataPoint : DataPointBase
	{
		public string Category { get; set; }

		public double Value { get; set; }

		internal override int Idx
		{
			get
			{
				// No idx element yields -1; an idx lacking val converts null to 0.
				var idxElement = Xml.Element(Document.cx + "idx");
				if (idxElement == null) { return -1; }
				return System.Convert.ToInt32(idxElement.Attribute("val")?.Value);
			}
		}

		internal WaterfallDataPoint(int idx) : base(idx)
		{
			Xml = new XElement(Document.cx + "dPt",
				new XElement(Document.cx + "idx", new XAttribute("val", idx.ToString())));
		}
	}
}
