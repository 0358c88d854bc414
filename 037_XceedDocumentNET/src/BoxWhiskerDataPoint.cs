/*
 * Stores one box-and-whisker point as a cx:dPt element that carries its index in cx:idx/@val.
 * Category and Value are held only in memory and are not written into that element.
 */
namespace Xceed.Document.NET
{
    using System;
    using System.Xml.Linq;

    public class BoxWhiskerDataPoint : DataPointBase
    {
        public string Category { get; set; }
        public double Value { get; set; }

        internal override int Idx
        {
            get
            {
                // Returns -1 when there is no idx child. If the idx child has no val attribute,
                // Convert.ToInt32(null) gives 0.
                var idxElement = Xml.Element(Document.cx + "idx");
                if (idxElement == null)
                    return -1;
                
                return Convert.ToInt32(idxElement.Attribute("val")?.Value);
            }
        }

        internal BoxWhiskerDataPoint(int idx) : base(idx)
        {
            Xml = new XElement(Document.cx + "dPt",
                new XElement(Document.cx + "idx",
                    new XAttribute("val", idx.ToString())));
        }
    }
}
