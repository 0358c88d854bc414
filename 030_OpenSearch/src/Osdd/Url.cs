/*
 * Describes one search Url element by reading only its attributes. The type attribute becomes the
 * MIME type. The template attribute is parsed into a Template that uses the namespaces in scope
 * and the element's namespace for unprefixed placeholders. indexOffset, pageOffset and rel are
 * optional and fall back to 1, 1 and "results".
 */
using System;
using System.Xml;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace OpenSearch.Osdd
{
    /// <summary>
    /// This class represents an available search URL, it is constructed during parsing of a OSDD from a reader.
    /// </summary>
    [CLSCompliant(true)]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="Instantiated via reflection when parsing an OSDD.")]
    public class Url
    {
        /// <summary>
        /// Default first index, used when indexOffset is absent.
        /// </summary>
        private readonly int DEFAULT_INTEGER_OFFSET = 1;
        private readonly int DEFAULT_PAGE_OFFSET = 1;
        /// <summary>
        /// Relation reported when the element has no rel attribute.
        /// </summary>
        private readonly string DEFAULT_RELATION = "results";

        private int indexOffset = 0;
        private int pageOffset = 0;
        private string rel;
        private string type;
        private Template template;

        internal Url(XmlTextReader reader)
        {
            // Null when the element has no type attribute.
            MimeType = reader["type"];
            // The element's own namespace becomes the namespace of unprefixed placeholders such as
            // {searchTerms}.
            Template = new Template(reader["template"], reader.GetNamespacesInScope(XmlNamespaceScope.ExcludeXml), reader.NamespaceURI);

            indexOffset = DEFAULT_INTEGER_OFFSET;
            if (reader.GetAttribute("indexOffset") != null)
            {
                // Int32.Parse throws FormatException or OverflowException on a bad value instead
                // of keeping the default.
                indexOffset = Int32.Parse(reader.GetAttribute("indexOffset"), CultureInfo.InvariantCulture);
            }

            pageOffset = DEFAULT_PAGE_OFFSET;
            if (reader.GetAttribute("pageOffset") != null)
            {
                pageOffset = Int32.Parse(reader.GetAttribute("pageOffset"), CultureInfo.InvariantCulture);
            }

            rel = DEFAULT_RELATION;
            if (reader.GetAttribute("rel") != null)
            {
                // Taken verbatim, so a space-separated list such as "results suggestions" stays
                // one string.
                rel = reader.GetAttribute("rel");
            }
        }

        public string MimeType { get => type; set => type = value; }
        public int IndexOffset { get { return indexOffset; } }
        public int PageOffset { get { return pageOffset; } }
        public string Relation { get { return rel; } }
        public Template Template { get => template; set => template = value; }
    }
}
