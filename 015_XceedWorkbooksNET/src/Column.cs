/*
 * One worksheet column: its width, best-fit flag and style, written as a col element. Cells gives
 * the column's view of cells that rows hold. CanWrite tells whether the column differs from the
 * defaults at all. Write emits the one-based column range and the width as attributes, and
 * measures the cell text when BestFit is set.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Xml;

namespace Xceed.Workbooks.NET
{
    public class Column : StyledWorksheetElement
    {
        internal static double DefaultColumnWidth = 8.11;
        /// <summary>
        /// Column ids are zero-based and must stay below this count.
        /// </summary>
        internal static ushort MaxColumnCount = 16384;

        private readonly ColumnCellCollection m_cells;

        internal Column(Worksheet worksheet, int id)
            : base(worksheet)
        {
            m_cells = new ColumnCellCollection(this.Worksheet, this);
            Id = id;
            Width = DefaultColumnWidth;
        }

        public bool BestFit { get; set; }
        public int Id { get; private set; }
        public ColumnCellCollection Cells
        {
            get
            {
                return m_cells;
            }
        }
        public double Width { get; set; }

        /// <summary>
        /// Only a positive style attribute changes the style; a missing attribute or "0" keeps the
        /// current one.
        /// </summary>
        protected internal override void ReadStyle(XmlReader xmlReader)
        {
            string styleId = xmlReader.GetAttribute("style");
            int actualStyleId = !string.IsNullOrEmpty(styleId) ? int.Parse(styleId) : -1;
            if(actualStyleId > 0)
                UpdateStyle(actualStyleId);
        }

        protected internal override void WriteStyle(XmlWriter xmlWriter)
        {
            if(xmlWriter == null)
                return;

            int styleId = GetStyleId();
            if(styleId >= 0)
                xmlWriter.WriteAttributeString("style", styleId.ToString());
        }

        /// <summary>
        /// Reads attributes only. The width is parsed with the invariant culture, and bestFit is
        /// true only for "1".
        /// </summary>
        internal void Read(XmlReader xmlReader)
        {
            string widthString = xmlReader.GetAttribute("width");
            if(!string.IsNullOrEmpty(widthString))
                Width = double.Parse(widthString, CultureInfo.InvariantCulture);

            string bestFitString = xmlReader.GetAttribute("bestFit");
            if(!string.IsNullOrEmpty(bestFitString))
                BestFit = bestFitString == "1";

            ReadStyle(xmlReader);
        }

        /// <summary>
        /// Returns false when the width is the default, BestFit is off and the style is not valid,
        /// so nothing distinguishes the column from a default one.
        /// </summary>
        internal bool CanWrite()
        {
            return Width != DefaultColumnWidth || BestFit || this.Style.IsValid();
        }

        internal void Write(XmlWriter xmlWriter)
        {
            if(xmlWriter == null)
                return;

            xmlWriter.WriteStartElement("col", Workbooks.NET.Workbook.WorksheetDataNamespace.NamespaceName);
            // Columns are numbered from 1 here, so Id 0 writes a min and max of 1, a range of
            // exactly one column.
            xmlWriter.WriteAttributeString("min", (Id + 1).ToString());
            xmlWriter.WriteAttributeString("max", (Id + 1).ToString());
            if(BestFit)
            {
                // With BestFit set, the stored Width is ignored and the measured width is written
                // as a custom width.
                double calculatedWidth = CalculateBestFitWidth();
                xmlWriter.WriteAttributeString("bestFit", "1");
                xmlWriter.WriteAttributeString("width", calculatedWidth.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString("customWidth", "1");
            }
            else
            {
                xmlWriter.WriteAttributeString("width", Width.ToString(CultureInfo.InvariantCulture));
                if(Width != DefaultColumnWidth)
                    xmlWriter.WriteAttributeString("customWidth", "1");
            }
            WriteStyle(xmlWriter);
            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Measures each non-null cell's text in Calibri 11 and divides it by the width of "0" in
        /// the same font, then returns the largest ratio; text twice as wide as "0" gives 2.
        /// Boolean cells are measured as "FALSE". A column with no values returns 0.
        /// </summary>
        private double CalculateBestFitWidth()
        {
            var calibriFont = new Font("Calibri", 11, FontStyle.Regular);
            Graphics graphics = Graphics.FromImage(new Bitmap(1, 1));
            graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
            float zeroWidth = graphics.MeasureString("0", calibriFont, int.MaxValue, StringFormat.GenericTypographic).Width;
            float maxRatioWidth = 0.0F;
            foreach(Cell cell in Cells)
            {
                if(cell.Value != null)
                {
                    string valueString = cell.DataType == DataType.Boolean ? "FALSE" : cell.Value.ToString();
                    float cellWidth = (graphics.MeasureString(valueString, calibriFont).Width) / zeroWidth;
                    maxRatioWidth = System.Math.Max(maxRatioWidth, cellWidth);
                }
            }
            return maxRatioWidth;
        }
    }
}
