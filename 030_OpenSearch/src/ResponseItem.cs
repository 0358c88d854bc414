/*
 * Reads one SyndicationItem in the constructor and keeps the values in fields, so the getters do
 * no parsing. Each value is read in its own try block, and a NullReferenceException, or for
 * extension lookups an ArgumentOutOfRangeException, replaces just that value with a default, so
 * one missing part does not stop the rest from loading. Besides the standard fields, it takes the
 * relevance score and the federation source id from their OpenSearch extension namespaces. Links
 * and content are wrapped in Link and ResponseItemContent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel.Syndication;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OpenSearch
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="Instantiated via reflection when parsing a search response.")]
    public class ResponseItem : IResponseItem
    {
        /// <summary>
        /// Defaults to 1 so an unscored item counts as most relevant.
        /// </summary>
        private double relevance = 1;
        private string title;
        private DateTime published = new DateTime();
        private DateTime lastUpdated = new DateTime();
        private string id;
        /// <summary>
        /// Set to "" when the item has no resultSource extension.
        /// </summary>
        private string federationResultSourceId;
        private Collection<Link> links;
        private ResponseItemContent content;
        private string summary;
        
        private Collection<SyndicationPerson> authors = new Collection<SyndicationPerson>();

        internal ResponseItem(SyndicationItem item)
        {
            try
            {
                // Takes the first score element in the relevance namespace. With none, the empty
                // collection makes index 0 throw ArgumentOutOfRangeException, and relevance stays
                // 1.
                relevance = item.ElementExtensions.ReadElementExtensions<double>("score", "http://a9.com/-/opensearch/extensions/relevance/1.0/")[0];
            }
            catch (NullReferenceException)
            {
                relevance = 1;
            }

            catch (ArgumentOutOfRangeException)
            {
                relevance = 1;
            }

            try
            {
                title = item.Title.Text;
            }
            catch (NullReferenceException)
            {
                title = "";
            }

            try
            {
                // PublishDate is a DateTimeOffset, so .DateTime keeps the clock time and drops the
                // offset, e.g. 10:00+02:00 becomes 10:00. An item without a date yields the
                // default value.
                published = item.PublishDate.DateTime;
            }
            catch (NullReferenceException)
            {
                published = new DateTime();
            }

            try
            {
                lastUpdated = item.LastUpdatedTime.DateTime;
            }
            catch (NullReferenceException)
            {
                lastUpdated = new DateTime();
            }

            try
            {
                id = item.Id;
            }
            catch (NullReferenceException)
            {
                id = "";
            }

            try
            {
                // Only the first resultSource element is used.
                XmlElement element = item.ElementExtensions.ReadElementExtensions<XmlElement>("resultSource", "http://a9.com/-/opensearch/extensions/federation/1.0/")[0];
                // The attribute lookup is namespace-qualified, so an unprefixed sourceId attribute
                // is not found, and GetAttribute then returns "".
                federationResultSourceId = element.GetAttribute("sourceId", "http://a9.com/-/opensearch/extensions/federation/1.0/");
            }
            catch (NullReferenceException)
            {
                federationResultSourceId = "";
            }

            catch (ArgumentOutOfRangeException)
            {
                federationResultSourceId = "";
            }

            try
            {
                // Created before the loop, so a failure partway through would still leave a
                // collection in place; the catch replaces it with an empty one.
                links = new Collection<Link>();
                foreach (SyndicationLink link in item.Links)
                {
                    links.Add(new Link(link));
                }
            }
            catch (NullReferenceException)
            {
                links = new Collection<Link>();
            }

            try
            {
                // A null item.Content makes the ResponseItemContent constructor throw
                // NullReferenceException, which turns into empty content here.
                content = new ResponseItemContent(item.Content);
            }
            catch (NullReferenceException)
            {
                content = new ResponseItemContent();
            }
            
            try
            {
                summary = item.Summary.Text;
            }
            catch (NullReferenceException)
            {
                summary = "";
            }

            try
            {
                // Shares the item's author collection rather than copying it.
                authors = item.Authors;
            }
            catch (NullReferenceException)
            {
                authors = new Collection<SyndicationPerson>();
            }
        }

        /// <summary>
        /// Relevance is, according to the specification:
        /// 
        /// The score element MAY be specified to free the recipient from
        /// assuming a ranking order of the search results.  
        /// The score element MUST contain a value that specifies the
        /// relevance of this particular entry in the search results
        /// relative to other results in this search result set.  
        /// It MUST be a floating-point value where 0 indicates
        /// the least relevant and 1 indicates the most relevant
        /// entry in the search result set.
        /// </summary>
        public double Relevance { get { return relevance; } }

        public string Title { get { return title; } }
        public DateTime Published { get { return published; } }
        public DateTime LastUpdated { get { return lastUpdated; } }
        
        /// <summary>
        /// This attribute refers to the ShortName item within OpenSearch Description Documents.
        /// See http://www.opensearch.org/Community/Active_development_issues/Federated_search#item-id
        /// </summary>
        public string FederationResultSourceId { get { return federationResultSourceId; } }
        public string Id { get { return id; } }

        public System.Collections.Generic.ICollection<Link> Links { get { return links; } }
        public ResponseItemContent Content { get { return content; } }
        public string Summary { get { return summary; } }
        public Collection<SyndicationPerson> Authors { get { return authors; } }
    }
}
