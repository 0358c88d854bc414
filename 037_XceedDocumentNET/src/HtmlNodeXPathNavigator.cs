/*
 * Exposes one HtmlNode to the .NET XPath API as a read-only navigator. Its position is the node
 * itself, one of its direct children, or one of its attributes. That position is just two indices
 * over lists built once from the node: its direct children, and one name/value pair per attribute
 * group. The moves never go below the direct children or above the starting node. Clone and the
 * private constructor carry the indices over to a new navigator on the same node, and
 * SimpleNameTable provides string atomization over a plain list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace Xceed.Document.NET
{
    internal class HtmlNodeXPathNavigator : XPathNavigator
    {
        /// <summary>
        /// This is fixed for the navigator's lifetime; MoveTo and IsSamePosition compare it with
        /// ==.
        /// </summary>
        private readonly HtmlNode _currentNode;
        private readonly List<HtmlNode> _children;
        private readonly List<KeyValuePair<string, string>> _attributes;
        /// <summary>
        /// The public moves keep at most one of the two indices at 0 or above. When both are -1,
        /// the navigator is on the starting node itself.
        /// </summary>
        private int _attributeIndex = -1;
        private int _childIndex = -1;

        public HtmlNodeXPathNavigator(HtmlNode node)
        {
            _currentNode = node;
            _children = new List<HtmlNode>();
            _attributes = new List<KeyValuePair<string, string>>();
            InitializeChildrenAndAttributes();
        }

        private HtmlNodeXPathNavigator(HtmlNode node, int childIndex, int attributeIndex)
        {
            _currentNode = node;
            _childIndex = childIndex;
            _attributeIndex = attributeIndex;
            _children = new List<HtmlNode>();
            _attributes = new List<KeyValuePair<string, string>>();
            InitializeChildrenAndAttributes();
        }

        private void InitializeChildrenAndAttributes()
        {
            if (_currentNode is HtmlTag htmlTag)
            {
                // The lists are snapshots taken at construction, so later edits to the node's
                // children or attributes are not seen.
                _children.AddRange(htmlTag.Children);

                // Handle inherited attributes
                if (htmlTag.InheritedAttributes != null)
                {
                    foreach (var attributeGroup in htmlTag.InheritedAttributes)
                    {
                        if (attributeGroup.Value != null)
                        {
                            // Each group becomes one attribute. Example: a style group {color:
                            // red, margin: 0} yields the name style with the value "color: red;
                            // margin: 0". Groups with null maps are skipped, and a key present in
                            // both maps appears twice.
                            _attributes.Add(new KeyValuePair<string, string>(
                                attributeGroup.Key,
                                string.Join("; ", attributeGroup.Value.Select(p => $"{p.Key}: {p.Value}"))
                            ));
                        }
                    }
                }

                // Handle non-inherited attributes
                if (htmlTag.NonInheritedAttributes != null)
                {
                    foreach (var attributeGroup in htmlTag.NonInheritedAttributes)
                    {
                        if (attributeGroup.Value != null)
                        {
                            _attributes.Add(new KeyValuePair<string, string>(
                                attributeGroup.Key,
                                string.Join("; ", attributeGroup.Value.Select(p => $"{p.Key}: {p.Value}"))
                            ));
                        }
                    }
                }
            }
        }

        public override string BaseURI => string.Empty;

        public override XPathNavigator Clone()
        {
            // Rebuilds the lists from the same node and keeps both indices, so the clone starts at
            // this position but moves independently.
            return new HtmlNodeXPathNavigator(_currentNode, _childIndex, _attributeIndex);
        }


        public override bool IsEmptyElement
        {
            get
            {
                // Text nodes report true. A tag is empty only when it has no children and
                // HasClosing is false or null.
                var node = _childIndex >= 0 && _childIndex < _children.Count ? _children[_childIndex] : _currentNode;
                if (node is HtmlTag tag)
                {
                    return tag.Children.Count == 0 && (tag.HasClosing == false || tag.HasClosing == null);
                }
                return true;
            }
        }

        public override string LocalName
        {
            get
            {
                var node = _childIndex >= 0 && _childIndex < _children.Count ? _children[_childIndex] : _currentNode;
                if (node is HtmlTag tag)
                {
                    return tag.TagName ?? string.Empty;
                }
                return string.Empty;
            }
        }

        public override string Name
        {
            get
            {
                if (_attributeIndex >= 0 && _attributeIndex < _attributes.Count)
                {
                    return _attributes[_attributeIndex].Key;
                }
                return LocalName;
            }
        }

        public override string NamespaceURI => string.Empty;

        /// <summary>
        /// Each read returns a new, empty table, so strings added through one read are not found
        /// through the next.
        /// </summary>
        public override XmlNameTable NameTable => new SimpleNameTable();

        public override XPathNodeType NodeType
        {
            get
            {
                if (_attributeIndex >= 0)
                    return XPathNodeType.Attribute;

                if (_childIndex >= 0)
                {
                    return _children[_childIndex] is HtmlTag ? XPathNodeType.Element : XPathNodeType.Text;
                }

                return _currentNode is HtmlTag ? XPathNodeType.Element : XPathNodeType.Text;
            }
        }

        public override string Prefix => string.Empty;

        public override string Value
        {
            get
            {
                if (_attributeIndex >= 0 && _attributeIndex < _attributes.Count)
                {
                    return _attributes[_attributeIndex].Value;
                }
                else if (_childIndex >= 0 && _childIndex < _children.Count)
                {
                    return _children[_childIndex].InnerText;
                }
                return _currentNode.InnerText;
            }
        }

        /// <summary>
        /// On a child, this is true only for a tag child that has children; elsewhere it reports
        /// whether the starting node has children. HasAttributes always reflects the starting
        /// node's attributes, wherever the navigator is.
        /// </summary>
        public override bool HasChildren => _childIndex >= 0 && _childIndex < _children.Count
            ? _children[_childIndex] is HtmlTag childTag && childTag.Children.Count > 0
            : _children.Count > 0;

        public override bool HasAttributes => _attributes.Count > 0;

        public override bool MoveToFirstAttribute()
        {
            if (_attributes.Count > 0)
            {
                _attributeIndex = 0;
                _childIndex = -1;
                return true;
            }
            return false;
        }

        public override bool MoveToNextAttribute()
        {
            // Past the last attribute the index falls back to -1. MoveToFirstAttribute cleared the
            // child index, so this leaves the navigator on the starting node.
            if (_attributeIndex >= 0 && _attributeIndex < _attributes.Count - 1)
            {
                _attributeIndex++;
                return true;
            }
            _attributeIndex = -1;
            return false;
        }

        public override bool MoveToFirstChild()
        {
            // This works only from the starting node; once on a child it returns false, because no
            // move goes deeper.
            if (_childIndex < 0 && _children.Count > 0)
            {
                _childIndex = 0;
                _attributeIndex = -1;
                return true;
            }
            return false;
        }

        public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope) => false;

        public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope) => false;

        public override bool MoveToNext()
        {
            // Siblings are the starting node's children; on the node itself or on an attribute,
            // this returns false.
            if (_childIndex >= 0 && _childIndex < _children.Count - 1)
            {
                _childIndex++;
                return true;
            }
            return false;
        }

        public override bool MoveToPrevious()
        {
            if (_childIndex > 0)
            {
                _childIndex--;
                return true;
            }
            return false;
        }

        public override bool MoveTo(XPathNavigator other)
        {
            // Only a position over the same node is adopted; a navigator built on another node is
            // refused.
            if (other is HtmlNodeXPathNavigator otherNav && otherNav._currentNode == _currentNode)
            {
                _childIndex = otherNav._childIndex;
                _attributeIndex = otherNav._attributeIndex;
                return true;
            }
            return false;
        }

        public override bool MoveToId(string id)
        {
            if (_currentNode is HtmlTag htmlTag)
            {
                var descendants = htmlTag.GetDescendants();
                var target = descendants.FirstOrDefault(e => e.GetAttribute("id") == id);
                return false;
            }
            return false;
        }

        public override bool MoveToChild(string localName, string namespaceURI)
        {
            // Searches the starting node's children even when positioned on a child. Names match
            // case-insensitively, namespaceURI is ignored, and the first match wins.
            for (int i = 0; i < _children.Count; i++)
            {
                if (_children[i] is HtmlTag childTag && 
                    string.Equals(childTag.TagName, localName, StringComparison.OrdinalIgnoreCase))
                {
                    _childIndex = i;
                    _attributeIndex = -1;
                    return true;
                }
            }
            return false;
        }

        public override bool MoveToChild(XPathNodeType type)
        {
            for (int i = 0; i < _children.Count; i++)
            {
                var child = _children[i];
                // Only Element and Text are recognized; any other requested type never matches.
                if ((type == XPathNodeType.Element && child is HtmlTag) ||
                    (type == XPathNodeType.Text && child is HtmlText))
                {
                    _childIndex = i;
                    _attributeIndex = -1;
                    return true;
                }
            }
            return false;
        }

        public override bool MoveToParent()
        {
            // Returning to the starting node is the only upward step, so on the node itself this
            // returns false.
            if (_childIndex >= 0 || _attributeIndex >= 0)
            {
                _childIndex = -1;
                _attributeIndex = -1;
                return true;
            }
            return false;
        }

        public override bool IsSamePosition(XPathNavigator other)
        {
            return other is HtmlNodeXPathNavigator otherNav &&
                   _currentNode == otherNav._currentNode &&
                   _childIndex == otherNav._childIndex &&
                   _attributeIndex == otherNav._attributeIndex;
        }
    }

    internal class SimpleNameTable : XmlNameTable
    {
        /// <summary>
        /// Lookups scan the list with string equality, so each Add or Get takes time linear in the
        /// stored count. Add returns the stored instance for an equal string, which gives one
        /// reference per distinct value, and Get returns null when the string is absent.
        /// </summary>
        private readonly List<string> _strings = new List<string>();

        public override string Add(string array)
        {
            var existing = Get(array);
            if (existing != null)
                return existing;

            _strings.Add(array);
            return array;
        }

        public override string Add(char[] array, int offset, int length)
        {
            return Add(new string(array, offset, length));
        }

        public override string Get(string array)
        {
            return _strings.FirstOrDefault(s => s == array);
        }

        public override string Get(char[] array, int offset, int length)
        {
            return Get(new string(array, offset, length));
        }
    }
}
