/*
 * Parses an OpenSearch URL template into a fixed part and a list of query parameters, then builds
 * request URIs from it. The constructor splits at the first '?' and then on '&'. TemplateParameter
 * sorts each pair into a literal, a required placeholder or an optional placeholder, and
 * NameSpacedParameter resolves a placeholder's prefix to a namespace URI.
 * SubstituteSearchTermInTemplate stores an encoded value on every searchTerms placeholder, and
 * InstantiateTemplate emits only parameters that hold a value. Substitution must therefore run
 * before instantiation, or the placeholder is left out of the URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Diagnostics.CodeAnalysis;

namespace OpenSearch
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="Instantiated via reflection when parsing an Url.")]
    public class TemplateParameter
    {
        private string name;
        private TemplateParameterKind kind;
        private NameSpacedParameter substitutionParameterValue;
        private string parameterValue;

        /// <summary>
        /// Examples: "fmt=rss" is Literal with value "rss", "q={searchTerms}" is
        /// RequiredSubstitution, and "n={count?}" is OptionalSubstitution for "count".
        /// </summary>
        public TemplateParameter(string queryPart, IDictionary<string, string> namespaces, string defaultNamespace)
        {
            if (queryPart == null)
            {
                return;
            }
            // A part with no '=' or with more than one '=' leaves every field at its default, so
            // that parameter is never emitted.
            string[] arp = queryPart.Split('=');
            if (arp.Count() != 2)
            {
                return;
            }

            name = arp[0];
            string rhs = arp[1];
            // A right side starting with '{' but not ending with '}' matches no branch and keeps
            // the default kind with no value.
            if (!rhs.StartsWith("{", StringComparison.OrdinalIgnoreCase))
            {
                kind = TemplateParameterKind.Literal;
                parameterValue = rhs;
            }
            else if (rhs.EndsWith("?}", StringComparison.OrdinalIgnoreCase))
            {
                kind = TemplateParameterKind.OptionalSubstitution;
                // Strips "{" and "?}": "{count?}" has length 8, so Substring(1, 5) gives "count".
                substitutionParameterValue = new NameSpacedParameter(rhs.Substring(1, rhs.Length - 3), namespaces, defaultNamespace);
            }
            else if (rhs.EndsWith("}", StringComparison.OrdinalIgnoreCase))
            {
                kind = TemplateParameterKind.RequiredSubstitution;
                // Strips the braces: "{searchTerms}" has length 13, so Substring(1, 11) gives
                // "searchTerms".
                substitutionParameterValue = new NameSpacedParameter(rhs.Substring(1, rhs.Length - 2), namespaces, defaultNamespace);
            }
        }

        public string Name { get { return name; } }
        public TemplateParameterKind Kind { get { return kind; } }
        public NameSpacedParameter SubstitutionParameterValue { get { return substitutionParameterValue; } }
        /// <summary>
        /// Set for literals at parse time and for placeholders by search-term substitution.
        /// InstantiateTemplate emits only parameters where it is not null.
        /// </summary>
        public string ParameterValue { get => parameterValue; set => parameterValue = value; }
    }

    /// <summary>
    /// Represents a parameterized search URL. Resides within the Urls part of the OpenSearch OSDD
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="Instantiated via reflection when parsing an Url.")]
    public class Template
    {
        private string templateAsString;
        private string templateHierPart;
        
        private char[] queryPartSeparator = new char[] { '?' };
        private List<TemplateParameter> templateParameters = new List<TemplateParameter>();

        internal Template(string templateString, IDictionary<string, string> namespaces, string defaultNamespaceUri)
        {
            this.templateAsString = templateString;
            // The limit of 2 keeps any later '?' inside the query part.
            string[] ttok = templateAsString.Split(queryPartSeparator, 2);
            if (ttok.Count() != 2)
            {
                // Without a '?', the fixed part stays null and there are no parameters.
                return;
            }
            templateHierPart = ttok[0];
            string template_query = ttok[1];

            // Consecutive '&' produce an empty part, which becomes a nameless parameter that is
            // never emitted.
            List<string> t_tok = template_query.Split('&').ToList<string>();

            foreach (string pair in t_tok)
            {
                templateParameters.Add(new TemplateParameter(pair, namespaces, defaultNamespaceUri));
            }
        }

        internal void SubstituteSearchTermInTemplate(string queryTerm)
        {
            foreach (TemplateParameter TP in templateParameters)
            {
                if (TP.SubstitutionParameterValue != null)
                {
                    // Matches on the local name only, so a searchTerms placeholder in any
                    // namespace is filled.
                    if (TP.SubstitutionParameterValue.Parameter == "searchTerms")
                    {
                        // UrlEncode turns "hello world" into "hello+world". A later call
                        // overwrites the earlier value.
                        TP.ParameterValue = HttpUtility.UrlEncode(queryTerm);
                    }
                }
            }
        }

        public IEnumerable<TemplateParameter> TemplateParameters
        {
            get
            {
                return templateParameters.AsEnumerable();
            }
        }

        /// <summary>
        /// Constructs an absolute URI from the template
        /// </summary>
        /// <returns>An absolute URI to be used for performing search</returns>
        public Uri InstantiateTemplate()
        {
            string uriString = templateHierPart + "?";

            // Ensures '&' goes between parameters and never right after '?'.
            bool first = true;
            foreach (TemplateParameter TP in templateParameters)
            {
                // Placeholders without a value are dropped, required ones included. With template
                // H?q={searchTerms}&fmt=rss&n={count?} and term "cats", the result is
                // H?q=cats&fmt=rss.
                if (TP.ParameterValue != null)
                {
                    if (!first)
                    {
                        uriString += "&";
                    }
                    uriString += TP.Name + "=" + TP.ParameterValue;
                    first = false;
                }
            }
            // Throws UriFormatException when the fixed part is not an absolute URI.
            return new Uri(uriString);
        }
        public override string ToString()
        {
            // The unparsed template, unaffected by any substitution.
            return templateAsString;
        }
    }

    /// <summary>
    /// Represents {<namespace>:<param_name>}-parameters of a request template.
    /// </summary>
    public class NameSpacedParameter
    {
        private string parameterNamespace;
        private string parameterName;

        /// <summary>
        /// "geo:box" with geo mapped in the namespaces gives parameter "box" in that URI. An
        /// unprefixed "count" takes the default namespace. A prefix missing from the map makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        internal NameSpacedParameter(string parameterWithImplicitOrExplicitNamespace, IDictionary<string, string> namespaces, string defaultNamespaceUri)
        {
            if (parameterWithImplicitOrExplicitNamespace.Contains(":"))
            {
                // Only the first two pieces are used, so "a:b:c" yields parameter "b" with prefix
                // "a".
                string[] splitParameter = parameterWithImplicitOrExplicitNamespace.Split(':');
                this.parameterName = splitParameter[1];
                string namespaceAlias = splitParameter[0];
                this.parameterNamespace = namespaces[namespaceAlias];
            }
            else
            {
                this.parameterName = parameterWithImplicitOrExplicitNamespace;
                this.parameterNamespace = defaultNamespaceUri;
            }
        }

        public string Namespace { get { return parameterNamespace; } }
        public string Parameter { get { return parameterName; } }
    }
}
