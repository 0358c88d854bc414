/*
 * Turns a SyndicationContent into a MIME type and a string body. Text content, or any content
 * whose type is "text", gives its text. XML or HTML types give the outer XML read from the
 * content's reader. Everything else gives an empty body. The parameterless constructor provides
 * the empty value that ResponseItem uses when an item has no content.
 */
using System;
using System.ServiceModel.Syndication;
using System.Xml;

namespace OpenSearch
{
    public class ResponseItemContent
    {
        private string mimeType;
        private string body;

        internal ResponseItemContent(SyndicationContent syndicationContent)
        {
            mimeType = syndicationContent.Type;
            // A type of "text" or a TextSyndicationContent instance takes this branch, so html and
            // xhtml text content also yield their raw text here.
            if (mimeType.Equals("text") || syndicationContent is TextSyndicationContent)
            {
                TextSyndicationContent text = syndicationContent as TextSyndicationContent;
                body = text.Text;
            }
            else if (mimeType.ToUpperInvariant().Contains("XML") || mimeType.ToUpperInvariant().Contains("HTML"))
            {
                XmlSyndicationContent xmlSyndicationContent = syndicationContent as XmlSyndicationContent;
                // ReadOuterXml returns the whole element at the reader, including its own tags.
                XmlDictionaryReader xreader = xmlSyndicationContent.GetReaderAtContent();
                body = xreader.ReadOuterXml();
            }
            else
            {
                // Other content, such as content given only by a URL, yields an empty body.
                body = "";
            }
        }

        internal ResponseItemContent()
        {
            mimeType = "";
            body = "";
        }

        public string MimeType { get { return mimeType; } }
        public string Body { get { return body; } }
    }
}
