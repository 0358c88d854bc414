using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel.Syndication;
namespace OpenSearch {
    /// <summary>
    /// Represents an OpenSearch response
    /// </summary>
    /// <remarks>
    /// This interface wraps <see cref="System.ServiceModel.Syndication.SyndicationFeed"/> to provide additional functionality.
    /// The individual search results in <see cref="Items"/> conform to the IResponseItem interface.
    /// Technically, it is not necessary to wrap SyndicationFeed, since it can be used directly, however with SyndicationFeed
    /// getting at some of the OpenSearch objects is not obvious.
    /// 
    /// This interface is general in the sense that it does not actually enforce all the IResponse items to be true OpenSearch
    /// search results. It is useful in both navigation (non OpenSearch type results) and OpenSearch search results. If you 
    /// don't need the ResponseItem interface, you can just use SyndicationFeed directly, so we call this interface IResponse.
    /// 
    /// All fields have a guarenteed non-null access.  Thus if the element does not exist in the SyndicationFeed the item will 
    /// be null.   You can use string.IsEmpty() to test this.
    /// 
    /// This interface and its implementation <see cref="OpenSearch.Response"/> are sealed, since we believe sliceing to subtypes
    /// will not have any interesting behavior.
    /// </remarks>
    public interface IResponse {
        // These are overloads that reflect opensearch to give simple names.  
        string Title { get; }               // The title is from the first <title> tag.  
        /// <summary>
        /// Id is taken from the first link only, so any later links do not affect it.
        /// </summary>
        string Id { get; }                  // The identifier is from the first <link>'s href attribute
        /// <summary>
        /// Generator is the one property documented as null when absent. Check it for null even
        /// though the remarks promise non-null access.
        /// </summary>
        string Generator { get; }           // The generator element, null if it does not exist

        /// <summary>
        /// The wrapped Description may drop or alter uncommon syndication elements, so read the raw
        /// feed when exact content matters.
        /// </summary>
        string Description { get; }         // The description of the channel.    Note tht this this representation might
                                            //     hide or modify some syndication elements that are not common.  
        Collection<SyndicationPerson> Authors { get; }
        /// <summary>
        /// Uses DateTimeOffset so the feed's offset is kept, unlike IResponseItem, whose dates are
        /// plain DateTime values.
        /// </summary>
        DateTimeOffset LastUpdated { get; }  // The time this request was last updated (parsed from Atom 'updated' element)
        
        // Extensions standardized by opensearch, but are not part of RSS.
        int ItemsPerPage { get; }           // OpenSearch supports a ItemsPerPage descriptor element 
        /// <summary>
        /// Queries is typed as IEnumerable rather than Collection, so callers can only enumerate it
        /// and cannot add to it or index into it.
        /// </summary>
        IEnumerable<string> Queries { get; }
        /// <summary>
        /// StartIndex is 1-based, so the first item of a page of 10 starting at result 21 has
        /// StartIndex 21. Subtract 1 before using it as a zero-based offset.
        /// </summary>
        int StartIndex { get; }           // The index of the first item in the response items (1-based).
        /// <summary>
        /// TotalResponseCount is an estimate. Do not use it to bound loops over Items or to compute
        /// an exact page count.
        /// </summary>
        int TotalResponseCount { get; } // An estimate of the total number of results the search query generated.  
        /// <summary>
        /// Categories is a mutable Collection, and changes to it are visible through this
        /// interface.
        /// </summary>
        Collection<string> Categories { get; }// what category does this search result belong to 
        /// <summary>
        /// Links holds the feed-level links. Item links are on each IResponseItem.
        /// </summary>
        Collection<SyndicationLink> Links { get; }   // Other interesting links that might be useful
        /// <summary>
        /// Language describes this result, not the query, and is empty when the feed gives none.
        /// </summary>
        string Language { get; }                            // the language that this particular search result was reported in 

        /// <summary>
        /// Gets an extension element by name and namespace.    These values could be custom to the feed being used 
        /// or other extensions that were not accounted for in the IResponse interface.  
        /// <example>
        ///    IResponse channel;//  previously instantiated 
        ///    Collection&lt;string&gt; values = channel.GetExtendedElements&lt;string&gt;(String.Empty, "listensto");
        /// </example>
        /// </summary>
        /// <typeparam name="T">The types of the values of the extension elements.   Subsequent elements are ignored.</typeparam>
        /// <param name="parameterNamespace">The namespace of the extension (e.g. http://a9.com/-/spec/opensearch/extension) </param>
        /// <param name="name">The name of the element (e.g. "Query") </param>
        /// <returns></returns>
        Collection<T> GetExtendedElements<T>(string parameterNamespace, string name);

        // Core properties of an OpenSearch response
        IEnumerable<IResponseItem> Items { get; }
        /// <summary>
        /// ItemsRaw is the way to reach data that the IResponseItem view does not expose. Its items
        /// come from the same feed as Items.
        /// </summary>
        IEnumerable<SyndicationItem> ItemsRaw { get; }      // This returns the items in the underlying SyndicationFeed
    }
}
