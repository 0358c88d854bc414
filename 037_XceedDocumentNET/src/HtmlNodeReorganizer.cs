/*
 * Rewrites a parsed HTML node tree so block and inline elements nest in forms the rest of the
 * converter can consume. Generic block containers are unwrapped into their children, with
 * CSSManager merging each kept tag's attributes on the way. Blocks that hold block children are
 * split into a sequence of same-named blocks around those children. Inline tags that hold blocks
 * are split into inline wrappers around the lifted blocks. New wrapper tags get copies of only the
 * outer attribute dictionaries of their source tag, so the inner per-group dictionaries stay
 * shared with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Xceed.Document.NET
{
    internal static class HtmlNodeReorganizer
    {
        /// <summary>
        /// Returns an empty list unless the container's name is a generic block tag. Otherwise the
        /// container's attributes are merged, with the optional caller-supplied properties, and its
        /// children are walked once. Nested generic blocks are flattened by recursion, non-generic
        /// blocks and inline tags are merged and kept, and text nodes are kept as they are. Tags
        /// with a null or empty name, and blocks of neither kind, are dropped. Recursive calls do
        /// not pass tagMergedAttributesProperties on.
        /// </summary>
        internal static List<HtmlNode> ConvertContainerNodeToSupportedHtmlNodes(HtmlTag containerTag, Dictionary<string, string> tagMergedAttributesProperties = null)
        {
            var htmlNodes = new List<HtmlNode>();

            string currentTagName = containerTag.TagName;
            if (!string.IsNullOrEmpty(currentTagName) && HTMLHelperFunctions.IsGenericBlockElementTag(currentTagName.ToLower()))
            {
                CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(containerTag, tagMergedAttributesProperties);



                var children = containerTag.Children;
                if (children != null)
                {
                    foreach (var child in children)
                    {
                        if (child is HtmlTag htmlTag)
                        {
                            string htmlTagTagName = htmlTag.TagName;
                            if (!string.IsNullOrEmpty(htmlTagTagName))
                            {
                                // The name is lower-cased only for the helper checks; the tag's
                                // stored TagName is left unchanged.
                                htmlTagTagName = htmlTagTagName.ToLower();

                                if (HTMLHelperFunctions.IsGenericBlockElementTag(htmlTagTagName))
                                {
                                    htmlNodes.AddRange(ConvertContainerNodeToSupportedHtmlNodes(htmlTag));
                                }
                                else if (HTMLHelperFunctions.IsNonGenericBlockElementTag(htmlTagTagName) || !HTMLHelperFunctions.IsBlockElement(htmlTagTagName))
                                {
                                    // Each kept tag has its attributes merged here, with no extra
                                    // properties, before it joins the flat list.
                                    CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(htmlTag);

                                    htmlNodes.Add(htmlTag);
                                }
                            }
                        }
                        else if (child is HtmlText htmlText)
                        {
                            htmlNodes.Add(htmlText);
                        }
                    }
                }
            }

            return htmlNodes;
        }

        /// <summary>
        /// Splits a block whose children mix block and inline content into a flat sequence of
        /// blocks. Consecutive non-block children form a run. When a block child arrives, the run
        /// is flushed as a new tag with the parent's name, then the block child is restructured
        /// recursively and appended. Example: p(a, div(b), c) becomes p(a), div(b), p(c). The first
        /// and last runs copy the parent's attributes, and a middle run copies those of the block
        /// child that ends it.
        /// </summary>
        internal static List<HtmlNode> RestructureInvalidHtml(HtmlNode node)
        {
            var result = new List<HtmlNode>();

            if (node is HtmlTag htmlTag)
            {
                if (HTMLHelperFunctions.IsBlockElement(htmlTag.TagName))
                {
                    var inlineContent = new List<HtmlNode>();
                    // This stays true until the first non-block child, so every block child met
                    // before any inline content triggers the empty-paragraph insertion below, not
                    // only the first one.
                    bool isFirstChild = true; // Add a flag to track the first child

                    if (htmlTag.Children != null)
                    {
                        foreach (var child in htmlTag.Children)
                        {
                            if (child is HtmlTag childTag && (HTMLHelperFunctions.IsBlockElement(childTag.TagName)))
                            {
                                // Only a p parent gets a leading empty p, and ToLower makes the
                                // test case-insensitive. Example: p(div(x)) becomes p(), div(x).
                                if (isFirstChild && htmlTag.TagName.ToLower() == "p")
                                {
                                    var emptyTag = new HtmlTag("p");
                                    result.Add(emptyTag);
                                }

                                // If we have accumulated inline content, create a valid tag for it
                                if (inlineContent.Any())
                                {
                                    var validTag = new HtmlTag(htmlTag.TagName)
                                    {
                                        Children = inlineContent
                                    };

                                    if (result.Count == 0)
                                    {
                                        // The dictionary constructor copies only the outer map.
                                        // Inner per-group maps such as a style group stay shared
                                        // with the source tag, so editing an entry on validTag
                                        // also changes it on that tag.
                                        validTag.InheritedAttributes = htmlTag.InheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.InheritedAttributes) : null;
                                        validTag.NonInheritedAttributes = htmlTag.NonInheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.NonInheritedAttributes) : null;
                                    }
                                    else
                                    {
                                        validTag.InheritedAttributes = childTag.InheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(childTag.InheritedAttributes) : null;
                                        validTag.NonInheritedAttributes = childTag.NonInheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(childTag.NonInheritedAttributes) : null;
                                    }

                                    result.Add(validTag);
                                }

                                // A fresh list is needed because the flushed tag now holds the
                                // previous list as its Children.
                                inlineContent = new List<HtmlNode>();

                                // Process the block child recursively
                                result.AddRange(RestructureInvalidHtml(child));
                            }
                            else
                            {
                                // Accumulate inline content or empty text nodes
                                inlineContent.Add(child);
                                isFirstChild = false; // Set the flag to false after the first child
                            }
                        }
                    }

                    // Add any remaining inline content as a valid block tag
                    if (inlineContent.Any())
                    {
                        // The original instance is returned only for a block with null or no
                        // children. A block whose children are all blocks is not emitted itself;
                        // only its restructured children are.
                        var validTag = new HtmlTag(htmlTag.TagName)
                        {
                            Children = inlineContent
                        };
                        validTag.InheritedAttributes = htmlTag.InheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.InheritedAttributes) : null;
                        validTag.NonInheritedAttributes = htmlTag.NonInheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.NonInheritedAttributes) : null;
                        result.Add(validTag);
                    }
                    else if (htmlTag.Children == null || htmlTag.Children.Count == 0)
                    {
                        // If there are no inline content and no children, add the original empty tag
                        result.Add(htmlTag);
                    }
                }
                else
                {
                    // Preserve the current inline tag but recursively restructure its children
                    var newTag = new HtmlTag(htmlTag.TagName)
                    {
                        Children = htmlTag.Children
                            .Select(child =>
                            {
                                var restructured = RestructureInvalidHtml(child);
                                // A child that restructures into zero or several nodes is left
                                // out, so the rebuilt inline tag keeps only children that map to
                                // exactly one node. Nothing here copies htmlTag's attributes onto
                                // newTag.
                                return restructured.Count == 1 ? restructured[0] : null; // Keep valid children or drop invalid ones
                            })
                            .Where(x => x != null)
                            .ToList()
                    };
                    result.Add(newTag);
                }
            }
            else if (node is HtmlText htmlText)
            {
                result.Add(htmlText);
            }

            // For an inline tag the list holds the rebuilt tag.
            return result;
        }

        //This method only reorganizes inline tags containing a block as a child.
        internal static List<HtmlNode> ReorganizeInlineNode(HtmlNode node)
        {
            var result = new List<HtmlNode>();

            if (node is HtmlTag currentTag)
            {
                // Text, blocks and inline tags without a direct block child come back as a
                // one-element list; other node kinds give an empty list.
                if (HTMLHelperFunctions.IsInlineElement(currentTag.TagName) && ContainsImmediateBlockChild(currentTag))
                {
                    result.AddRange(ReorganizeInlineWithBlock(currentTag));
                }
                else
                {
                    result.Add(currentTag);
                }
            }
            else if (node is HtmlText htmlText)
            {
                result.Add(htmlText);
            }

            return result;
        }

        /// <summary>
        /// Uses the same run splitting as RestructureInvalidHtml, with two differences. A child tag
        /// with a null or empty name counts as inline content. The leading empty tag is inserted
        /// for any parent and is named after it, not only for p. Example: div(p(x), y) becomes
        /// div(), p(x), div(y).
        /// </summary>
        internal static List<HtmlNode> RestructureInvalidHtmlNode(HtmlNode node)
        {
            var result = new List<HtmlNode>();

            if (node is HtmlTag htmlTag)
            {
                if (HTMLHelperFunctions.IsBlockElement(htmlTag.TagName))
                {
                    var inlineContent = new List<HtmlNode>();
                    bool isFirstChild = true; // Add a flag to track the first child

                    if (htmlTag.Children != null)
                    {
                        foreach (var child in htmlTag.Children)
                        {
                            if (child is HtmlTag childTag &&
                                !string.IsNullOrEmpty(childTag.TagName) &&
                                (HTMLHelperFunctions.IsBlockElement(childTag.TagName)))
                            {
                                if (isFirstChild)
                                {
                                    // Nothing here copies htmlTag's attributes onto the empty tag.
                                    var emptyTag = new HtmlTag(htmlTag.TagName);
                                    result.Add(emptyTag);
                                }

                                // If we have accumulated inline content, create a valid tag for it
                                if (inlineContent.Any())
                                {
                                    var validTag = new HtmlTag(htmlTag.TagName) { Children = new List<HtmlNode>() };
                                    validTag.Children = inlineContent;

                                    // Create a wrapping valid tag if we already have other content
                                    if (result.Count == 0)
                                    {
                                        validTag.InheritedAttributes = htmlTag.InheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.InheritedAttributes) : null;
                                        validTag.NonInheritedAttributes = htmlTag.NonInheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.NonInheritedAttributes) : null;
                                    }
                                    else
                                    {
                                        // Once a leading empty tag has been emitted, result.Count
                                        // is no longer zero. Example: div(p(a), b, p(c)) becomes
                                        // div(), p(a), div(b), p(c), and div(b) takes the second
                                        // p's attributes rather than the parent's.
                                        validTag.InheritedAttributes = childTag.InheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(childTag.InheritedAttributes) : null;
                                        validTag.NonInheritedAttributes = childTag.NonInheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(childTag.NonInheritedAttributes) : null;
                                    }

                                    result.Add(validTag);
                                }

                                // Reset inline content
                                inlineContent = new List<HtmlNode>();

                                // Process the block child recursively
                                result.AddRange(RestructureInvalidHtmlNode(child));
                            }
                            else
                            {
                                // Accumulate inline content or empty text nodes
                                inlineContent.Add(child);
                                isFirstChild = false; // Set the flag to false after the first child
                            }
                        }
                    }

                    // Add any remaining inline content as a valid block tag
                    if (inlineContent.Any())
                    {
                        var validTag = new HtmlTag(htmlTag.TagName);
                        validTag.Children = inlineContent;
                        validTag.InheritedAttributes = htmlTag.InheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.InheritedAttributes) : null;
                        validTag.NonInheritedAttributes = htmlTag.NonInheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.NonInheritedAttributes) : null;
                        result.Add(validTag);
                    }
                    else if (htmlTag.Children == null || htmlTag.Children.Count == 0)
                    {
                        // If there are no inline content and no children, add the original empty tag
                        result.Add(htmlTag);
                    }
                }
                else
                {
                    // Preserve the current inline tag but recursively restructure its children
                    var newTag = new HtmlTag(htmlTag.TagName)
                    {
                        Children = htmlTag.Children
                            .Select(child =>
                            {
                                var restructured = RestructureInvalidHtmlNode(child);
                                return restructured.Count == 1 ? restructured[0] : null; // Keep valid children or drop invalid ones
                            })
                            .Where(x => x != null)
                            .ToList()
                    };
                    result.Add(newTag);
                }
            }
            else if (node is HtmlText htmlText)
            {
                result.Add(htmlText);
            }

            return result;
        }

        /// <summary>
        /// Collects into elementsToProcess, in document order, every tag reached by going down
        /// through nested generic block tags. The first non-generic tag on each path is added whole
        /// and not entered. Text children of generic blocks are skipped. Each child tag's CSS is
        /// merged before it is visited, but the tag first passed in is not merged here. A
        /// non-generic root is added itself.
        /// </summary>
        internal static void FlattenElementsToProcess(HtmlTag htmlTag, List<HtmlTag> elementsToProcess)
        {
            if (HTMLHelperFunctions.IsGenericBlockElementTag(htmlTag.TagName.ToLowerInvariant()))
            {
                // Recursively process all children of div elements
                if (htmlTag.Children != null)
                {
                    foreach (var child in htmlTag.Children)
                    {
                        if (child is HtmlTag childHtmlTag)
                        {
                            CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(childHtmlTag);
                            FlattenElementsToProcess(childHtmlTag, elementsToProcess);
                        }
                    }
                }
            }
            else
            {
                // Add non-div elements to the list
                elementsToProcess.Add(htmlTag);
            }
        }

        // Reorganize html node to place all inline children inside a block element
        private static List<HtmlNode> ReorganizeHtml(HtmlNode node)
        {
            // Only inline tags and text produce output; any other node passed in yields an empty
            // list. For an inline tag the children are reorganized first, bottom-up, then split at
            // block children into copies of htmlTag that wrap each run.
            var result = new List<HtmlNode>();

            if (node is HtmlTag htmlTag && HTMLHelperFunctions.IsInlineElement(htmlTag.TagName))
            {
                var reorganizedChildren = new List<HtmlNode>();

                foreach (var child in htmlTag.Children)
                {
                    reorganizedChildren.AddRange(ReorganizeHtml(child));
                }

                // Group consecutive inline elements inside the `strong` tag
                var updatedChildren = new List<HtmlNode>();

                foreach (var child in reorganizedChildren)
                {
                    // A block closes the current run: the run becomes a new tag and the block
                    // follows it, so the block is not nested inside the inline wrapper.
                    if (child is HtmlTag childTag && HTMLHelperFunctions.IsBlockElement(childTag.TagName))
                    {
                        // If the child is a block element, add it directly to the result
                        if (updatedChildren.Any())
                        {
                            var newTag = new HtmlTag(htmlTag.TagName)
                            {
                                Children = updatedChildren,
                                InheritedAttributes = htmlTag.InheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.InheritedAttributes) : null,
                                NonInheritedAttributes = htmlTag.NonInheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.NonInheritedAttributes) : null
                            };
                            result.Add(newTag);
                            updatedChildren = new List<HtmlNode>();
                        }

                        // Add the block element directly
                        result.Add(child);
                    }
                    else if (child is HtmlTag inlineTag && HTMLHelperFunctions.IsInlineElement(inlineTag.TagName))
                    {
                        // Copies the child's style entries onto htmlTag itself, overwriting equal
                        // keys. Runs flushed after this copy the updated attributes. Earlier
                        // wrappers share htmlTag's inner style map if it already existed, so they
                        // see the change too.
                        MergeInlineStylesToBlock(htmlTag, inlineTag);
                        updatedChildren.Add(inlineTag);
                    }
                    else
                    {
                        // Collect inline elements (e.g., `strong`)
                        updatedChildren.Add(child);
                    }
                }

                // Add remaining grouped children to the previous inline tag
                if (updatedChildren.Any())
                {
                    var newTag = new HtmlTag(htmlTag.TagName)
                    {
                        Children = updatedChildren,
                        InheritedAttributes = htmlTag.InheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.InheritedAttributes) : null,
                        NonInheritedAttributes = htmlTag.NonInheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(htmlTag.NonInheritedAttributes) : null
                    };
                    result.Add(newTag);
                }
            }
            else if (node is HtmlText htmlText)
            {
                result.Add(htmlText);
            }

            return result;
        }

        /// <summary>
        /// Splits an inline tag's direct children at each block child, keeping their order. Runs of
        /// other children are wrapped by CreateInlineContainer, and blocks are emitted as they are.
        /// Example: b(x, p(y), z) becomes b(x), p(y), b(z). Unlike ReorganizeHtml, this method does
        /// not recurse.
        /// </summary>
        private static List<HtmlNode> ReorganizeInlineWithBlock(HtmlTag tag)
        {
            var result = new List<HtmlNode>();
            var normalInlineContainer = new List<HtmlNode>();

            foreach (var child in tag.Children)
            {
                if (child is HtmlTag childTag && HTMLHelperFunctions.IsBlockElement(childTag.TagName))
                {
                    // Add existing inline content to a new wrapping tag
                    if (normalInlineContainer.Any())
                    {
                        result.Add(CreateInlineContainer(tag, normalInlineContainer));
                        // The wrapper has already copied the nodes into its own list, so resetting
                        // here just starts the next run.
                        normalInlineContainer = new List<HtmlNode>();
                    }

                    // Add the block element as-is
                    result.Add(child);
                }
                else
                {
                    // Accumulate inline content
                    normalInlineContainer.Add(child);
                }
            }

            // Add remaining inline content wrapped in the original tag
            if (normalInlineContainer.Any())
            {
                result.Add(CreateInlineContainer(tag, normalInlineContainer));
            }

            return result;
        }

        /// <summary>
        /// Builds a tag with parentTag's name and copies of its outer attribute maps, then adds the
        /// given children in order. Each tag child's style entries are first copied onto the new
        /// tag, so the last child wins for a shared key. If parentTag already had a style group,
        /// that inner map is shared and the writes reach parentTag too. Otherwise the new group
        /// belongs to the wrapper alone.
        /// </summary>
        private static HtmlTag CreateInlineContainer(HtmlTag parentTag, List<HtmlNode> inlineChildren)
        {
            var newTag = new HtmlTag(parentTag.TagName) // Preserve original tag (e.g., div, b, etc.)
            {
                Children = new List<HtmlNode>(),
                InheritedAttributes = parentTag.InheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(parentTag.InheritedAttributes) : null,
                NonInheritedAttributes = parentTag.NonInheritedAttributes != null ? new Dictionary<string, Dictionary<string, string>>(parentTag.NonInheritedAttributes) : null
            };

            foreach (var child in inlineChildren)
            {
                if (child is HtmlTag childTag)
                {
                    MergeInlineStylesToBlock(newTag, childTag);
                    newTag.Children.Add(childTag); // Add inline elements (e.g., <strong>)
                }
                else
                {
                    newTag.Children.Add(child);
                }
            }

            return newTag;
        }

        /// <summary>
        /// Copies every entry of inlineTag's style group into blockTag's, creating the attribute
        /// map and style group on blockTag when they are absent. Example: a block with color: red,
        /// merged with an inline tag with color: blue and font-weight: bold, ends with color: blue
        /// and font-weight: bold. Nothing happens when inlineTag has no style group.
        /// </summary>
        private static void MergeInlineStylesToBlock(HtmlTag blockTag, HtmlTag inlineTag)
        {
            if (inlineTag.NonInheritedAttributes != null && inlineTag.NonInheritedAttributes.ContainsKey("style"))
            {
                if (blockTag.NonInheritedAttributes == null)
                {
                    blockTag.NonInheritedAttributes = new Dictionary<string, Dictionary<string, string>>();
                }

                if (!blockTag.NonInheritedAttributes.ContainsKey("style"))
                {
                    blockTag.NonInheritedAttributes["style"] = new Dictionary<string, string>();
                }

                foreach (var style in inlineTag.NonInheritedAttributes["style"])
                {
                    blockTag.NonInheritedAttributes["style"][style.Key] = style.Value;
                }
            }
        }

        /// <summary>
        /// Looks only at direct children. Grandchildren and tags with null or empty names do not
        /// count, and null Children gives false.
        /// </summary>
        private static bool ContainsImmediateBlockChild(HtmlTag tag)
        {
            var children = tag.Children;
            if (children == null)
                return false;

            return children.Any(child => child is HtmlTag childTag &&
                                         !string.IsNullOrEmpty(childTag.TagName) &&
                                         HTMLHelperFunctions.IsBlockElement(childTag.TagName));
        }
    }
}
