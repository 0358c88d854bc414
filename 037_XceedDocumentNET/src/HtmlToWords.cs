/*
 * Turns an HTML string into trees of HtmlTag and HtmlText nodes, then writes those nodes into
 * document paragraphs. Parse cleans the text, splits it into tag and text tokens, and balances the
 * token stream using the auto-close and table lookup tables. It then cuts the body into top-level
 * element lists, groups inline runs, normalizes whitespace outside pre blocks and builds one node
 * tree per list. ParseHtmlNode, ConvertHtmlNodeToDocumentElement, ParseChildren and
 * ProcessTagStyles walk those trees, map formatting tags to CSS declarations merged through
 * CSSManager, and append text to paragraphs made by CreateParagraph. Parse sets the static
 * CSSManager.CssProperties from the cleaned HTML before any tree is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xceed.Drawing;
using System.Net;

namespace Xceed.Document.NET
{
    internal static partial class HtmlToWords
    {

        #region Regular Expresions
        /// <summary>
        /// Matches any run of whitespace; CleanTag and ReBuildTag replace each run with one space,
        /// so "a \t\n b" becomes "a b". Lazy&lt;Regex&gt; delays building the compiled regex until
        /// first use and, in its default mode, builds it only once even when first reached from
        /// several threads.
        /// </summary>
        private static readonly Lazy<Regex> WhiteSpacesRegex = new Lazy<Regex>(() =>
            new Regex(@"\s+", RegexOptions.Compiled)
        );

        /// <summary>
        /// Matches one start or end tag with optional attributes, whose values may be
        /// double-quoted, single-quoted or bare, and an optional closing slash. Because the whole
        /// pattern is one capturing group, Regex.Split keeps each tag as its own element between
        /// the text pieces: "a&lt;b&gt;c&lt;/b&gt;" splits into "a", "&lt;b&gt;", "c",
        /// "&lt;/b&gt;", plus empty strings where matches touch or end the input, which Parse
        /// filters out.
        /// </summary>
        private static readonly Lazy<Regex> HtmlTokensRegex = new Lazy<Regex>(() =>
            new Regex(@"(<\/?[a-zA-Z][\w-]*(?:\s+[a-zA-Z][\w-]*\s*(?:=\s*(?:"".*?""|'.*?'|[^'"">\s]+))?)*\s*\/?>)",
            RegexOptions.Compiled)
        );

        /// <summary>
        /// Matches a single tab, line feed or carriage return; CleanTag deletes each one from
        /// inside a tag instead of turning it into a space.
        /// </summary>
        private static readonly Lazy<Regex> EscapedCharactersRegex = new Lazy<Regex>(() =>
            new Regex(@"\t|\n|\r", RegexOptions.Compiled)
        );

        /// <summary>
        /// Group 1 captures an attribute name, group 2 a quoted value with its quotes kept, and
        /// group 3 an unquoted value that stops at whitespace or '&gt;'. An attribute without "="
        /// never matches, so bare flags and the tag name itself produce no entry in
        /// GetTagAttributes.
        /// </summary>
        private static readonly Lazy<Regex> HtmlTagAttributeRegex = new Lazy<Regex>(() =>
            new Regex(@"([\w-]+)\s*=\s*(?:('[^']*'|""[^""]*"")|([^\s>]+))",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline)
        );

        /// <summary>
        /// Splits an inline style string into declarations: group 1 is the property name and group
        /// 2 the value up to the next semicolon, where quoted parts may themselves contain
        /// semicolons. For "color:red;font-family:'a;b'" the matches are ("color", "red") and
        /// ("font-family", "'a;b'").
        /// </summary>
        private static readonly Lazy<Regex> InlineStylePropertyValueRegex = new Lazy<Regex>(() =>
            new Regex(@"([\w-]+)\s*:\s*((?:""[^""]*""|'[^']*'|[^;]){1,});?",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline)
        );

        /// <summary>
        /// Matches only the contents of a pre element, lazily up to the first following
        /// "&lt;/pre&gt;"; the tags themselves stay outside the match. The lookbehind allows only
        /// non-'&lt;' characters between a line start and "&lt;pre", so the opener must be the
        /// first '&lt;' on its line, and with Multiline that can be any line of the input.
        /// </summary>
        private static readonly Lazy<Regex> PRE_Tag_Regex = new Lazy<Regex>(() =>
            new Regex(@"(?<=^[^<]*<pre[^>]*>)(.|\n)*?(?=<\/pre>)",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant)
        );

        /// <summary>
        /// Matches an HTML comment lazily up to the first "--&gt;", across lines because of
        /// Singleline; CleanHtml removes each match.
        /// </summary>
        private static readonly Lazy<Regex> Html_Comments_Regex = new Lazy<Regex>(() =>
            new Regex(@"<!--(.*?)-->",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant)
        );

        /// <summary>
        /// Matches a line-break run plus the spaces or tabs indenting the next line; CleanHtml
        /// replaces each with one space, so "a\r\n    b" becomes "a b".
        /// </summary>
        private static readonly Lazy<Regex> HtmlInnerContentsCleanUpRegex = new Lazy<Regex>(() =>
            new Regex(@"[\r\n]+[\x20\t]*",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant)
        );

        /// <summary>
        /// Matches a start tag followed by a line break and indentation, keeping the tag in the
        /// named group "tag"; end tags never match because a letter must follow '&lt;'. Replacing
        /// with "${tag}" drops the break, so "&lt;p&gt;\n  Hi" becomes "&lt;p&gt;Hi" rather than
        /// "&lt;p&gt; Hi", which is why CleanHtml runs it before HtmlInnerContentsCleanUpRegex.
        /// </summary>
        private static readonly Lazy<Regex> HtmlTagsCleanUpRegex = new Lazy<Regex>(() =>
            new Regex(@"(?<tag><[a-zA-Z][a-zA-Z0-9-]*\b[^>]*?>)[\r\n]+[\x20\t]*",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant)
        );
        #endregion

        #region Document Create Elements
        /// <summary>
        /// Converted to points by HTMLHelperFunctions.ConvertToPoints with a null context and, when
        /// that yields a value, set as LineSpacingAfter on every paragraph ParseHtmlNode and
        /// ConvertHtmlNodeToDocumentElement create or reuse.
        /// </summary>
        internal const string HtmlDefaultLineSpacing = "2.15 em";
        #endregion

        #region Lookup Tables

        // HTML5 void elements that never carry content nor a matching end tag.
        // A well-formed reader treats them as self-occupying.
        private static readonly HashSet<string> s_voidElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "area", "base", "br", "col", "embed", "hr", "img", "input",
            "link", "meta", "param", "source", "track", "wbr"
        };

        // Auto-close table for lists / tables / select / definition-lists / ruby,
        // keyed on a currently-open element. When an incoming start tag is one of
        // the values, the open element is implicitly closed before emitting the
        // new one, so the incoming opener isn't nested inside it.
        private static readonly Dictionary<string, HashSet<string>> s_autoCloseWhenStartSeen
            = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "li", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "li" } },
            { "dt", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dt", "dd" } },
            { "dd", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dd", "dt" } },
            { "td", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "td", "th" } },
            { "th", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "td", "th" } },
            { "tr", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "tr" } },
            { "thead", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "thead", "tbody", "tfoot" } },
            { "tbody", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "thead", "tbody", "tfoot" } },
            { "tfoot", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "thead", "tbody", "tfoot" } },

            // Paragraph auto-close: block element boundaries implicitly close
            // the innermost open paragraph (WHATWG phrasing content rules).
            { "p", new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "p", "address", "article", "aside", "blockquote", "details", "dir",
                "div", "dl", "fieldset", "figcaption", "figure", "footer", "form",
                "h1", "h2", "h3", "h4", "h5", "h6", "header", "hgroup", "hr",
                "main", "menu", "nav", "ol", "pre", "section", "summary", "table",
                "ul"
            }},

            // Option / optgroup auto-close (select element option scoping).
            { "option", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "option", "optgroup" } },
            { "optgroup", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "optgroup" } },

            // Ruby element auto-close (ruby annotation scoping).
            { "rt", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "rt", "rp" } },
            { "rp", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "rp", "rt" } }
        };

        // Companion table: innermost-open-element boundaries that prevent an
        // auto-close from firing. e.g. a <li> inside a nested <ul> is a child
        // of that <ul> and MUST NOT close a sibling <li> that lives outside
        // the inner list.
        private static readonly Dictionary<string, HashSet<string>> s_autoCloseScopeBoundaries
            = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "li", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ul", "ol" } },
            { "dt", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dl" } },
            { "dd", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dl" } },
            { "td", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "table", "tr" } },
            { "th", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "table", "tr" } },
            { "tr", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "table", "tbody", "thead", "tfoot" } },

            // Paragraph scope boundaries: elements that, when open inside
            // a paragraph, keep it from being auto-closed.
            { "p", new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "a", "applet", "button", "caption", "dl", "fieldset", "figure",
                "footer", "form", "header", "html", "li", "marquee", "nav",
                "object", "ol", "table", "td", "th", "ul"
            }},

            // Option and optgroup scope boundaries.
            { "option", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "select", "optgroup" } },
            { "optgroup", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "select" } },

            // Ruby scope boundaries.
            { "rt", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ruby" } },
            { "rp", new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ruby" } }
        };
        #endregion

        /// <summary>
        /// Returns true whenever it returns, because any exception from Parse is rethrown and
        /// reaches the caller as an exception rather than as false. elements starts as an empty
        /// list but is replaced by Parse's result, which is null when html is null or empty or
        /// cleans to an empty string.
        /// </summary>
        internal static bool TryParse(string html, out List<HtmlNode> elements)
        {
            elements = new List<HtmlNode>();
            try
            {
                elements = Parse(html);
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Recursively writes one node into paragraph content and returns the paragraph it created
        /// or reused, or null. Generic block tags get no paragraph of their own: their children are
        /// parsed with the same documentElement and null is returned. Tables and lists return null
        /// without visiting their children. Any other tag fills documentElement when that is a
        /// paragraph, or a new paragraph otherwise. A text node is appended only when
        /// documentElement is a paragraph; without one it is dropped.
        /// </summary>
        private static DocumentElement ParseHtmlNode(Document document, Paragraph p, HtmlNode node, DocumentElement documentElement = null)
        {
            if (node is HtmlTag htmlTag)
            {
                var tagName = htmlTag.TagName;
                if (!string.IsNullOrEmpty(tagName))
                {
                    // The merge runs with no inherited values before the tag is classified, so
                    // every branch, including the table and list returns, has had this merge
                    // applied to the tag.
                    CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(htmlTag, null);
                    if (HTMLHelperFunctions.IsGenericBlockElementTag(tagName))
                    {
                        if (htmlTag.Children != null && htmlTag.Children.Count > 0)
                        {
                            foreach (var childNode in htmlTag.Children)
                            {
                                ParseHtmlNode(document, p, childNode, documentElement);
                            }
                        }
                    }
                    else if (tagName == "table")
                    {
                        return null;
                    }
                    else if (HTMLList.IsList(tagName))
                    {
                        return null;
                    }
                    else
                    {
                        // Reusing the context paragraph keeps nested inline tags, such as a b
                        // inside a span, in one paragraph instead of starting a new paragraph for
                        // each tag.
                        var newParagraph = documentElement is Paragraph documentParagraph ? documentParagraph : HtmlToWords.CreateParagraph(document);
                        // Recomputed on every call; when the conversion yields null the paragraph
                        // keeps whatever spacing after it already had.
                        double? lineSpacing = HTMLHelperFunctions.ConvertToPoints(HtmlDefaultLineSpacing, null);

                        if (lineSpacing != null)
                        {
                            newParagraph.LineSpacingAfter = (float)lineSpacing;
                        }

                        //When no paragraph was given, the tag's paragraph
                        //properties are applied to the new paragraph.
                        if (documentElement == null)
                        {
                            //Apply the styles to the paragraph

                            HTMLHelperFunctions.ApplyParagraphProperties(newParagraph, htmlTag);
                        }


                        //Apply formattings for all possible tags
                        HtmlToWords.ProcessTagStyles(htmlTag, newParagraph); 

                        // A link already holds its text (ProcessTagStyles inserted it).
                        if (htmlTag.Children != null && htmlTag.Children.Count > 0 && tagName != "a")
                        {
                            // Children receive newParagraph as their context, so their text and
                            // nested inline tags append to it; nested tables and lists return null
                            // and write nothing here.
                            foreach (var childNode in htmlTag.Children)
                            {
                                ParseHtmlNode(document, p, childNode, newParagraph);
                            }
                        }
                        // The same object as documentElement when that was already a paragraph.
                        return newParagraph;
                    }
                }
            }
            else if (node is HtmlText htmlText && !string.IsNullOrEmpty(htmlText.Text))
            {
                // The parent tag is passed along with the text so the append can use that tag's
                // merged formatting; when Parent is not an HtmlTag, null is passed.
                if (documentElement is Paragraph paragraph)
                {
                    HTMLHelperFunctions.AppendContentToParagraph(paragraph, htmlText.Parent as HtmlTag, htmlText.Text);
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a formatting tag to CSS declarations and applies the tag's direct effects: headings
        /// set a heading type, br appends a line break, img inserts a picture and a inserts a link.
        /// The switch compares names case-sensitively, so only lower-case names match, and any
        /// unlisted tag adds nothing. When declarations were collected, they are layered onto a
        /// copy of the parent's inherited properties, and the result is merged into this tag, a
        /// second merge after the one each caller performs with no inherited values.
        /// </summary>
        internal static void ProcessTagStyles(HtmlTag htmlTag, Paragraph paragraph)
        {
            string tagName = htmlTag.TagName;

            // Stays empty for headings, br, img, a and unlisted tags, which skips the
            // inherited-property merge at the end.
            Dictionary<string, string> propertyValues = new Dictionary<string, string>();
            switch (tagName)
            {
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                    // h1 to h6 only set the paragraph's heading; no CSS declaration is added for
                    // them.
                    HeadingType headingType = HTMLHelperFunctions.GetHeadingType(tagName);
                    paragraph.Heading(headingType);
                    break;
                case "strong":
                case "b":
                    propertyValues.Add("font-weight", "bold");
                    break;
                case "em":
                case "var":
                case "address":
                case "i":
                    propertyValues.Add("font-style", "italic");
                    break;
                case "ins":
                case "u":
                    propertyValues.Add("text-decoration", "underline");
                    break;
                case "strike":
                case "del":
                case "s":
                    propertyValues.Add("text-decoration", "line-through");
                    break;
                case "mark":
                    propertyValues.Add("background-color", "yellow");
                    break;
                case "small":
                    propertyValues.Add("font-size", "smaller");
                    break;
                case "big":
                    propertyValues.Add("font-size", "larger");
                    break;
                case "sub":
                    propertyValues.Add("vertical-align", "sub");
                    break;
                case "sup":
                    propertyValues.Add("vertical-align", "super");
                    break;
                case "tt":
                    propertyValues.Add("font-family", "Lucida Console");
                    break;
                case "kbd":
                case "pre":
                case "samp":
                    propertyValues.Add("font-family", "Courier New");
                    break;
                case "code":
                    propertyValues.Add("font-family", "Consolas");
                    propertyValues.Add("background-color", "#f1f1f1");
                    break;
                case "br":
                    // The line break is appended straight to the paragraph text rather than
                    // expressed as a CSS declaration.
                    paragraph.Append("\n");
                    break;
                case "img":
                    HTMLHelperFunctions.InsertPictureInParagraph(paragraph, htmlTag);
                    break;
                case "a":
                    HTMLHelperFunctions.InsertLinkInParagraph(paragraph, htmlTag);
                    break;
            }
            if (propertyValues.Count > 0)
            {
                // A new dictionary is built from the parent's, so later updates leave the parent's
                // InheritedAttributesProperties unchanged; a parent that is not an HtmlTag, or has
                // no inherited properties, gives an empty starting set. For an i tag under a
                // parent whose set is {font-weight: bold}, the copy starts as {font-weight: bold}
                // and is then given font-style: italic.
                Dictionary<string, string> newInheritedAttributesValues = new Dictionary<string, string>((htmlTag.Parent as HtmlTag)?.InheritedAttributesProperties ?? new Dictionary<string, string>());
                CSSManager.UpdateAttributesProperties(newInheritedAttributesValues, propertyValues);
                CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(htmlTag, newInheritedAttributesValues);
            }
        }


        /// <summary>
        /// Top-level counterpart of ParseHtmlNode for the root of one parsed tree. Tables return
        /// null. ul, ol and dl go to HTMLList.CreateDocXList, and its element is returned; a null
        /// result falls through to return null. Every other tag, generic block tags included,
        /// becomes its own paragraph, or fills refElement when that is a paragraph. Its children
        /// are written through ParseHtmlNode with that paragraph as their context. A text node is
        /// appended only when refElement is a paragraph.
        /// </summary>
        private static DocumentElement ConvertHtmlNodeToDocumentElement(Document document, Paragraph refParagraph, HtmlNode node, DocumentElement refElement = null)
        {
            if (node is HtmlTag htmlTag)
            {
                string tagName = htmlTag.TagName;
                if (!string.IsNullOrEmpty(tagName))
                {
                    // As in ParseHtmlNode, the tag is merged with no inherited values before any
                    // branch, including the table return.
                    CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(htmlTag, null);

                    if (tagName == "table")
                    {
                        return null;
                    }
                    else if (tagName == "ul" || tagName == "ol" || tagName == "dl")
                    {
                        DocumentElement documentElementFromList = HTMLList.CreateDocXList(document, htmlTag);
                        if (documentElementFromList != null)
                        {
                            return documentElementFromList;
                        }
                    }
                    else
                    {
                        var newParagraph = refElement is Paragraph refElementParagraph ? refElementParagraph : HtmlToWords.CreateParagraph(document);
                        double? lineSpacing = HTMLHelperFunctions.ConvertToPoints(HtmlDefaultLineSpacing, null);

                        if (lineSpacing != null)
                        {
                            newParagraph.LineSpacingAfter = (float)lineSpacing;
                        }

                        //When no reference element was given, the tag's paragraph
                        //properties are applied to the new paragraph.
                        if (refElement == null)
                        {
                            //Apply the styles to the paragraph

                            HTMLHelperFunctions.ApplyParagraphProperties(newParagraph, htmlTag);
                        }


                        //Apply formattings for all possible tags
                        HtmlToWords.ProcessTagStyles(htmlTag, newParagraph);

                        // A link already holds its text (ProcessTagStyles inserted it).
                        if (htmlTag.Children != null && htmlTag.Children.Count > 0 && tagName != "a")
                        {
                            foreach (var childNode in htmlTag.Children)
                            {
                                // ParseHtmlNode passes its context straight through generic block
                                // tags, so a generic block nested in this tag writes into the same
                                // paragraph instead of a new one.
                                ParseHtmlNode(document, refParagraph, childNode, newParagraph);
                            }
                        }
                        return newParagraph;
                    }
                }
            }
            else if (node is HtmlText htmlText && !string.IsNullOrEmpty(htmlText.Text))
            {
                if (refElement is Paragraph textParagraph)
                {
                    HTMLHelperFunctions.AppendContentToParagraph(textParagraph, htmlText.Parent as HtmlTag, htmlText.Text);
                }
            }
            return null;
        }

        /// <summary>
        /// Advances past consecutive whitespace and stops at the first other character. At the end
        /// of the string GetCharacter returns '\0', which is not whitespace, so the loop ends
        /// there, and NextPosition never moves past Length.
        /// </summary>
        private static void IgnoreWhiteSpace(string tagToClean, int oldCurrentPosition,
            out int newCurrentPosition)
        {
            newCurrentPosition = oldCurrentPosition;
            while (char.IsWhiteSpace(GetCharacter(tagToClean, newCurrentPosition)))
            {
                NextPosition(tagToClean, newCurrentPosition, out newCurrentPosition);
            }
        }

        /// <summary>
        /// Clamped to the string length, so callers can keep stepping at the end without leaving
        /// the range GetCharacter handles.
        /// </summary>
        private static void NextPosition(string tagToClean, int oldCurrentPosition,
            out int newCurrentPosition)
        {
            newCurrentPosition = Math.Min(oldCurrentPosition + 1, tagToClean.Length);
        }

        /// <summary>
        /// Returns '\0' for a null string and, through ElementAtOrDefault, for any position outside
        /// the string, which lets the scanning loops treat the end as a non-whitespace stop
        /// character.
        /// </summary>
        private static char GetCharacter(string tagToClean, int currentPosition)
        {
            if (tagToClean == null) return (char)0;

            return tagToClean.ElementAtOrDefault(currentPosition);
        }

        /// <summary>
        /// Rewrites one tag string so that the name is lower-cased, whitespace between attributes
        /// collapses to single spaces, and each quoted value is copied with its quotes and
        /// lower-cased. For "&lt;DIV Class=\"Big\"&gt;" the name scan stops at the space, giving
        /// "&lt;div"; " class=" is added when the quote is reached; the quoted part adds "\"big\"";
        /// the final '&gt;' completes "&lt;div class=\"big\"&gt;". Input that does not start with
        /// '&lt;' yields an empty string.
        /// </summary>
        private static string ReBuildTag(string tagToClean)
        {
            if (string.IsNullOrEmpty(tagToClean))
                return string.Empty;

            var cleanTag = string.Empty;
            var currentPosition = 0;
            var character = GetCharacter(tagToClean, currentPosition);

            if (character == '<')
            {
                NextPosition(tagToClean, currentPosition, out currentPosition);
                // Any spaces after '<' are skipped so the name scan starts at the first name
                // character; tempPosition records that start.
                IgnoreWhiteSpace(tagToClean, currentPosition, out currentPosition);
                var tempPosition = currentPosition;
                character = GetCharacter(tagToClean, currentPosition);


                // tempPosition was taken before this step, so for an end tag the substring below
                // still includes the '/'.
                if (character == '/')
                {
                    NextPosition(tagToClean, currentPosition, out currentPosition);
                    character = GetCharacter(tagToClean, currentPosition);

                }

                // Scans the tag name up to whitespace, '/', '>' or the end of the string.
                while (!IsEndText(currentPosition, tagToClean) && !char.IsWhiteSpace(character) && character != '/' && character != '>')
                {
                    NextPosition(tagToClean, currentPosition, out currentPosition);
                    character = GetCharacter(tagToClean, currentPosition);
                }

                // Starts one character before tempPosition, which is the '<' because CleanTag
                // trims spaces after it, and stops just before the character that ended the name
                // scan; "</P>" gives "</p".
                cleanTag = tagToClean.Substring(tempPosition - 1, currentPosition + 1 - tempPosition).ToLower();

                var tempSB = new StringBuilder();
                var propertyBuildByAttributeChar = string.Empty;

                // Walks the rest of the tag up to '>'. Unquoted text collects in tempSB, while a
                // quote jumps to its matching quote and copies the whole quoted run at once.
                while (!IsEndText(currentPosition, tagToClean) && character != '>')
                {
                    if (character == '"' || character == '\'')
                    {
                        var nextSingleQuoteIndex = currentPosition + 1;

                        var totalCharsLeft = tagToClean.Length - nextSingleQuoteIndex;

                        // Looks for the same quote character that opened the value, so a single
                        // quote inside a double-quoted value does not end it.
                        var firstSingleQuoteIndex = tagToClean.IndexOf(character, nextSingleQuoteIndex, totalCharsLeft);

                        if (firstSingleQuoteIndex != -1)
                        {
                            // Covers both quotes: a quote at 10 and its match at 14 give 5
                            // characters.
                            var textCount = firstSingleQuoteIndex - currentPosition + 1;
                            var attribute = tagToClean.Substring(currentPosition, textCount).ToLower();

                            if (string.IsNullOrEmpty(attribute) || string.IsNullOrWhiteSpace(attribute))
                            {
                                attribute = string.Empty;
                            }
                            currentPosition += textCount;
                            character = GetCharacter(tagToClean, currentPosition);

                            // tempSB is cleared because its pending text was already appended when
                            // the quote came next.
                            propertyBuildByAttributeChar += attribute;
                            tempSB.Clear();
                        }

                    }
                    else
                    {
                        tempSB.Append(character);

                        // With two or more pending characters, whitespace collapses to one space
                        // and the text is lower-cased; TrimEnd with an empty array trims trailing
                        // whitespace. A single pending character is used unchanged.
                        var step = tempSB.Length >= 2 ? WhiteSpacesRegex.Value.Replace(tempSB.ToString(), " ").ToLower().TrimEnd(new char[] { }) : tempSB.ToString();

                        // Pending text is appended only when the next character is a quote or '>',
                        // so each stretch between quoted values is added once, as a whole, rather
                        // than one character at a time.
                        switch (tagToClean[currentPosition + 1])
                        {
                            case '"':
                            case '\'':
                            case '>':
                                propertyBuildByAttributeChar += step;
                                break;
                        }

                        NextPosition(tagToClean, currentPosition, out currentPosition);
                        character = GetCharacter(tagToClean, currentPosition);

                    }
                }

                // The loop stops on '>' without copying it, so it is appended here; a tag that
                // ends before any '>' is returned without one.
                if (character == '>')
                {
                    propertyBuildByAttributeChar += character;
                }

                cleanTag += propertyBuildByAttributeChar;
            }
            return cleanTag;
        }

        /// <summary>
        /// True once the position reaches the string length, which NextPosition never exceeds.
        /// </summary>
        private static bool IsEndText(int currentPosition, string tagToClean)
        {
            return currentPosition >= tagToClean.Length;
        }

        /// <summary>
        /// Normalizes one tag match. It strips spaces and line breaks just inside the angle
        /// brackets, deletes tab, CR and LF characters, collapses remaining whitespace, then
        /// rebuilds the tag with ReBuildTag. For "&lt; P  Class=\"X\"\n&gt;" the steps give "&lt;P
        /// Class=\"X\"&gt;", then "&lt;P Class=\"X\"&gt;", then "&lt;p class=\"x\"&gt;". A match
        /// that does not both start with '&lt;' and end with '&gt;' is returned unchanged.
        /// </summary>
        private static string CleanTag(Match match)
        {
            var fixedTag = match.ToString();

            if (fixedTag[0] == '<' && fixedTag[fixedTag.Length - 1] == '>')
            {
                fixedTag = '<' + fixedTag.Substring(1, fixedTag.Length - 2).Trim(new[] { ' ', '\r', '\n', '\t' }) + '>';
                fixedTag = EscapedCharactersRegex.Value.Replace(fixedTag, string.Empty);
                fixedTag = WhiteSpacesRegex.Value.Replace(fixedTag, " ");
                fixedTag = ReBuildTag(fixedTag);
            }

            return fixedTag;
        }

        /// <summary>
        /// Trims surrounding whitespace from tag tokens in place; text tokens keep their leading
        /// and trailing spaces, and null or empty entries are left as they are.
        /// </summary>
        private static void CleanHTMLTags(List<string> htmlTokens)
        {
            for (var index = 0; index < htmlTokens.Count; index++)
            {
                var token = htmlTokens[index];
                if (!string.IsNullOrEmpty(token))
                {
                    var tokenTrimmed = token.Trim();
                    if (HTMLHelperFunctions.IsTag(tokenTrimmed))
                    {
                        htmlTokens[index] = tokenTrimmed;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares raw HTML for tokenizing. Pre contents are swapped for numbered placeholders,
        /// and comments are removed. Line breaks after start tags are dropped, every other
        /// line-break run becomes a space, and the result is trimmed before the pre contents go
        /// back in. Only pre blocks keep their line breaks and indentation. Null or empty input
        /// returns an empty string.
        /// </summary>
        private static string CleanHtml(string html)
        {
            if (!string.IsNullOrEmpty(html))
            {
                // Entities stay encoded here: text is decoded as it is added to a paragraph and
                // attribute values as they are read, so an escaped "<" or ">" is never markup.
                string cleanHtml = html;
                // Matched on the original text; the placeholders contain no whitespace, '<' or
                // comment markers, so the three cleanup passes below leave them intact.
                var preTagMatches = PRE_Tag_Regex.Value.Matches(cleanHtml);

                if (preTagMatches != null && preTagMatches.Count > 0)
                {
                    for (var i = 0; i < preTagMatches.Count; i++)
                    {
                        // string.Replace swaps every occurrence of the matched content, so pre
                        // blocks with identical contents all take the first placeholder and are
                        // all restored through it.
                        cleanHtml = cleanHtml.Replace(preTagMatches[i].Value, "##PRE_TAG_PLACEHOLDER_" + i + "##");
                    }
                }

                cleanHtml = Html_Comments_Regex.Value.Replace(cleanHtml, string.Empty);
                cleanHtml = HtmlTagsCleanUpRegex.Value.Replace(cleanHtml, "${tag}");
                cleanHtml = HtmlInnerContentsCleanUpRegex.Value.Replace(cleanHtml, " ").Trim();

                // Each placeholder ends in "##", so restoring "_1##" never touches "_10##".
                for (var i = preTagMatches.Count - 1; i >= 0; i--)
                {
                    cleanHtml = cleanHtml.Replace("##PRE_TAG_PLACEHOLDER_" + i + "##", preTagMatches[i].Value);
                }

                return cleanHtml;
            }
            return string.Empty;
        }

        /// <summary>
        /// Inclusive token indexes of one pre element within a token list: Start is its "&lt;pre"
        /// opener and End its "&lt;/pre&gt;" closer.
        /// </summary>
        internal class PreTagRange
        {
            public int Start { get; set; }
            public int End { get; set; }

            public PreTagRange(int start, int end)
            {
                Start = start;
                End = end;
            }
        }

        /// <summary>
        /// Normalizes whitespace in one element's tokens while leaving pre blocks untouched. Each
        /// pre range is cut out, HtmlWhitespaceHandler.CleanHtmlTokens processes the remaining
        /// tokens, and the cut ranges are inserted back at their recorded Start indexes. The list
        /// passed in is modified, because the ranges are removed from it directly.
        /// </summary>
        private static List<string> ProcessHtmlExtraSpaces(List<string> htmlSegments)
        {
            // 1. Identify all preTag ranges with their start and end indices
            List<PreTagRange> preTagRanges = new List<PreTagRange>();
            List<string> docxHtmlTokens = new List<string>();
            List<string> extractedPreTagRanges = new List<string>();

            // A range starts at the latest "<pre" seen before a "</pre>"; a "</pre>" with no
            // pending opener is ignored, and an opener that is never closed produces no range.
            bool preFlag = false;
            int start = -1;
            for (int i = 0; i < htmlSegments.Count; i++)
            {
                string domElement = htmlSegments[i];

                if (domElement.StartsWith("<pre"))
                {
                    preFlag = true;
                    start = i;
                }

                if (domElement.StartsWith("</pre>") & preFlag)
                {
                    preFlag = false;
                    preTagRanges.Add(new PreTagRange(start, i));
                }
            }

            // 2. Extract preTag ranges from htmlSegments
            for (int i = preTagRanges.Count - 1; i >= 0; i--)
            {
                // Ranges are removed from last to first, so removing one does not shift the Start
                // of those before it, and InsertRange at 0 keeps the extracted tokens in document
                // order. For ranges 2..4 and 7..8 the extracted list holds original tokens 2, 3,
                // 4, 7 and 8.
                PreTagRange range = preTagRanges[i];
                List<string> extractRange = htmlSegments.GetRange(range.Start, (range.End - range.Start) + 1);
                extractedPreTagRanges.InsertRange(0, extractRange);
                htmlSegments.RemoveRange(range.Start, (range.End - range.Start) + 1);
            }

            // Get Html cleared tokens from html source
            docxHtmlTokens = HtmlWhitespaceHandler.CleanHtmlTokens(htmlSegments);

            // 3. Rebuild docxTokens by reinserting preTag ranges at their original positions
            int preTagCount = 0;
            // Reinserted in ascending order; each range takes the next End - Start + 1 extracted
            // tokens, 3 and then 2 in the example above, at the Start it held in the full list.
            foreach (PreTagRange range in preTagRanges)
            {
                docxHtmlTokens.InsertRange(range.Start, extractedPreTagRanges.GetRange(preTagCount, (range.End - range.Start) + 1));
                preTagCount += (range.End - range.Start) + 1;
            }
            return docxHtmlTokens;
        }

        #region Html Normalization
        /// <summary>
        /// Walks the top-level HTML token stream and injects any missing
        /// closing tags per WHATWG rules, a streaming pre-pass at the
        /// token level, before the recursive tree builder consumes the tokens.
        /// </summary>
        private static List<string> NormalizeHtmlTokens(List<string> tokens)
        {
            // The stack holds the lower-cased names of open non-void elements, innermost on top;
            // text tokens and nameless tags pass through without touching it. For
            // "<ul><li>a<li>b</ul>" the second "<li>" auto-closes the first, and "</ul>" pops the
            // remaining li, giving "<ul><li>a</li><li>b</li></ul>".
            var normalized = new List<string>(tokens.Count + 32);
            var open = new Stack<string>();

            foreach (var raw in tokens)
            {
                if (!HTMLHelperFunctions.IsTag(raw))
                {
                    normalized.Add(raw);
                    continue;
                }

                var tagName = HTMLHelperFunctions.GetTagName(raw);
                if (string.IsNullOrEmpty(tagName))
                {
                    normalized.Add(raw);
                    continue;
                }

                var lower = tagName.ToLowerInvariant();

                // 1. CLOSING tag.
                if (raw.TrimStart().StartsWith("</", StringComparison.Ordinal))
                {
                    // A closer for an element open at any depth first closes every element above
                    // it; a closer for an element that is not open passes through unchanged. With
                    // table, tr and td open, "</table>" emits "</td>" and "</tr>" before itself.
                    if (IsOnNormalizerStack(open, lower))
                    {
                        while (open.Count > 0)
                        {
                            var top = open.Peek();
                            if (string.Equals(top, lower, StringComparison.OrdinalIgnoreCase))
                            {
                                open.Pop();
                                break;
                            }
                            open.Pop();
                            normalized.Add("</" + top + ">");
                        }
                    }
                    normalized.Add(raw);
                    continue;
                }

                // 2. VOID / SELF-CLOSING
                if (s_voidElements.Contains(lower) ||
                    raw.TrimEnd().EndsWith("/>", StringComparison.Ordinal) ||
                    HTMLHelperFunctions.IsSelfClosingTag(raw))
                {
                    // Void and self-closing tags are emitted without being pushed, since no closer
                    // will follow them.
                    normalized.Add(raw);
                    continue;
                }

                // 3. Auto-close the open elements that this start tag implicitly ends.
                EmitAutoCloses(open, lower, normalized);

                // 4 Inject missing table ancestors
                InjectMissingTableAncestors(open, lower, normalized);

                // 5. Open this tag.
                normalized.Add(raw);
                // Names are pushed lower-cased, so every closer this method generates is
                // lower-case; "<TD>" is later closed by "</td>".
                open.Push(lower);
            }

            // End-of-document: close every still-open element.
            while (open.Count > 0)
            {
                // Elements still open at the end are closed innermost first, so every element this
                // method tracked ends up balanced.
                normalized.Add("</" + open.Pop() + ">");
            }

            return normalized;
        }

        /// <summary>
        /// Case-insensitive search through the whole stack, not only its top.
        /// </summary>
        private static bool IsOnNormalizerStack(Stack<string> stack, string tagName)
        {
            foreach (var el in stack)
            {
                if (string.Equals(el, tagName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Implements HTML5 auto-close-on-incoming-start-tag semantics. For every open element whose
        /// incoming tag would mis-nest inside it, emits a matching closing tag at the
        /// same logical position.
        /// </summary>
        private static void EmitAutoCloses(Stack<string> openStack, string incomingTag, List<string> result)
        {
            // At most one auto-close happens per incoming tag. The scan goes outward from the
            // innermost element and stops at the first open element whose entry lists the incoming
            // tag. It then pops that element together with every element above it. Open elements
            // with no entry, such as span, are passed over: with span above p and an incoming
            // "div", p matches at depth 1, and "</span>" then "</p>" are emitted.
            var snapshot = openStack.ToArray(); // [innermost, ..., outermost]
            for (var i = 0; i < snapshot.Length; i++)
            {
                var open = snapshot[i];
                if (!s_autoCloseWhenStartSeen.TryGetValue(open, out var shouldClose))
                    continue;
                if (!shouldClose.Contains(incomingTag))
                    continue;

                // Scope boundary check: stop if a "scope boundary" element sits
                // strictly between us and the current top of the stack.
                if (s_autoCloseScopeBoundaries.TryGetValue(open, out var scopeBoundaries))
                {
                    // With ul above li above ul, an incoming "li" finds the outer li at depth 1,
                    // but the inner ul sits above it and is a boundary for li, so nothing is
                    // closed and the new li nests in the inner list.
                    var scoped = false;
                    for (var j = 0; j < i; j++)
                    {
                        if (scopeBoundaries.Contains(snapshot[j]))
                        {
                            scoped = true;
                            break;
                        }
                    }
                    // When scoped, the whole search stops, so elements further out are not checked
                    // either.
                    if (scoped) break;
                }

                // Pops i + 1 elements, the matched one and everything above it, emitting their
                // closers innermost first.
                for (var j = 0; j <= i; j++)
                {
                    var closeTag = openStack.Pop();
                    result.Add("</" + closeTag + ">");
                }
                break;
            }
        }

        

        /// <summary>
        /// Inside an open table, emits the ancestors that an incoming tag lacks:
        /// a synthetic tbody before a tr, a tbody and/or tr before a td or th,
        /// and a colgroup before a col.
        /// </summary>
        private static void InjectMissingTableAncestors(Stack<string> stack, string tagName, List<string> result)
        {
            // The checks cover the whole open stack, so a tbody or tr open anywhere, even in an
            // outer table, counts as present. This runs after EmitAutoCloses, so elements closed
            // by the incoming tag are already gone: with td, tr, tbody and table open, an incoming
            // "td" first closes the old td, then finds tr still open and injects nothing.
            var ancestors = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var el in stack) ancestors.Add(el);

            if (string.Equals(tagName, "tr", StringComparison.OrdinalIgnoreCase))
            {
                if (!ancestors.Contains("table")) return;
                if (ancestors.Contains("tbody") || ancestors.Contains("thead") || ancestors.Contains("tfoot")) return;
                result.Add("<tbody>");
                stack.Push("tbody");
            }
            else if (string.Equals(tagName, "td", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(tagName, "th", StringComparison.OrdinalIgnoreCase))
            {
                // With only table open, "<td>" gets "<tbody>" and "<tr>" emitted and pushed ahead
                // of it, so the cell lands in a row inside a body.
                if (!ancestors.Contains("table")) return;
                if (!ancestors.Contains("tbody") && !ancestors.Contains("thead") && !ancestors.Contains("tfoot"))
                {
                    result.Add("<tbody>");
                    stack.Push("tbody");
                    ancestors.Add("tbody");
                }
                if (!ancestors.Contains("tr"))
                {
                    result.Add("<tr>");
                    stack.Push("tr");
                }
            }
            else if (string.Equals(tagName, "col", StringComparison.OrdinalIgnoreCase))
            {
                if (!ancestors.Contains("table")) return;
                if (!ancestors.Contains("colgroup"))
                {
                    result.Add("<colgroup>");
                    stack.Push("colgroup");
                }
            }
            // Note: table/caption/thead/tbody/tfoot are deliberately left alone,
            // they are valid immediately inside a table and must NOT be auto-created.
        }
        #endregion

        /// <summary>
        /// Runs the pipeline from HTML text to one node tree per grouped element list; it returns
        /// null when html is null or empty, or cleans to an empty string. Normalization comes
        /// before the body search and FillDomElementList. Elements the HTML left open therefore
        /// already have closers when FindMatchingClosingTagIndex looks for them. Whitespace cleanup
        /// runs per grouped list just before BuildDomObject.
        /// </summary>
        private static List<HtmlNode> Parse(string html)
        {
            if (!string.IsNullOrEmpty(html))
            {
                var cleanHtml = HtmlToWords.CleanHtml(html);
                if (!string.IsNullOrEmpty(cleanHtml))
                {
                    // Empty strings from the split are dropped; text tokens keep their spaces, and
                    // only tag tokens are trimmed by CleanHTMLTags.
                    var htmlTokens = HtmlTokensRegex.Value.Split(cleanHtml).ToList().Where(s => !string.IsNullOrEmpty(s)).ToList();
                    CleanHTMLTags(htmlTokens);

                    // Insert any tags that were omitted by the author (e.g. <table><tr><td>
                    // with no closing </tr> / </td>). Tag-stack walk that injects
                    // matching closes per the HTML5 implied-end-tag + auto-close-sibling
                    // rules, so the tree builder below sees a fully balanced token stream.
                    htmlTokens = NormalizeHtmlTokens(htmlTokens);

                    // Static state: the document-wide CSS read from the cleaned HTML is stored on
                    // CSSManager here, before any tree is built or merged.
                    CSSManager.CssProperties = CSSManager.GetDocumentCSSProperties(cleanHtml);
                    var domElements = new List<string>();
                    var domElementsLists = new List<List<string>>();

                    // The exact token "<body>" is tried first; a body opener with attributes or
                    // other casing is found by the prefix search below.
                    var initBodyTagIndex = htmlTokens.IndexOf("<body>");
                    var documentAttributes = new Dictionary<string, Dictionary<string, string>>();

                    if (initBodyTagIndex == -1)
                    {
                        //in HTML block declared parts always start with "<body " (with following spaces till the dom component);
                        //That's how we know that these declarations were not cleared before and retrieve them
                        //correctly.
                        var bodyTagString = htmlTokens.FirstOrDefault(s => !string.IsNullOrEmpty(s) && s.StartsWith("<body", StringComparison.OrdinalIgnoreCase));
                        if (!string.IsNullOrEmpty(bodyTagString) && HTMLHelperFunctions.IsTag(bodyTagString))
                        {
                            initBodyTagIndex = htmlTokens.IndexOf(bodyTagString);
                            documentAttributes = GetTagAttributes(bodyTagString);
                        }
                    }
                    var endBodyTagIndex = -1;

                    // Preferred: find the specific </body>
                    if (initBodyTagIndex > 0)
                    {
                        // NormalizeHtmlTokens closes any element still open at the end, so an
                        // unclosed body gets a closer; if none is found, the "</html>" token is
                        // used, and if that is missing too the split runs to the end of the list.
                        endBodyTagIndex = FindMatchingClosingTagIndex(htmlTokens, initBodyTagIndex);
                        if (endBodyTagIndex == -1)
                        {
                            endBodyTagIndex = htmlTokens.IndexOf("</html>");
                        }
                    }

                    // Start filling
                    if (initBodyTagIndex > 0)
                    {
                        // Only tokens strictly between the body tags are split, so head content
                        // and the body tags themselves are left out.
                        FillDomElementList(htmlTokens, domElements, domElementsLists,
                                           initBodyTagIndex + 1, endBodyTagIndex > 0 ? endBodyTagIndex : htmlTokens.Count);
                    }
                    else
                    {
                        // Without a body opener past index 0, the whole token list is split.
                        FillDomElementList(htmlTokens, domElements, domElementsLists,
                                           0, htmlTokens.Count);
                    }


                    //Group inline domElements in one single list if they are not separated by block level tags
                    var domElementsListsGrouped = new List<List<string>>();
                    List<string> inlineList = new List<string>();
                    // Lists made only of empty or whitespace strings, or starting with
                    // whitespace-only text, are skipped. Text-led lists and lists led by a
                    // non-block tag join the pending inline run. A block-led list first flushes
                    // that run and is then added on its own, so the order is kept. For ["Hi "],
                    // ["<b>","x","</b>"], ["<p>","y","</p>"] the result is ["Hi
                    // ","<b>","x","</b>"] followed by ["<p>","y","</p>"]. A tag whose name comes
                    // back empty is dropped.
                    foreach (var domElementList in domElementsLists)
                    {
                        if (domElementList != null && domElementList.Count > 0)
                        {
                            if (domElementList.All(el => string.IsNullOrEmpty(el))) //Empty Paragraphs - should be kept on conversion but not used for adding content in ProcessTagStyles.
                            {
                                if (domElementList.All(el => string.IsNullOrWhiteSpace(el))) //spacesBetweenTags - should not be used and, the paragraphs need to be spearated.
                                {
                                    continue;
                                }
                            }
                            var firstElement = domElementList[0];
                            // Lists starting with a whitespace-only text token are skipped here;
                            // other loose text is grouped with the inline run.
                            if (!string.IsNullOrWhiteSpace(firstElement))
                            {
                                var tagName = HTMLHelperFunctions.GetTagName(firstElement);
                                if (!string.IsNullOrEmpty(tagName) || !HTMLHelperFunctions.IsTag(firstElement))
                                {
                                    if (!HTMLHelperFunctions.IsTag(firstElement) || !HTMLHelperFunctions.IsBlockElement(tagName))
                                    {
                                        inlineList.AddRange(domElementList);
                                    }
                                    else
                                    {
                                        if (inlineList.Count > 0)
                                        {
                                            domElementsListsGrouped.Add(inlineList);
                                            inlineList = new List<string>();
                                        }
                                        domElementsListsGrouped.Add(domElementList);
                                    }
                                }
                            }

                        }
                    }

                    // The grouped lists replace the originals, with any pending inline run added
                    // at the end.
                    if (inlineList.Count > 0)
                    {
                        domElementsListsGrouped.Add(inlineList);
                    }
                    domElementsLists = domElementsListsGrouped;

                    for (int i = 0; i < domElementsLists.Count; i++)
                    {
                        var domElementList = domElementsLists[i];
                        var firstElement = domElementList.FirstOrDefault();
                        // Only lists led by a tag other than pre get whitespace cleanup; text-led
                        // inline groups and pre-led lists keep their tokens unchanged, and
                        // ProcessHtmlExtraSpaces still protects pre blocks nested deeper in a
                        // list.
                        if (!string.IsNullOrEmpty(firstElement) && HTMLHelperFunctions.IsTag(firstElement) && !firstElement.StartsWith("<pre"))
                        {
                            // ProcessHtmlExtraSpaces removes pre ranges from domElementList
                            // itself, so the returned list takes its place.
                            List<string> docxTokens = ProcessHtmlExtraSpaces(domElementList);
                            domElementsLists[i] = docxTokens;
                        }
                    }

                    var result = new List<HtmlNode>();
                    foreach (var domElementsList in domElementsLists)
                    {
                        // A list whose tree building throws is left out without notice, and the
                        // remaining lists still produce their trees.
                        try
                        {
                            if (domElementsList != null && domElementsList.Count > 0)
                            {
                                var node = BuildDomObject(domElementsList);
                                result.Add(node);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a tag's attributes into a map from name to properties. Names are lower-cased;
        /// style becomes one entry per CSS property, and every other attribute a single "value"
        /// entry. A repeated attribute keeps its last value. For &lt;p STYLE="Color:Red;
        /// font-size:12px" title='A&amp;amp;B'&gt; the result is style with {color: red, font-size:
        /// 12px} and title with {value: a&amp;b}.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> GetTagAttributes(string tag)
        {
            var attributes = new Dictionary<string, Dictionary<string, string>>();
            var matches = HtmlTagAttributeRegex.Value.Matches(tag);
            if (matches != null && matches.Count > 0)
            {
                foreach (Match match in matches)
                {
                    if (match != null && match.Groups.Count >= 4)
                    {
                        var key = match.Groups[1]?.Value?.ToLower();
                        // Quoted values come from group 2 and unquoted ones from group 3. Both are
                        // lower-cased, except href and src values, which keep their case.
                        var value = WebUtility.HtmlDecode(match.Groups[2].Success && !string.IsNullOrEmpty(match.Groups[2].Value) ? match.Groups[2].Value : match.Groups[3].Value);
                        if (key != "href" && key != "src")
                        {
                            value = value.ToLower();
                        }

                        if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                        {
                            if (key == "style")
                            {
                                // Runs on the decoded, lower-cased value, so property names and
                                // values come out lower-case; a property repeated within the style
                                // keeps its last value.
                                var inlineMatches = InlineStylePropertyValueRegex.Value.Matches(value);
                                Dictionary<string, string> inlineAttributes = new Dictionary<string, string>();
                                foreach (Match inlineMatch in inlineMatches)
                                {
                                    var inlineKey = inlineMatch.Groups[1].Value;
                                    var inlineValue = inlineMatch.Groups[2].Value.Trim();
                                    inlineAttributes[inlineKey] = HtmlToWords.TrimQuotes(inlineValue);
                                }
                                attributes["style"] = inlineAttributes;
                            }
                            else
                            {
                                // Each plain attribute is wrapped as {"value": ...} so style and
                                // non-style attributes share the same nested shape.
                                attributes[key] = new Dictionary<string, string>() { { "value", HtmlToWords.TrimQuotes(value) } };
                            }
                        }
                    }
                }
            }
            return attributes;
        }

        /// <summary>
        /// Trims whitespace, drops one backslash-escaped quote from each end, then removes every
        /// remaining leading and trailing single or double quote. A value written as
        /// backslash-quote, Arial, backslash-quote becomes Arial, and '"Times"' becomes Times. Null
        /// and empty input are returned unchanged.
        /// </summary>
        private static string TrimQuotes(string propertyValue)
        {
            if (string.IsNullOrEmpty(propertyValue))
            {
                return propertyValue;
            }
            propertyValue = propertyValue.Trim();
            if (propertyValue.StartsWith("\\\"") || propertyValue.StartsWith("\\'"))
            {
                propertyValue = propertyValue.Substring(2);
            }
            if (propertyValue.EndsWith("\\\"") || propertyValue.EndsWith("\\'"))
            {
                propertyValue = propertyValue.Substring(0, propertyValue.Length - 2);
            }
            propertyValue = propertyValue.Trim('"', '\'');

            return propertyValue;
        }

        /// <summary>
        /// Returns the index of the closer matching the opener at openingTagIndex, counting nested
        /// openers of the same name so inner pairs are skipped; for &lt;div&gt;, &lt;div&gt;,
        /// &lt;/div&gt;, &lt;/div&gt; from index 0 it returns 3. It returns -1 for a void opener, a
        /// non-tag token, an index out of range or an opener with no closer, and void tags of the
        /// same name met on the way do not add depth.
        /// </summary>
        private static int FindMatchingClosingTagIndex(List<string> tags, int openingTagIndex)
        {
            if (tags != null && tags.Count > 0 && openingTagIndex > -1 && openingTagIndex < tags.Count)
            {
                var openingTag = tags[openingTagIndex];
                if (HTMLHelperFunctions.IsTag(openingTag))
                {
                    var currentTagName = HTMLHelperFunctions.GetTagName(openingTag);
                    if (s_voidElements.Contains(currentTagName))
                    {
                        // Void-element tags never get a matching </...>, return -1
                        // so the caller treats the opener as a self-contained match.
                        return -1;
                    }
                    var closingTagsCount = 0;
                    for (int i = openingTagIndex + 1; i < tags.Count; i++)
                    {
                        var tagString = tags[i];
                        if (HTMLHelperFunctions.IsTag(tagString))
                        {
                            var tagName = HTMLHelperFunctions.GetTagName(tagString);
                            if (string.Equals(tagName, currentTagName, StringComparison.OrdinalIgnoreCase))
                            {
                                // A closer is recognized by a leading "</"; any other same-name
                                // tag that is not void counts as a nested opener.
                                if (tagString.TrimStart().StartsWith("</"))
                                {
                                    if (closingTagsCount == 0)
                                    {
                                        return i;
                                    }
                                    closingTagsCount--;
                                }
                                else if (!s_voidElements.Contains(tagName))
                                {
                                    // Skip void siblings - their "matching tag" is -1.
                                    closingTagsCount++;
                                }
                            }
                        }
                    }

                }
            }
            return -1;
        }

        /// <summary>
        /// Splits tokens [startIndex, closingBodyIndex) into top-level element lists, in order. A
        /// tag with a matching closer yields the tokens from opener to closer, and a text token or
        /// self-closing tag yields a one-token list. An unmatched tag that is not self-closing
        /// takes every remaining token up to closingBodyIndex and ends the split. domElements gets
        /// each list joined into one string. For "Hi", "&lt;p&gt;", "a", "&lt;/p&gt;", "!" the
        /// lists are ["Hi"], ["&lt;p&gt;","a","&lt;/p&gt;"] and ["!"].
        /// </summary>
        private static void FillDomElementList(List<string> htmlTokens, List<string> domElements, List<List<string>> domElementsLists,
            int startIndex, int closingBodyIndex)
        {
            var index = startIndex;
            while (index < closingBodyIndex)
            {
                var matchingClosingTag = FindMatchingClosingTagIndex(htmlTokens, index);
                var domElementBuilder = new StringBuilder();
                var domElementsList = new List<string>();
                var currentToken = htmlTokens[index];
                if (matchingClosingTag == -1)
                {
                    if (HTMLHelperFunctions.IsTag(currentToken) && !HTMLHelperFunctions.IsSelfClosingTag(currentToken))
                    {
                        var unCommonElements = htmlTokens.GetRange(index, closingBodyIndex - index);
                        domElementBuilder.Append(string.Join("", unCommonElements));
                        domElementsList.AddRange(unCommonElements);
                        domElements.Add(domElementBuilder.ToString());
                        domElementsLists.Add(domElementsList);
                        index = closingBodyIndex;
                    }
                    else
                    {
                        domElementBuilder.Append(currentToken);
                        domElements.Add(domElementBuilder.ToString());
                        domElementsList.Add(currentToken);
                        domElementsLists.Add(domElementsList);
                        index++;
                    }
                }
                else
                {
                    for (int i = index; i <= matchingClosingTag; i++)
                    {
                        domElementBuilder.Append(htmlTokens[i]);
                        domElementsList.Add(htmlTokens[i]);
                    }
                    domElements.Add(domElementBuilder.ToString());
                    domElementsLists.Add(domElementsList);
                    index = matchingClosingTag + 1;
                }
            }
        }
        /// <summary>
        /// Builds a node tree from one element's tokens. With no parent, the first token becomes
        /// the root tag, or a synthetic "p" when it is text, and the root's own opener and closer
        /// are stripped. Text becomes an HtmlText child, and a tag takes the tokens up to its
        /// closer, or to the end without one, and recurses on them. For "&lt;p&gt;", "Hi ",
        /// "&lt;b&gt;", "there", "&lt;/b&gt;", "&lt;/p&gt;" the root p holds "Hi " and a b whose
        /// only child is "there". Null or empty lists return null.
        /// </summary>
        private static HtmlNode BuildDomObject(List<string> domElementsList, HtmlTag parent = null)
        {
            if (domElementsList != null && domElementsList.Count > 0)
            {
                if (parent == null)
                {
                    var htmlTag = domElementsList.FirstOrDefault();
                    if (!string.IsNullOrEmpty(htmlTag) && HTMLHelperFunctions.IsTag(htmlTag))
                    {
                        var tagName = HTMLHelperFunctions.GetTagName(htmlTag);
                        var attributes = GetTagAttributes(htmlTag);
                        parent = new HtmlTag(tagName, attributes, null);
                        parent.Children = new List<HtmlNode>();
                        // Strip the opening tag from the start of the list always,
                        // and strip the matching closing tag off the end when the input
                        // actually has one. Void / self-closing content contributes
                        // only the opening tag to domElementsList.
                        if (domElementsList.Count > 0)
                        {
                            var lastElement = domElementsList.Last();
                            var hasMatchingClosingTag = !string.IsNullOrEmpty(lastElement)
                                && HTMLHelperFunctions.IsTag(lastElement)
                                && HTMLHelperFunctions.GetTagName(lastElement) == tagName
                                && lastElement.StartsWith("</");

                            // The opener is always removed; the last token is removed too only
                            // when it is this root's own closer, judged by its name and a leading
                            // "</".
                            if (domElementsList.Count == 1 || !hasMatchingClosingTag)
                            {
                                // Unclosed opener, void / self-closing element, or the
                                // opener is the only token in the list.
                                if (!hasMatchingClosingTag)
                                {
                                    parent.HasClosing = false;
                                }
                                domElementsList = domElementsList.GetRange(1, domElementsList.Count - 1);
                            }
                            else
                            {
                                parent.HasClosing = true;
                                domElementsList = domElementsList.GetRange(1, domElementsList.Count - 2);
                            }
                        }
                    }
                    else
                    {
                        // A list that starts with text gets a paragraph as its root, so the text
                        // becomes its child.
                        parent = new HtmlTag("p", new Dictionary<string, Dictionary<string, string>>(), null);
                        parent.Children = new List<HtmlNode>();
                    }
                }

                var currentTagsListIndex = 0;
                var lastCurrentTagsListIndex = domElementsList.Count;
                while (currentTagsListIndex < lastCurrentTagsListIndex)
                {
                    var tagString = domElementsList[currentTagsListIndex];
                    if (!HTMLHelperFunctions.IsTag(tagString))
                    {
                        var node = new HtmlText(tagString, parent);
                        parent.Children.Add(node);
                        currentTagsListIndex++;
                        continue;
                    }
                    var tagName = HTMLHelperFunctions.GetTagName(tagString);
                    var attributes = GetTagAttributes(tagString);
                    // The search runs within this list only, so an opener whose closer is not in
                    // the list gets -1.
                    var closingTagIndex = FindMatchingClosingTagIndex(domElementsList, currentTagsListIndex);
                    var newListWithElementAndItsChildren = new List<string>();

                    var isSelfClosingTag = HTMLHelperFunctions.IsSelfClosingTag(tagName);

                    // A self-closing tag with no closer becomes a childless tag, and only its own
                    // token is consumed.
                    if (closingTagIndex == -1 & isSelfClosingTag)
                    {
                        newListWithElementAndItsChildren.Add(tagString);
                        var tag = new HtmlTag(tagName, attributes, parent);
                        parent.Children.Add(tag);
                        currentTagsListIndex++;
                    }
                    else
                    {
                        // Without a closer the element extends to the last token of the list, so
                        // an unclosed tag takes every later sibling as its children.
                        var lenght = closingTagIndex == -1 ? domElementsList.Count - 1 : closingTagIndex;
                        for (int i = currentTagsListIndex; i <= lenght; i++)
                        {
                            newListWithElementAndItsChildren.Add(domElementsList[i]);
                        }
                        var tag = new HtmlTag(tagName, attributes, parent);
                        // A found closer always lies past currentTagsListIndex, so its index is
                        // above 0 and HasClosing is true.
                        tag.HasClosing = (closingTagIndex > 0);
                        parent.Children.Add(tag);

                        // Drops the opener, and the closer as well when one was found; a six-token
                        // run from "<b>" to "</b>" leaves four child tokens.
                        var childrenList = newListWithElementAndItsChildren.GetRange(1, closingTagIndex == -1 ? newListWithElementAndItsChildren.Count - 1 : newListWithElementAndItsChildren.Count - 2);

                        if (childrenList.Count > 0)
                        {
                            var firstElement = childrenList[0];

                            // A lone child token is attached directly without recursion; a lone
                            // tag here is created but not recursed into.
                            if (childrenList.Count == 1)
                            {
                                if (HTMLHelperFunctions.IsTag(firstElement))
                                {
                                    var elementTagName = HTMLHelperFunctions.GetTagName(firstElement);
                                    var elementAttributes = GetTagAttributes(firstElement);
                                    tag.Children = new List<HtmlNode>() { new HtmlTag(elementTagName, elementAttributes, tag) };
                                }
                                else
                                {
                                    tag.Children = new List<HtmlNode>() { new HtmlText(firstElement, tag) };
                                }
                            }
                            else
                            {
                                // Recursing with tag as parent adds the nested nodes to
                                // tag.Children.
                                BuildDomObject(childrenList, tag);
                            }
                        }

                        // Jumps past the element's closer, or ends the loop when the element ran
                        // to the end of the list.
                        currentTagsListIndex = closingTagIndex == -1 ? lastCurrentTagsListIndex : closingTagIndex + 1;
                    }
                }
                return parent;
            }
            return null;
        }

        /// <summary>
        /// Builds an empty paragraph element holding an empty "pPr" element followed by the XML of
        /// HTMLHelperFunctions.DefaultHmtLParagraphFormatting, and wraps it with
        /// ContainerType.None, the given document and that document's PackagePart.
        /// </summary>
        internal static Paragraph CreateParagraph(Document document)
        {
            var pXml = new XElement(Document.w + "p", new XElement(Document.w + "pPr"), HTMLHelperFunctions.DefaultHmtLParagraphFormatting.Xml);
            var paragraph = new Paragraph(document, pXml, -1, ContainerType.None)
            {
                Document = document,
                PackagePart = document.PackagePart
            };
            return paragraph;
        }

        /// <summary>
        /// Creates a fresh paragraph and writes each child of htmlTag into it through ParseChildren
        /// in document order; the tag itself adds no formatting, and a null tag gives an empty
        /// paragraph. A non-null htmlTag must have its Children list set.
        /// </summary>
        private static Paragraph ParseTagToParagraph(HtmlTag htmlTag, Document document)
        {
            var paragraph = CreateParagraph(document);

            if (htmlTag != null)
            {
                for (var index = 0; index < htmlTag.Children.Count; index++)
                {
                    var htmlNode = htmlTag.Children[index];
                    ParseChildren(htmlNode, paragraph);
                }
            }
            return paragraph;
        }

        /// <summary>
        /// Appends every text node below htmlTag depth first, each together with the tag that
        /// directly contains it. No tag mapping or merge happens here, so br, img and a add nothing
        /// beyond their text. A tag with null Children is skipped.
        /// </summary>
        internal static void ProcessTagContent(Paragraph paragraph, HtmlTag htmlTag)
        {
            if (htmlTag.Children == null)
            {
                return;
            }

            foreach (var htmlNode in htmlTag.Children)
            {
                if (htmlNode is HtmlText htmlText && !string.IsNullOrEmpty(htmlText.Text))
                {
                    HTMLHelperFunctions.AppendContentToParagraph(paragraph, htmlTag, htmlText.Text);
                }
                else if (htmlNode is HtmlTag childTag)
                {
                    ProcessTagContent(paragraph, childTag);
                }
            }
        }
        /// <summary>
        /// Writes one node into the paragraph. Text is appended with its parent tag when that
        /// parent is an HtmlTag. A tag is handled only when its parent is an HtmlTag, so a root tag
        /// passed in directly is ignored with all its content. A link is inserted with its text,
        /// and its children are not walked. Any other tag gets the same declarations and direct
        /// effects as ProcessTagStyles, headings excepted, is merged over its parent's inherited
        /// set, and then has its children walked.
        /// </summary>
        internal static void ParseChildren(HtmlNode htmlNode, Paragraph paragraph)
        {
            if (htmlNode is HtmlText htmlText)
            {
                if (htmlText != null)
                {
                    var text = htmlText.Text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        var node = htmlText.Parent;
                        if (node != null)
                        {
                            if (node is HtmlTag parentTag)
                            {
                                HTMLHelperFunctions.AppendContentToParagraph(paragraph, parentTag, text);
                            }
                        }
                    }
                }
            }
            else if (htmlNode is HtmlTag currentHtmlTag)
            {
                var parentHtmlTag = currentHtmlTag.Parent as HtmlTag;

                if (currentHtmlTag != null && parentHtmlTag != null)
                {
                    // Children are walked only after this tag's merge call below, so each child
                    // reads its parent's InheritedAttributesProperties after that parent's merge
                    // has run.
                    var parentInheritedAttributes = parentHtmlTag.InheritedAttributesProperties ?? new Dictionary<string, string>();
                    var currentTagAttributes = new Dictionary<string, string>();

                    if (currentHtmlTag.TagName == "a")
                    {
                        HTMLHelperFunctions.InsertLinkInParagraph(paragraph, currentHtmlTag);
                    }
                    else
                    {
                        // Case-sensitive like the switch in ProcessTagStyles, but without the
                        // heading cases, so h1 to h6 add no declaration here and set no heading.
                        switch (currentHtmlTag.TagName)
                        {
                            case "strong":
                            case "b":
                                currentTagAttributes.Add("font-weight", "bold");
                                break;
                            case "em":
                            case "var":
                            case "address":
                            case "i":
                                currentTagAttributes.Add("font-style", "italic");
                                break;
                            case "ins":
                            case "u":
                                currentTagAttributes.Add("text-decoration", "underline");
                                break;
                            case "strike":
                            case "del":
                            case "s":
                                currentTagAttributes.Add("text-decoration", "line-through");
                                break;
                            case "mark":
                                currentTagAttributes.Add("background-color", "yellow");
                                break;
                            case "small":
                                currentTagAttributes.Add("font-size", "smaller");
                                break;
                            case "big":
                                currentTagAttributes.Add("font-size", "larger");
                                break;
                            case "sub":
                                currentTagAttributes.Add("vertical-align", "sub");
                                break;
                            case "sup":
                                currentTagAttributes.Add("vertical-align", "super");
                                break;
                            case "tt":
                                currentTagAttributes.Add("font-family", "Lucida Console");
                                break;
                            case "kbd":
                            case "pre":
                            case "samp":
                                currentTagAttributes.Add("font-family", "Courier New");
                                break;
                            case "code":
                                currentTagAttributes.Add("font-family", "Consolas");
                                currentTagAttributes.Add("background-color", "#f1f1f1");
                                break;
                            case "br":
                                paragraph.Append("\n");
                                break;
                            case "img":
                                HTMLHelperFunctions.InsertPictureInParagraph(paragraph, currentHtmlTag);
                                break;
                        }

                        // A new dictionary, so the parent's inherited set is not changed; the
                        // tag's own declarations are layered on it, and a tag with none is still
                        // merged with its parent's values.
                        var inheritedPropertiesValues = new Dictionary<string, string>(parentInheritedAttributes);
                        CSSManager.UpdateAttributesProperties(inheritedPropertiesValues, currentTagAttributes);
                        CSSManager.MergeAttributesFollowingCSSPrecedenceOrder(currentHtmlTag, inheritedPropertiesValues);

                        if (currentHtmlTag.Children != null)
                        {
                            foreach (var childNode in currentHtmlTag.Children)
                            {
                                HtmlToWords.ParseChildren(childNode, paragraph);
                            }
                        }
                    }
                }
            }
        }
    }
}
