/*
 * Read-only view over a SyndicationLink that exposes its URI, relationship type, title and media
 * type under shorter names, and keeps the wrapped link reachable through RawLink.
 */
using System;
using System.ServiceModel.Syndication;

namespace OpenSearch
{
    public class Link
    {
        private SyndicationLink rawLink;

        public Link(SyndicationLink rawLink)
        {
            this.rawLink = rawLink;
        }

        public Uri Href { get { return rawLink.Uri; } }
        public string Relation { get { return rawLink.RelationshipType; } }
        public string Title { get { return rawLink.Title; } }
        public string MimeType { get { return rawLink.MediaType; } }
        public SyndicationLink RawLink { get { return rawLink; } }
    }
}
