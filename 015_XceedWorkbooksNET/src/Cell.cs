/*
 * One worksheet cell: its value, formula and style, and its c element in worksheet XML. Setting
 * Value records a data type. For text it also registers the string in the workbook's shared string
 * cache, so the cell can be written as an index. Dates and durations get a date number format, so
 * they can be recognized when read back. Read takes the style first, then the type, then the child
 * elements; Write emits style, type, formula and value in that order. Row and column styles act as
 * fallbacks for number formats and are merged into the cell style on writing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
    public class Cell : StyledWorksheetElement
    {
        /// <summary>
        /// The Value setter rejects values whose text form is longer than this.
        /// </summary>
        private static int MaxCharacterCount = 255;
        /// <summary>
        /// Backing value; the Read methods set it directly, which bypasses the setter's length
        /// check and cache updates.
        /// </summary>
        private object m_value;

        internal Cell(Worksheet worksheet, int rowId, int columnId, string address)
            : base(worksheet)
        {
            RowId = rowId;
            ColumnId = columnId;
            Address = address;
        }

        public string Address { get; private set; }
        public int ColumnId { get; private set; }
        public string Formula { get; set; }
        public int RowId { get; private set; }

        public object Value
        {
            get
            {
                return m_value;
            }
            set
            {
                // Length is measured on ToString, so a 256-character string, or any object whose
                // text is that long, throws; null is always accepted.
                if(value != null && value.ToString().Length > MaxCharacterCount)
                    throw new System.IO.InvalidDataException("A cell must not contains more than " + MaxCharacterCount + " characters.");

                m_value = value;

                // Type-dependent work runs when the type changes, and always for text, whose
                // shared-string entry depends on the content.
                DataType valueType = HelperFunctions.GetValueType(value);
                if(valueType != DataType || valueType == DataType.Text)
                {
                    DataType = valueType;
                    // Zero is a placeholder until the Text branch assigns the real index; every
                    // other type leaves it at zero.
                    SharedStringId = 0;
                    switch(DataType)
                    {
                        case DataType.DateTime:
                            SetDateTimeFormat((DateTime)m_value);
                            break;
                        case DataType.TimeSpan:
                            SetDateTimeFormat((TimeSpan)m_value);
                            break;
                        // Text resets the number format to general and drops any custom format, so
                        // a cell that held a date no longer carries a date format.
                        case DataType.Text:
                            {
                                Style.PredefinedNumberFormatId = Xceed.Workbooks.NET.Style.DefaultGeneralPredefinedFormat;
                                Style.CustomFormat = string.Empty;
                                var valueString = (string)m_value;
                                SharedStrings sharedStringsCache = Workbook.SharedStringsCache;
                                StringItem stringItem;
                                if(sharedStringsCache.StringItems.TryGetValue(valueString, out stringItem))
                                    SharedStringId = stringItem.Id;
                                else
                                {
                                    // A new string takes the next index: with three strings cached
                                    // it gets id 3. A string already cached reuses its id, so
                                    // equal texts share one entry.
                                    SharedStringId = sharedStringsCache.StringItems.Count;
                                    sharedStringsCache.StringItems.Add(valueString, new StringItem(valueString, SharedStringId));
                                }
                            }
                            break;
                    }
                }
            }
        }
        internal DataType DataType { get; private set; }
        internal int SharedStringId { get; set; }
        /// <summary>
        /// Only a positive s attribute changes the style; a missing attribute or "0" keeps the
        /// current style.
        /// </summary>
        protected internal override void ReadStyle(XmlReader xmlReader)
        {
            string styleId = xmlReader.GetAttribute("s");
            int actualStyleId = !string.IsNullOrEmpty(styleId) ? int.Parse(styleId) : -1;
            if(actualStyleId > 0)
                UpdateStyle(actualStyleId);
        }
        /// <summary>
        /// This changes the cell's own Style: the row style is merged in first, then the column
        /// style, and only then is the merged style's id written.
        /// </summary>
        protected internal override void WriteStyle(XmlWriter xmlWriter)
        {
            if(xmlWriter == null)
                return;

            Row row = Worksheet.Rows[RowId];
            if(row.Style.IsValid())
                Style = Styles.MergeStyles(Style, row.Style);

            Column column = Worksheet.Columns[ColumnId];
            if(column.Style.IsValid())
                Style = Styles.MergeStyles(Style, column.Style);

            int styleId = GetStyleId();
            if(styleId >= 0)
                xmlWriter.WriteAttributeString("s", styleId.ToString());
        }
        /// <summary>
        /// Expects the reader on a c element. The style is read before the type because ReadType
        /// falls back on the style's number format. The type must be known before ReadValue decodes
        /// the v element.
        /// </summary>
        internal void Read(XmlReader xmlReader)
        {
            if(xmlReader == null)
                return;

            ReadStyle(xmlReader);
            ReadType(xmlReader);

            // An empty c element has no children and no end tag, so reading on would consume the
            // nodes that follow it.
            if(xmlReader.IsEmptyElement)
                return;

            while(xmlReader.Read())
            {
                if(xmlReader.NodeType == XmlNodeType.Element)
                {
                    if(xmlReader.Name == "f")
                        ReadFormula(xmlReader);
                    if(xmlReader.Name == "v")
                        ReadValue(xmlReader);
                    if(xmlReader.Name == "is")
                        ReadInlineString(xmlReader);
                }
                if(xmlReader.NodeType == XmlNodeType.EndElement)
                {
                    // Stopping at a row end tag as well keeps the loop from running past the row.
                    if(xmlReader.Name == "c" || xmlReader.Name == "row")
                        break;
                }
            }
        }

        internal void Write(XmlWriter xmlWriter)
        {
            if(xmlWriter == null)
                return;

            // A cell with no value, no valid style and no formula is not written at all, so cells
            // created only by lookups leave nothing in the output.
            if(this.Value != null || this.Style.IsValid() || IsFormula())
            {
                // The r, s and t attributes go out before any child, as XmlWriter requires
                // attributes to come before element content.
                xmlWriter.WriteStartElement("c");
                xmlWriter.WriteAttributeString("r", this.Address);
                WriteStyle(xmlWriter);
                WriteType(xmlWriter);
                if(IsFormula())
                    WriteFormula(xmlWriter);
                WriteValue(xmlWriter);
                xmlWriter.WriteEndElement();
            }
        }
        internal bool IsFormula()
        {
            return !string.IsNullOrEmpty(Formula);
        }
        /// <summary>
        /// The t attribute fixes the type for boolean, text, error, formula string and ISO date
        /// cells. An "n" attribute, or none, lets a non-general number format decide instead, so a
        /// numeric cell with a date format reads as a date.
        /// </summary>
        private void ReadType(XmlReader xmlReader)
        {
            string typeString = xmlReader.GetAttribute("t");
            if(!string.IsNullOrEmpty(typeString))
            {
                switch(typeString)
                {
                    case "b":
                        DataType = Workbooks.NET.DataType.Boolean;
                        return;
                    case "s":
                    case "inlineStr":
                        DataType = Workbooks.NET.DataType.Text;
                        return;
                    case "e":
                        DataType = Workbooks.NET.DataType.Error;
                        return;
                    case "str":
                        DataType = Workbooks.NET.DataType.FormulaString;
                        return;
                    case "d":
                        DataType = Workbooks.NET.DataType.DateTime;
                        return;
                    case "n":
                        DataType = Workbooks.NET.DataType.Number;
                        // This case breaks instead of returning, so the number-format check below
                        // still runs.
                        break;
                    default:
                        throw new InvalidOperationException("Unknown cell type.");
                }
            }
            if(Style.PredefinedNumberFormatId != Xceed.Workbooks.NET.Style.DefaultGeneralPredefinedFormat ||
               !string.IsNullOrEmpty(this.Style.CustomFormat))
                DataType = this.Style.GetDataTypeFromFormat();
        }
        private void ReadFormula(XmlReader xmlReader)
        {
            Formula = xmlReader.ReadElementContentAsString();
        }
        /// <summary>
        /// Decodes the v text using the DataType that ReadType has just set; anything else, Number
        /// included, is read as a double.
        /// </summary>
        private void ReadValue(XmlReader xmlReader)
        {
            switch(DataType)
            {
                case Workbooks.NET.DataType.Boolean:
                    m_value = xmlReader.ReadElementContentAsBoolean();
                    break;
                case Workbooks.NET.DataType.Text:
                    var sharedStrings = Workbook.SharedStringsCache;
                    SharedStringId = xmlReader.ReadElementContentAsInt();
                    // The index selects the text by position in the cache's Values sequence, so
                    // the cache must already hold the workbook's shared strings in index order.
                    m_value = sharedStrings.StringItems.Values.ToList()[SharedStringId].Text;
                    break;
                case Workbooks.NET.DataType.DateTime:
                    {
                        // Stored as an OLE automation date: 1.5 reads back as 31 Dec 1899 12:00.
                        // A "d" cell holds an ISO 8601 date instead.
                        string dateText = xmlReader.ReadElementContentAsString();
                        double valueDouble;
                        m_value = double.TryParse(dateText, NumberStyles.Float, CultureInfo.InvariantCulture, out valueDouble) ? DateTime.FromOADate(valueDouble) : XmlConvert.ToDateTime(dateText, XmlDateTimeSerializationMode.Unspecified);
                        break;
                    }
                case Workbooks.NET.DataType.TimeSpan:
                    {
                        // The OA date becomes a duration by subtracting DefaultOLEDate, which
                        // reverses WriteValue: that method adds the same base before converting.
                        double valueDouble = xmlReader.ReadElementContentAsDouble();
                        DateTime dateTime = DateTime.FromOADate(valueDouble);
                        TimeSpan timeSpan = dateTime - Xceed.Workbooks.NET.Style.DefaultOLEDate;
                        m_value = new TimeSpan(timeSpan.Ticks);
                        break;
                    }
                case Workbooks.NET.DataType.Error:
                case Workbooks.NET.DataType.FormulaString:
                    m_value = xmlReader.ReadElementContentAsString();
                    break;
                default:
                    m_value = xmlReader.ReadElementContentAsDouble();
                    break;
            }
        }

        /// <summary>
        /// The inline text joins the shared strings as Value adds it, since a Text cell is written
        /// back with its shared string id. Rich runs are read as one plain text.
        /// </summary>
        private void ReadInlineString(XmlReader xmlReader)
        {
            string valueString;
            // ReadSubtree limits the load to the is element, and XElement.Value joins all of its
            // text nodes into one string.
            using(var inlineStringReader = xmlReader.ReadSubtree())
                valueString = System.Xml.Linq.XElement.Load(inlineStringReader).Value;

            SharedStrings sharedStringsCache = Workbook.SharedStringsCache;
            StringItem stringItem;
            if(!sharedStringsCache.StringItems.TryGetValue(valueString, out stringItem))
            {
                stringItem = new StringItem(valueString, sharedStringsCache.StringItems.Count);
                sharedStringsCache.StringItems.Add(valueString, stringItem);
            }
            SharedStringId = stringItem.Id;
            m_value = valueString;
        }

        /// <summary>
        /// Number, DateTime and TimeSpan cells get no t attribute, so on reading their type comes
        /// back only through the number format that SetDateTimeFormat assigned.
        /// </summary>
        private void WriteType(XmlWriter xmlWriter)
        {
            if(xmlWriter == null)
                return;

            switch(DataType)
            {
                case Workbooks.NET.DataType.Boolean:
                    xmlWriter.WriteAttributeString("t", "b");
                    break;
                case Workbooks.NET.DataType.Text:
                    xmlWriter.WriteAttributeString("t", "s");
                    break;
                case Workbooks.NET.DataType.Error:
                    xmlWriter.WriteAttributeString("t", "e");
                    break;
                case Workbooks.NET.DataType.FormulaString:
                    xmlWriter.WriteAttributeString("t", "str");
                    break;
            }
        }
        private void WriteFormula(XmlWriter xmlWriter)
        {
            if(xmlWriter == null)
                return;

            xmlWriter.WriteStartElement("f");
            xmlWriter.WriteString(Formula);
            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// A null value writes no v element. Booleans become "1" or "0", and text becomes its
        /// shared string index. Dates, durations and other values use the invariant culture, so 2.5
        /// is written "2.5" in every locale.
        /// </summary>
        private void WriteValue(XmlWriter xmlWriter)
        {
            if(xmlWriter == null || Value == null)
                return;

            var valueString = "";
            switch(DataType)
            {
                case Workbooks.NET.DataType.Boolean:
                    valueString = (bool)Value ? "1" : "0";
                    break;
                case Workbooks.NET.DataType.DateTime:
                    var dateTime = (DateTime)Value;
                    valueString = dateTime.ToOADate().ToString(CultureInfo.InvariantCulture);
                    break;
                case Workbooks.NET.DataType.TimeSpan:
                    valueString = (Style.DefaultOLEDate + (TimeSpan)(Value)).ToOADate().ToString(CultureInfo.InvariantCulture);
                    break;
                case Workbooks.NET.DataType.Text:
                    valueString = SharedStringId.ToString();
                    break;
                default:
                    valueString = Convert.ToString(Value, CultureInfo.InvariantCulture);
                    break;
            }
            xmlWriter.WriteStartElement("v");
            xmlWriter.WriteString(valueString);
            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Returns the first non-empty custom format from the cell, then the row, then the column,
        /// or an empty string if none has one.
        /// </summary>
        private string GetCustomFormat()
        {
            if(!string.IsNullOrEmpty(Style.CustomFormat))
                return Style.CustomFormat;

            Row row = Worksheet.Rows[RowId];
            if(!string.IsNullOrEmpty(row.Style.CustomFormat))
                return row.Style.CustomFormat;

            Column column = Worksheet.Columns[ColumnId];
            if(!string.IsNullOrEmpty(column.Style.CustomFormat))
                return column.Style.CustomFormat;

            return string.Empty;
        }
        /// <summary>
        /// Predefined format ids use the same precedence: the first id that is not the general one
        /// wins; otherwise the result is general.
        /// </summary>
        private int GetPredefinedNumberFormatId()
        {
            if(Style.PredefinedNumberFormatId != Xceed.Workbooks.NET.Style.DefaultGeneralPredefinedFormat)
                return Style.PredefinedNumberFormatId;

            Row row = Worksheet.Rows[RowId];
            if(row.Style.PredefinedNumberFormatId != Xceed.Workbooks.NET.Style.DefaultGeneralPredefinedFormat)
                return row.Style.PredefinedNumberFormatId;

            Column column = Worksheet.Columns[ColumnId];
            if(column.Style.PredefinedNumberFormatId != Xceed.Workbooks.NET.Style.DefaultGeneralPredefinedFormat)
                return column.Style.PredefinedNumberFormatId;

            return Xceed.Workbooks.NET.Style.DefaultGeneralPredefinedFormat;
        }
        /// <summary>
        /// Leaves the style alone when the cell already has a custom format or a predefined date
        /// format. Otherwise it takes a row or column format. Only when that yields no custom
        /// format and no date id does it pick a format from the value.
        /// </summary>
        private void SetDateTimeFormat(object newValue)
        {
            if(string.IsNullOrEmpty(Style.CustomFormat) && !Workbooks.NET.Style.IsPredefinedFormatDateId(Style.PredefinedNumberFormatId))
            {
                Style.CustomFormat = GetCustomFormat();
                // An inherited custom format is kept even if it is not a date format; only an
                // empty result falls through to predefined ids.
                if(string.IsNullOrEmpty(Style.CustomFormat))
                {
                    Style.PredefinedNumberFormatId = GetPredefinedNumberFormatId();
                    if(!Workbooks.NET.Style.IsPredefinedFormatDateId(Style.PredefinedNumberFormatId))
                    {
                        if(newValue is DateTime)
                        {
                            var dateTimeValue = (DateTime)(newValue);
                            // A value at exactly midnight, whose Date equals the value itself,
                            // gets the date-only format; any other time of day gets the date-time
                            // format.
                            Style.PredefinedNumberFormatId = dateTimeValue.Date == dateTimeValue ? Workbooks.NET.Style.DefaultDatePredefinedFormat : Workbooks.NET.Style.DefaultDateTimePredefinedFormat;
                        }
                        else if(newValue is TimeSpan)
                            Style.PredefinedNumberFormatId = Workbooks.NET.Style.DefaultTimeSpanPredefinedFormat;
                        else
                            throw new InvalidDataException("Can't set format for value of type " + newValue.GetType() + ".");
                    }
                }
            }
        }
    }
}
