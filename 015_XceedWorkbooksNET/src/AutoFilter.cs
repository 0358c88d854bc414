/*
 * Holds a worksheet auto filter's range and whether its filter buttons are shown, and moves that
 * flag to and from the autoFilter XML element. Reading folds the hiddenButton attribute of every
 * filterColumn into one flag. Writing expands the flag back into one filterColumn per column.
 * Construction checks the license first.
 */
using System.IO;
using System.Xml;

namespace Xceed.Workbooks.NET
{
    public class AutoFilter
    {
        private bool _showFilterButton = true;
        public CellRange CellRange { get; private set; }
        public bool ShowFilterButton
        {
            get
            {
                return _showFilterButton;
            }

            set
            {
                _showFilterButton = value;
            }
        }

        internal AutoFilter(CellRange cellRange)
        {
            Licenser.VerifyLicense();

            CellRange = cellRange;
        }

        /// <summary>
        /// Expects the reader on the autoFilter start element and reads until its end tag. Every
        /// hiddenButton present must agree: "1" and "1" give ShowFilterButton false, "1" and "0"
        /// throw, and no attribute at all leaves the buttons shown.
        /// </summary>
        internal void Read(XmlReader xmlReader)
        {
            bool? showFilterButton = null;
            while(xmlReader.Read())
            {
                if(xmlReader.Name == "filterColumn")
                {
                    string hiddenButtonAttribute = xmlReader.GetAttribute("hiddenButton");
                    if(!string.IsNullOrEmpty(hiddenButtonAttribute))
                    {
                        bool currentShowFilterButton = hiddenButtonAttribute == "1";
                        if(showFilterButton == null)
                            showFilterButton = currentShowFilterButton;
                        else if(showFilterButton != currentShowFilterButton)
                            throw new InvalidDataException("AutoFilter with different hiddenButton value is not yet supported.");
                    }
                }
                if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "autoFilter")
                {
                    // ShowFilterButton is the inverse of hiddenButton.
                    ShowFilterButton = showFilterButton == null ? true : !showFilterButton.Value;
                    break;
                }
            }
        }
        internal void Write(XmlWriter xmlWriter, int columnCount)
        {
            if(xmlWriter == null)
                return;

            xmlWriter.WriteStartElement("autoFilter", Workbook.WorksheetDataNamespace.NamespaceName);
            // The ref attribute is written as start:end, for example "A1:C10"; with no range it is
            // left out.
            if(this.CellRange != null)
                xmlWriter.WriteAttributeString("ref", this.CellRange.StartingElement.Address + ":" + this.CellRange.EndingElement.Address);

            // Buttons are hidden column by column, so a columnCount of 3 writes filterColumn
            // elements with colId 0, 1 and 2.
            if(!ShowFilterButton)
            {
                for(int columnId = 0; columnId < columnCount; ++columnId)
                {
                    xmlWriter.WriteStartElement("filterColumn", Workbook.WorksheetDataNamespace.NamespaceName);
                    xmlWriter.WriteAttributeString("colId", columnId.ToString());
                    xmlWriter.WriteAttributeString("hiddenButton", "1");
                    xmlWriter.WriteEndElement();
                }
            }
            xmlWriter.WriteEndElement();
        }
    }
}
