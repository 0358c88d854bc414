/*
 * Holds one Query element of a description document as a map from namespaced attribute name to
 * attribute value. The constructor reads each attribute once. Unprefixed names take the element's
 * namespace, and prefixed ones are resolved against the namespaces in scope. Lookups go by
 * namespace URI plus local name, so the same attribute is found whatever prefix the document used.
 */
using System.Collections.Generic;
using System.Xml;

namespace OpenSearch.Osdd
{
    /// <summary>
    /// Query represents a query interface into the resource.
    /// It not only covers the default parameters specified by OpenSearch OSDD, but it also has support for
    /// any extended attribute.
    /// </summary>
    public class Query
    {
        /// <summary>
        /// The keys compare by reference because the shown NameSpacedParameter does not override
        /// Equals, which is why lookups scan the keys instead of indexing.
        /// </summary>
        private Dictionary<NameSpacedParameter, string> searchParameters = new Dictionary<NameSpacedParameter, string>();

        internal Query(XmlTextReader reader)
        {
            // Captured before moving to the attributes, since moving changes what NamespaceURI
            // reports.
            string defaultNamespaceUri = reader.NamespaceURI;
            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);
                string name = reader.Name;
                string value = reader.Value;

                // The scope is read while on each attribute, so prefixes are resolved against this
                // element's declarations.
                IDictionary<string, string> namespaces = reader.GetNamespacesInScope(XmlNamespaceScope.ExcludeXml);
                searchParameters.Add(new NameSpacedParameter(name, namespaces, defaultNamespaceUri), value);
            }
        }

        /// <summary>
        /// Unprefixed attributes take the Query element's namespace, which the document parser
        /// limits to OpenSearch 1.1, so these fixed lookups match plain attributes such as
        /// searchTerms="...".
        /// </summary>
        public string SearchTerms { get { return GetExtendedAttribute("http://a9.com/-/spec/opensearch/1.1/", "searchTerms"); } }
        public string Title { get { return GetExtendedAttribute("http://a9.com/-/spec/opensearch/1.1/", "title"); } }
        public string Role { get { return GetExtendedAttribute("http://a9.com/-/spec/opensearch/1.1/", "role"); } }

        /// <summary>
        /// Returns the value of the first key with an equal namespace and name, or null when none
        /// matches.
        /// </summary>
        public string GetExtendedAttribute(string parameterNamespace, string parameterName)
        {
            foreach (NameSpacedParameter parameter in searchParameters.Keys)
            {
                if (parameter.Namespace == parameterNamespace && parameter.Parameter == parameterName)
                {
                    return searchParameters[parameter];
                }
            }
            return null;
        }

        public System.Collections.Generic.ICollection<NameSpacedParameter> ExtendedAttributes
        {
            get { return searchParameters.Keys; }
        }

    }
}
