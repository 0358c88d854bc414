namespace OpenSearch
{
    /// <summary>
    /// Contains common constants used in the OpenSearch specifications
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// OpenSearch namespace (Used in OSDD document and response)
        /// </summary>
        public const string NSOpenSearch = "http://a9.com/-/spec/opensearch/1.1/";

        /// <summary>
        /// OpenSearch Geo namespace (Used in response)
        /// </summary>
        public const string NSOpenSearchGeo = "http://a9.com/-/opensearch/extensions/geo/1.0/";

        /// <summary>
        /// OpenSearch Relevance namespace (Used in response)
        /// </summary>
        public const string NSOpenSearchRelevance = "http://a9.com/-/opensearch/extensions/relevance/1.0/";

        /// <summary>
        /// OpenSearch Federation namespace (Used in OSDD document and response)
        /// </summary>
        public const string NSOpenSearchFederation = "http://a9.com/-/opensearch/extensions/federation/1.0/";
        
        /// <summary>
        /// OpenSearch Time namespace (Used in response)
        /// </summary>
        public const string NSOpenSearchTime = "http://a9.com/-/opensearch/extensions/time/1.0/";
        
        /// <summary>
        ///  OpenSearch SRU 2.0 namespace (Used in response)
        /// </summary>
        public const string NSOpenSearchSearchRetrievalViaUrl = "http://a9.com/-/opensearch/extensions/sru/2.0/";

        /// <summary>
        /// Atom namespace (Used in response)
        /// </summary>
        internal const string NSAtom = "http://www.w3.org/2005/Atom";

    }
}
