/*
 * Turns WordprocessingML styles, theme data and document defaults into CSS for HTML output. The
 * constructor parses the theme's color and font schemes before reading docDefaults, because the
 * default font can be a theme reference. ResolveStyleCss walks a style's basedOn chain from base
 * to derived. It merges paragraph and then run properties into one sorted map, which it caches per
 * style id. ResolveAllStyles wraps those maps as SemanticStyle objects. GenerateStylesheet puts
 * them together with embedded font faces, fixed helper-class rules and, when options allow,
 * per-section page rules.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Holds one styles part and one theme part for its whole lifetime. Nothing here removes
    /// entries from _resolvedCache, so a new instance is needed to see changed styles XML.
    /// </summary>
    internal sealed class HtmlStyleResolver
    {
        /// <summary>
        /// Styles part; it may be null. In that case every style lookup returns empty results and
        /// docDefaults are not read.
        /// </summary>
        private readonly XDocument _stylesDoc;
        /// <summary>
        /// Theme part; a null document or root leaves both theme maps empty.
        /// </summary>
        private readonly XDocument _themeDoc;
        /// <summary>
        /// Starts as the constructor argument (11 when not positive). A positive docDefaults size
        /// replaces it, e.g. a w:sz val of 24 becomes 12.
        /// </summary>
        private double _defaultFontSizePt;
        /// <summary>
        /// Overwritten during construction whenever the styles part has a root: a themed or
        /// explicit docDefaults font wins, otherwise it becomes Times New Roman.
        /// </summary>
        private string _defaultFontFamily;
        /// <summary>
        /// Unitless CSS multiplier used by the body rule until docDefaults spacing replaces it with
        /// another multiplier or a point value.
        /// </summary>
        private string _defaultLineHeightCss = "1.15";
        /// <summary>
        /// Keyed by the local name of each clrScheme child. Each entry holds the raw hex value that
        /// FormatCssColor later prefixes with '#'.
        /// </summary>
        private readonly SortedDictionary<string, string> _themeColors;
        /// <summary>
        /// Only ever holds the keys majorHAnsi and minorHAnsi, and either may map to an empty
        /// string when the latin element lacks a typeface.
        /// </summary>
        private readonly SortedDictionary<string, string> _themeFonts;
        /// <summary>
        /// Maps a style id to its fully inherited CSS. ResolveStyleCss returns these instances
        /// directly, so a caller that mutates one changes later results for that id.
        /// </summary>
        private readonly Dictionary<string, SortedDictionary<string, string>> _resolvedCache;
        /// <summary>
        /// Null when the four-argument constructor is used. The stylesheet then gets no section
        /// rules, no font faces and unprefixed helper classes.
        /// </summary>
        private readonly HtmlConversionOptions _conversionOptions;

        internal HtmlStyleResolver(XDocument stylesDoc, XDocument themeDoc, double defaultFontSizePt, string defaultFontFamily)
        {
            _stylesDoc = stylesDoc;
            _themeDoc = themeDoc;
            // A non-positive size falls back to 11 points, e.g. 0 or -3 both give 11.
            _defaultFontSizePt = defaultFontSizePt > 0 ? defaultFontSizePt : 11.0;
            // An empty or null family falls back here, though ResolveDocDefaultsFromTheme may
            // overwrite it a few lines later.
            _defaultFontFamily = !string.IsNullOrEmpty(defaultFontFamily) ? defaultFontFamily : "Times New Roman";
            _themeColors = new SortedDictionary<string, string>();
            _themeFonts = new SortedDictionary<string, string>();
            _resolvedCache = new Dictionary<string, SortedDictionary<string, string>>();
            // ParseTheme must run first, because ResolveDocDefaultsFromTheme looks up rFonts theme
            // references in _themeFonts, which would otherwise still be empty.
            ParseTheme();
            ResolveDocDefaultsFromTheme();
        }

        /// <summary>
        /// A null document gives null styles and theme parts, 11 points and Calibri. With no styles
        /// part, ResolveDocDefaultsFromTheme returns early and Calibri survives. When a styles part
        /// exists but names no default font, the family becomes Times New Roman instead.
        /// </summary>
        internal HtmlStyleResolver(Document document, HtmlConversionOptions options)
            : this(document != null ? document._styles : null,
                   document != null ? document._theme : null,
                   document != null ? document.GetDocDefaultFontSize() : 11.0,
                   document != null ? document.GetDocDefaultFontFamily() : "Calibri")
        {
            // Assigned after the chained constructor has already parsed the theme and defaults;
            // neither of those steps reads the options.
            _conversionOptions = options;
        }

        // === Style resolution ===

        internal List<SemanticStyle> ResolveAllStyles()
        {
            // Returns an empty list when there is no styles part. Otherwise it returns one entry
            // per w:style element with a non-empty styleId, in document order.
            var result = new List<SemanticStyle>();
            if (_stylesDoc == null || _stylesDoc.Root == null)
                return result;

            var styleElements = _stylesDoc.Root.Elements(Document.w + "style");
            foreach (var styleElement in styleElements)
            {
                var styleId = (string)styleElement.Attribute(Document.w + "styleId");
                // Elements without a styleId are skipped entirely and produce no SemanticStyle.
                if (string.IsNullOrEmpty(styleId))
                    continue;

                var semStyle = new SemanticStyle();
                semStyle.StyleId = styleId;
                semStyle.StyleName = GetStyleName(styleElement);
                semStyle.BasedOnStyleId = GetBasedOnStyleId(styleElement);

                var styleType = (string)styleElement.Attribute(Document.w + "type");
                // A missing w:type is treated as paragraph.
                semStyle.StyleType = styleType ?? "paragraph";
                // Only the literal value 1 marks a default style; any other value, including true,
                // leaves IsDefault false.
                semStyle.IsDefault = (string)styleElement.Attribute(Document.w + "default") == "1";

                // The resolved map already contains properties inherited from every base style, so
                // each SemanticStyle carries its complete CSS. Entries are copied key by key into
                // CssProperties.
                var resolvedCss = ResolveStyleCss(styleId);
                foreach (var kvp in resolvedCss)
                    semStyle.CssProperties[kvp.Key] = kvp.Value;

                result.Add(semStyle);
            }

            return result;
        }

        internal SortedDictionary<string, string> ResolveStyleCss(string styleId)
        {
            // A null or empty id yields a fresh empty map that is not cached.
            if (string.IsNullOrEmpty(styleId))
                return new SortedDictionary<string, string>();

            // A cache hit returns the same dictionary instance that was stored earlier.
            if (_resolvedCache.ContainsKey(styleId))
                return _resolvedCache[styleId];

            var result = new SortedDictionary<string, string>();
            // The chain is ordered base first, e.g. Heading1 based on Normal gives [Normal,
            // Heading1]. Heading1's values therefore overwrite Normal's for the same CSS property.
            var chain = GetStyleInheritanceChain(styleId);

            foreach (var chainStyleId in chain)
            {
                var styleElement = FindStyleElement(chainStyleId);
                // Ids in the chain that name no w:style element, such as a basedOn target that
                // does not exist, contribute nothing.
                if (styleElement == null) continue;

                // Within one style, paragraph properties are merged before run properties. A
                // run-level key such as background-color from w:rPr/w:shd therefore replaces the
                // w:pPr shading of the same style.
                MergeParagraphProperties(styleElement, result);
                MergeRunProperties(styleElement, result);
            }

            // Because the map is sorted, declarations later emitted from it appear in key order,
            // e.g. color before font-size before margin-top.
            _resolvedCache[styleId] = result;
            return result;
        }

        internal SortedDictionary<string, string> ResolveParagraphDirectFormatting(XElement pPr)
        {
            // Unlike ResolveStyleCss, this does no basedOn walk and no caching: only the given
            // w:pPr element is read, and null gives an empty map.
            var result = new SortedDictionary<string, string>();
            if (pPr == null) return result;
            MergeParagraphPropertiesFromElement(pPr, result);
            return result;
        }

        internal SortedDictionary<string, string> ResolveRunDirectFormatting(XElement rPr)
        {
            // Reads only the given w:rPr, with no inheritance and no cache; null gives an empty
            // map.
            var result = new SortedDictionary<string, string>();
            if (rPr == null) return result;
            MergeRunPropertiesFromElement(rPr, result);
            return result;
        }

        // === CSS generation ===

        internal HtmlCssStylesheet GenerateStylesheet(SemanticDocument semDoc)
        {
            // A null semantic document yields an empty stylesheet, without even the body and
            // helper rules.
            if (semDoc == null)
                return new HtmlCssStylesheet();

            // The base stylesheet is built first, so the page rules appended below come last in
            // the output.
            var stylesheet = GenerateStylesheet(semDoc.Styles, semDoc.FontDeclarations, _conversionOptions);

            // Section rules need options; with no options or no sections, only the base rules are
            // returned.
            if (_conversionOptions != null && semDoc.Sections.Count > 0)
            {
                if (_conversionOptions.ExportPageSetup || _conversionOptions.ExportPageMargins)
                {
                    var sections = semDoc.Sections;
                    for (var idx = 0; idx < sections.Count; idx++)
                    {
                        var section = sections[idx];
                        // Pages are named by one-based position, e.g. the third section becomes
                        // Section_3. The @page name is never prefixed, but the div class built
                        // below is.
                        var sectionPageName = "Section_" + (idx + 1).ToString(CultureInfo.InvariantCulture);
                        var prefix = !string.IsNullOrEmpty(_conversionOptions.CssClassNamePrefix)
                            ? _conversionOptions.CssClassNamePrefix
                            : "";

                        // Both dimensions must be positive. A section with no recorded size gets
                        // no @page rule, though its div may still get a page declaration.
                        if (_conversionOptions.ExportPageSetup &&
                            section.PageWidthTwips > 0 && section.PageHeightTwips > 0)
                        {
                            var pageRule = new HtmlCssRule("@page " + sectionPageName);
                            // Twips divide by 20 to give points, e.g. 12240 by 15840 twips becomes
                            // 612 by 792 points before FormatPt formats them.
                            pageRule.AddDeclaration("size", string.Format(
                                CultureInfo.InvariantCulture,
                                "{0} {1}",
                                HtmlConverterHelpers.FormatPt(section.PageWidthTwips / 20.0),
                                HtmlConverterHelpers.FormatPt(section.PageHeightTwips / 20.0)));

                            // Margins go into the @page rule only on this ExportPageSetup path;
                            // with ExportPageMargins alone they go on the div instead.
                            var marginStr = FormatMarginPt(section);
                            if (!string.IsNullOrEmpty(marginStr))
                                pageRule.AddDeclaration("margin", marginStr);

                            stylesheet.AddRule(pageRule);
                        }

                        // The selector joins the optional prefix with the page name, e.g. the
                        // prefix x- gives div.x-Section_1.
                        var divRule = new HtmlCssRule("div." + prefix + sectionPageName);
                        var divHasDeclaration = false;

                        if (_conversionOptions.ExportPageMargins)
                        {
                            var marginStr = FormatMarginPt(section);
                            if (!string.IsNullOrEmpty(marginStr))
                            {
                                divRule.AddDeclaration("margin", marginStr);
                                divHasDeclaration = true;
                            }
                        }

                        if (_conversionOptions.ExportPageSetup)
                        {
                            // The CSS page property links the div to the named @page rule above.
                            // It is added even when that rule was skipped for lack of a size.
                            divRule.AddDeclaration("page", sectionPageName);
                            divHasDeclaration = true;
                        }

                        // An empty div rule is not emitted. This happens when margins are exported
                        // but all four are zero and page setup is off.
                        if (divHasDeclaration)
                            stylesheet.AddRule(divRule);
                    }
                }
            }

            return stylesheet;
        }

        /// <summary>
        /// Returns null when all four margins are zero, a single value when all four are equal, and
        /// otherwise the CSS shorthand in top, right, bottom, left order.
        /// </summary>
        private string FormatMarginPt(SemanticSection section)
        {
            var t = HtmlConverterHelpers.TwipsToPt(section.MarginTopTwips);
            var r = HtmlConverterHelpers.TwipsToPt(section.MarginRightTwips);
            var b = HtmlConverterHelpers.TwipsToPt(section.MarginBottomTwips);
            var l = HtmlConverterHelpers.TwipsToPt(section.MarginLeftTwips);
            if (t == 0 && r == 0 && b == 0 && l == 0) return null;
            if (t == r && r == b && b == l) return HtmlConverterHelpers.FormatPt(t);
            return string.Format(CultureInfo.InvariantCulture,
                "{0} {1} {2} {3}",
                HtmlConverterHelpers.FormatPt(t),
                HtmlConverterHelpers.FormatPt(r),
                HtmlConverterHelpers.FormatPt(b),
                HtmlConverterHelpers.FormatPt(l));
        }

        private void AddEmbeddedFontFace(HtmlCssStylesheet stylesheet,
            string fontName,
            byte[] data,
            string fontWeight,
            string fontStyle,
            string variantSuffix,
            HtmlConversionOptions options)
        {
            if (data == null || data.Length == 0 || string.IsNullOrEmpty(fontName) || options == null)
                return;

            var rule = new HtmlCssFontFaceRule();
            // The family name is escaped and single-quoted, the same way this class writes family
            // names into font-family declarations.
            rule.AddProperty("font-family", string.Format(CultureInfo.InvariantCulture, "'{0}'", EscapeCssString(fontName)));
            rule.AddProperty("font-style", fontStyle);
            rule.AddProperty("font-weight", fontWeight);

            // The format hint and, for base64, the MIME type are both derived from the font bytes
            // themselves.
            var format = HtmlConverterHelpers.GetFontCssFormat(data);

            if (options.FontMode == FontEmbeddingMode.EmbedAsBase64)
            {
                // Base64 embeds the whole font in the stylesheet, so the CSS grows by about four
                // thirds of the font's byte size.
                var base64 = Convert.ToBase64String(data);
                var mimeType = HtmlConverterHelpers.GetFontMimeType(data);
                rule.AddProperty("src", string.Format(
                    CultureInfo.InvariantCulture,
                    "url(data:{0};base64,{1}) format('{2}')",
                    mimeType,
                    base64,
                    format));
            }
            else if (options.FontMode == FontEmbeddingMode.EmbedAsExternalFiles)
            {
                // Trailing slashes are trimmed from the alias before one slash is added, so fonts/
                // and fonts both give fonts/ followed by the file name. The variant suffix keeps
                // the four files of one family apart.
                var alias = options.ResolvedFontAlias;
                var fileName = HtmlConverterHelpers.GetFontVariantFileName(fontName, variantSuffix, data);
                rule.AddProperty("src", string.Format(
                    CultureInfo.InvariantCulture,
                    "url('{0}/{1}') format('{2}')",
                    alias.TrimEnd('/'),
                    fileName,
                    format));
            }
            else
            {
                // Any other mode returns before AddFontFaceRule, so the partly built rule is
                // discarded.
                return;
            }

            stylesheet.AddFontFaceRule(rule);
        }

        /// <summary>
        /// Builds the complete rule list in a fixed order. Later rules win over earlier ones of
        /// equal specificity, so this order is part of the output's meaning.
        /// </summary>
        internal HtmlCssStylesheet GenerateStylesheet(List<SemanticStyle> styles, List<SemanticFontDeclaration> fonts, HtmlConversionOptions options)
        {
            var stylesheet = new HtmlCssStylesheet();

            if (fonts != null)
            {
                foreach (var fontDecl in fonts)
                {
                    // Each font declaration can produce up to four @font-face rules, one per
                    // embedded variant. Null variants are skipped inside AddEmbeddedFontFace.
                    AddEmbeddedFontFace(stylesheet, fontDecl.FontName, fontDecl.EmbeddedRegularData, "normal", "normal", "", options);
                    AddEmbeddedFontFace(stylesheet, fontDecl.FontName, fontDecl.EmbeddedBoldData, "bold", "normal", "-bold", options);
                    AddEmbeddedFontFace(stylesheet, fontDecl.FontName, fontDecl.EmbeddedItalicData, "normal", "italic", "-italic", options);
                    AddEmbeddedFontFace(stylesheet, fontDecl.FontName, fontDecl.EmbeddedBoldItalicData, "bold", "italic", "-bolditalic", options);
                }
            }

            // Default body styles
            var bodyRule = new HtmlCssRule("body");
            // Body defaults come from the values resolved at construction; the 0.# format writes
            // 11 as 11pt and 10.5 as 10.5pt.
            var bodyFallback = HtmlConverterHelpers.GetGenericFontFallback(_defaultFontFamily);
            bodyRule.AddDeclaration("font-family",
                string.Format(CultureInfo.InvariantCulture, "'{0}', {1}", EscapeCssString(_defaultFontFamily), bodyFallback));
            bodyRule.AddDeclaration("font-size",
                string.Format(CultureInfo.InvariantCulture, "{0:0.#}pt", _defaultFontSizePt));
            bodyRule.AddDeclaration("line-height", _defaultLineHeightCss);
            bodyRule.AddDeclaration("margin", "0");
            bodyRule.AddDeclaration("padding", "0");
            stylesheet.AddRule(bodyRule);

            // Paragraph and heading margins are zeroed, so only margins derived from w:spacing in
            // style classes apply.
            var pHeadingRule = new HtmlCssRule("p, h1, h2, h3, h4, h5, h6");
            pHeadingRule.AddDeclaration("margin", "0");
            pHeadingRule.AddDeclaration("padding", "0");
            stylesheet.AddRule(pHeadingRule);

            // Class name prefix helper
            var pfx = options != null && !string.IsNullOrEmpty(options.CssClassNamePrefix)
                ? options.CssClassNamePrefix : string.Empty;
            // The prefix applies to the fixed helper classes only. Style classes below use the
            // sanitized style id without it.
            Func<string, string> cls = c => pfx + c;

            // docx-container rule conditionally emits padding only when ExportPageMargins is off
            var containerRule = new HtmlCssRule("." + cls("docx-container"));
            // With options null the padding is always present.
            if (options == null || !options.ExportPageMargins)
                containerRule.AddDeclaration("padding", "12pt");
            stylesheet.AddRule(containerRule);

            // docx-page-break rule
            var pageBreakRule = new HtmlCssRule("." + cls("docx-page-break"));
            pageBreakRule.AddDeclaration("page-break-after", "always");
            pageBreakRule.AddDeclaration("break-after", "page");
            stylesheet.AddRule(pageBreakRule);

            // Custom style rules
            if (styles != null)
            {
                foreach (var style in styles)
                {
                    // Styles whose resolved map is empty get no class rule here and, in the loop
                    // below, no contextual-spacing rules.
                    if (style.CssProperties.Count == 0)
                        continue;

                    var className = string.Format(CultureInfo.InvariantCulture, ".{0}", HtmlConverterHelpers.SanitizeCssClassName(style.StyleId));
                    var rule = new HtmlCssRule(className);
                    foreach (var prop in style.CssProperties)
                    {
                        rule.AddDeclaration(prop.Key, prop.Value);
                    }
                    stylesheet.AddRule(rule);
                }

                // Suppress spacing between adjacent paragraphs of the same custom
                // style that declare w:contextualSpacing.
                foreach (var style in styles)
                {
                    if (style.CssProperties.Count == 0)
                        continue;
                    // contextualSpacing is checked along the whole basedOn chain, so a style
                    // inherits it from a base style unless a more derived style turns it off.
                    if (!HasContextualSpacingInChain(style.StyleId))
                        continue;
                    var selector = "." + HtmlConverterHelpers.SanitizeCssClassName(style.StyleId);
                    // This rule zeroes the top margin of the second paragraph in a pair. The :has
                    // rule below zeroes the bottom margin of the first, so both sides of the gap
                    // collapse.
                    var adjacentRule = new HtmlCssRule(selector + " + " + selector);
                    adjacentRule.AddDeclaration("margin-top", "0");
                    stylesheet.AddRule(adjacentRule);
                    var hasNextRule = new HtmlCssRule(selector + ":has(+ " + selector + ")");
                    hasNextRule.AddDeclaration("margin-bottom", "0");
                    stylesheet.AddRule(hasNextRule);
                }
            }

            // table.docx-table
            var tableRule = new HtmlCssRule("table." + cls("docx-table"));
            tableRule.AddDeclaration("border-collapse", "collapse");
            tableRule.AddDeclaration("width", "100%");
            stylesheet.AddRule(tableRule);

            // table.docx-table td, table.docx-table th
            var cellRule = new HtmlCssRule("table." + cls("docx-table") + " td, table." + cls("docx-table") + " th");
            cellRule.AddDeclaration("padding", "0");
            cellRule.AddDeclaration("vertical-align", "top");
            stylesheet.AddRule(cellRule);

            // table.docx-table td p, table.docx-table th p
            var cellParagraphRule = new HtmlCssRule("table." + cls("docx-table") + " td p, table." + cls("docx-table") + " th p");
            cellParagraphRule.AddDeclaration("text-indent", "0");
            cellParagraphRule.AddDeclaration("margin-top", "0");
            cellParagraphRule.AddDeclaration("margin-bottom", "0");
            stylesheet.AddRule(cellParagraphRule);

            var emptyParagraphRule = new HtmlCssRule("p:empty::before");
            // The CSS escape 00a0 is a non-breaking space, which gives empty paragraphs one line
            // of height instead of collapsing them.
            emptyParagraphRule.AddDeclaration("content", "\"\\00a0\"");
            stylesheet.AddRule(emptyParagraphRule);

            // .docx-footnotes, .docx-endnotes
            var notesRule = new HtmlCssRule("." + cls("docx-footnotes") + ", ." + cls("docx-endnotes"));
            notesRule.AddDeclaration("border-top", "1px solid #ccc");
            notesRule.AddDeclaration("margin-top", "2em");
            notesRule.AddDeclaration("padding-top", "1em");
            notesRule.AddDeclaration("font-size", "0.85em");
            stylesheet.AddRule(notesRule);

            // .docx-header, .docx-footer
            var headerFooterRule = new HtmlCssRule("." + cls("docx-header") + ", ." + cls("docx-footer"));
            headerFooterRule.AddDeclaration("font-size", "0.85em");
            headerFooterRule.AddDeclaration("color", "#666");
            headerFooterRule.AddDeclaration("border-bottom", "1px solid #eee");
            headerFooterRule.AddDeclaration("margin-bottom", "1em");
            headerFooterRule.AddDeclaration("padding-bottom", "0.5em");
            stylesheet.AddRule(headerFooterRule);

            // Hidden header/footer variants
            var hiddenVariantsRule = new HtmlCssRule("." + cls("docx-header-first") + ", ." + cls("docx-header-even") + ", ." + cls("docx-footer-first") + ", ." + cls("docx-footer-even"));
            // First-page and even-page header and footer variants are hidden, leaving only the
            // default variants visible.
            hiddenVariantsRule.AddDeclaration("display", "none");
            stylesheet.AddRule(hiddenVariantsRule);

            // .docx-comment
            var commentRule = new HtmlCssRule("." + cls("docx-comment"));
            commentRule.AddDeclaration("background-color", "#fffde7");
            commentRule.AddDeclaration("border-left", "3px solid #fbc02d");
            commentRule.AddDeclaration("padding", "4pt 8pt");
            commentRule.AddDeclaration("margin", "4pt 0");
            commentRule.AddDeclaration("font-size", "0.85em");
            stylesheet.AddRule(commentRule);

            // ul.docx-list, ol.docx-list
            var listRule = new HtmlCssRule("ul." + cls("docx-list") + ", ol." + cls("docx-list"));
            listRule.AddDeclaration("margin-top", "0");
            listRule.AddDeclaration("margin-bottom", "0");
            stylesheet.AddRule(listRule);

            var listItemRule = new HtmlCssRule("ul." + cls("docx-list") + " li, ol." + cls("docx-list") + " li");
            listItemRule.AddDeclaration("margin-top", "0.1em");
            listItemRule.AddDeclaration("margin-bottom", "0.1em");
            stylesheet.AddRule(listItemRule);

            // Drop-cap float emission
            var dropCapRule = new HtmlCssRule("span." + cls("docx-dropcap"));
            // The drop-cap span floats left, and the section ::after rule further down clears that
            // float so it stays within its section.
            dropCapRule.AddDeclaration("float", "left");
            dropCapRule.AddDeclaration("line-height", "0.85");
            dropCapRule.AddDeclaration("margin-right", "4pt");
            dropCapRule.AddDeclaration("margin-top", "2pt");
            stylesheet.AddRule(dropCapRule);

            // .docx-toc1, .docx-toc2, .docx-toc3
            var tocLevelRule = new HtmlCssRule("." + cls("docx-toc1") + ", ." + cls("docx-toc2") + ", ." + cls("docx-toc3"));
            // TOC entries lay out as flex rows: title and page number each stay on one line, while
            // the leader between them grows to fill the gap with a dotted bottom border.
            tocLevelRule.AddDeclaration("display", "flex");
            tocLevelRule.AddDeclaration("align-items", "baseline");
            tocLevelRule.AddDeclaration("margin-top", "2pt");
            tocLevelRule.AddDeclaration("margin-bottom", "2pt");
            stylesheet.AddRule(tocLevelRule);

            // .toc-title
            var tocTitleRule = new HtmlCssRule("." + cls("toc-title"));
            tocTitleRule.AddDeclaration("white-space", "nowrap");
            stylesheet.AddRule(tocTitleRule);

            // .toc-leader
            var tocLeaderRule = new HtmlCssRule("." + cls("toc-leader"));
            tocLeaderRule.AddDeclaration("flex", "1");
            tocLeaderRule.AddDeclaration("border-bottom", "1px dotted #333");
            tocLeaderRule.AddDeclaration("margin", "0 4pt 3pt 4pt");
            stylesheet.AddRule(tocLeaderRule);

            // .toc-page
            var tocPageRule = new HtmlCssRule("." + cls("toc-page"));
            tocPageRule.AddDeclaration("white-space", "nowrap");
            stylesheet.AddRule(tocPageRule);

            // .docx-section::after (clear float)
            var sectionClearRule = new HtmlCssRule("." + cls("docx-section") + "::after");
            // An empty table-display pseudo-element with clear both makes the section contain its
            // floated children.
            sectionClearRule.AddDeclaration("content", "\"\"");
            sectionClearRule.AddDeclaration("display", "table");
            sectionClearRule.AddDeclaration("clear", "both");
            stylesheet.AddRule(sectionClearRule);

            // .docx-shape
            var shapeRule = new HtmlCssRule("." + cls("docx-shape"));
            shapeRule.AddDeclaration("border", "1px solid #999");
            shapeRule.AddDeclaration("padding", "6pt");
            shapeRule.AddDeclaration("display", "inline-block");
            stylesheet.AddRule(shapeRule);

            return stylesheet;
        }

        // === Accessors ===

        internal SortedDictionary<string, string> GetThemeColors()
        {
            // Returns the live dictionary, not a copy, so changes made by a caller affect later
            // theme color lookups in MergeRunPropertiesFromElement.
            return _themeColors;
        }

        internal SortedDictionary<string, string> GetThemeFonts()
        {
            // Returns the live dictionary, which holds at most the majorHAnsi and minorHAnsi keys.
            return _themeFonts;
        }

        internal double GetDefaultFontSizePt()
        {
            // Reflects docDefaults once construction has finished, since the constructor may
            // overwrite the value that was passed in.
            return _defaultFontSizePt;
        }

        internal string GetDefaultFontFamily()
        {
            return _defaultFontFamily;
        }

        // === Style inheritance resolution ===

        private XElement FindStyleElement(string styleId)
        {
            // Scans all w:style elements on every call and returns the first whose styleId equals
            // the id exactly. It returns null on no match or no styles part.
            if (_stylesDoc == null || _stylesDoc.Root == null || string.IsNullOrEmpty(styleId))
                return null;

            return _stylesDoc.Root.Elements(Document.w + "style")
                .FirstOrDefault(s => (string)s.Attribute(Document.w + "styleId") == styleId);
        }

        /// <summary>
        /// Walks the chain base first and lets each w:contextualSpacing found overwrite the result,
        /// so the most derived style that declares it decides. A bare element, or a val of 1 or
        /// true, means on; any other val means off.
        /// </summary>
        private bool HasContextualSpacingInChain(string styleId)
        {
            if (string.IsNullOrEmpty(styleId))
                return false;

            var contextual = false;
            foreach (var chainStyleId in GetStyleInheritanceChain(styleId))
            {
                var element = FindStyleElement(chainStyleId)?.Element(Document.w + "pPr")?.Element(Document.w + "contextualSpacing");
                if (element != null)
                {
                    var val = (string)element.Attribute(Document.w + "val");
                    contextual = val == null || val == "1" || val == "true";
                }
            }

            return contextual;
        }

        private string GetStyleName(XElement styleElement)
        {
            var nameElement = styleElement.Element(Document.w + "name");
            if (nameElement == null)
                return null;
            return (string)nameElement.Attribute(Document.w + "val");
        }

        /// <summary>
        /// Returns the w:basedOn target id, or null when the style has no base; both chain walks
        /// depend on it.
        /// </summary>
        private string GetBasedOnStyleId(XElement styleElement)
        {
            var basedOnElement = styleElement.Element(Document.w + "basedOn");
            if (basedOnElement == null)
                return null;
            return (string)basedOnElement.Attribute(Document.w + "val");
        }

        /// <summary>
        /// Follows basedOn links from the given id and stops at an empty id, a missing style or an
        /// id already seen. A loop such as A based on B based on A therefore ends with [A, B]
        /// before the reverse. An unknown basedOn target is still added to the chain, then ends it.
        /// </summary>
        private List<string> GetStyleInheritanceChain(string styleId)
        {
            var chain = new List<string>();
            var visited = new HashSet<string>();

            var current = styleId;
            while (!string.IsNullOrEmpty(current) && !visited.Contains(current))
            {
                visited.Add(current);
                chain.Add(current);
                var element = FindStyleElement(current);
                current = element != null ? GetBasedOnStyleId(element) : null;
            }

            // Reverse so base style comes first
            chain.Reverse();
            return chain;
        }

        /// <summary>
        /// Searches from the given style toward its bases and stops at the first w:numPr that has a
        /// numId, so a derived style's numbering hides the base's. It returns true only for a numId
        /// above zero, so a numId of 0 ends the search with false even when a base style has a
        /// list. A missing ilvl counts as level 0.
        /// </summary>
        internal bool TryGetStyleNumPr(string styleId, out int numId, out int ilvl)
        {
            numId = 0; ilvl = 0;
            if (string.IsNullOrEmpty(styleId)) return false;
            var visited = new HashSet<string>();
            var current = styleId;
            while (!string.IsNullOrEmpty(current) && !visited.Contains(current))
            {
                visited.Add(current);
                var st = FindStyleElement(current);
                // An id with no w:style element ends the search with false.
                if (st == null) break;
                var pPr = st.Element(Document.w + "pPr");
                if (pPr != null)
                {
                    var np = pPr.Element(Document.w + "numPr");
                    if (np != null)
                    {
                        var n = np.Element(Document.w + "numId");
                        var l = np.Element(Document.w + "ilvl");
                        if (n != null)
                        {
                            numId = HtmlConverterHelpers.ParseInt((string)n.Attribute(Document.w + "val"));
                            ilvl = l != null ? HtmlConverterHelpers.ParseInt((string)l.Attribute(Document.w + "val")) : 0;
                            // E.g. numId 3 with ilvl 1 returns true with those values, while numId
                            // 0 returns false.
                            return numId > 0;
                        }
                    }
                }
                current = GetBasedOnStyleId(st);
            }
            return false;
        }

        // === Property element parsing ===

        private void MergeParagraphProperties(XElement styleElement, SortedDictionary<string, string> css)
        {
            // A style without w:pPr contributes no paragraph properties.
            var pPr = styleElement.Element(Document.w + "pPr");
            if (pPr == null)
                return;

            MergeParagraphPropertiesFromElement(pPr, css);
        }

        private void MergeParagraphPropertiesFromElement(XElement pPr, SortedDictionary<string, string> css)
        {
            // Alignment: w:jc
            var jcElement = pPr.Element(Document.w + "jc");
            // Any w:jc, even one without a value, sets text-align; a missing val maps to left.
            if (jcElement != null)
            {
                var val = (string)jcElement.Attribute(Document.w + "val");
                css["text-align"] = MapAlignment(val);
            }

            // Indentation: w:ind
            var indElement = pPr.Element(Document.w + "ind");
            if (indElement != null)
            {
                // w:left/w:right take precedence over w:start/w:end
                var startValue = TwipsToPointString((string)indElement.Attribute(Document.w + "left")
                    ?? (string)indElement.Attribute(Document.w + "start"));
                var endValue = TwipsToPointString((string)indElement.Attribute(Document.w + "right")
                    ?? (string)indElement.Attribute(Document.w + "end"));
                var firstLine = TwipsToPointString((string)indElement.Attribute(Document.w + "firstLine"));
                var hanging = TwipsToPointString((string)indElement.Attribute(Document.w + "hanging"));
                // Twips convert to points, e.g. left 720 becomes margin-left 36pt and hanging 360
                // becomes text-indent -18pt.
                if (startValue != null)
                    css["margin-left"] = startValue;
                if (endValue != null)
                    css["margin-right"] = endValue;
                if (firstLine != null)
                    css["text-indent"] = firstLine;
                // Hanging is applied after firstLine, so when both are present the negative
                // hanging indent wins.
                if (hanging != null)
                    css["text-indent"] = "-" + hanging;
                // A w:ind with neither firstLine nor hanging sets an inherited text-indent from a
                // base style to 0 rather than leaving it.
                if (firstLine == null && hanging == null && css.ContainsKey("text-indent"))
                    css["text-indent"] = "0";
            }

            // Spacing: w:spacing
            var spacingElement = pPr.Element(Document.w + "spacing");
            if (spacingElement != null)
            {
                var before = TwipsToPointString((string)spacingElement.Attribute(Document.w + "before"));
                var after = TwipsToPointString((string)spacingElement.Attribute(Document.w + "after"));
                var line = (string)spacingElement.Attribute(Document.w + "line");
                var lineRule = (string)spacingElement.Attribute(Document.w + "lineRule");

                if (before != null)
                    css["margin-top"] = before;
                if (after != null)
                    css["margin-bottom"] = after;
                if (line != null)
                {
                    // Exact and atLeast give a fixed point height, e.g. 240 becomes 12pt; an
                    // unparsable value gives normal.
                    if (lineRule == "exact" || lineRule == "atLeast")
                    {
                        css["line-height"] = TwipsToPointString(line) ?? "normal";
                    }
                    else
                    {
                        // Auto line rule: value is in 240ths of a line
                        double lineValue;
                        if (double.TryParse(line, NumberStyles.Any, CultureInfo.InvariantCulture, out lineValue))
                        {
                            var multiplier = lineValue / 240.0;
                            css["line-height"] = string.Format(CultureInfo.InvariantCulture, "{0:0.##}", multiplier);
                        }
                    }
                }
            }

            // Shading: w:shd
            var shdElement = pPr.Element(Document.w + "shd");
            if (shdElement != null)
            {
                var fill = (string)shdElement.Attribute(Document.w + "fill");
                // A fill of auto, or one containing non-hex characters, produces no background
                // color and leaves any earlier value.
                var fillColor = fill != "auto" ? FormatCssColor(fill) : null;
                if (fillColor != null)
                    css["background-color"] = fillColor;
            }

            // Borders: w:pBdr
            var pBdrElement = pPr.Element(Document.w + "pBdr");
            if (pBdrElement != null)
            {
                // Each side is handled separately, so a style can override one border of its base
                // without touching the others.
                MergeBorderCss(pBdrElement, "top", css, "border-top");
                MergeBorderCss(pBdrElement, "bottom", css, "border-bottom");
                MergeBorderCss(pBdrElement, "left", css, "border-left");
                MergeBorderCss(pBdrElement, "right", css, "border-right");
            }

            // Keep with next: w:keepNext
            var keepNextElement = pPr.Element(Document.w + "keepNext");
            if (keepNextElement != null)
            {
                var val = (string)keepNextElement.Attribute(Document.w + "val");
                // A bare element, or a val of 1 or true, enables the flag; a val of 0 or false
                // writes nothing.
                var enabled = val == null || val == "1" || val == "true";
                if (enabled)
                {
                    // Only page-break-after is set here, while keepLines below writes both
                    // page-break-inside and break-inside.
                    css["page-break-after"] = "avoid";
                }
            }

            // Keep lines together: w:keepLines
            var keepLinesElement = pPr.Element(Document.w + "keepLines");
            if (keepLinesElement != null)
            {
                var val = (string)keepLinesElement.Attribute(Document.w + "val");
                var enabled = val == null || val == "1" || val == "true";
                if (enabled)
                {
                    css["page-break-inside"] = "avoid";
                    css["break-inside"] = "avoid";
                }
            }

            // Page break before: w:pageBreakBefore
            var pageBreakBeforeElement = pPr.Element(Document.w + "pageBreakBefore");
            if (pageBreakBeforeElement != null)
            {
                var val = (string)pageBreakBeforeElement.Attribute(Document.w + "val");
                var enabled = val == null || val == "1" || val == "true";
                if (enabled)
                    css["page-break-before"] = "always";
            }

            // Right-to-left: w:bidi
            var bidiElement = pPr.Element(Document.w + "bidi");
            // The null-conditional read lets a missing w:bidi fall through; this sets only
            // direction, with no unicode-bidi value.
            var bidiVal = (string)bidiElement?.Attribute(Document.w + "val");
            if (bidiElement != null && (bidiVal == null || bidiVal == "1" || bidiVal == "true"))
                css["direction"] = "rtl";
        }

        private void MergeRunProperties(XElement styleElement, SortedDictionary<string, string> css)
        {
            // A style without w:rPr contributes no run properties.
            var rPr = styleElement.Element(Document.w + "rPr");
            if (rPr == null)
                return;

            MergeRunPropertiesFromElement(rPr, css);
        }

        private void MergeRunPropertiesFromElement(XElement rPr, SortedDictionary<string, string> css)
        {
            // Bold: w:b
            var bElement = rPr.Element(Document.w + "b");
            if (bElement != null)
            {
                var val = (string)bElement.Attribute(Document.w + "val");
                // Only a val of 0 or false turns bold off. A bare w:b, val 1, true or any other
                // value turns it on, and an explicit off overrides a bold base style.
                css["font-weight"] = (val == "0" || val == "false") ? "normal" : "bold";
            }

            // Italic: w:i
            var iElement = rPr.Element(Document.w + "i");
            if (iElement != null)
            {
                var val = (string)iElement.Attribute(Document.w + "val");
                css["font-style"] = (val == "0" || val == "false") ? "normal" : "italic";
            }

            // Underline: w:u
            var uElement = rPr.Element(Document.w + "u");
            if (uElement != null)
            {
                var val = (string)uElement.Attribute(Document.w + "val");
                // A w:u without a val writes nothing, and neither does val none. Any other
                // underline type, such as double, is reduced to a plain underline.
                if (val != null && val != "none")
                {
                    css["text-decoration"] = "underline";
                    var colorVal = (string)uElement.Attribute(Document.w + "color");
                    var decorationColor = colorVal != "auto" ? FormatCssColor(colorVal) : null;
                    if (decorationColor != null)
                        css["text-decoration-color"] = decorationColor;
                }
            }

            // Strikethrough: w:strike
            var strikeElement = rPr.Element(Document.w + "strike");
            if (strikeElement != null)
            {
                var val = (string)strikeElement.Attribute(Document.w + "val");
                // Strike writes the same text-decoration key after underline, so text with both
                // ends up line-through only.
                if (val == null || val == "1" || val == "true")
                    css["text-decoration"] = "line-through";
            }

            // Font size: w:sz (half-points)
            var szElement = rPr.Element(Document.w + "sz");
            if (szElement != null)
            {
                double halfPt;
                if (double.TryParse((string)szElement.Attribute(Document.w + "val"),
                    NumberStyles.Any, CultureInfo.InvariantCulture, out halfPt))
                {
                    // w:sz counts half-points, e.g. 21 becomes 10.5pt and 24 becomes 12pt.
                    css["font-size"] = string.Format(CultureInfo.InvariantCulture, "{0:0.#}pt", halfPt / 2.0);
                }
            }

            // Font family: w:rFonts
            var rFontsElement = rPr.Element(Document.w + "rFonts");
            if (rFontsElement != null)
            {
                string fontName = null;
                var asciiTheme = (string)rFontsElement.Attribute(Document.w + "asciiTheme")
                    ?? (string)rFontsElement.Attribute(Document.w + "hAnsiTheme");
                // A theme reference is used only when it names one of the two keys ParseTheme
                // fills and that entry is non-empty. Otherwise the explicit ascii, hAnsi and cs
                // names are tried in that order.
                if (!string.IsNullOrEmpty(asciiTheme) && _themeFonts.ContainsKey(asciiTheme))
                {
                    fontName = _themeFonts[asciiTheme];
                }
                if (string.IsNullOrEmpty(fontName))
                {
                    fontName = (string)rFontsElement.Attribute(Document.w + "ascii")
                        ?? (string)rFontsElement.Attribute(Document.w + "hAnsi")
                        ?? (string)rFontsElement.Attribute(Document.w + "cs");
                }
                if (!string.IsNullOrEmpty(fontName))
                {
                    var fallback = HtmlConverterHelpers.GetGenericFontFallback(fontName);
                    // The name is escaped and single-quoted, then followed by a generic family
                    // from GetGenericFontFallback.
                    css["font-family"] = string.Format(CultureInfo.InvariantCulture, "'{0}', {1}", EscapeCssString(fontName), fallback);
                }
            }

            // Color: w:color
            var colorElement = rPr.Element(Document.w + "color");
            if (colorElement != null)
            {
                var val = (string)colorElement.Attribute(Document.w + "val");
                // An explicit hex color takes precedence; the themeColor attribute is consulted
                // only when val is empty or auto.
                if (!string.IsNullOrEmpty(val) && val != "auto")
                {
                    var explicitColor = FormatCssColor(val);
                    if (explicitColor != null)
                        css["color"] = explicitColor;
                }
                else
                {
                    // Check for theme color
                    var themeColor = (string)colorElement.Attribute(Document.w + "themeColor");
                    // The theme color name must match a clrScheme child's local name exactly.
                    if (themeColor != null && _themeColors.ContainsKey(themeColor))
                    {
                        var themeCssColor = FormatCssColor(_themeColors[themeColor]);
                        if (themeCssColor != null)
                            css["color"] = themeCssColor;
                    }
                }
            }

            // Highlight: w:highlight
            var highlightElement = rPr.Element(Document.w + "highlight");
            if (highlightElement != null)
            {
                var val = (string)highlightElement.Attribute(Document.w + "val");
                // Highlight names are matched case-insensitively. Unknown names, including none,
                // give transparent, which still overwrites an inherited background.
                if (!string.IsNullOrEmpty(val))
                    css["background-color"] = MapHighlightColor(val);
            }

            // Run shading: w:shd
            var shdElement = rPr.Element(Document.w + "shd");
            if (shdElement != null)
            {
                // Run shading is applied after highlight, so a valid w:shd fill replaces the
                // highlight color.
                var fill = (string)shdElement.Attribute(Document.w + "fill");
                var fillColor = fill != "auto" ? FormatCssColor(fill) : null;
                if (fillColor != null)
                    css["background-color"] = fillColor;
            }

            // Vertical alignment (superscript/subscript): w:vertAlign
            var vertAlignElement = rPr.Element(Document.w + "vertAlign");
            if (vertAlignElement != null)
            {
                var val = (string)vertAlignElement.Attribute(Document.w + "val");
                if (val == "superscript")
                {
                    css["vertical-align"] = "super";
                    // Superscript and subscript replace any point size from w:sz with the relative
                    // size smaller.
                    css["font-size"] = "smaller";
                }
                else if (val == "subscript")
                {
                    css["vertical-align"] = "sub";
                    css["font-size"] = "smaller";
                }
            }

            // Small caps: w:smallCaps
            var smallCapsElement = rPr.Element(Document.w + "smallCaps");
            if (smallCapsElement != null)
            {
                var val = (string)smallCapsElement.Attribute(Document.w + "val");
                if (val == null || val == "1" || val == "true")
                    css["font-variant"] = "small-caps";
            }

            // All caps: w:caps
            var capsElement = rPr.Element(Document.w + "caps");
            if (capsElement != null)
            {
                var val = (string)capsElement.Attribute(Document.w + "val");
                if (val == null || val == "1" || val == "true")
                    css["text-transform"] = "uppercase";
            }

            // Character spacing: w:spacing (in twips)
            var spacingElement = rPr.Element(Document.w + "spacing");
            if (spacingElement != null)
            {
                double twips;
                if (double.TryParse((string)spacingElement.Attribute(Document.w + "val"),
                    NumberStyles.Any, CultureInfo.InvariantCulture, out twips))
                {
                    // w:spacing val is in twips, e.g. 20 gives 1pt and -10 gives -0.5pt, so
                    // negative values tighten letters.
                    css["letter-spacing"] = string.Format(CultureInfo.InvariantCulture, "{0:0.##}pt", twips / 20.0);
                }
            }

            // Hidden text: w:vanish
            var vanishElement = rPr.Element(Document.w + "vanish");
            if (vanishElement != null)
            {
                var val = (string)vanishElement.Attribute(Document.w + "val");
                // Hidden text maps to display none, so the styled element stays in the markup but
                // is not rendered.
                if (val == null || val == "1" || val == "true")
                    css["display"] = "none";
            }

            // Right-to-left: w:rtl
            var rtlElement = rPr.Element(Document.w + "rtl");
            var rtlVal = (string)rtlElement?.Attribute(Document.w + "val");
            if (rtlElement != null && (rtlVal == null || rtlVal == "1" || rtlVal == "true"))
            {
                // Run-level rtl also sets unicode-bidi to bidi-override, which the paragraph bidi
                // branch does not do.
                css["direction"] = "rtl";
                css["unicode-bidi"] = "bidi-override";
            }
        }

        /// <summary>
        /// Writes one side's shorthand, e.g. sz 4, val single and color FF0000 give 0.5pt solid
        /// #FF0000. A missing sz gives 1px, and a missing, auto or non-hex color gives #000000.
        /// </summary>
        private void MergeBorderCss(XElement borderParent, string side, SortedDictionary<string, string> css, string cssProperty)
        {
            var borderElement = borderParent.Element(Document.w + side);
            if (borderElement == null)
                return;

            var val = (string)borderElement.Attribute(Document.w + "val");
            // none and nil write an explicit none, so a border inherited from a base style is
            // removed.
            if (val == "none" || val == "nil")
            {
                css[cssProperty] = "none";
                return;
            }

            var sz = (string)borderElement.Attribute(Document.w + "sz");
            var color = (string)borderElement.Attribute(Document.w + "color");

            var borderStyle = MapBorderStyle(val);
            var borderWidth = "1px";
            double eighths;
            if (sz != null && double.TryParse(sz, NumberStyles.Any, CultureInfo.InvariantCulture, out eighths))
            {
                var borderPt = eighths / 8.0;
                borderWidth = string.Format(CultureInfo.InvariantCulture, "{0:0.#}pt", borderPt);
            }

            var borderColor = (color != "auto" ? FormatCssColor(color) : null) ?? "#000000";
            css[cssProperty] = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", borderWidth, borderStyle, borderColor);
        }

        /// <summary>
        /// Collapses Word border types onto a few CSS styles; a missing or unlisted value becomes
        /// solid.
        /// </summary>
        private string MapBorderStyle(string docxBorderVal)
        {
            if (string.IsNullOrEmpty(docxBorderVal))
                return "solid";
            switch (docxBorderVal)
            {
                case "single": return "solid";
                case "double": return "double";
                case "dotted": return "dotted";
                case "dashed": return "dashed";
                case "dashSmallGap": return "dashed";
                case "dotDash": return "dashed";
                case "dotDotDash": return "dashed";
                case "triple": return "double";
                case "thick": return "solid";
                case "nil": case "none": return "none";
                default: return "solid";
            }
        }

        /// <summary>
        /// start, left, unknown and missing values all give left; end maps to right, and distribute
        /// maps to justify.
        /// </summary>
        private string MapAlignment(string docxAlignment)
        {
            if (string.IsNullOrEmpty(docxAlignment))
                return "left";
            switch (docxAlignment)
            {
                case "center": return "center";
                case "right": case "end": return "right";
                case "both": case "distribute": return "justify";
                default: return "left";
            }
        }

        private string MapHighlightColor(string docxHighlight)
        {
            // Null or empty input, and any name not listed below, give transparent.
            if (string.IsNullOrEmpty(docxHighlight))
                return "transparent";
            switch (docxHighlight.ToLowerInvariant())
            {
                case "yellow": return "#ffff00";
                case "green": return "#00ff00";
                case "cyan": return "#00ffff";
                case "magenta": return "#ff00ff";
                case "blue": return "#0000ff";
                case "red": return "#ff0000";
                case "darkblue": return "#000080";
                case "darkcyan": return "#008080";
                case "darkgreen": return "#008000";
                case "darkmagenta": return "#800080";
                case "darkred": return "#800000";
                case "darkyellow": return "#808000";
                case "darkgray": return "#808080";
                case "lightgray": return "#c0c0c0";
                case "black": return "#000000";
                case "white": return "#ffffff";
                default: return "transparent";
            }
        }

        /// <summary>
        /// Accepts any number of hex digits and only prepends '#', e.g. FF0000 gives #FF0000. Null,
        /// empty or any non-hex character gives null, so callers skip the property.
        /// </summary>
        private static string FormatCssColor(string hex)
        {
            if (string.IsNullOrEmpty(hex))
                return null;
            foreach (var ch in hex)
            {
                if (!Uri.IsHexDigit(ch))
                    return null;
            }
            return "#" + hex;
        }

        /// <summary>
        /// Replaces backslash, quotes, angle brackets, ampersand and control characters with a CSS
        /// hex escape followed by a space, e.g. A'B becomes A\27 B. The trailing space ends the
        /// escape so a following hex-like character is not absorbed. Null and empty are returned
        /// unchanged.
        /// </summary>
        private static string EscapeCssString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            var sb = new StringBuilder(value.Length);
            foreach (var ch in value)
            {
                if (ch == '\\' || ch == '\'' || ch == '"' || ch == '<' || ch == '>' || ch == '&' || char.IsControl(ch))
                    sb.Append('\\').Append(((int)ch).ToString("x", CultureInfo.InvariantCulture)).Append(' ');
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns points with at most two decimals, e.g. 283 twips gives 14.15pt. Null, empty or
        /// unparsable input gives null, which callers treat as no value.
        /// </summary>
        private string TwipsToPointString(string twipsValue)
        {
            if (string.IsNullOrEmpty(twipsValue))
                return null;
            double twips;
            if (double.TryParse(twipsValue, NumberStyles.Any, CultureInfo.InvariantCulture, out twips))
            {
                var pt = twips / 20.0;
                return string.Format(CultureInfo.InvariantCulture, "{0:0.##}pt", pt);
            }
            return null;
        }

        // === Theme parsing ===

        private void ParseTheme()
        {
            // With no theme part, both maps stay empty and theme references fall back to explicit
            // font names or are ignored.
            if (_themeDoc == null || _themeDoc.Root == null)
                return;

            // Parse theme colors
            var clrScheme = _themeDoc.Root.Descendants(Document.a + "clrScheme").FirstOrDefault();
            if (clrScheme != null)
            {
                // Only the first clrScheme anywhere in the theme is read, and each child's local
                // name becomes the key.
                foreach (var colorEntry in clrScheme.Elements())
                {
                    var name = colorEntry.Name.LocalName;
                    var srgbClr = colorEntry.Element(Document.a + "srgbClr");
                    var sysClr = colorEntry.Element(Document.a + "sysClr");
                    string colorValue = null;

                    // An srgbClr value wins over a sysClr; for system colors, lastClr is used.
                    // Both attributes are read without a namespace, and entries without a value
                    // are skipped.
                    if (srgbClr != null)
                        colorValue = (string)srgbClr.Attribute("val");
                    else if (sysClr != null)
                        colorValue = (string)sysClr.Attribute("lastClr");

                    if (!string.IsNullOrEmpty(colorValue))
                        _themeColors[name] = colorValue;
                }
            }

            // Parse theme fonts
            var fontScheme = _themeDoc.Root.Descendants(Document.a + "fontScheme").FirstOrDefault();
            if (fontScheme != null)
            {
                var majorFont = fontScheme.Element(Document.a + "majorFont");
                var minorFont = fontScheme.Element(Document.a + "minorFont");
                if (majorFont != null)
                {
                    // Only the latin typeface is read, and a latin element without a typeface
                    // stores an empty string under the key.
                    var latinMajor = majorFont.Element(Document.a + "latin");
                    if (latinMajor != null)
                        _themeFonts["majorHAnsi"] = (string)latinMajor.Attribute("typeface") ?? string.Empty;
                }
                if (minorFont != null)
                {
                    var latinMinor = minorFont.Element(Document.a + "latin");
                    if (latinMinor != null)
                        _themeFonts["minorHAnsi"] = (string)latinMinor.Attribute("typeface") ?? string.Empty;
                }
            }
        }

        // === Document defaults resolution ===

        /// <summary>
        /// Resolves the default font family and size from the docDefaults rPrDefault element
        /// (theme font reference first, then explicit font name), falling back to Times New Roman
        /// when no font is found. Also resolves the default line height from the docDefaults
        /// pPrDefault spacing element.
        /// </summary>
        private void ResolveDocDefaultsFromTheme()
        {
            // Without a styles part nothing here runs, so the family and size passed to the
            // constructor are kept.
            if (_stylesDoc == null || _stylesDoc.Root == null)
                return;

            var docDefaults = _stylesDoc.Root.Element(Document.w + "docDefaults");

            // Resolve font family and size from rPrDefault/rPr.
            var resolvedFontFromDocument = false;
            var rPrDefault = docDefaults?.Element(Document.w + "rPrDefault");
            if (rPrDefault != null)
            {
                var rPr = rPrDefault.Element(Document.w + "rPr");
                if (rPr != null)
                {
                    var rFonts = rPr.Element(Document.w + "rFonts");
                    if (rFonts != null)
                    {
                        // Prefer theme font reference when available.
                        var asciiTheme = (string)rFonts.Attribute(Document.w + "asciiTheme")
                            ?? (string)rFonts.Attribute(Document.w + "hAnsiTheme");
                        // Once the theme key exists, explicit names are not consulted even if the
                        // themed font is empty. The explicit branch runs only when there is no
                        // theme attribute or it names neither theme font.
                        if (!string.IsNullOrEmpty(asciiTheme) && _themeFonts.ContainsKey(asciiTheme))
                        {
                            var themedFont = _themeFonts[asciiTheme];
                            if (!string.IsNullOrEmpty(themedFont))
                            {
                                _defaultFontFamily = themedFont;
                                resolvedFontFromDocument = true;
                            }
                        }
                        else
                        {
                            // Fall back to explicit font name: ascii > hAnsi > cs.
                            var explicitFont = (string)rFonts.Attribute(Document.w + "ascii")
                                ?? (string)rFonts.Attribute(Document.w + "hAnsi")
                                ?? (string)rFonts.Attribute(Document.w + "cs");
                            if (!string.IsNullOrEmpty(explicitFont))
                            {
                                _defaultFontFamily = explicitFont;
                                resolvedFontFromDocument = true;
                            }
                        }
                    }

                    var szElement = rPr.Element(Document.w + "sz");
                    double halfPt;
                    if (szElement != null &&
                        double.TryParse((string)szElement.Attribute(Document.w + "val"),
                            NumberStyles.Any, CultureInfo.InvariantCulture, out halfPt))
                    {
                        var pt = halfPt / 2.0;
                        // A parsed size of zero or less keeps the current default.
                        if (pt > 0)
                            _defaultFontSizePt = pt;
                    }
                }
            }

            // Any case without a document font, including a missing docDefaults, resets the family
            // to Times New Roman regardless of the constructor argument.
            if (!resolvedFontFromDocument)
                _defaultFontFamily = "Times New Roman";

            // Resolve default paragraph spacing from pPrDefault/pPr/spacing.
            var pPrDefault = docDefaults?.Element(Document.w + "pPrDefault");
            var pPr = pPrDefault?.Element(Document.w + "pPr");
            var spacingElement = pPr?.Element(Document.w + "spacing");
            if (spacingElement != null)
            {
                var lineStr = (string)spacingElement.Attribute(Document.w + "line");
                var lineRule = (string)spacingElement.Attribute(Document.w + "lineRule");

                // Line height: treated as a multiple of 240ths of a line unless lineRule is exact or atLeast.
                if (!string.IsNullOrEmpty(lineStr))
                {
                    double lineTwips;
                    // Zero, negative or unparsable values keep the 1.15 default.
                    if (double.TryParse(lineStr, NumberStyles.Any, CultureInfo.InvariantCulture, out lineTwips) && lineTwips > 0)
                    {
                        if (lineRule == "exact" || lineRule == "atLeast")
                        {
                            // Absolute values (twips -> pt)
                            var pt = lineTwips / 20.0;
                            // E.g. exact 300 gives 15pt, while auto 276 gives 1.15 and auto 480
                            // gives 2.
                            _defaultLineHeightCss = string.Format(CultureInfo.InvariantCulture, "{0:0.##}pt", pt);
                        }
                        else
                        {
                            // Auto rule: value in 240ths of a line
                            var multiplier = lineTwips / 240.0;
                            _defaultLineHeightCss = string.Format(CultureInfo.InvariantCulture, "{0:0.##}", multiplier);
                        }
                    }
                }
            }
        }
    }
}
