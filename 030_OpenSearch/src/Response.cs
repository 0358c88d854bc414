/*
 * Loads an RSS or Atom search response into a SyndicationFeed through DateFixerXmlTextReader, so
 * loosely formatted item and channel dates still load. Feed metadata and OpenSearch values come
 * from the feed and its element extensions. Most getters catch NullReferenceException, and the
 * indexed ones also ArgumentOutOfRangeException, then return "", an empty collection, 0 or 1, so a
 * missing element reads as a default rather than an error. Items are wrapped in ResponseItem on
 * first access and cached. ItemsRaw and GetExtendedElements return the underlying syndication data
 * directly.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel.Syndication;
using System.Linq;

namespace OpenSearch
{
    /// <summary>
    /// This class represents an OpenSearch compliant response.
    /// </summary>
    /// <remarks>
    /// See http://www.opensearch.org/Specifications/OpenSearch/Extensions/Relevance/1.0 for the OpenSearch specification
    /// </remarks>
    public class Response : IResponse
    {
        /// <summary>
        /// Set once by either constructor; every getter reads from it.
        /// </summary>
        private SyndicationFeed feed = null;
        /// <summary>
        /// Null until Items is first read.
        /// </summary>
        private Collection<IResponseItem> responseItems = null;

        public Response(Stream responseStream)
        {
            // Both the reader and the feed loading finish inside the block, so the stream is read
            // to the feed's end before the reader is disposed.
            using (DateFixerXmlTextReader r = new DateFixerXmlTextReader(responseStream))
            {
                feed = SyndicationFeed.Load(r);
            }
        }

        public Response(string responseAsXml)
        {
            using (StringReader sr = new StringReader(responseAsXml))
            {
                // Only the StringReader is disposed by the using block; this reader is not.
                DateFixerXmlTextReader r = new DateFixerXmlTextReader(sr);
                feed = SyndicationFeed.Load(r);
            }
        }

        public string Title
        {
            get
            {
                try
                {
                    // A feed without a title has a null Title, and the resulting
                    // NullReferenceException becomes "".
                    return feed.Title.Text;
                }
                catch (NullReferenceException)
                {
                    return "";
                }
            }
        }
        public string Id
        {
            get
            {
                try
                {
                    return feed.Id;
                }
                catch (NullReferenceException)
                {
                    return "";
                }
            }
        }
        public String Generator
        {
            get
            {
                try
                {
                    return feed.Generator;
                }
                catch (NullReferenceException)
                {
                    return "";
                }
            }
        }
        public String Description
        {
            get
            {
                try
                {
                    return feed.Description.Text;
                }
                catch (NullReferenceException)
                {
                    return "";
                }
            }
        }
        public Collection<SyndicationPerson> Authors
        {
            get
            {
                try
                {
                    // Returns the feed's own author collection, so changes made by a caller show
                    // up in the feed.
                    return feed.Authors;
                }
                catch (NullReferenceException)
                {
                    return new Collection<SyndicationPerson>();
                }
            }
        }
        
        /// <summary>
        /// Items represents the individual search results (not necessarily a paging response
        /// and not necessarily all results) contained in the response.
        /// </summary>
        public IEnumerable<IResponseItem> Items
        {
            get
            {
                // Built on first access only, so later calls return the same cached collection
                // even if the feed's items change.
                if (responseItems == null)
                {
                    buildResponseItems();
                }
                return responseItems;
            }
        }

        private void buildResponseItems()
        {
            responseItems = new Collection<IResponseItem>();
            // Each SyndicationItem is converted once, in feed order.
            foreach (SyndicationItem item in feed.Items)
            {
                responseItems.Add(new ResponseItem(item));
            }
        }

        /// <summary>
        /// Returns a collection of SyndicationItems. This collection can be utilized to render the XML (RSS, Atom) on to the OpenSeach
        /// HTTP response stream in a server context
        /// </summary>
        public IEnumerable<SyndicationItem> ItemsRaw
        {
            // No null guard here, unlike the neighbouring getters.
            get { return feed.Items; }
        }

        public int TotalResponseCount
        {
            get
            {
                try
                {
                    // Takes the first totalResults element in the OpenSearch 1.1 namespace, e.g.
                    // 42 for a value of 42. With no such element the collection is empty, index 0
                    // throws ArgumentOutOfRangeException, and 0 is returned.
                    return feed.ElementExtensions.ReadElementExtensions<int>("totalResults", "http://a9.com/-/spec/opensearch/1.1/")[0];
                }
                catch (NullReferenceException)
                {
                    return 0;

                }
                catch (ArgumentOutOfRangeException)
                {
                    return 0;

                }
            }
        }
        public int StartIndex
        {
            get
            {
                try
                {
                    // Falls back to 1, not 0, when the element is missing.
                    return feed.ElementExtensions.ReadElementExtensions<int>("startIndex", "http://a9.com/-/spec/opensearch/1.1/")[0];
                }
                catch (NullReferenceException)
                {
                    return 1;

                }
                catch (ArgumentOutOfRangeException)
                {
                    return 1;

                }
            }
        }
        public int ItemsPerPage
        {
            get
            {
                try
                {
                    return feed.ElementExtensions.ReadElementExtensions<int>("itemsPerPage", "http://a9.com/-/spec/opensearch/1.1/")[0];
                }
                catch (NullReferenceException)
                {
                    return 0;

                }
                catch (ArgumentOutOfRangeException)
                {
                    return 0;

                }
            }
        }

        /// <summary>
        /// The Queries are represented as a collection of strings.
        /// </summary>
        public IEnumerable<string> Queries
        {
            get
            {
                try
                {
                    // With no Query elements the result is simply an empty collection, so no index
                    // exception can occur here.
                    return feed.ElementExtensions.ReadElementExtensions<string>("Query", "http://a9.com/-/spec/opensearch/1.1/");
                }
                catch (NullReferenceException)
                {
                    return new Collection<string>();

                }
            }
        }
        public Collection<string> Categories
        {
            get
            {
                try
                {
                    // Keeps only each category's name, dropping scheme and label. Two categories
                    // with the same name give two entries.
                    return new Collection<string>((System.Collections.Generic.IList<string>)feed.Categories.Select(i => i.Name).ToList());
                }
                catch (NullReferenceException)
                {
                    return new Collection<string>();

                }
            }
        }
        public Collection<SyndicationLink> Links
        {
            get
            {
                try
                {
                    // Returns the feed's own link collection, not a copy.
                    return feed.Links;
                }
                catch (NullReferenceException)
                {
                    return new Collection<SyndicationLink>();

                }
            }
        }
        public string Language
        {
            get
            {
                try
                {
                    return feed.Language;
                }
                catch (NullReferenceException)
                {
                    return "";

                }
            }
        }
        public DateTimeOffset LastUpdated
        {
            get
            {
                try
                {
                    // The fallback is the default DateTimeOffset, midnight of year 1 with zero
                    // offset.
                    return feed.LastUpdatedTime;
                }
                catch (NullReferenceException)
                {
                    return new DateTimeOffset();

                }
            }
        }

        /// <summary>
        /// No exceptions are caught, so a deserialization failure reaches the caller. When nothing
        /// matches, the result is an empty collection.
        /// </summary>
        public Collection<T> GetExtendedElements<T>(string parameterNamespace, string name)
        {
            return feed.ElementExtensions.ReadElementExtensions<T>(name, parameterNamespace);
        }
    }
}
