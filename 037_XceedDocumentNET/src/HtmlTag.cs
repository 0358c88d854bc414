/*
 * Represents an element node in a small HTML tree: a tag name, an ordered list of child nodes, and
 * attributes split into two dictionaries by whether their CSS properties are treated as inherited.
 * The constructor runs SplitAttributesProperties once, so the tag keeps only the split form, not
 * the dictionary it was given. OuterHtml and InnerHtml rebuild markup by recursing through each
 * child's OuterHtml, and InnerText joins the children's text. GetDescendants and GetChildrenTags
 * walk the tree for HtmlTag nodes only, while GetAttribute and GetAllAttributesString turn the
 * split dictionaries back into "name: value; ..." strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Xceed.Document.NET
{
    internal class HtmlTag : HtmlNode
    {
        internal string TagName { get; set; }
        internal List<HtmlNode> Children { get; set; } = new List<HtmlNode>();

        /// <summary>
        /// Maps an attribute name such as "style" to its property-to-value dictionary, holding only
        /// the properties that IsInheritedProperty accepts; NonInheritedAttributes holds all the
        /// rest.
        /// </summary>
        internal Dictionary<string, Dictionary<string, string>> InheritedAttributes { get; set; }
        internal Dictionary<string, Dictionary<string, string>> NonInheritedAttributes { get; set; }
        internal Dictionary<string, string> InheritedAttributesProperties { get; set; }
        internal Dictionary<string, string> NonInheritedAttributesProperties { get; set; }
        internal bool? HasClosing { get; set; }

        /// <summary>
        /// Lowercase property names; IsInheritedProperty lowercases its input before the lookup, so
        /// "Color" and "COLOR" also match.
        /// </summary>
        internal static readonly HashSet<string> InheritedProperties = new HashSet<string>
        {
            "color", "cursor", "font", "font-family", "font-size", "font-style",
            "font-weight", "letter-spacing", "line-height", "text-align",
            "text-indent", "text-justify", "text-shadow", "text-transform",
            "visibility", "word-spacing", "text-decoration"
        };

        /// <summary>
        /// Splitting never reads this set: any name missing from InheritedProperties, including
        /// unknown ones, goes to the non-inherited side. Only IsNonInheritedProperty consults it.
        /// </summary>
        internal static readonly HashSet<string> NonInheritedProperties = new HashSet<string>
        {
            "background", "background-attachment", "background-blend-mode",
            "background-clip", "background-color", "background-image",
            "background-origin", "background-position", "background-repeat",
            "background-size", "border", "border-bottom", "border-color",
            "border-left", "border-radius", "border-right", "border-style",
            "border-top", "border-width", "box-sizing", "flex", "float", "grid",
            "grid-area", "grid-auto-columns", "grid-auto-rows", "grid-column",
            "grid-column-end", "grid-column-gap", "grid-column-start", "grid-gap",
            "grid-row", "grid-row-end", "grid-row-gap", "grid-row-start",
            "grid-template", "grid-template-areas", "grid-template-columns",
            "grid-template-rows", "margin", "margin-bottom", "margin-left",
            "margin-right", "margin-top", "overflow", "overflow-x", "overflow-y",
            "padding", "padding-bottom", "padding-left", "padding-right", "padding-top",
            "bottom", "left", "position", "right", "top", "z-index", "height",
            "max-height", "max-width", "min-height", "min-width", "width",
            "text-overflow", "transform", "transform-origin", "transform-style"
        };


        /// <summary>
        /// With null or empty attributes, both attribute dictionaries are still created empty, not
        /// left null. The constructor does not add this tag to the parent's Children.
        /// </summary>
        internal HtmlTag(string tagName, Dictionary<string, Dictionary<string, string>> attributes = null, HtmlNode parent = null)
        {
            this.TagName = tagName;
            this.Parent = parent;

            SplitAttributesProperties(attributes);
        }

        internal void SplitAttributesProperties(Dictionary<string, Dictionary<string, string>> attributes)
        {
            var inheritedAttributes = new Dictionary<string, Dictionary<string, string>>();
            var nonInheritedAttributes = new Dictionary<string, Dictionary<string, string>>();

            if (attributes != null && attributes.Count > 0)
            {
                foreach (var attribute in attributes)
                {
                    // Strips straight and curly quotes and then whitespace, so a key like "'style'
                    // " is recognised as style.
                    string key = attribute.Key.Trim('\'', '"', '‘', '’', '“', '”').Trim();
                    Dictionary<string, string> value = attribute.Value;

                    Dictionary<string, string> inheritedProps;
                    Dictionary<string, string> nonInheritedProps;

                    // The properties of style, id and class are split one by one, so one attribute
                    // can end up in both dictionaries. For example, style {color: red, margin: 0}
                    // gives InheritedAttributes["style"] = {color: red} and
                    // NonInheritedAttributes["style"] = {margin: 0}.
                    if (key == "style" || key == "id" || key == "class")
                    {
                        inheritedProps = new Dictionary<string, string>();
                        nonInheritedProps = new Dictionary<string, string>();

                        foreach (var kvp in value)
                        {
                            string attrName = kvp.Key;
                            if (IsInheritedProperty(attrName))
                            {
                                inheritedProps.Add(attrName, kvp.Value);
                                // The entry is written only when a property lands here, so a side
                                // with no matching properties gets no key, and an empty value adds
                                // nothing to either dictionary.
                                inheritedAttributes[key] = inheritedProps;
                            }
                            else
                            {
                                nonInheritedProps.Add(attrName, kvp.Value);
                                nonInheritedAttributes[key] = nonInheritedProps;
                            }
                        }
                        continue;
                    }

                    // Any other attribute is classified by its own name and keeps its whole value
                    // dictionary, stored under the untrimmed original key.
                    if (IsInheritedProperty(key))
                    {
                        inheritedAttributes[attribute.Key] = attribute.Value;
                    }
                    else
                    {
                        nonInheritedAttributes[attribute.Key] = attribute.Value;
                    }
                }
            }

            this.NonInheritedAttributes = nonInheritedAttributes;
            this.InheritedAttributes = inheritedAttributes;
        }

        internal bool IsInheritedProperty(string attributeName)
        {
            return HtmlTag.InheritedProperties.Contains(attributeName.ToLower());
        }

        internal bool IsNonInheritedProperty(string attributeName)
        {
            return HtmlTag.NonInheritedProperties.Contains(attributeName.ToLower());
        }

        internal override string OuterHtml
        {
            get
            {
                // The attribute string already starts with a space, so it can follow the tag name
                // directly. A closing tag is always written; HasClosing is not consulted. Example:
                // tag "p" with style {color: red} and one text child "hi" gives <p style="color:
                // red">hi</p>.
                string attributes = this.GetAllAttributesString();
                if (!string.IsNullOrEmpty(attributes))
                    return string.Format("<{0}{1}>{2}</{0}>", this.TagName, attributes, this.InnerHtml);
                else
                    return string.Format("<{0}>{1}</{0}>", this.TagName, this.InnerHtml);
            }
        }

        internal override string InnerText
        {
            get
            {
                // Children's text is joined with no separator, so adjacent blocks run together.
                var sb = new StringBuilder();
                foreach (var child in this.Children)
                {
                    sb.Append(child.InnerText);
                }
                return sb.ToString();
            }
        }

        internal string InnerHtml
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var child in this.Children)
                {
                    sb.Append(child.OuterHtml);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The inherited dictionary is checked first. If a split attribute such as style has
        /// entries on both sides, only its inherited properties are returned.
        /// </summary>
        internal string GetAttribute(string name)
        {
            // Check if the attribute name exists in the InheritedAttributes dictionary
            if (InheritedAttributes != null && InheritedAttributes.ContainsKey(name))
            {
                // Retrieve the dictionary of properties
                var properties = this.InheritedAttributes[name];

                // Format as "name: value" and separate by "; "
                return string.Join("; ", properties.Select(p => $"{p.Key}: {p.Value}"));
            }

            // Check if the attribute name exists in the NonInheritedAttributes dictionary
            if (NonInheritedAttributes != null && NonInheritedAttributes.ContainsKey(name))
            {
                // Retrieve the dictionary of properties
                var properties = this.NonInheritedAttributes[name];

                // Format as "name: value" and separate by "; "
                return string.Join("; ", properties.Select(p => $"{p.Key}: {p.Value}"));
            }

            // Return null if the attribute is not found in either dictionary
            return null;
        }

        /// <summary>
        /// A lazy, depth-first, pre-order walk: each child tag is yielded before its own
        /// descendants. Text nodes are skipped, and so is this tag itself.
        /// </summary>
        internal IEnumerable<HtmlTag> GetDescendants()
        {
            foreach (HtmlNode child in Children)
            {
                if (child is HtmlTag childTag)
                {
                    yield return childTag;

                    foreach (HtmlTag descendant in childTag.GetDescendants())
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Direct children only, in document order, with no recursion.
        /// </summary>
        internal IEnumerable<HtmlTag> GetChildrenTags()
        {
            return Children.OfType<HtmlTag>();
        }

        /// <summary>
        /// Returns a string containing all the attributes of the HTML tag, formatted as "attribute=value".
        /// </summary>
        /// <returns>A string containing all the attributes of the HTML tag, formatted as "attribute=value".</returns>
        private string GetAllAttributesString()
        {
            if ((this.InheritedAttributes == null || this.InheritedAttributes.Count == 0) && (this.NonInheritedAttributes == null || this.NonInheritedAttributes.Count == 0))
            {
                // If both dictionaries are null or empty, return an empty string
                return string.Empty;
            }

            // A split attribute produces two entries with the same name. The style example above
            // renders as style="color: red" style="margin: 0", inherited first.
            var attributeStrings = new List<string>();

            // Add inherited attributes
            if (this.InheritedAttributes != null)
            {
                foreach (var attribute in this.InheritedAttributes)
                {
                    if (attribute.Value != null)
                    {
                        attributeStrings.Add($"{attribute.Key}=\"{string.Join("; ", attribute.Value.Select(p => $"{p.Key}: {p.Value}"))}\"");
                    }
                }
            }

            // Add non-inherited attributes
            if (this.NonInheritedAttributes != null)
            {
                foreach (var attribute in this.NonInheritedAttributes)
                {
                    if (attribute.Value != null)
                    {
                        attributeStrings.Add($"{attribute.Key}=\"{string.Join("; ", attribute.Value.Select(p => $"{p.Key}: {p.Value}"))}\"");
                    }
                }
            }

            // If the list is empty, return an empty string
            if (!attributeStrings.Any())
            {
                // This is reached when every entry had a null value dictionary. Without it, the
                // method would return a lone leading space.
                return string.Empty;
            }

            // Join the attribute strings with a space and return the result
            return " " + string.Join(" ", attributeStrings);
        }
    }
}
