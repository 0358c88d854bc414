/*
 * Parses an OpenSearch description document in a single forward pass. The Read loop visits every
 * node, and each element in the OpenSearch 1.1 namespace is matched by local name. Its text is
 * either stored, or the reader is handed to Url, Image, Query or SyndicationRights, which read
 * attributes or text from the current position. Repeatable elements (Url, Image, Query, Language
 * and both encodings) accumulate. Single-valued ones keep the last occurrence. Tags and
 * AdultContent go through helpers that accept loosely formatted input. The collection getters
 * return the document's own collections, not copies.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace OpenSearch.Osdd
{
    /// <summary>
    /// This class is responsible for semantically parsing and representing an OpenSearch OSDD
    /// 
    /// See http://www.opensearch.org/for details about the actual OpenSearch OSDD
    /// All string literals, unless otherwise noted is copied verbatim from this specification
    /// </summary>
    [CLSCompliant(true)]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="Instantiated via reflection when parsing an OSDD.")]
    public class OpenSearchDescriptionDocument : IOpenSearchDescriptionDocument
    {
        /// <summary>
        /// The "" defaults remain when the matching element never appears.
        /// </summary>
        private string shortName = "";
        private string description = "";
        private string contact = "";
        private string longName = "";
        private string developer = "";
        /// <summary>
        /// Stays null, unlike the other strings, when no Attribution element is present.
        /// </summary>
        private string attribution;
        private bool adultContent = false;
        /// <summary>
        /// Replaced as a whole by each Tags element, so only the last one counts.
        /// </summary>
        private Collection<string> tags = new Collection<string>();
        private Collection<Url> urls = new Collection<Url>();
        private Collection<Image> images = new Collection<Image>();
        private Collection<Query> queries = new Collection<Query>();
        private Collection<string> languages = new Collection<string>();
        private Collection<string> outputEncodings = new Collection<string>();
        private Collection<string> inputEncodings = new Collection<string>();

        /// <summary>
        /// A document without a SyndicationRight element reports open rights.
        /// </summary>
        private SyndicationRights syndicationRight = new SyndicationRights();

        /// <summary>
        /// When true, parseTags throws on comma-separated tags instead of accepting them. It starts
        /// false.
        /// </summary>
        private bool strictSpecificationCompliance = false;

        public OpenSearchDescriptionDocument(Stream stream)
        {
            // The reader is disposed here; the caller still owns the stream.
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                useReader(reader);
            }
        }

        private void useReader(XmlTextReader reader)
        {
            // Clearing the resolver stops external DTDs and entities from being fetched during
            // parsing.
            reader.XmlResolver = null;
            // Nested elements are visited too. Url and Query read only attributes, so their child
            // elements come up later in this same loop.
            while (reader.Read())
            {
                parseNode(reader);
            }
        }

        public OpenSearchDescriptionDocument(string osddXml)
        {
            using (StringReader sr = new StringReader(osddXml))
            {
                // Only the StringReader is in a using block; the XmlTextReader is left for
                // collection.
                XmlTextReader reader = new XmlTextReader(sr);
                useReader(reader);
            }
        }

        private void parseNode(XmlTextReader reader)
        {
            // Only element nodes carry data. Every other node type falls through without effect.
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    parseElementNode(reader);
                    break;
                case XmlNodeType.Comment:
                    break;
                case XmlNodeType.Whitespace:
                    break;
                case XmlNodeType.XmlDeclaration:
                    break;
                default:
                    
                    break;
            }
        }

        private void parseElementNode(XmlTextReader reader)
        {
            // Elements in any other namespace, including extension elements, are skipped, although
            // the loop still visits their children.
            if (reader.NamespaceURI != Constants.NSOpenSearch)
            {
                return;
            }
            // Names are compared case-sensitively, so a misspelled or differently cased element is
            // ignored.
            switch (reader.LocalName)
            {
                case "ShortName":
                    shortName = reader.ReadString();
                    break;
                case "Description":
                    description = reader.ReadString();
                    break;
                case "Tags":
                    tags = new Collection<string>(parseTags(reader.ReadString()));
                    break;
                case "Contact":
                    contact = reader.ReadString();
                    break;
                case "Url":
                    // Url reads only attributes and does not advance the reader.
                    Urls.Add(new Url(reader));
                    break;
                case "LongName":
                    longName = reader.ReadString();
                    break;
                case "Developer":
                    developer = reader.ReadString();
                    break;
                case "Attribution":
                    Attribution = reader.ReadString();
                    break;
                case "SyndicationRight":
                    syndicationRight = new SyndicationRights(reader);
                    break;
                case "AdultContent":
                    // ReadString returns the element text, e.g. "false", "No" or "0".
                    ParseAdultContent(reader.ReadString());
                    break;
                case "Image":
                    images.Add(new Image(reader));
                    break;
                case "Query":
                    queries.Add(new Query(reader));
                    break;
                case "Language":
                    // Repeats are kept, so two identical Language elements give two entries.
                    Languages.Add(reader.ReadString());
                    break;
                case "OutputEncoding":
                    outputEncodings.Add(reader.ReadString());
                    break;
                case "InputEncoding":
                    inputEncodings.Add(reader.ReadString());
                    break;
            }
        }

        /// <summary>
        /// Case-insensitive "false" or "no", or exactly "0", means false. Anything else, including
        /// "true", "1" and an empty string, means true.
        /// </summary>
        private void ParseAdultContent(string adultContentString)
        {
            if (adultContentString.Equals("false", StringComparison.OrdinalIgnoreCase) ||
                adultContentString.Equals("no", StringComparison.OrdinalIgnoreCase) ||
                adultContentString == "0")
            {
                adultContent = false;
            }
            else
            {
                adultContent = true;
            }
        }

        /// <summary>
        /// A comma switches to comma splitting with trimming: "news, sports ,tv" gives news, sports
        /// and tv. Otherwise the text is split on each single space, so "a  b" gives a, "" and b,
        /// and an empty string gives one empty tag.
        /// </summary>
        private List<string> parseTags(string tagsString)
        {
            if (tagsString.Contains(','))
            {
                // In strict mode any comma counts as a violation and stops parsing with an
                // exception.
                if (strictSpecificationCompliance)
                {
                    throw new SpecificationNoncomplianceException("Tags must contain a single word and are delimited by the space character (' ').");
                }
                else
                {
                    // This is a broken comma-separated search tags string, make it semi-complaint by treating the string like a normal space-separated OpenSearch tags string
                    return tagsString.Split(new char[] { ',' }).Select(tag => tag.Trim()).ToList();
                }
            }
            else
            {
                return tagsString.Split(new char[] { ' ' }).ToList();
            }
        }
        
        public string ShortName { get { return shortName; } }
        public string Description { get { return description; } }
        public ICollection<string> Tags { get { return tags; } }
        public string Contact { get { return contact; } }
        public ICollection<Url> Urls { get { return urls; } }
        public string LongName { get { return longName; } }
        public ICollection<Image> Images { get { return images; } }
        public ICollection<Query> Queries { get { return queries; } }
        public string Developer { get { return developer; } }
        public string Attribution { get => attribution; set => attribution = value; }
        public SyndicationRights SyndicationRight { get { return syndicationRight; } }
        public bool AdultContent { get { return adultContent; } }
        public ICollection<string> Languages { get { return languages; } }
        public ICollection<string> OutputEncodings { get { return outputEncodings; } }
        public ICollection<string> InputEncodings { get { return inputEncodings; } }
    }
}
