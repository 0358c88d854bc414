/*
 * Wraps XmlTextReader so that feeds with non-standard dates can still be loaded. The two flags are
 * the only state shared by the three overrides. When an element is read through ReadStartElement,
 * then ReadString, then ReadEndElement, the start call sets a flag, ReadString uses it to rewrite
 * the date text, and the end call clears it. Unprefixed pubDate and lastBuildDate text is reparsed
 * and returned in RFC 1123 form. An empty Atom updated element yields a default UTC timestamp.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;

namespace OpenSearch
{
    /// <summary>
    /// Overrides the Date parser since OpenSearch specifies an illegal DateTime format for OpenSearch versions 1.0, 1.1
    /// </summary>
    internal class DateFixerXmlTextReader : XmlTextReader
    {
        /// <summary>
        /// Exact pattern tried only after the general DateTime.TryParse has failed.
        /// </summary>
        private const string CustomUtcDateTimeFormat = "ddd MMM dd HH:mm:ss Z yyyy";
        /// <summary>
        /// True between the start and end of a pubDate or lastBuildDate element.
        /// </summary>
        private bool readingDate = false;
        /// <summary>
        /// True while positioned on an empty Atom updated element, which has no text and no end
        /// tag.
        /// </summary>
        private bool readingEmptyDate = false;

        public DateFixerXmlTextReader(Stream s) : base(s)
        {
            // Clearing the resolver stops external entities and DTDs from being fetched while
            // reading.
            XmlResolver = null;
        }

        public DateFixerXmlTextReader(StringReader sr) : base(sr)
        {
            XmlResolver = null;
        }

        /// <summary>
        /// For an empty Atom updated element the reader is deliberately not advanced, so ReadString
        /// and ReadEndElement still see that element.
        /// </summary>
        public override void ReadStartElement()
        {
            //lastUpdated atom namespace check
            if (NamespaceURI == Constants.NSAtom && string.Equals(LocalName, "updated") && IsEmptyElement)
            {
                readingEmptyDate = true;
            }
            else
            {
                //check for misc namespace pubDate & lastBuildDate
                if (string.IsNullOrEmpty(NamespaceURI) && (string.Equals(LocalName, "lastBuildDate", StringComparison.OrdinalIgnoreCase) || (string.Equals(LocalName, "pubDate", StringComparison.OrdinalIgnoreCase))))
                {
                    // Only elements with no namespace are matched, and the name comparison ignores
                    // case.
                    readingDate = true;
                }

                base.ReadStartElement();
            }
        }

        public override void ReadEndElement()
        {
            if (readingEmptyDate)
            {
                readingEmptyDate = false;
                // Because the start element was never consumed and an empty element has no end
                // tag, a plain Read steps past it instead of calling base.ReadEndElement.
                Read();
            }
            else
            {
                if (readingDate)
                {
                    readingDate = false;
                }

                base.ReadEndElement();
            }
        }

        public override string ReadString()
        {
            if (readingEmptyDate)
            {
                // A default DateTime is midnight of year 1, written below in XML UTC form.
                DateTime defaultDateTime = new DateTime();

                return XmlConvert.ToString(defaultDateTime, XmlDateTimeSerializationMode.Utc);
            }
            else if (readingDate)
            {
                string customDateTime = base.ReadString();

                DateTime parsedDateTime;
                // The general parse uses the current culture. If it fails, ParseExact throws
                // FormatException on text that does not fit the custom pattern either.
                if(!DateTime.TryParse(customDateTime, out parsedDateTime))
                {
                    parsedDateTime = DateTime.ParseExact(customDateTime, CustomUtcDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
                // The "R" pattern gives the RFC 1123 form, which ends in "GMT". The value is
                // converted to UTC first so that this suffix is true.
                return parsedDateTime.ToUniversalTime().ToString("R", System.Globalization.CultureInfo.InvariantCulture);

            }
            else
            {
                return base.ReadString();
            }
        }
    }
}
