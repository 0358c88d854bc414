using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace OpenSearch.Osdd {
    /// <summary>
    /// Provides a read-only interface to an OpenSearch Description Document
    /// </summary>
    public interface IOpenSearchDescriptionDocument {
        /// <summary>
        /// Gets the short name of the OpenSearch Description
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// Gets a human-readable text description of the OpenSearch Description Document
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Collection of urls of one or more search URL templates. Typically this would be
        /// an OpenSearch Response (e.g. http://host:port/search...). This points to the
        /// search service that is being described in this file.
        /// </summary>
        ICollection<Url> Urls { get; }

        /// <summary>
        /// Gets an email address at which to the send comments, complaints, and support.
        /// </summary>
        string Contact { get; }

        /// <summary>
        /// Collection of keywords that can help the OpenSearch provider categorize the
        /// search provider.
        /// </summary>
        ICollection<string> Tags { get; }

        /// <summary>
        /// Gets an unabbreviated title of the OpenSearch search provider that is suitable for
        /// longer display.
        /// </summary>
        string LongName { get; }

        /// <summary>
        /// Gets the collection of search service icons.
        /// </summary>
        ICollection<Image> Images { get; }

        /// <summary>
        /// Gets the collection queries that can be used to search this feed
        /// </summary>
        ICollection<Query> Queries { get; }

        /// <summary>
        /// Gets an email address describing the contact for this search service.
        /// </summary>
        string Developer { get; }

        /// <summary>
        /// Acknowledgment of the sources of the search service data
        /// </summary>
        string Attribution { get; set; }       
     
        /// <summary>
        /// Gets the legal rights that apply to the search service data.
        /// </summary>
        SyndicationRights SyndicationRight { get; }

        /// <summary>
        /// Gets a value indicating whether the search service result produces adult content.
        /// </summary>
        bool AdultContent { get; }

        /// <summary>
        /// Gets valid languages of the search service suitable for query parameters.
        /// </summary>
        ICollection<string> Languages { get; }

        /// <summary>
        /// Gets thetypes of characters are valid for search queries. Additional encodings
        /// are permitted only with explicit {inputEncoding} and {outputEncoding} parameters.
        /// </summary>
        ICollection<string> InputEncodings { get; }

        /// <summary>
        /// Gets valid character encodings that the search service might return.
        /// </summary>
        ICollection<string> OutputEncodings { get; }
    }

    /// <summary>
    /// EnumSyndicationRight is internal, while the public SyndicationRight property exposes the
    /// SyndicationRights type instead. The member order gives open the value 0 and closed the value
    /// 3, so inserting or reordering members changes the numeric values.
    /// </summary>
    internal enum EnumSyndicationRight {
        /// <summary>
        /// The member names are lowercase and are kept exactly as written. Renaming them changes
        /// the names produced when a value is turned into a string, and any name-based parse of
        /// existing values would no longer match.
        /// </summary>
        open,
        limited,
        privte,
        closed
    }
}
