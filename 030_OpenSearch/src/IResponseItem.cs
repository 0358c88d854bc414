using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel.Syndication;

namespace OpenSearch {
    /// <summary>
    /// IResponseItem is the interface that is implemented by ResponseItem.   
    /// </summary>
    /// <comment>
    /// A feed is a set of IResponseItem's.  ResponseItems Properties all
    /// need to have a non-null value.  Thus if the element does not exist 
    /// in the feed it must still return some default (or empty) value.
    /// </comment>
    /// <remarks>
    /// It provides alternative convenient names as well as additional functionality useful to 
    /// opensearch responses.   The general structure is copied after Atom syndication, which
    /// is a little redundaent (entries have both titles and descriptions, but this is copied
    /// after the existing standards). 
    /// </remarks> 
    public interface IResponseItem {
        // These are overloads that reflect opensearch to give simple names.  
        double Relevance { get; }           // The relevance of the item to the query
        /// <summary>
        /// Every property must return a default or empty value when the element is missing, never
        /// null.
        /// </summary>
        string Title { get; }               // returns the title 
        DateTime Published { get; }
        /// <summary>
        /// LastUpdated is separate from Published, so an item can carry both dates and they can
        /// differ.
        /// </summary>
        DateTime LastUpdated { get; }      // The time this item was last updated (parsed from Atom updated element)
        string Id { get; }                  // The identifier for the item (typically in RSS could be a URI)
        /// <summary>
        /// FederationResultSourceId is only meaningful for federated results. Expect an empty value
        /// otherwise.
        /// </summary>
        string FederationResultSourceId { get; }    // Optional.  identifies source of the OpenSearch result, valid for federated results only
        /// <summary>
        /// Links uses the library's Link type, while IResponse.Links uses SyndicationLink, so the
        /// two are not interchangeable.
        /// </summary>
        ICollection<Link> Links { get; }    // Links that are related to the item 
        ResponseItemContent Content { get; }    // The content of the item
        /// <summary>
        /// Summary and Content can repeat each other, following the Atom structure.
        /// </summary>
        string Summary { get; }
        Collection<SyndicationPerson> Authors { get; }
    }
}
