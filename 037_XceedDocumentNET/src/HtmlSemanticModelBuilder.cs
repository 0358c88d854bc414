/*
 * Walks the parsed WordprocessingML parts of a Document and turns them into a SemanticDocument
 * tree of sections, paragraphs, runs, tables, images, shapes, notes and font declarations. Build
 * is the entry point: it fills metadata, styles, theme and font data and the optional note
 * definitions, then splits the body into sections. Each block element goes through
 * ParseBlockElement, which dispatches to the paragraph, table and content-control parsers. Those
 * parsers call back into ParseBlockElement for nested content such as cells, text boxes, notes and
 * header parts, so the parse is recursive. Twips, half-points, eighths of a point and EMU are
 * converted to points along the way, and relationship and style lookups go through the services
 * given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Holds no parse state between calls. Each Build call creates and fills a new
    /// SemanticDocument, so calling it twice parses the whole document twice and returns two
    /// independent trees.
    /// </summary>
    internal sealed class HtmlSemanticModelBuilder
    {
        /// <summary>
        /// These namespaces are combined with local names, as in w + "p", to form the qualified
        /// names that Element, Elements and Descendants match. A lookup under the wrong namespace
        /// returns null rather than throwing, so a wrong prefix quietly skips that feature instead
        /// of failing.
        /// </summary>
        private static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace wp = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
        private static readonly XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private static readonly XNamespace pic = "http://schemas.openxmlformats.org/drawingml/2006/picture";
        private static readonly XNamespace c = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        private static readonly XNamespace v = "urn:schemas-microsoft-com:vml";
        private static readonly XNamespace o = "urn:schemas-microsoft-com:office:office";
        private static readonly XNamespace wps = "http://schemas.microsoft.com/office/word/2010/wordprocessingShape";
        private static readonly XNamespace mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        private static readonly XNamespace w10 = "urn:schemas-microsoft-com:office:word";

        /// <summary>
        /// Collaborators supplied by the caller. Apart from these services, the builder reads only
        /// the Document's already parsed parts: _mainDoc, _settings, _styles, _footnotes,
        /// _endnotes, _fontTable and _fontTablePart.
        /// </summary>
        private readonly Document _document;
        private readonly HtmlConversionOptions _options;
        private readonly HtmlRelationshipService _relService;
        private readonly HtmlImageExtractor _imageExtractor;
        private readonly HtmlNumberingResolver _numberingResolver;
        private readonly HtmlStyleResolver _styleResolver;

        /// <summary>
        /// Stores the arguments without checking them. A null document, options or style resolver
        /// therefore does not fail here; it fails only when Build first dereferences it.
        /// </summary>
        internal HtmlSemanticModelBuilder(Document document, HtmlConversionOptions options,
            HtmlRelationshipService relService, HtmlImageExtractor imageExtractor,
            HtmlNumberingResolver numberingResolver, HtmlStyleResolver styleResolver)
        {
            _document         = document;
            _options          = options;
            _relService       = relService;
            _imageExtractor   = imageExtractor;
            _numberingResolver= numberingResolver;
            _styleResolver    = styleResolver;
        }

        /// <summary>
        /// The steps run in a fixed order: metadata, then styles and theme data, then the font
        /// table, then the optional note definitions, and the body last. The body is parsed last,
        /// so its sections are added after every definition list has been filled.
        /// </summary>
        internal SemanticDocument Build()
        {
            var semDoc = new SemanticDocument();
            PopulateMetadata(semDoc);
            semDoc.Styles.AddRange(_styleResolver.ResolveAllStyles());
            
            // Theme colors and fonts are copied through the indexer rather than Add. A key the
            // resolver reports twice keeps its last value instead of throwing.
            foreach (var t in _styleResolver.GetThemeColors()) semDoc.ThemeColors[t.Key] = t.Value;
            foreach (var t in _styleResolver.GetThemeFonts()) semDoc.ThemeFonts[t.Key] = t.Value;
            semDoc.DefaultFontSizePt = _styleResolver.GetDefaultFontSizePt();
            semDoc.DefaultFontFamily = _styleResolver.GetDefaultFontFamily();
            
            // Parse FontTable
            semDoc.FontDeclarations.AddRange(ParseFontTable());
            
            // Each notes part is parsed on its own, whether or not the body refers to it. ParseRun
            // emits footnote and endnote reference nodes even when these options are off, so
            // references can exist without matching definitions.
            if (_options.IncludeFootnotes) { semDoc.FootnoteDefinitions.AddRange(ParseNotes(_document._footnotes, false)); }
            if (_options.IncludeEndnotes) { semDoc.EndnoteDefinitions.AddRange(ParseNotes(_document._endnotes, true)); }
            if (_options.IncludeComments) { semDoc.CommentDefinitions.AddRange(ParseComments()); }

            // Sections are appended to semDoc.Sections in body order, one per section break found.
            ParseBodyContent(semDoc);
            return semDoc;
        }

        /// <summary>
        /// Title and Language come from the options when set and fall back to document data only
        /// when the option is null or empty. Author, Subject and Keywords have no option override
        /// and come only from the core properties.
        /// </summary>
        private void PopulateMetadata(SemanticDocument semDoc)
        {
            semDoc.Title = _options.Title;
            if (string.IsNullOrEmpty(semDoc.Title))
            {
                // Core property keys are matched with case-sensitive Contains, and the first key
                // in enumeration order wins. Any key that merely contains "title" qualifies, not
                // only a key equal to it.
                var titleKey = _document.CoreProperties.Keys.FirstOrDefault(k => k.Contains("title"));
                if (titleKey != null) semDoc.Title = _document.CoreProperties[titleKey];
            }
            
            semDoc.Language = _options.Language;
            if (string.IsNullOrEmpty(semDoc.Language) && _document._settings != null)
            {
                // Takes the first w:lang anywhere below the settings root, so a val of "en-US"
                // becomes the language. A lang element without a val sets Language to null.
                var lang = _document._settings.Descendants(w + "lang").FirstOrDefault();
                if (lang != null) semDoc.Language = (string)lang.Attribute(w + "val");
            }
            
            // A property whose key is absent is left unset on the semantic document rather than
            // set to an empty string.
            var creatorKey = _document.CoreProperties.Keys.FirstOrDefault(k => k.Contains("creator"));
            if (creatorKey != null) semDoc.Author = _document.CoreProperties[creatorKey];
            
            var subjectKey = _document.CoreProperties.Keys.FirstOrDefault(k => k.Contains("subject"));
            if (subjectKey != null) semDoc.Subject = _document.CoreProperties[subjectKey];
            
            var keywordsKey = _document.CoreProperties.Keys.FirstOrDefault(k => k.Contains("keywords"));
            if (keywordsKey != null) semDoc.Keywords = _document.CoreProperties[keywordsKey];
        }

        /// <summary>
        /// Groups the body's top-level elements into sections. A section is closed by a paragraph
        /// whose pPr holds a sectPr, and the final element always closes the last section. For a
        /// body [p, p(sectPr A), tbl, p, sectPr B] this gives section 0 with [p, p] and settings A,
        /// and section 1 with [tbl, p, sectPr B] and settings B.
        /// </summary>
        private void ParseBodyContent(SemanticDocument semDoc)
        {
            // _mainDoc and its Root must be present. A document without a body element yields no
            // sections at all, and an empty body also yields none, because the loop never runs.
            var body = _document._mainDoc.Root.Element(w + "body");
            if (body == null) return;

            // The body-level sectPr is itself a direct child of body, so it lands in the last
            // section's list. ParseBlockElement returns null for it, so it adds no node to the
            // content.
            var elements = body.Elements().ToList();
            
            var currentSectionElements = new List<XElement>();
            int sectionIndex = 0;

            for (int i = 0; i < elements.Count; i++)
            {
                var el = elements[i];
                currentSectionElements.Add(el);

                bool isEndOfSection = false;
                XElement sectPr = null;

                // Only paragraphs can close a section early. The closing paragraph belongs to the
                // section it ends and is still parsed as ordinary content.
                if (el.Name.LocalName == "p")
                {
                    var pPr = el.Element(w + "pPr");
                    if (pPr != null)
                    {
                        sectPr = pPr.Element(w + "sectPr");
                        isEndOfSection = sectPr != null;
                    }
                }

                // When the last element carries no sectPr of its own, the body-level sectPr
                // supplies the settings. That sectPr may be missing, and BuildSection then leaves
                // all page settings at their defaults.
                bool isLast = (i == elements.Count - 1);
                if (isLast && sectPr == null)
                {
                    sectPr = body.Element(w + "sectPr");
                    isEndOfSection = true;
                }

                // A fresh list is started after each section, so no element is ever shared between
                // two sections.
                if (isEndOfSection || isLast)
                {
                    var section = BuildSection(currentSectionElements, sectPr, sectionIndex++);
                    semDoc.Sections.Add(section);
                    currentSectionElements = new List<XElement>();
                }
            }
        }

        /// <summary>
        /// Page settings are read only when a sectPr is given; otherwise the section keeps
        /// SemanticSection's defaults and only its content is parsed. Page size, margins, gutter
        /// and column spacing are stored raw in twips, unlike most paragraph values, which are
        /// converted to points.
        /// </summary>
        private SemanticSection BuildSection(List<XElement> elements, XElement sectPr, int sectionIndex)
        {
            var section = new SemanticSection();

            if (sectPr != null)
            {
                var pgSz = sectPr.Element(w + "pgSz");
                if (pgSz != null)
                {
                    section.PageWidthTwips = HtmlConverterHelpers.ParseDouble((string)pgSz.Attribute(w + "w"));
                    section.PageHeightTwips = HtmlConverterHelpers.ParseDouble((string)pgSz.Attribute(w + "h"));
                }

                var pgMar = sectPr.Element(w + "pgMar");
                if (pgMar != null)
                {
                    section.MarginTopTwips = HtmlConverterHelpers.ParseDouble((string)pgMar.Attribute(w + "top"));
                    section.MarginBottomTwips = HtmlConverterHelpers.ParseDouble((string)pgMar.Attribute(w + "bottom"));
                    section.MarginLeftTwips = HtmlConverterHelpers.ParseDouble((string)pgMar.Attribute(w + "left"));
                    section.MarginRightTwips = HtmlConverterHelpers.ParseDouble((string)pgMar.Attribute(w + "right"));
                    section.HeaderDistanceTwips = HtmlConverterHelpers.ParseDouble((string)pgMar.Attribute(w + "header"));
                    section.FooterDistanceTwips = HtmlConverterHelpers.ParseDouble((string)pgMar.Attribute(w + "footer"));
                    section.GutterTwips = HtmlConverterHelpers.ParseDouble((string)pgMar.Attribute(w + "gutter"));
                }

                var cols = sectPr.Element(w + "cols");
                if (cols != null)
                {
                    // A cols element whose num is missing or not an integer counts as one column,
                    // and so does a section with no cols element. So num="2" gives 2 columns,
                    // while a bare cols gives 1.
                    int numCols;
                    if (int.TryParse((string)cols.Attribute(w + "num"), NumberStyles.Integer, CultureInfo.InvariantCulture, out numCols))
                        section.ColumnCount = numCols;
                    else
                        section.ColumnCount = 1;
                    section.ColumnSpaceTwips = HtmlConverterHelpers.ParseDouble((string)cols.Attribute(w + "space"));
                }
                else
                {
                    section.ColumnCount = 1;
                }

                var type = sectPr.Element(w + "type");
                if (type != null)
                {
                    string val = (string)type.Attribute(w + "val");
                    // An unknown or missing val, including "nextPage" itself, maps to NextPage.
                    // That is the same result as having no type element at all.
                    switch (val)
                    {
                        case "continuous": section.BreakType = SemanticSectionBreakType.Continuous; break;
                        case "evenPage": section.BreakType = SemanticSectionBreakType.EvenPage; break;
                        case "oddPage": section.BreakType = SemanticSectionBreakType.OddPage; break;
                        case "nextColumn": section.BreakType = SemanticSectionBreakType.NewColumn; break;
                        default: section.BreakType = SemanticSectionBreakType.NextPage; break;
                    }
                }
                else
                {
                    section.BreakType = SemanticSectionBreakType.NextPage;
                }

                // The mere presence of bidi marks the section right-to-left; its val attribute is
                // not read here.
                var bidi = sectPr.Element(w + "bidi");
                section.IsRtl = bidi != null;

                // Header and footer parts are loaded only when the matching option is on and only
                // for sections that have a sectPr. A section with no sectPr never gets headers or
                // footers.
                if (_options.IncludeHeaders) ParseSectionHeadersFooters(sectPr, section, true);
                if (_options.IncludeFooters) ParseSectionHeadersFooters(sectPr, section, false);
            }

            // Content is parsed after the settings. Elements that ParseBlockElement does not
            // recognise, sectPr among them, produce null and are dropped.
            foreach (var el in elements)
            {
                var node = ParseBlockElement(el);
                if (node != null) section.Children.Add(node);
            }

            return section;
        }

        /// <summary>
        /// Central dispatcher reused for the body, table cells, text boxes, content controls, notes
        /// and header and footer parts. It dispatches on the local name only, without checking the
        /// namespace. Anything other than p, tbl, sdt or sectPr goes to TryParseAlternateContent,
        /// which returns null for every element except mc:AlternateContent, so block-level
        /// bookmarks and similar elements are skipped.
        /// </summary>
        private SemanticNode ParseBlockElement(XElement element)
        {
            if (element == null) return null;

            switch (element.Name.LocalName)
            {
                case "p":
                    return ParseParagraph(element);
                case "tbl":
                    return ParseTable(element);
                case "sdt":
                    return ParseContentControl(element);
                case "sectPr":
                    return null;
                default:
                    return TryParseAlternateContent(element);
            }
        }

        /// <summary>
        /// Reads pPr into the SemanticParagraph first and then parses the inline children. Without
        /// a pPr, every paragraph-level field keeps its default, but the runs are still parsed. The
        /// only value taken from the paragraph style here is list numbering, looked up through
        /// TryGetStyleNumPr.
        /// </summary>
        private SemanticParagraph ParseParagraph(XElement pElement)
        {
            var para = new SemanticParagraph();
            var pPr = pElement.Element(w + "pPr");

            if (pPr != null)
            {
                var pStyle = pPr.Element(w + "pStyle");
                if (pStyle != null)
                {
                    para.StyleId = (string)pStyle.Attribute(w + "val");
                    // StyleName receives the style id itself, not a display name looked up in the
                    // styles part.
                    para.StyleName = para.StyleId; 
                    
                    // The heading level is parsed from the text after the first seven characters,
                    // with case ignored. "Heading2" gives 2 and "heading10" gives 10, while
                    // "Heading" or "HeadingTitle" fail to parse and leave HeadingLevel unset. An
                    // id that does not start with "Heading" never gets a level, even if its style
                    // is used for headings.
                    if (para.StyleId != null && para.StyleId.StartsWith("Heading", StringComparison.OrdinalIgnoreCase))
                    {
                        int level;
                        if (int.TryParse(para.StyleId.Substring(7), NumberStyles.Integer, CultureInfo.InvariantCulture, out level))
                            para.HeadingLevel = level;
                    }
                }

                var jc = pPr.Element(w + "jc");
                if (jc != null)
                {
                    para.Alignment = MapAlignment((string)jc.Attribute(w + "val"));
                }

                var spacing = pPr.Element(w + "spacing");
                if (spacing != null)
                {
                    // Before and after spacing are stored in twips and converted to points. Each
                    // attribute is handled on its own, so a paragraph can set one and leave the
                    // other unset.
                    string before = (string)spacing.Attribute(w + "before");
                    if (before != null) para.SpacingBeforePt = HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble(before));
                    string after = (string)spacing.Attribute(w + "after");
                    if (after != null) para.SpacingAfterPt = HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble(after));
                    
                    string line = (string)spacing.Attribute(w + "line");
                    string lineRule = (string)spacing.Attribute(w + "lineRule");
                    // For exact and atLeast, line is read as twips and converted to points. For
                    // any other rule, including a missing lineRule, it is read as 240ths of a
                    // line: line="360" gives 1.5 and line="240" gives 1.0. LineSpacingPt therefore
                    // holds points under Exact and AtLeast but a unitless multiplier under Auto.
                    if (line != null)
                    {
                        double lVal = HtmlConverterHelpers.ParseDouble(line);
                        if (lineRule == "exact")
                        {
                            para.LineSpacingPt = HtmlConverterHelpers.TwipsToPt(lVal);
                            para.LineSpacingRule = SemanticLineSpacingRule.Exact;
                        }
                        else if (lineRule == "atLeast")
                        {
                            para.LineSpacingPt = HtmlConverterHelpers.TwipsToPt(lVal);
                            para.LineSpacingRule = SemanticLineSpacingRule.AtLeast;
                        }
                        else
                        {
                            para.LineSpacingPt = lVal / 240.0;
                            para.LineSpacingRule = SemanticLineSpacingRule.Auto;
                        }
                    }
                }

                var ind = pPr.Element(w + "ind");
                if (ind != null)
                {
                    // IndentExplicit records that an ind element exists, even when none of the
                    // attributes below is present. Logical start and end are used only when left
                    // and right are missing. firstLine and hanging are stored separately and never
                    // netted against each other.
                    para.IndentExplicit = true;
                    string left = (string)ind.Attribute(w + "left") ?? (string)ind.Attribute(w + "start");
                    if (left != null) para.IndentLeftPt = HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble(left));
                    string right = (string)ind.Attribute(w + "right") ?? (string)ind.Attribute(w + "end");
                    if (right != null) para.IndentRightPt = HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble(right));
                    string firstLine = (string)ind.Attribute(w + "firstLine");
                    if (firstLine != null) para.IndentFirstLinePt = HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble(firstLine));
                    string hanging = (string)ind.Attribute(w + "hanging");
                    if (hanging != null) para.IndentHangingPt = HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble(hanging));
                }

                // Direct numPr takes precedence over style numbering. A numPr that lacks numId or
                // ilvl still marks the paragraph as a list item, and the missing value keeps its
                // default. The style lookup runs only when a pStyle gave a StyleId, so a paragraph
                // without a pPr is never a list item.
                var numPr = pPr.Element(w + "numPr");
                if (numPr != null)
                {
                    para.IsListItem = true;
                    var numId = numPr.Element(w + "numId");
                    if (numId != null) para.ListNumId = HtmlConverterHelpers.ParseInt((string)numId.Attribute(w + "val"));
                    var ilvl = numPr.Element(w + "ilvl");
                    if (ilvl != null) para.ListItemLevel = HtmlConverterHelpers.ParseInt((string)ilvl.Attribute(w + "val"));
                }
                else if (!string.IsNullOrEmpty(para.StyleId))
                {
                    int styleNumId, styleIlvl;
                    if (_styleResolver.TryGetStyleNumPr(para.StyleId, out styleNumId, out styleIlvl))
                    {
                        para.IsListItem = true;
                        para.ListNumId = styleNumId;
                        para.ListItemLevel = styleIlvl;
                    }
                }

                // On/off elements follow one rule throughout this file. Present with no val, or
                // with "1" or "true", means on; any other val, such as "0", "false" or "on", means
                // off.
                var keepNext = pPr.Element(w + "keepNext");
                if (keepNext != null)
                {
                    string val = (string)keepNext.Attribute(w + "val");
                    para.KeepWithNext = (val == null || val == "1" || val == "true");
                }

                var keepLines = pPr.Element(w + "keepLines");
                if (keepLines != null)
                {
                    string val = (string)keepLines.Attribute(w + "val");
                    para.KeepLinesTogether = (val == null || val == "1" || val == "true");
                }

                var pageBreak = pPr.Element(w + "pageBreakBefore");
                if (pageBreak != null)
                {
                    string val = (string)pageBreak.Attribute(w + "val");
                    para.PageBreakBefore = (val == null || val == "1" || val == "true");
                }

                // Only the fill is read; the shading pattern and color attributes are ignored.
                // Unlike run shading, the fill is passed to ConvertDocxColor without first
                // filtering out auto or white.
                var shd = pPr.Element(w + "shd");
                if (shd != null)
                {
                    string fill = (string)shd.Attribute(w + "fill");
                    para.BackgroundColor = HtmlConverterHelpers.ConvertDocxColor(fill);
                }

                var bidi = pPr.Element(w + "bidi");
                // A bidi element sets RTL unless its val turns it off.
                string bidiVal = (string)bidi?.Attribute(w + "val");
                para.IsRtl = bidi != null && (bidiVal == null || bidiVal == "1" || bidiVal == "true");

                // Each side goes through ParseBorder. An absent side gives null, while val none or
                // nil gives an explicit "none" border, so a consumer can tell "not set" from
                // "switched off". Logical start and end are used when left and right are missing.
                var pBdr = pPr.Element(w + "pBdr");
                if (pBdr != null)
                {
                    para.BorderTop = ParseBorder(pBdr.Element(w + "top"));
                    para.BorderBottom = ParseBorder(pBdr.Element(w + "bottom"));
                    para.BorderLeft = ParseBorder(pBdr.Element(w + "left") ?? pBdr.Element(w + "start"));
                    para.BorderRight = ParseBorder(pBdr.Element(w + "right") ?? pBdr.Element(w + "end"));
                }

                // Only dropCap values drop and margin mark a drop cap; any other value, such as
                // none, is ignored. lines defaults to 3 when missing or not an integer, so
                // lines="2" gives 2.
                var framePr = pPr.Element(w + "framePr");
                if (framePr != null)
                {
                    string dropCap = (string)framePr.Attribute(w + "dropCap");
                    if (dropCap == "drop" || dropCap == "margin")
                    {
                        para.IsDropCap = true;
                        int lines;
                        if (int.TryParse((string)framePr.Attribute(w + "lines"), NumberStyles.Integer, CultureInfo.InvariantCulture, out lines))
                            para.DropCapLines = lines;
                        else
                            para.DropCapLines = 3;
                    }
                }
                
                // The drop-cap size comes from the paragraph mark's rPr and is read as
                // half-points, so sz="72" gives 36. Without that sz, DropCapFontSizePt stays
                // unset.
                if (para.IsDropCap)
                {
                    var rPr = pPr.Element(w + "rPr");
                    if (rPr != null)
                    {
                        var sz = rPr.Element(w + "sz");
                        double szVal;
                        if (sz != null && double.TryParse((string)sz.Attribute(w + "val"), NumberStyles.Any, CultureInfo.InvariantCulture, out szVal))
                            para.DropCapFontSizePt = szVal / 2.0;
                    }
                }

                // Style ids starting with "TOC", in any case, are treated as table-of-contents
                // styles. The level is parsed from the text after the first three characters, so
                // "TOC1" gives 1 and "toc3" gives 3. Only a parsed level sets IsTocEntry. An id
                // such as "TOCHeading" still has its tabs scanned but gets no level.
                if (para.StyleId != null)
                {
                    if (para.StyleId.StartsWith("TOC", StringComparison.OrdinalIgnoreCase) || 
                        para.StyleId.StartsWith("toc", StringComparison.OrdinalIgnoreCase))
                    {
                        int level;
                        if (int.TryParse(para.StyleId.Substring(3), NumberStyles.Integer, CultureInfo.InvariantCulture, out level))
                        {
                            para.IsTocEntry = true;
                            para.TocLevel = level;
                        }
                        
                        // The first right-aligned tab stop supplies the leader and its position in
                        // twips; a right tab without a leader attribute gets "dot". Only that
                        // first right tab is used, because the loop breaks after it.
                        var tabs = pPr.Element(w + "tabs");
                        if (tabs != null)
                        {
                            foreach (var tab in tabs.Elements(w + "tab"))
                            {
                                if ((string)tab.Attribute(w + "val") == "right")
                                {
                                    para.TocTabLeader = (string)tab.Attribute(w + "leader") ?? "dot";
                                    int pos;
                                    if (int.TryParse((string)tab.Attribute(w + "pos"), NumberStyles.Integer, CultureInfo.InvariantCulture, out pos))
                                        para.TocTabPosTwips = pos;
                                    break;
                                }
                            }
                        }
                        // An entry with a level but no right tab still gets a "dot" leader. Its
                        // TocTabPosTwips stays unset.
                        if (para.IsTocEntry && para.TocTabLeader == null) para.TocTabLeader = "dot"; 
                    }
                }
            }

            // Inline content is parsed even when pPr is missing, so a bare paragraph still yields
            // its runs.
            ParseParagraphContent(pElement, para);

            return para;
        }

        /// <summary>
        /// Adds one node per recognised child to Children, in document order. Plain runs, runs from
        /// inline sdt and runs from revisions are also added to Runs, giving callers a flat list of
        /// text runs. Hyperlink runs stay inside their hyperlink node and are not added to the
        /// paragraph's Runs.
        /// </summary>
        private void ParseParagraphContent(XElement pElement, SemanticParagraph para)
        {
            foreach (var child in pElement.Elements())
            {
                string n = child.Name.LocalName;
                switch (n)
                {
                    case "r":
                        var run = ParseRun(child);
                        if (run != null) { para.Runs.Add(run); para.Children.Add(run); }
                        break;
                    case "hyperlink":
                        var hl = ParseHyperlink(child);
                        if (hl != null) para.Children.Add(hl);
                        break;
                    // Both bookmark kinds go through ParseBookmark. Only a named start produces a
                    // node; bookmark ends always give null.
                    case "bookmarkStart":
                    case "bookmarkEnd":
                        var bkm = ParseBookmark(child);
                        if (bkm != null) para.Children.Add(bkm);
                        break;
                    // Only the range start is recorded, as a reference holding the comment id.
                    // commentRangeEnd and commentReference fall through to the default branch and
                    // are dropped.
                    case "commentRangeStart":
                        if (_options.IncludeComments)
                        {
                            var commentRef = new SemanticCommentReference { CommentId = (string)child.Attribute(w + "id") };
                            para.Children.Add(commentRef);
                        }
                        break;
                    // Only direct run children of sdtContent are kept, and the control leaves no
                    // node of its own. Hyperlinks, nested sdt and other inline content inside the
                    // control are dropped.
                    case "sdt":
                        var sdtContent = child.Element(w + "sdtContent");
                        if (sdtContent != null)
                        {
                            foreach (var inner in sdtContent.Elements())
                            {
                                if (inner.Name.LocalName == "r")
                                {
                                    var innerRun = ParseRun(inner);
                                    if (innerRun != null) { para.Runs.Add(innerRun); para.Children.Add(innerRun); }
                                }
                            }
                        }
                        break;
                    default:
                        // With IncludeRevisions on, the runs inside insertions, deletions and
                        // moves are flattened into the paragraph with nothing marking the revision
                        // kind. ParseRun reads w:t only, so text stored in w:delText is not picked
                        // up. With the option off, everything under these wrappers is dropped,
                        // inserted text included. Other children, such as proofErr or fldSimple,
                        // are always skipped.
                        if (_options.IncludeRevisions)
                        {
                            if (n == "ins" || n == "del" || n == "moveTo" || n == "moveFrom")
                            {
                                foreach (var revRun in child.Elements(w + "r"))
                                {
                                    var rr = ParseRun(revRun);
                                    if (rr != null) { para.Runs.Add(rr); para.Children.Add(rr); }
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Collects text pieces in child order and joins them once at the end. Page and column
        /// breaks, note references, drawings and pictures become child nodes instead of text. Text
        /// and child nodes are kept apart, so the position of a break or image within the run's
        /// text is not kept. A run is always returned, even an empty one holding only rPr.
        /// </summary>
        private SemanticRun ParseRun(XElement rElement)
        {
            var run = new SemanticRun();
            var rPr = rElement.Element(w + "rPr");
            if (rPr != null) PopulateRunProperties(rPr, run);

            var textParts = new List<string>();
            foreach (var child in rElement.Elements())
            {
                string name = child.Name.LocalName;
                switch (name)
                {
                    case "rPr": break;
                    // Only w:t contributes literal text. Field codes in w:instrText and deleted
                    // text in w:delText have no case here and are skipped.
                    case "t": textParts.Add(child.Value); break;
                    case "tab": textParts.Add("\t"); break;
                    case "br":
                        // A br with no type, or with textWrapping, becomes a newline in Text. Only
                        // type page and type column produce break nodes.
                        string type = (string)child.Attribute(w + "type");
                        if (type == "page")
                        {
                            var pageBreak = new SemanticBreak { BreakType = SemanticBreakType.Page };
                            run.Children.Add(pageBreak);
                        }
                        else if (type == "column")
                        {
                            var colBreak = new SemanticBreak { BreakType = SemanticBreakType.Column };
                            run.Children.Add(colBreak);
                        }
                        else
                        {
                            textParts.Add("\n");
                        }
                        break;
                    case "cr": textParts.Add("\n"); break;
                    // The non-breaking hyphen and the soft hyphen (U+00AD) are kept as their own
                    // characters rather than turned into a plain hyphen.
                    case "noBreakHyphen": textParts.Add("‑"); break;
                    case "softHyphen": textParts.Add("\u00AD"); break;
                    case "sym":
                        string font = (string)child.Attribute(w + "font");
                        // The char attribute is parsed as hexadecimal and cast to a single char,
                        // so char="0041" yields "A". A missing or unparseable value adds nothing.
                        string charCode = (string)child.Attribute(w + "char");
                        int code;
                        if (charCode != null && int.TryParse(charCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            textParts.Add(((char)code).ToString());
                        break;
                    // Reference nodes are emitted whatever the IncludeFootnotes and
                    // IncludeEndnotes options say. NoteId links them to the Id of the definitions
                    // built by ParseNotes.
                    case "footnoteReference":
                        var fnRef = new SemanticNoteReference
                        {
                            NoteId = (string)child.Attribute(w + "id"),
                            IsEndnote = false
                        };
                        run.Children.Add(fnRef);
                        break;
                    case "endnoteReference":
                        var enRef = new SemanticNoteReference
                        {
                            NoteId = (string)child.Attribute(w + "id"),
                            IsEndnote = true
                        };
                        run.Children.Add(enRef);
                        break;
                    case "drawing":
                        var drawing = ParseDrawing(child);
                        if (drawing != null) run.Children.Add(drawing);
                        break;
                    case "pict":
                        var pict = ParseVmlPicture(child);
                        if (pict != null) run.Children.Add(pict);
                        break;
                    // A run-level mc:AlternateContent uses the first Choice and falls back to
                    // Fallback only when there is no Choice at all, not when the Choice lacks a
                    // drawing. Only the first drawing below it is parsed, so VML pictures inside
                    // it are not looked at.
                    case "AlternateContent":
                        var choice = child.Elements().FirstOrDefault(e => e.Name.LocalName == "Choice")
                                  ?? child.Elements().FirstOrDefault(e => e.Name.LocalName == "Fallback");
                        if (choice != null)
                        {
                            var dr = choice.Descendants().FirstOrDefault(e => e.Name.LocalName == "drawing");
                            if (dr != null)
                            {
                                var pn = ParseDrawing(dr);
                                if (pn != null) run.Children.Add(pn);
                            }
                        }
                        break;
                }
            }
            run.Text = string.Join("", textParts);

            return run;
        }

        /// <summary>
        /// Reads only properties written directly on the run. The run style id is stored as it is
        /// and not resolved here, so values that come only from styles are not merged into the run.
        /// </summary>
        private void PopulateRunProperties(XElement rPr, SemanticRun run)
        {
            var rStyle = rPr.Element(w + "rStyle");
            if (rStyle != null) run.StyleId = (string)rStyle.Attribute(w + "val");

            var b = rPr.Element(w + "b");
            if (b != null)
            {
                string val = (string)b.Attribute(w + "val");
                // "0" or "false" sets the separate IsBoldOff flag, so the run records bold as
                // explicitly switched off, which differs from bold simply not set. Any other val
                // sets IsBold only when it is null, "1" or "true".
                if (val == "0" || val == "false") { run.IsBoldOff = true; } else { run.IsBold = (val == null || val == "1" || val == "true"); }
            }

            var i = rPr.Element(w + "i");
            if (i != null)
            {
                string val = (string)i.Attribute(w + "val");
                if (val == "0" || val == "false") { run.IsItalicOff = true; } else { run.IsItalic = (val == null || val == "1" || val == "true"); }
            }

            var u = rPr.Element(w + "u");
            if (u != null)
            {
                // IsUnderline needs a val other than none, so a u element without val leaves it
                // false and the type None. Heavy and long variants fold into the nearest basic
                // kind, for example dashLongHeavy becomes Dash. single, and any value not listed
                // such as words, becomes Single. The color is read whatever the val.
                string val = (string)u.Attribute(w + "val");
                run.IsUnderline = (val != null && val != "none");
                run.UnderlineColor = HtmlConverterHelpers.ConvertDocxColor((string)u.Attribute(w + "color"));
                switch (val)
                {
                    case "double": run.UnderlineType = SemanticUnderlineType.Double; break;
                    case "thick": run.UnderlineType = SemanticUnderlineType.Thick; break;
                    case "dotted": case "dottedHeavy": run.UnderlineType = SemanticUnderlineType.Dotted; break;
                    case "dash": case "dashedHeavy": case "dashLong": case "dashLongHeavy": run.UnderlineType = SemanticUnderlineType.Dash; break;
                    case "dotDash": case "dashDotHeavy": run.UnderlineType = SemanticUnderlineType.DotDash; break;
                    case "dotDotDash": case "dashDotDotHeavy": run.UnderlineType = SemanticUnderlineType.DotDotDash; break;
                    case "wave": case "wavyHeavy": case "wavyDouble": run.UnderlineType = SemanticUnderlineType.Wave; break;
                    case "none": run.UnderlineType = SemanticUnderlineType.None; break;
                    default: run.UnderlineType = run.IsUnderline ? SemanticUnderlineType.Single : SemanticUnderlineType.None; break;
                }
            }

            var strike = rPr.Element(w + "strike");
            if (strike != null) 
            {
                string val = (string)strike.Attribute(w + "val");
                run.IsStrikethrough = (val == null || val == "1" || val == "true");
            }

            var dstrike = rPr.Element(w + "dstrike");
            if (dstrike != null)
            {
                string val = (string)dstrike.Attribute(w + "val");
                run.IsDoubleStrikethrough = (val == null || val == "1" || val == "true");
            }

            var sz = rPr.Element(w + "sz");
            if (sz != null)
            {
                var val = (string)sz.Attribute(w + "val");
                // sz is in half-points, so HalfPointsToPt turns sz="24" into a 12-point size. The
                // complex-script size szCs is not read.
                run.FontSizePt = HtmlConverterHelpers.HalfPointsToPt(HtmlConverterHelpers.ParseDouble(val));
            }

            var fonts = rPr.Element(w + "rFonts");
            if (fonts != null)
            {
                string font = null;
                // A theme reference wins when the theme font map contains its key; for example
                // asciiTheme="minorHAnsi" is looked up in GetThemeFonts. Otherwise the explicit
                // ascii, hAnsi and then cs name is used. If none of these exists, FontFamily is
                // set to null even though rFonts was present.
                var asciiTheme = (string)fonts.Attribute(w + "asciiTheme") ?? (string)fonts.Attribute(w + "hAnsiTheme");
                if (!string.IsNullOrEmpty(asciiTheme))
                {
                    var themeFonts = _styleResolver.GetThemeFonts();
                    if (themeFonts != null && themeFonts.ContainsKey(asciiTheme))
                        font = themeFonts[asciiTheme];
                }
                if (string.IsNullOrEmpty(font))
                    font = (string)fonts.Attribute(w + "ascii") ??
                           (string)fonts.Attribute(w + "hAnsi") ??
                           (string)fonts.Attribute(w + "cs");
                run.FontFamily = font;
            }

            var color = rPr.Element(w + "color");
            if (color != null) run.Color = HtmlConverterHelpers.ConvertDocxColor((string)color.Attribute(w + "val"));

            var highlight = rPr.Element(w + "highlight");
            // Highlight is kept as the raw named value, such as "yellow", and is not passed
            // through ConvertDocxColor.
            if (highlight != null) run.HighlightColor = (string)highlight.Attribute(w + "val");

            var vert = rPr.Element(w + "vertAlign");
            if (vert != null)
            {
                // Both flags are written whenever vertAlign exists, so baseline clears both
                // superscript and subscript.
                string val = (string)vert.Attribute(w + "val");
                run.IsSuperscript = val == "superscript";
                run.IsSubscript = val == "subscript";
            }

            var smallCaps = rPr.Element(w + "smallCaps");
            if (smallCaps != null)
            {
                string val = (string)smallCaps.Attribute(w + "val");
                run.IsSmallCaps = (val == null || val == "1" || val == "true");
            }

            var caps = rPr.Element(w + "caps");
            if (caps != null)
            {
                string val = (string)caps.Attribute(w + "val");
                run.IsAllCaps = (val == null || val == "1" || val == "true");
            }

            var vanish = rPr.Element(w + "vanish");
            if (vanish != null)
            {
                string val = (string)vanish.Attribute(w + "val");
                run.IsHidden = (val == null || val == "1" || val == "true");
            }

            var rtl = rPr.Element(w + "rtl");
            string rtlVal = (string)rtl?.Attribute(w + "val");
            // Same on/off rule as the paragraph bidi check above. A run without rtl always gets
            // IsRtl false.
            run.IsRtl = rtl != null && (rtlVal == null || rtlVal == "1" || rtlVal == "true");

            var bdr = rPr.Element(w + "bdr");
            if (bdr != null)
                run.Border = ParseBorder(bdr);

            var shd = rPr.Element(w + "shd");
            if (shd != null)
            {
                string fill = (string)shd.Attribute(w + "fill");
                // Fills that are empty, auto, or white in all upper or all lower case are skipped,
                // so runs emit no white shading color. Every other fill goes through
                // ConvertDocxColor.
                if (!string.IsNullOrEmpty(fill) && fill != "auto" && fill != "FFFFFF" && fill != "ffffff")
                    run.ShadingColor = HtmlConverterHelpers.ConvertDocxColor(fill);
            }
        }

        /// <summary>
        /// A relationship id sets IsExternal and resolves the target URI through the relationship
        /// service. Anchor and tooltip are read independently, so a link may carry both a URI and
        /// an anchor. Only direct run children are parsed, so runs wrapped in sdt or revision
        /// elements inside the link are left out.
        /// </summary>
        private SemanticHyperlink ParseHyperlink(XElement hlElement)
        {
            var hl = new SemanticHyperlink();
            var rId = (string)hlElement.Attribute(r + "id");
            if (!string.IsNullOrEmpty(rId))
            {
                hl.Uri = _relService.ResolveHyperlinkUri(rId, null);
                hl.IsExternal = true;
            }
            hl.Anchor = (string)hlElement.Attribute(w + "anchor");
            hl.Tooltip = (string)hlElement.Attribute(w + "tooltip");

            foreach (var child in hlElement.Elements(w + "r"))
            {
                var run = ParseRun(child);
                if (run != null) { hl.Runs.Add(run); hl.Children.Add(run); }
            }
            return hl;
        }

        private SemanticNode ParseBookmark(XElement bookmarkElement)
        {
            // A bookmark start becomes an anchor-only SemanticHyperlink with no runs. Starts with
            // no name, or named "_GoBack", produce nothing.
            if (bookmarkElement.Name.LocalName == "bookmarkStart")
            {
                string name = (string)bookmarkElement.Attribute(w + "name");
                if (!string.IsNullOrEmpty(name) && name != "_GoBack")
                {
                    return new SemanticHyperlink { Anchor = name };
                }
            }
            return null;
        }

        /// <summary>
        /// Inline placement is checked before anchored placement. Anchored drawings take their wrap
        /// mode from DetermineWrapType. The result is null when the drawing holds neither wrapper.
        /// </summary>
        private SemanticNode ParseDrawing(XElement drawingElement)
        {
            var inline = drawingElement.Descendants(wp + "inline").FirstOrDefault();
            if (inline != null) return ParseDrawingContent(inline, SemanticWrapType.Inline);

            var anchor = drawingElement.Descendants(wp + "anchor").FirstOrDefault();
            if (anchor != null)
            {
                var wrapType = DetermineWrapType(anchor);
                return ParseDrawingContent(anchor, wrapType);
            }
            return null;
        }

        /// <summary>
        /// Tries a picture, then a chart, then a wordprocessing shape, and returns the first match.
        /// A picture whose blip has no r:embed falls through to the chart and shape checks. The
        /// same wrap type is passed to every result.
        /// </summary>
        private SemanticNode ParseDrawingContent(XElement container, SemanticWrapType wrapType)
        {
            var blipFill = container.Descendants(pic + "blipFill").FirstOrDefault();
            if (blipFill != null)
            {
                var blip = blipFill.Element(a + "blip");
                if (blip != null)
                {
                    string rId = (string)blip.Attribute(r + "embed");
                    if (!string.IsNullOrEmpty(rId))
                    {
                        var image = new SemanticImage { RelationshipId = rId, WrapType = wrapType };

                        var extent = container.Element(wp + "extent");
                        if (extent != null)
                        {
                            // The extent and docPr attributes are unqualified, so they are read
                            // without a namespace. cx and cy are EMU values converted to points by
                            // EmuToPt.
                            image.WidthPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble((string)extent.Attribute("cx")));
                            image.HeightPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble((string)extent.Attribute("cy")));
                        }

                        var docPr = container.Element(wp + "docPr");
                        if (docPr != null)
                        {
                            image.AltText = (string)docPr.Attribute("descr");
                            image.Title = (string)docPr.Attribute("title");
                        }

                        // Offset and alignment are read independently, and either may be missing.
                        // Alignment text is trimmed and lowercased, so " Right " becomes "right".
                        // RelativeFrom is kept as the raw attribute value.
                        var positionH = container.Element(wp + "positionH");
                        if (positionH != null)
                        {
                            var hpos = new SemanticHorizontalPosition
                            {
                                RelativeFrom = (string)positionH.Attribute("relativeFrom")
                            };
                            var posOffset = positionH.Element(wp + "posOffset");
                            if (posOffset != null)
                                hpos.OffsetPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble(posOffset.Value));
                            var align = positionH.Element(wp + "align");
                            if (align != null)
                                hpos.Alignment = align.Value.Trim().ToLowerInvariant();
                            image.HorizontalPosition = hpos;
                        }

                        var positionV = container.Element(wp + "positionV");
                        if (positionV != null)
                        {
                            var vpos = new SemanticVerticalPosition
                            {
                                RelativeFrom = (string)positionV.Attribute("relativeFrom")
                            };
                            var posOffset = positionV.Element(wp + "posOffset");
                            if (posOffset != null)
                                vpos.OffsetPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble(posOffset.Value));
                            var align = positionV.Element(wp + "align");
                            if (align != null)
                                vpos.Alignment = align.Value.Trim().ToLowerInvariant();
                            image.VerticalPosition = vpos;
                        }
                        return image;
                    }
                }
            }

            // A chart keeps only its relationship id and size. AltText is always set to "Chart"
            // rather than read from docPr.
            var chart = container.Descendants(c + "chart").FirstOrDefault();
            if (chart != null)
            {
                string rId = (string)chart.Attribute(r + "id");
                if (!string.IsNullOrEmpty(rId))
                {
                    var semanticChart = new SemanticChart { RelationshipId = rId };
                    semanticChart.AltText = "Chart";
                    var extent = container.Element(wp + "extent");
                    if (extent != null)
                    {
                        semanticChart.WidthPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble((string)extent.Attribute("cx")));
                        semanticChart.HeightPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble((string)extent.Attribute("cy")));
                    }
                    return semanticChart;
                }
            }

            var wsp = container.Descendants(wps + "wsp").FirstOrDefault();
            if (wsp != null)
            {
                return ParseWordprocessingShape(wsp, wrapType, container);
            }

            return null;
        }

        /// <summary>
        /// A shape filled with a picture is returned as a SemanticImage, and any other shape
        /// becomes a SemanticShape. The blipFill search widens from the direct child to any
        /// descendant of spPr. In the fallback, the blip is matched by local name only.
        /// </summary>
        private SemanticNode ParseWordprocessingShape(XElement wspElement, SemanticWrapType wrapType, XElement container)
        {
            var spPr = wspElement.Element(wps + "spPr");
            if (spPr != null)
            {
                var blipFill = spPr.Element(a + "blipFill");
                if (blipFill == null)
                    blipFill = spPr.Descendants(a + "blipFill").FirstOrDefault();

                if (blipFill != null)
                {
                    var blip = blipFill.Element(a + "blip");
                    if (blip == null)
                        blip = blipFill.Descendants().FirstOrDefault(e => e.Name.LocalName == "blip");

                    if (blip != null)
                    {
                        string rId = (string)blip.Attribute(r + "embed");
                        if (!string.IsNullOrEmpty(rId))
                        {
                            var image = new SemanticImage { RelationshipId = rId, WrapType = wrapType };

                            var xfrm = spPr.Element(a + "xfrm");
                            if (xfrm != null)
                            {
                                var ext = xfrm.Element(a + "ext");
                                if (ext != null)
                                {
                                    image.WidthPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble((string)ext.Attribute("cx")));
                                    image.HeightPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble((string)ext.Attribute("cy")));
                                }
                            }

                            // The non-visual properties are looked for in the expected place first
                            // and then anywhere in the shape. AltText prefers descr and falls back
                            // to name, while Title always takes name.
                            var nvSpPr = wspElement.Element(wps + "nvSpPr");
                            var cNvPr = nvSpPr != null ? nvSpPr.Element(wps + "cNvPr") : null;
                            if (cNvPr == null)
                                cNvPr = wspElement.Descendants().FirstOrDefault(e => e.Name.LocalName == "cNvPr");
                            if (cNvPr != null)
                            {
                                image.AltText = (string)cNvPr.Attribute("descr") ?? (string)cNvPr.Attribute("name");
                                image.Title = (string)cNvPr.Attribute("name");
                            }

                            return image;
                        }
                    }
                }
            }

            // Only a direct srgbClr under the first solidFill found anywhere below spPr sets
            // FillColor, prefixed with "#". A fill given as a theme color leaves FillColor unset.
            var shape = new SemanticShape { WrapType = wrapType };

            if (spPr != null)
            {
                var xfrm = spPr.Element(a + "xfrm");
                if (xfrm != null)
                {
                    var ext = xfrm.Element(a + "ext");
                    if (ext != null)
                    {
                        shape.WidthPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble((string)ext.Attribute("cx")));
                        shape.HeightPt = HtmlConverterHelpers.EmuToPt(HtmlConverterHelpers.ParseDouble((string)ext.Attribute("cy")));
                    }
                }

                var solidFill = spPr.Descendants(a + "solidFill").FirstOrDefault();
                if (solidFill != null)
                {
                    var srgbClr = solidFill.Element(a + "srgbClr");
                    if (srgbClr != null)
                        shape.FillColor = "#" + (string)srgbClr.Attribute("val");
                }
            }

            // A text box's content is parsed through ParseBlockElement, so its paragraphs and
            // tables are built the same way as body content, nested drawings included.
            var txbxContent = wspElement.Descendants(w + "txbxContent").FirstOrDefault();
            if (txbxContent != null)
            {
                shape.IsTextBox = true;
                foreach (var el in txbxContent.Elements())
                {
                    var node = ParseBlockElement(el);
                    if (node != null)
                        shape.Content.Add(node);
                }
            }

            return shape;
        }

        /// <summary>
        /// Tries imagedata first, then a frame, tile or pattern fill on the first v:shape or v:rect
        /// child, then that element's text box. VML images are always reported as Inline. Only the
        /// fill case reads a size, from the shape's style attribute.
        /// </summary>
        private SemanticNode ParseVmlPicture(XElement pictElement)
        {
            var imageData = pictElement.Descendants(v + "imagedata").FirstOrDefault();
            if (imageData != null)
            {
                string rId = (string)imageData.Attribute(r + "id") ?? (string)imageData.Attribute(o + "relid");
                if (!string.IsNullOrEmpty(rId))
                    return new SemanticImage { RelationshipId = rId, WrapType = SemanticWrapType.Inline, AltText = (string)imageData.Attribute(o + "title") };
            }

            var shapeElement = pictElement.Element(v + "shape") ?? pictElement.Element(v + "rect");
            if (shapeElement != null)
            {
                var fill = shapeElement.Element(v + "fill");
                if (fill != null)
                {
                    string fillType = (string)fill.Attribute("type");
                    if (fillType == "frame" || fillType == "tile" || fillType == "pattern")
                    {
                        string rId = (string)fill.Attribute(r + "id") ?? (string)fill.Attribute(o + "relid");
                        if (!string.IsNullOrEmpty(rId))
                        {
                            var image = new SemanticImage
                            {
                                RelationshipId = rId,
                                WrapType = SemanticWrapType.Inline,
                                AltText = (string)shapeElement.Attribute("alt") ?? (string)fill.Attribute("title") ??
                                         (string)fill.Attribute(o + "title")
                            };
                            string style = (string)shapeElement.Attribute("style");
                            if (!string.IsNullOrEmpty(style))
                            {
                                image.WidthPt = ExtractVmlStyleDimension(style, "width");
                                image.HeightPt = ExtractVmlStyleDimension(style, "height");
                            }
                            return image;
                        }
                    }
                }

                var textBox = shapeElement.Element(v + "textbox");
                if (textBox != null)
                {
                    var shape = new SemanticShape { IsTextBox = true, WrapType = SemanticWrapType.Inline };
                    var txbxContent = textBox.Element(w + "txbxContent");
                    if (txbxContent != null)
                    {
                        foreach (var el in txbxContent.Elements())
                        {
                            var node = ParseBlockElement(el);
                            if (node != null) shape.Content.Add(node);
                        }
                    }
                    return shape;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds "width:" or "height:", ignoring case, and takes the text up to the next semicolon
        /// or the end of the string. It converts by suffix: pt is kept as is, in is multiplied by
        /// 72 and px by 0.75. For "width:1.5in;height:96px", width gives 108 and height gives 72.
        /// Other units, numbers without a suffix or failed parses give null.
        /// </summary>
        private double? ExtractVmlStyleDimension(string style, string property)
        {
            if (string.IsNullOrEmpty(style)) return null;
            string prefix = property + ":";
            int idx = style.IndexOf(prefix, StringComparison.OrdinalIgnoreCase);
            if (idx < 0) return null;
            int start = idx + prefix.Length;
            int end = style.IndexOf(';', start);
            if (end < 0) end = style.Length;
            string val = style.Substring(start, end - start).Trim();
            if (val.EndsWith("pt"))
            {
                double d;
                if (double.TryParse(val.Substring(0, val.Length - 2), NumberStyles.Any,
                    CultureInfo.InvariantCulture, out d))
                    return d;
            }
            else if (val.EndsWith("in"))
            {
                double d;
                if (double.TryParse(val.Substring(0, val.Length - 2), NumberStyles.Any,
                    CultureInfo.InvariantCulture, out d))
                    return d * 72.0;
            }
            else if (val.EndsWith("px"))
            {
                double d;
                if (double.TryParse(val.Substring(0, val.Length - 2), NumberStyles.Any,
                    CultureInfo.InvariantCulture, out d))
                    return d * 0.75;
            }
            return null;
        }

        /// <summary>
        /// Checks the wrap elements in a fixed order and returns on the first one found. wrapNone
        /// gives BehindText only when behindDoc is exactly "1", so "true" gives InFrontOfText. An
        /// anchor with no wrap element is reported as Inline.
        /// </summary>
        private SemanticWrapType DetermineWrapType(XElement anchor)
        {
            if (anchor.Element(wp + "wrapSquare") != null) return SemanticWrapType.Square;
            if (anchor.Element(wp + "wrapTight") != null) return SemanticWrapType.Tight;
            if (anchor.Element(wp + "wrapThrough") != null) return SemanticWrapType.Through;
            if (anchor.Element(wp + "wrapTopAndBottom") != null) return SemanticWrapType.TopBottom;
            if (anchor.Element(wp + "wrapNone") != null)
                return ((string)anchor.Attribute("behindDoc") == "1") ? SemanticWrapType.BehindText : SemanticWrapType.InFrontOfText;
            return SemanticWrapType.Inline;
        }

        /// <summary>
        /// Reads table properties, then the grid column widths, then each row, and resolves
        /// vertical merges last, because RowSpan can only be counted once every row exists. Widths
        /// and padding become points, except pct widths, which become percentages.
        /// </summary>
        private SemanticTable ParseTable(XElement tblElement)
        {
            var table = new SemanticTable();
            var tblPr = tblElement.Element(w + "tblPr");

            if (tblPr != null)
            {
                var tblStyle = tblPr.Element(w + "tblStyle");
                if (tblStyle != null)
                {
                    table.StyleId = (string)tblStyle.Attribute(w + "val");
                    if (!string.IsNullOrEmpty(table.StyleId))
                    {
                        // Conditional formats from the table style are collected once per table
                        // and stored by condition type. They stay null when the style is not found
                        // or defines no conditions.
                        table.StyleConditionals = ParseTableStyleConditionals(table.StyleId);
                    }
                }

                var jc = tblPr.Element(w + "jc");
                if (jc != null)
                    table.Alignment = MapAlignment((string)jc.Attribute(w + "val"));

                var tblW = tblPr.Element(w + "tblW");
                if (tblW != null)
                {
                    string type = (string)tblW.Attribute(w + "type");
                    string val = (string)tblW.Attribute(w + "w");
                    // pct widths are in fiftieths of a percent: w="5000" gives 100 and w="2500"
                    // gives 50, so WidthPt then holds a percentage, not points. dxa is twips
                    // converted to points. auto records only the type, and any other type leaves
                    // WidthType unchanged.
                    if (type == "pct")
                    {
                        table.WidthType = SemanticWidthType.Pct;
                        table.WidthPt = HtmlConverterHelpers.ParseDouble(val) / 50.0; 
                    }
                    else if (type == "dxa")
                    {
                        table.WidthType = SemanticWidthType.Dxa;
                        table.WidthPt = HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble(val));
                    }
                    else if (type == "auto")
                    {
                        table.WidthType = SemanticWidthType.Auto;
                    }
                }

                // Direct tblBorders replace the style's borders outright; the style chain is
                // consulted only when the table has none. A direct tblBorders that lacks a side
                // leaves that side null rather than filling it from the style.
                var tblBorders = tblPr.Element(w + "tblBorders");
                if (tblBorders != null)
                {
                    table.BorderTop = ParseBorder(tblBorders.Element(w + "top"));
                    table.BorderBottom = ParseBorder(tblBorders.Element(w + "bottom"));
                    table.BorderLeft = ParseBorder(tblBorders.Element(w + "left") ?? tblBorders.Element(w + "start"));
                    table.BorderRight = ParseBorder(tblBorders.Element(w + "right") ?? tblBorders.Element(w + "end"));
                    table.BorderInsideH = ParseBorder(tblBorders.Element(w + "insideH"));
                    table.BorderInsideV = ParseBorder(tblBorders.Element(w + "insideV"));
                }
                else if (!string.IsNullOrEmpty(table.StyleId))
                {
                    InheritTableBordersFromStyle(table);
                }

                // Table cell margins are read after the style inheritance above. A direct
                // tblCellMar is therefore assigned last for every side, including null for a side
                // it does not list.
                var tblCellMar = tblPr.Element(w + "tblCellMar");
                if (tblCellMar != null)
                {
                    table.DefaultCellPaddingTopPt = ParseCellMargin(tblCellMar, "top");
                    table.DefaultCellPaddingBottomPt = ParseCellMargin(tblCellMar, "bottom");
                    table.DefaultCellPaddingLeftPt = ParseCellMargin(tblCellMar, "left") ?? ParseCellMargin(tblCellMar, "start");
                    table.DefaultCellPaddingRightPt = ParseCellMargin(tblCellMar, "right") ?? ParseCellMargin(tblCellMar, "end");
                }

                var tblpPr = tblPr.Element(w + "tblpPr");
                if (tblpPr != null)
                {
                    // tblpXSpec "right" floats the table right, "center" gives no float side, and
                    // any other value, or none, floats it left. The from-text distances are twips
                    // divided by 20, so 180 gives 9. A missing or invalid value leaves TryParse's
                    // output at 0.
                    table.IsFloating = true;
                    string hAnchor = (string)tblpPr.Attribute(w + "hAnchor");
                    string tblpX = (string)tblpPr.Attribute(w + "tblpX");
                    var tblpXSpec = (string)tblpPr.Attribute(w + "tblpXSpec");
                    if (tblpXSpec == "right") table.FloatSide = "right";
                    else if (tblpXSpec == "center") table.FloatSide = null; 
                    else table.FloatSide = "left";

                    double topFromText, rightFromText, bottomFromText, leftFromText;
                    double.TryParse((string)tblpPr.Attribute(w + "topFromText"), NumberStyles.Any, CultureInfo.InvariantCulture, out topFromText);
                    double.TryParse((string)tblpPr.Attribute(w + "rightFromText"), NumberStyles.Any, CultureInfo.InvariantCulture, out rightFromText);
                    double.TryParse((string)tblpPr.Attribute(w + "bottomFromText"), NumberStyles.Any, CultureInfo.InvariantCulture, out bottomFromText);
                    double.TryParse((string)tblpPr.Attribute(w + "leftFromText"), NumberStyles.Any, CultureInfo.InvariantCulture, out leftFromText);
                    table.FloatMarginTopPt = topFromText / 20.0;
                    table.FloatMarginRightPt = rightFromText / 20.0;
                    table.FloatMarginBottomPt = bottomFromText / 20.0;
                    table.FloatMarginLeftPt = leftFromText / 20.0;
                }
            }

            var tblGrid = tblElement.Element(w + "tblGrid");
            // Grid column widths stay in twips, and a table without tblGrid passes an empty list.
            // The list is handed to every row and cell parser.
            var gridCols = tblGrid != null ? tblGrid.Elements(w + "gridCol").Select(gc => HtmlConverterHelpers.ParseDouble((string)gc.Attribute(w + "w"))).ToList() : new List<double>();

            foreach (var tr in tblElement.Elements(w + "tr"))
            {
                var row = ParseTableRow(tr, gridCols);
                table.Rows.Add(row);
            }

            ResolveVerticalMerges(table);

            return table;
        }

        /// <summary>
        /// A row is a header row when tblHeader is present, whatever its val. Height is converted
        /// from twips to points, and HeightExact is true only for hRule "exact"; atLeast and auto
        /// both give false.
        /// </summary>
        private SemanticTableRow ParseTableRow(XElement trElement, List<double> gridCols)
        {
            var row = new SemanticTableRow();
            var trPr = trElement.Element(w + "trPr");

            if (trPr != null)
            {
                row.IsHeader = trPr.Element(w + "tblHeader") != null;
                var trHeight = trPr.Element(w + "trHeight");
                if (trHeight != null)
                {
                    row.HeightPt = HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble((string)trHeight.Attribute(w + "val")));
                    row.HeightExact = (string)trHeight.Attribute(w + "hRule") == "exact";
                }
                var cnfStyle = trPr.Element(w + "cnfStyle");
                if (cnfStyle != null)
                    row.CnfStyle = (string)cnfStyle.Attribute(w + "val");
            }

            // The grid position starts at 0 for each row. ParseTableCell advances it by each
            // cell's span, so it always equals the sum of the spans of the cells parsed so far in
            // that row.
            int gridIndex = 0;
            foreach (var tc in trElement.Elements(w + "tc"))
            {
                var cell = ParseTableCell(tc, gridCols, ref gridIndex);
                row.Cells.Add(cell);
            }

            return row;
        }

        private SemanticTableCell ParseTableCell(XElement tcElement, List<double> gridCols, ref int gridIndex)
        {
            // Both spans start at 1. ColSpan is taken from gridSpan, and any value below 1 is
            // raised back to 1; RowSpan is settled later by ResolveVerticalMerges.
            var cell = new SemanticTableCell();
            cell.ColSpan = 1;
            cell.RowSpan = 1;

            var tcPr = tcElement.Element(w + "tcPr");
            if (tcPr != null)
            {
                var cnfStyle = tcPr.Element(w + "cnfStyle");
                if (cnfStyle != null)
                    cell.CnfStyle = (string)cnfStyle.Attribute(w + "val");

                var gridSpan = tcPr.Element(w + "gridSpan");
                if (gridSpan != null)
                {
                    cell.ColSpan = HtmlConverterHelpers.ParseInt((string)gridSpan.Attribute(w + "val"));
                    if (cell.ColSpan < 1) cell.ColSpan = 1;
                }

                var vMerge = tcPr.Element(w + "vMerge");
                if (vMerge != null)
                {
                    string val = (string)vMerge.Attribute(w + "val");
                    // "restart" marks the first cell of a vertical merge, and any other val,
                    // including a missing one, marks a continuation. The marker is kept in
                    // Properties under "vMerge", where ResolveVerticalMerges reads it; RowSpan
                    // stays 1 until that pass counts the continuations.
                    if (val == "restart")
                    {
                        cell.RowSpan = 1; 
                        cell.Properties["vMerge"] = "restart";
                    }
                    else
                    {
                        cell.IsMergedVertically = true;
                        cell.Properties["vMerge"] = "continue";
                    }
                }

                var tcW = tcPr.Element(w + "tcW");
                if (tcW != null)
                {
                    string type = (string)tcW.Attribute(w + "type");
                    string val = (string)tcW.Attribute(w + "w");
                    // Cell widths use the same units as table widths: pct is fiftieths of a
                    // percent, so 2500 gives 50, and dxa is twips converted to points. auto and
                    // other types leave WidthType unset.
                    if (type == "pct")
                    {
                        cell.WidthType = SemanticWidthType.Pct;
                        cell.WidthPt = HtmlConverterHelpers.ParseDouble(val) / 50.0;
                    }
                    else if (type == "dxa")
                    {
                        cell.WidthType = SemanticWidthType.Dxa;
                        cell.WidthPt = HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble(val));
                    }
                }

                var shd = tcPr.Element(w + "shd");
                if (shd != null)
                    cell.BackgroundColor = HtmlConverterHelpers.ConvertDocxColor((string)shd.Attribute(w + "fill"));

                var vAlign = tcPr.Element(w + "vAlign");
                if (vAlign != null)
                {
                    string val = (string)vAlign.Attribute(w + "val");
                    // A vAlign with center or bottom maps directly; any other val falls back to
                    // Top. A cell without vAlign keeps the default.
                    switch (val)
                    {
                        case "center": cell.VerticalAlignment = SemanticVerticalAlignment.Center; break;
                        case "bottom": cell.VerticalAlignment = SemanticVerticalAlignment.Bottom; break;
                        default: cell.VerticalAlignment = SemanticVerticalAlignment.Top; break;
                    }
                }

                var tcBorders = tcPr.Element(w + "tcBorders");
                if (tcBorders != null)
                {
                    cell.BorderTop = ParseBorder(tcBorders.Element(w + "top"));
                    cell.BorderBottom = ParseBorder(tcBorders.Element(w + "bottom"));
                    cell.BorderLeft = ParseBorder(tcBorders.Element(w + "left") ?? tcBorders.Element(w + "start"));
                    cell.BorderRight = ParseBorder(tcBorders.Element(w + "right") ?? tcBorders.Element(w + "end"));
                }

                var tcMar = tcPr.Element(w + "tcMar");
                if (tcMar != null)
                {
                    cell.PaddingTopPt = ParseCellMargin(tcMar, "top");
                    cell.PaddingBottomPt = ParseCellMargin(tcMar, "bottom");
                    cell.PaddingLeftPt = ParseCellMargin(tcMar, "left") ?? ParseCellMargin(tcMar, "start");
                    cell.PaddingRightPt = ParseCellMargin(tcMar, "right") ?? ParseCellMargin(tcMar, "end");
                }
            }

            // tcPr is skipped explicitly. Every other child goes through ParseBlockElement, so
            // nested tables are parsed recursively, and each node is added to both Content and
            // Children.
            foreach (var el in tcElement.Elements())
            {
                if (el.Name.LocalName == "tcPr") continue;
                var node = ParseBlockElement(el);
                if (node != null) { cell.Content.Add(node); cell.Children.Add(node); }
            }

            gridIndex += cell.ColSpan;
            return cell;
        }

        /// <summary>
        /// Turns the "restart"/"continue" markers into RowSpan counts, one grid column at a time.
        /// For column 0 with rows marked restart, continue, continue, the restart cell ends with
        /// RowSpan 3. Tables with fewer than two rows are left as they are.
        /// </summary>
        private void ResolveVerticalMerges(SemanticTable table)
        {
            if (table.Rows.Count < 2) return;

            // The grid width is the widest row's total ColSpan, so rows with fewer cells are still
            // scanned across the full width.
            int maxGridCols = 0;
            foreach (var row in table.Rows)
            {
                int total = 0;
                foreach (var cell in row.Cells) total += cell.ColSpan;
                if (total > maxGridCols) maxGridCols = total;
            }

            for (int gc = 0; gc < maxGridCols; gc++)
            {
                int restartRow = -1;
                // Here r is the row index; inside this loop it hides the relationships namespace
                // field of the same name.
                for (int r = 0; r < table.Rows.Count; r++)
                {
                    var cell = FindCellAtGridColumn(table.Rows[r], gc);
                    // A row with no cell at this grid column is skipped without resetting
                    // restartRow, so a merge can continue past a short row.
                    if (cell == null) continue;

                    string vMerge;
                    cell.Properties.TryGetValue("vMerge", out vMerge);

                    if (vMerge == "restart")
                    {
                        restartRow = r;
                    }
                    else if (vMerge == "continue" && restartRow >= 0)
                    {
                        // The continuation adds one to the restart cell's RowSpan. The
                        // continuation cell keeps IsMergedVertically and stays in its row's Cells.
                        var restartCell = FindCellAtGridColumn(table.Rows[restartRow], gc);
                        if (restartCell != null) restartCell.RowSpan++;
                    }
                    else
                    {
                        // A cell without a vMerge marker, or a continuation with no restart above
                        // it, ends any open merge in this column.
                        restartRow = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the row, adding up spans, and returns the cell whose span covers the target
        /// column. With cells of span 2 and then 1, columns 0 and 1 give the first cell, column 2
        /// gives the second, and column 3 gives null.
        /// </summary>
        private SemanticTableCell FindCellAtGridColumn(SemanticTableRow row, int targetGridCol)
        {
            int currentCol = 0;
            foreach (var cell in row.Cells)
            {
                int nextCol = currentCol + cell.ColSpan;
                if (targetGridCol >= currentCol && targetGridCol < nextCol)
                    return cell;
                currentCol = nextCol;
            }
            return null;
        }

        /// <summary>
        /// Looks up the table's style by id and follows basedOn links until one defines tblBorders.
        /// It then fills only the border and padding fields that are still null. If styles are
        /// missing, the style is not found, or no ancestor has borders, nothing changes.
        /// </summary>
        private void InheritTableBordersFromStyle(SemanticTable table)
        {
            if (_document._styles?.Root == null) return;
            var tableStyle = _document._styles.Root.Elements(w + "style")
                .FirstOrDefault(e => (string)e.Attribute(w + "styleId") == table.StyleId);
            if (tableStyle == null) return;

            var currentStyle = tableStyle;
            XElement tblBorders = null;
            // At most five styles are examined, the starting one plus four ancestors. The limit
            // also ends the walk if basedOn links form a cycle.
            for (int depth = 0; depth < 5 && currentStyle != null; depth++)
            {
                tblBorders = currentStyle.Element(w + "tblPr")?.Element(w + "tblBorders");
                if (tblBorders != null) break;
                var basedOn = currentStyle.Element(w + "basedOn");
                string baseId = basedOn != null ? (string)basedOn.Attribute(w + "val") : null;
                if (string.IsNullOrEmpty(baseId)) break;
                currentStyle = _document._styles.Root.Elements(w + "style")
                    .FirstOrDefault(e => (string)e.Attribute(w + "styleId") == baseId);
            }
            if (tblBorders == null) return;

            if (table.BorderTop == null) table.BorderTop = ParseBorder(tblBorders.Element(w + "top"));
            if (table.BorderBottom == null) table.BorderBottom = ParseBorder(tblBorders.Element(w + "bottom"));
            if (table.BorderLeft == null) table.BorderLeft = ParseBorder(tblBorders.Element(w + "left") ?? tblBorders.Element(w + "start"));
            if (table.BorderRight == null) table.BorderRight = ParseBorder(tblBorders.Element(w + "right") ?? tblBorders.Element(w + "end"));
            if (table.BorderInsideH == null) table.BorderInsideH = ParseBorder(tblBorders.Element(w + "insideH"));
            if (table.BorderInsideV == null) table.BorderInsideV = ParseBorder(tblBorders.Element(w + "insideV"));

            // The Parent of the found tblBorders is that style's tblPr, so cell margins come from
            // the same style that supplied the borders, not from a closer style.
            var tblCellMar = tblBorders.Parent?.Element(w + "tblCellMar");
            if (tblCellMar != null)
            {
                if (table.DefaultCellPaddingTopPt == null) table.DefaultCellPaddingTopPt = ParseCellMargin(tblCellMar, "top");
                if (table.DefaultCellPaddingBottomPt == null) table.DefaultCellPaddingBottomPt = ParseCellMargin(tblCellMar, "bottom");
                if (table.DefaultCellPaddingLeftPt == null) table.DefaultCellPaddingLeftPt = ParseCellMargin(tblCellMar, "left") ?? ParseCellMargin(tblCellMar, "start");
                if (table.DefaultCellPaddingRightPt == null) table.DefaultCellPaddingRightPt = ParseCellMargin(tblCellMar, "right") ?? ParseCellMargin(tblCellMar, "end");
            }
        }

        /// <summary>
        /// Only margins typed dxa are used, converted from twips to points. A missing side, a
        /// missing w, or any other type such as nil or pct gives null.
        /// </summary>
        private double? ParseCellMargin(XElement tcMar, string side)
        {
            var elem = tcMar.Element(w + side);
            if (elem == null) return null;
            string val = (string)elem.Attribute(w + "w");
            string type = (string)elem.Attribute(w + "type");
            if (val != null && (type == "dxa"))
                return HtmlConverterHelpers.TwipsToPt(HtmlConverterHelpers.ParseDouble(val));
            return null;
        }

        /// <summary>
        /// Builds one conditional format per tblStylePr, keyed by its type with case ignored;
        /// entries without a type are skipped. A type listed twice keeps its last entry. The result
        /// is null rather than empty when the style is missing or defines no conditions.
        /// </summary>
        private Dictionary<string, SemanticTableConditionalFormat> ParseTableStyleConditionals(string styleId)
        {
            if (string.IsNullOrEmpty(styleId)) return null;
            if (_document._styles?.Root == null) return null;

            var tableStyle = _document._styles.Root.Elements(w + "style")
                .FirstOrDefault(e => (string)e.Attribute(w + "styleId") == styleId);
            if (tableStyle == null) return null;

            var cnfDict = new Dictionary<string, SemanticTableConditionalFormat>(StringComparer.OrdinalIgnoreCase);

            foreach (var tblStylePr in tableStyle.Elements(w + "tblStylePr"))
            {
                string type = (string)tblStylePr.Attribute(w + "type");
                if (string.IsNullOrEmpty(type)) continue;

                var format = new SemanticTableConditionalFormat();

                var tcPr = tblStylePr.Element(w + "tcPr");
                var shd = tcPr?.Element(w + "shd");
                if (shd != null)
                {
                    string fill = (string)shd.Attribute(w + "fill");
                    // Shading is taken only from a non-empty fill other than auto. Text color
                    // likewise skips auto, so these conditions leave the cell's own color in
                    // place.
                    if (!string.IsNullOrEmpty(fill) && fill != "auto")
                    {
                        format.BackgroundColor = HtmlConverterHelpers.ConvertDocxColor(fill);
                    }
                }

                var rPr = tblStylePr.Element(w + "rPr");
                if (rPr != null)
                {
                    var b = rPr.Element(w + "b");
                    if (b != null)
                    {
                        string val = (string)b.Attribute(w + "val");
                        format.IsBold = (val == null || val == "1" || val == "true");
                    }
                    var i = rPr.Element(w + "i");
                    if (i != null)
                    {
                        string val = (string)i.Attribute(w + "val");
                        format.IsItalic = (val == null || val == "1" || val == "true");
                    }
                    var color = rPr.Element(w + "color");
                    if (color != null)
                    {
                        string val = (string)color.Attribute(w + "val");
                        if (val != null && val != "auto")
                            format.TextColor = HtmlConverterHelpers.ConvertDocxColor(val);
                    }
                }

                var tcBorders = tcPr?.Element(w + "tcBorders");
                if (tcBorders != null)
                {
                    format.BorderTop = ParseConditionalBorder(tcBorders, "top");
                    format.BorderBottom = ParseConditionalBorder(tcBorders, "bottom");
                    format.BorderLeft = ParseConditionalBorder(tcBorders, "left") ?? ParseConditionalBorder(tcBorders, "start");
                    format.BorderRight = ParseConditionalBorder(tcBorders, "right") ?? ParseConditionalBorder(tcBorders, "end");
                }

                cnfDict[type] = format;
            }

            return cnfDict.Count > 0 ? cnfDict : null;
        }

        /// <summary>
        /// Returns a CSS border shorthand rather than a SemanticBorder. sz is in eighths of a
        /// point, so sz="12" gives "1.5pt solid " followed by the converted color. A missing or
        /// zero sz gives 0.5pt, and a missing color or auto gives #000000. Unlike ParseBorder, none
        /// and nil return null here.
        /// </summary>
        private string ParseConditionalBorder(XElement tcBorders, string side)
        {
            var elem = tcBorders.Element(w + side);
            if (elem == null) return null;
            string val = (string)elem.Attribute(w + "val");
            if (val == "none" || val == "nil") return null;
            string sz = (string)elem.Attribute(w + "sz");
            string color = (string)elem.Attribute(w + "color");
            double widthEighthsPt = 0;
            if (sz != null)
                double.TryParse(sz, NumberStyles.Any, CultureInfo.InvariantCulture, out widthEighthsPt);
            double widthPt = widthEighthsPt > 0 ? widthEighthsPt / 8.0 : 0.5;
            string c = HtmlConverterHelpers.ConvertDocxColor(color);
            if (c == null || color == "auto") c = "#000000";
            // double and triple both map to CSS double, dotted stays dotted, dashed and
            // dashSmallGap become dashed, and every other style becomes solid. InvariantCulture
            // keeps a period as the decimal separator in the width.
            string cssStyle = (val == "double" || val == "triple") ? "double" :
                              (val == "dotted") ? "dotted" :
                              (val == "dashed" || val == "dashSmallGap") ? "dashed" : "solid";
            return string.Format(CultureInfo.InvariantCulture, "{0}pt {1} {2}", widthPt, cssStyle, c);
        }

        /// <summary>
        /// Only tag and alias are read from sdtPr. Block children of sdtContent are parsed like
        /// body content and added to both Content and Children, so nested controls and tables are
        /// kept.
        /// </summary>
        private SemanticContentControl ParseContentControl(XElement sdtElement)
        {
            var cc = new SemanticContentControl();
            var sdtPr = sdtElement.Element(w + "sdtPr");
            if (sdtPr != null)
            {
                var tag = sdtPr.Element(w + "tag");
                if (tag != null) cc.Tag = (string)tag.Attribute(w + "val");
                var alias = sdtPr.Element(w + "alias");
                if (alias != null) cc.Alias = (string)alias.Attribute(w + "val");
            }

            var sdtContent = sdtElement.Element(w + "sdtContent");
            if (sdtContent != null)
            {
                foreach (var el in sdtContent.Elements())
                {
                    var node = ParseBlockElement(el);
                    if (node != null) { cc.Content.Add(node); cc.Children.Add(node); }
                }
            }
            return cc;
        }

        /// <summary>
        /// A null document or root gives an empty list. Separator and continuation-separator
        /// entries are skipped. Every other note becomes a definition, even one without an id, and
        /// its block children are parsed like body content.
        /// </summary>
        private List<SemanticNoteDefinition> ParseNotes(XDocument notesDoc, bool isEndnote)
        {
            var list = new List<SemanticNoteDefinition>();
            if (notesDoc == null || notesDoc.Root == null) return list;

            string elementName = isEndnote ? "endnote" : "footnote";
            foreach (var notes in notesDoc.Root.Elements(w + elementName))
            {
                string id = (string)notes.Attribute(w + "id");
                string type = (string)notes.Attribute(w + "type");
                if (type == "separator" || type == "continuationSeparator") continue;

                var def = new SemanticNoteDefinition { Id = id, IsEndnote = isEndnote };
                foreach (var el in notes.Elements())
                {
                    var node = ParseBlockElement(el);
                    if (node != null) def.Content.Add(node);
                }
                list.Add(def);
            }
            return list;
        }

        private List<SemanticCommentDefinition> ParseComments()
        {
            return new List<SemanticCommentDefinition>();
        }

        /// <summary>
        /// Reference type "first" and "even" go to their own lists, and any other type, or none,
        /// goes to the default list. References without an id are skipped. Two references of the
        /// same type append to the same list, and each reference loads and parses its part anew.
        /// </summary>
        private void ParseSectionHeadersFooters(XElement sectPr, SemanticSection section, bool isHeader)
        {
            var refs = sectPr.Elements(w + (isHeader ? "headerReference" : "footerReference"));
            foreach (var refElem in refs)
            {
                string type = (string)refElem.Attribute(w + "type");
                string rId = (string)refElem.Attribute(r + "id");
                if (string.IsNullOrEmpty(rId)) continue;

                var targetList = isHeader ?
                    (type == "first" ? section.HeaderContentFirst : type == "even" ? section.HeaderContentEven : section.HeaderContent) :
                    (type == "first" ? section.FooterContentFirst : type == "even" ? section.FooterContentEven : section.FooterContent);

                var part = _relService.ResolveRelationshipPart(rId, null);
                if (part != null)
                {
                    XDocument partXml;
                    // The stream is closed as soon as the part is loaded, because XDocument.Load
                    // has already built the full in-memory tree by then.
                    using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
                        partXml = XDocument.Load(stream);

                    if (partXml.Root != null)
                    {
                        foreach (var el in partXml.Root.Elements())
                        {
                            var node = ParseBlockElement(el);
                            if (node != null) targetList.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces one declaration per w:font in the font table, in document order. Every child
        /// value is copied as a raw string, with no conversion. A missing font table gives an empty
        /// list.
        /// </summary>
        private List<SemanticFontDeclaration> ParseFontTable()
        {
            var fonts = new List<SemanticFontDeclaration>();
            if (_document._fontTable == null || _document._fontTable.Root == null) return fonts;

            foreach (var fontElem in _document._fontTable.Root.Elements(w + "font"))
            {
                var decl = new SemanticFontDeclaration();
                decl.FontName = (string)fontElem.Attribute(w + "name");

                var altName = fontElem.Element(w + "altName");
                if (altName != null) decl.AltName = (string)altName.Attribute(w + "val");

                var panose1 = fontElem.Element(w + "panose1");
                if (panose1 != null) decl.Panose = (string)panose1.Attribute(w + "val");

                var charset = fontElem.Element(w + "charset");
                if (charset != null) decl.Charset = (string)charset.Attribute(w + "val");

                var family = fontElem.Element(w + "family");
                if (family != null) decl.Family = (string)family.Attribute(w + "val");

                var pitch = fontElem.Element(w + "pitch");
                if (pitch != null) decl.Pitch = (string)pitch.Attribute(w + "val");

                string ct;
                // Only the regular face's content type is kept. The content types of the bold,
                // italic and bold-italic faces are read into a throwaway variable.
                decl.EmbeddedRegularData = ReadAndDeobfuscateFont(fontElem.Element(w + "embedRegular"), out ct);
                decl.EmbeddedRegularContentType = ct;

                string dummyCt;
                decl.EmbeddedBoldData = ReadAndDeobfuscateFont(fontElem.Element(w + "embedBold"), out dummyCt);
                decl.EmbeddedItalicData = ReadAndDeobfuscateFont(fontElem.Element(w + "embedItalic"), out dummyCt);
                decl.EmbeddedBoldItalicData = ReadAndDeobfuscateFont(fontElem.Element(w + "embedBoldItalic"), out dummyCt);

                fonts.Add(decl);
            }
            return fonts;
        }

        /// <summary>
        /// Resolves the embed relationship against the font table part rather than the main
        /// document part. It reads the whole part into a byte array and records the part's content
        /// type. It returns what the HtmlConverterHelpers call makes of those bytes and the fontKey
        /// attribute. A missing element, id or part gives null, with contentType left null.
        /// </summary>
        private byte[] ReadAndDeobfuscateFont(XElement embedElement, out string contentType)
        {
            contentType = null;
            if (embedElement == null) return null;
            string rId = (string)embedElement.Attribute(r + "id");
            if (string.IsNullOrEmpty(rId)) return null;

            var part = _relService.ResolveRelationshipPart(rId, _document._fontTablePart);
            if (part == null) return null;

            byte[] data;
            using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                data = ms.ToArray();
            }

            contentType = part.ContentType;

            string fontKey = (string)embedElement.Attribute(w + "fontKey");
            return HtmlConverterHelpers.DeobfuscateEmbeddedFont(data, fontKey);
        }

        /// <summary>
        /// Returns null for an absent element and an explicit "none" border of width 0 for val none
        /// or nil. Otherwise the raw val is kept as the style, defaulting to "single". sz is
        /// eighths of a point, so sz="4" gives 0.5 and sz="12" gives 1.5, and a missing sz also
        /// gives 0.5. The color defaults to #000000 when conversion yields null. space is stored
        /// without conversion.
        /// </summary>
        private SemanticBorder ParseBorder(XElement borderElement)
        {
            if (borderElement == null) return null;
            string val = (string)borderElement.Attribute(w + "val");
            if (val == "none" || val == "nil") return new SemanticBorder { Style = "none", WidthPt = 0, Color = null };

            var border = new SemanticBorder();
            border.Style = val ?? "single";
            border.Color = HtmlConverterHelpers.ConvertDocxColor((string)borderElement.Attribute(w + "color")) ?? "#000000";

            string sz = (string)borderElement.Attribute(w + "sz");
            if (sz != null) border.WidthPt = HtmlConverterHelpers.ParseDouble(sz) / 8.0;
            else border.WidthPt = 0.5;

            string space = (string)borderElement.Attribute(w + "space");
            if (space != null) border.SpacePt = HtmlConverterHelpers.ParseDouble(space);

            return border;
        }

        /// <summary>
        /// A null or empty value, "left", "start" and any unknown value all give Left. "right" and
        /// "end" give Right, and "both" and "distribute" give Justify.
        /// </summary>
        private SemanticAlignment MapAlignment(string val)
        {
            if (string.IsNullOrEmpty(val)) return SemanticAlignment.Left;
            switch (val)
            {
                case "center": return SemanticAlignment.Center;
                case "right": case "end": return SemanticAlignment.Right;
                case "both": case "distribute": return SemanticAlignment.Justify;
                default: return SemanticAlignment.Left;
            }
        }

        /// <summary>
        /// Matches only AlternateContent in the markup-compatibility namespace. Children of Choice
        /// are tried in order and the first that parses wins. Fallback is consulted only when
        /// Choice yields nothing, so content spread over several children produces a single node.
        /// </summary>
        private SemanticNode TryParseAlternateContent(XElement element)
        {
            if (element.Name.LocalName == "AlternateContent" && element.Name.Namespace == mc)
            {
                var choice = element.Element(mc + "Choice");
                if (choice != null)
                {
                    foreach (var child in choice.Elements())
                    {
                        var result = ParseBlockElement(child);
                        if (result != null) return result;
                    }
                }
                var fallback = element.Element(mc + "Fallback");
                if (fallback != null)
                {
                    foreach (var child in fallback.Elements())
                    {
                        var result = ParseBlockElement(child);
                        if (result != null) return result;
                    }
                }
            }
            return null;
        }
    }
}
