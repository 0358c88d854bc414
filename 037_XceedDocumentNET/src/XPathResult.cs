/*
 * Turns XPathNavigator positions into node-like results. XPathResult holds one navigator fixed on
 * a node and offers name, text and attribute access, plus further queries from that node.
 * XPathResultList drains an XPathNodeIterator into a list of XPathResult. Each method that moves a
 * navigator moves a clone, so a result keeps pointing at the same node however often it is read or
 * queried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace Xceed.Document.NET
{
    // XPathResult - represents a result from XPath query (similar to XmlNode)
    internal class XPathResult : IXPathNavigable
    {
        /// <summary>
        /// This field is not cloned when stored. Each caller in this file passes either a clone or
        /// the fresh navigator returned by SelectSingleNode.
        /// </summary>
        private readonly XPathNavigator _navigator;

        public XPathResult(XPathNavigator navigator)
        {
            _navigator = navigator;
        }

        // IXPathNavigable implementation
        public XPathNavigator CreateNavigator()
        {
            // A clone lets the caller move it freely without shifting this result's node.
            return _navigator.Clone();
        }

        // Properties similar to XmlNode
        public string Name => _navigator.Name;
        public string Value => _navigator.Value;
        public string LocalName => _navigator.LocalName;
        /// <summary>
        /// InnerText and Value return the same string.
        /// </summary>
        public string InnerText => _navigator.Value;

        public bool IsElement => _navigator.NodeType == XPathNodeType.Element;
        public bool IsAttribute => _navigator.NodeType == XPathNodeType.Attribute;
        public bool IsText => _navigator.NodeType == XPathNodeType.Text;

        // Get attribute value
        public string GetAttribute(string name)
        {
            // The empty namespace URI matches plain attributes. GetAttribute returns an empty
            // string when the attribute is absent.
            return _navigator.GetAttribute(name, string.Empty);
        }

        // Get all attributes as dictionary
        public Dictionary<string, string> GetAttributes()
        {
            var result = new Dictionary<string, string>();
            // Moving to the attributes on a clone leaves _navigator on the element.
            var nav = _navigator.Clone();

            if (nav.MoveToFirstAttribute())
            {
                do
                {
                    // Indexer assignment keeps the last value if a name repeats, instead of
                    // throwing as Add would.
                    result[nav.Name] = nav.Value;
                } while (nav.MoveToNextAttribute());
            }

            return result;
        }

        // Select child nodes using XPath
        public XPathResultList Select(string xpath)
        {
            // _navigator is the context node, so ./article is resolved from this node, while a
            // path starting with // still searches from the document root.
            return new XPathResultList(_navigator.Select(xpath));
        }

        // Select single child node
        public XPathResult SelectSingle(string xpath)
        {
            var result = _navigator.SelectSingleNode(xpath);
            return result != null ? new XPathResult(result) : null;
        }

        // Get child elements (non-attribute, non-text nodes)
        public System.Collections.Generic.IEnumerable<XPathResult> GetChildElements()
        {
            // This runs lazily: nothing is read until enumeration, and text and other non-element
            // children are skipped.
            var nav = _navigator.Clone();
            if (nav.MoveToFirstChild())
            {
                do
                {
                    if (nav.NodeType == XPathNodeType.Element)
                    {
                        // Cloned because nav keeps moving on to later siblings after the yield.
                        yield return new XPathResult(nav.Clone());
                    }
                } while (nav.MoveToNext());
            }
        }

        // ToString implementation
        public override string ToString()
        {
            return $"{Name}: {Value}";
        }
    }

    // XPathResultList - collection of XPath results
    internal class XPathResultList : IEnumerable<XPathResult>
    {
        private readonly List<XPathResult> _nodes = new List<XPathResult>();

        public XPathResultList(XPathNodeIterator iterator)
        {
            if (iterator != null)
            {
                // The iterator reuses one Current navigator as it advances, hence the clone for
                // each match.
                while (iterator.MoveNext())
                {
                    // Clone the navigator to avoid positional issues
                    _nodes.Add(new XPathResult(iterator.Current.Clone()));
                }
            }
        }

        public XPathResult this[int index]
        {
            get
            {
                // An out-of-range index returns null rather than throwing.
                if (index < 0 || index >= _nodes.Count)
                    return null;
                return _nodes[index];
            }
        }

        public int Count => _nodes.Count;

        public IEnumerator<XPathResult> GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        // Convenience method to get first result
        public XPathResult FirstOrDefault()
        {
            return _nodes.Count > 0 ? _nodes[0] : null;
        }

        // Convenience method to convert to list
        public List<XPathResult> ToList()
        {
            // Returns a copy, so changes to it leave this list untouched.
            return new List<XPathResult>(_nodes);
        }
    }
}
