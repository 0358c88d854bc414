/*
 * Splits a loaded WordprocessingML document into several new Document instances, with split points
 * chosen by section breaks, heading styles, bookmarks, content-control tags, page breaks or column
 * breaks. Split casts the options to the subtype that matches Criteria and hands them to one
 * splitter. Each splitter walks the direct children of w:body in order and groups them into
 * chunks. CreateSectionDocument turns each chunk into a fresh document by deep-copying the chunk.
 * ExportAppliedStylesAndSettings then copies styles, numbering, fonts, media, charts, hyperlinks,
 * headers, footers, notes and comments from the source package, because the cloned XML still
 * refers to the source's parts and relationship ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO.Packaging;
using System.IO;
using System.Text.RegularExpressions;
namespace Xceed.Document.NET
{
    /// <summary>
    /// Holds one source document and one options object; Split does all the work from these two
    /// values.
    /// </summary>
    internal class DocumentSplitter
    {
        /// <summary>
        /// _document is the source whose package and XML every splitter and export step reads.
        /// _options is kept as the base type and is cast to the subtype that matches its Criteria
        /// inside Split.
        /// </summary>
        readonly Document _document;
        readonly SplitOptions _options;
        internal DocumentSplitter(Document document, SplitOptions options)
        {
            // Both arguments are required, and a null for either throws ArgumentNullException
            // before any field is set.
            if (document == null) throw new ArgumentNullException(nameof(document));
            if (options == null) throw new ArgumentNullException(nameof(options));
            _document = document;
            _options = options;
        }
        /// <summary>
        /// Returns the list built by the selected splitter, after optionally retitling each result.
        /// Each cast must match the options' runtime type: Criteria Headings with an options object
        /// that is not HeadingSplitOptions throws InvalidCastException.
        /// </summary>
        internal List<Document> Split()
        {
            List<Document> documents;
            switch (_options.Criteria)
            {
                case SplitCriteria.Headings:
                    documents = SplitByHeadings((HeadingSplitOptions)_options);
                    break;
                case SplitCriteria.Sections:
                    documents = SplitBySections((SectionSplitOptions)_options);
                    break;
                case SplitCriteria.Bookmarks:
                    documents = SplitByBookmarks((BookmarkSplitOptions)_options);
                    break;
                case SplitCriteria.Placeholders:
                    documents = SplitByPlaceholders((PlaceholderSplitOptions)_options);
                    break;
                case SplitCriteria.PageBreaks:
                    documents = SplitByPageBreaks((PageBreakSplitOptions)_options);
                    break;
                case SplitCriteria.ColumnBreaks:
                    documents = SplitByColumnBreaks((ColumnBreakSplitOptions)_options);
                    break;
                default:
                    // Reached for any Criteria value outside the six handled cases, such as an
                    // undefined enum value cast from an integer.
                    throw new ArgumentException("Invalid split criteria specified.");
            }
            // NameSelector runs after splitting and gets each document with its zero-based
            // position. A non-empty result replaces any dc:title a splitter already set, while a
            // null or empty result leaves the earlier title in place.
            if (_options.NameSelector != null)
            {
                for (int index = 0; index < documents.Count; index++)
                {
                    var generatedName = _options.NameSelector(documents[index], index);
                    if (!string.IsNullOrEmpty(generatedName))
                    {
                        // Failures while writing the title are ignored, so one bad name does not
                        // stop the remaining documents from being named.
                        try { documents[index].AddCoreProperty("dc:title", generatedName); } catch { }
                    }
                }
            }
            return documents;
        }
        /// <summary>
        /// Unlike the chunk splitters, this walk keeps body-level sectPr elements. Each produced
        /// document receives the sectPr of the section break that closed its chunk.
        /// </summary>
        private List<Document> SplitBySections(SectionSplitOptions options)
        {
            var newDocuments = new List<Document>();
            var body = _document._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName));
            // A missing or childless body yields an empty list.
            if (body == null || !body.HasElements) return RemoveEmpty(newDocuments);
            var bodyElements = body.Elements().ToList();
            var currentSectionContent = new List<XElement>();
            XElement currentSectionProperties = null;
            bool foundSectionBreak = false;
            // Walk the body in document order. An element carrying a sectPr ends
            // the current section. Any section whose break type is not in
            // options.SectionBreakTypes has its terminator ignored so the chunk
            // is absorbed into the following chunk.
            for (int i = 0; i < bodyElements.Count; i++)
            {
                var element = bodyElements[i];
                var elementSectPr = GetSectionProperties(element);
                // A terminator whose break type is filtered out becomes ordinary content. The
                // element stays in the chunk, but its sectPr is not remembered as the chunk's
                // properties.
                if (elementSectPr != null && !MatchesSectionBreakType(elementSectPr, options.SectionBreakTypes))
                    elementSectPr = null;
                if (elementSectPr != null)
                {
                    foundSectionBreak = true;
                    currentSectionContent.Add(element);
                    // The latest accepted sectPr wins. When a chunk spans several breaks because
                    // of MinimumElementsPerSection, the properties of its last break are the ones
                    // used.
                    currentSectionProperties = elementSectPr;
                    // Example: with MinimumElementsPerSection 3 and breaks carried by elements 2
                    // and 5, the first break leaves a 2-element chunk open. The second break
                    // flushes elements 1 to 5 as one document.
                    if (currentSectionContent.Count >= options.MinimumElementsPerSection)
                    {
                        AddSectionDocument(newDocuments, _document, currentSectionContent, currentSectionProperties);
                        currentSectionContent = new List<XElement>();
                        currentSectionProperties = null;
                    }
                }
                else if (i == bodyElements.Count - 1)
                {
                    // Final element: flush whatever has been accumulated.
                    currentSectionContent.Add(element);
                    // When no accepted break has set properties for the tail, it gets either a
                    // copy of the source's body-level sectPr (InheritSectionProperties) or the
                    // built-in layout. If the body ends with its own sectPr, that element is the
                    // final element and is copied into the chunk. CreateSectionDocument then keeps
                    // it and ignores the properties passed here.
                    var sectionProperties = currentSectionProperties ?? (options.InheritSectionProperties ? GetDefaultSectionProperties(_document) : CreateDefaultSectionProperties());
                    AddSectionDocument(newDocuments, _document, currentSectionContent, sectionProperties);
                }
                else
                {
                    currentSectionContent.Add(element);
                }
            }
            // If no section breaks were found, emit the whole body once.
            if (!foundSectionBreak && newDocuments.Count == 0 && bodyElements.Any())
            {
                AddSectionDocument(newDocuments, _document, bodyElements.ToList(), GetDefaultSectionProperties(_document));
            }
            return RemoveEmpty(newDocuments);
        }
        /// <summary>
        /// Checks whether a section's break type (carried in its sectPr's
        /// <c>w:type</c> element) is accepted by the caller's bitmask.
        /// </summary>
        private bool MatchesSectionBreakType(XElement sectPr, SectionBreakTypes allowedTypes)
        {
            // Zero accepts no break type, so every terminator is ignored and the whole body
            // reaches the final-element branch as one chunk.
            if (allowedTypes == 0)
                return false;
            if (allowedTypes == SectionBreakTypes.All)
                return true;
            // A sectPr without w:type, or with a w:type that lacks w:val, counts as nextPage,
            // which is the WordprocessingML default.
            string typeValue = sectPr
                .Element(XName.Get("type", Document.w.NamespaceName))
                ?.Attribute(XName.Get("val", Document.w.NamespaceName))?.Value ?? "nextPage";
            SectionBreakTypes mapped;
            switch (typeValue)
            {
                case "nextPage": mapped = SectionBreakTypes.NextPage; break;
                case "continuous": mapped = SectionBreakTypes.Continuous; break;
                case "evenPage": mapped = SectionBreakTypes.EvenPage; break;
                case "oddPage": mapped = SectionBreakTypes.OddPage; break;
                case "nextColumn": mapped = SectionBreakTypes.NextColumn; break;
                // Unrecognized type values are treated as NextPage rather than rejected.
                default: mapped = SectionBreakTypes.NextPage; break;
            }
            // Bitmask test example: with allowed NextPage|OddPage, a continuous section maps to
            // Continuous, the AND is zero, and the break is ignored.
            return (allowedTypes & mapped) != 0;
        }
        /// <summary>
        /// Empty content adds nothing. Otherwise the document is built and its referenced parts are
        /// exported before it is appended, so a failure leaves no half-built entry in the list.
        /// </summary>
        private void AddSectionDocument(List<Document> documents, Document fileToSplit, List<XElement> content, XElement sectPr)
        {
            if (content == null || !content.Any()) return;
            try
            {
                Document newDoc = CreateSectionDocument(content, sectPr, fileToSplit);
                if (newDoc != null)
                {
                    ExportAppliedStylesAndSettings(fileToSplit, newDoc, content);
                    documents.Add(newDoc);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message holds the original
                // type name, message and stack trace. The original exception is not attached as
                // InnerException.
                throw new Exception($"{ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}");
            }
        }
        /// <summary>
        /// Builds a new Document for a section. Any sectPr embedded in a
        /// <c>pPr</c> is stripped from the copied content. A trailing
        /// body-level <c>sectPr</c> is then attached if one is provided by
        /// the caller and is not already present.
        /// </summary>
        private Document CreateSectionDocument(List<XElement> content, XElement sectPr, Document fileToSplit)
        {
            // After PrepareDocument, the new document's main part has a body. The next step
            // empties that body so only cloned chunk content ends up in it.
            Document newDoc = new Document(null, null);
            Document.PrepareDocument(ref newDoc, DocumentTypes.Document);
            var bodyElement = newDoc._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName));
            if (bodyElement != null)
            {
                bodyElement.RemoveAll();
                foreach (var element in content)
                {
                    // Each element is deep-copied, so the new document shares no XElement nodes
                    // with the source body.
                    XElement clonedElement = new XElement(element);
                    if (clonedElement != null)
                    {
                        // Only a sectPr under the element's own pPr is removed, so the new body
                        // does not keep the source's top-level paragraph section breaks. A sectPr
                        // in a more deeply nested paragraph, such as one inside a table cell, is
                        // not touched.
                        var pPr = clonedElement.Element(XName.Get("pPr", Document.w.NamespaceName));
                        if (pPr != null)
                        {
                            var embedded = pPr.Element(XName.Get("sectPr", Document.w.NamespaceName));
                            if (embedded != null) embedded.Remove();
                        }
                        bodyElement.Add(clonedElement);
                    }
                }
                // The passed sectPr is appended as the last body child only when the cloned
                // content has no body-level sectPr, so the body never ends up with two.
                if (bodyElement.Element(XName.Get("sectPr", Document.w.NamespaceName)) == null && sectPr != null)
                    bodyElement.Add(new XElement(sectPr));
                // Core and custom properties are copied into every part document. Each result
                // therefore starts with the source's metadata, including its title, until
                // AppendChunkDocument or Split overwrites dc:title.
                CopyDocumentProperties(newDoc, fileToSplit);
            }
            return newDoc;
        }
        /// <summary>
        /// Looks in the element's pPr first and returns its sectPr or null. Only when there is no
        /// pPr at all does it look for a sectPr directly under the element. A table, or a
        /// body-level sectPr itself, therefore yields null.
        /// </summary>
        private XElement GetSectionProperties(XElement element)
        {
            if (element == null) return null;
            var pPr = element.Element(XName.Get("pPr", Document.w.NamespaceName));
            if (pPr != null)
            {
                return pPr.Element(XName.Get("sectPr", Document.w.NamespaceName));
            }
            return element.Element(XName.Get("sectPr", Document.w.NamespaceName));
        }
        /// <summary>
        /// Copies core and custom document properties from the source document
        /// to a newly created document.
        /// </summary>
        private void CopyDocumentProperties(Document newDoc, Document fileToSplit)
        {
            // Core properties are copied by key and value; custom properties are re-added from
            // their stored values.
            foreach (var prop in fileToSplit.CoreProperties)
            {
                newDoc.AddCoreProperty(prop.Key, prop.Value);
            }
            foreach (var prop in fileToSplit.CustomProperties)
            {
                newDoc.AddCustomProperty(prop.Value);
            }
        }
        /// <summary>
        /// Returns a detached copy of the source's body-level sectPr, so edits on the new document
        /// cannot reach the source element. When the source has none, it falls back to the built-in
        /// layout.
        /// </summary>
        private XElement GetDefaultSectionProperties(Document fileToSplit)
        {
            var body = fileToSplit._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName));
            if (body != null)
            {
                var sectPr = body.Element(XName.Get("sectPr", Document.w.NamespaceName));
                if (sectPr != null)
                {
                    return new XElement(sectPr);
                }
            }
            return CreateDefaultSectionProperties();
        }
        private XElement CreateDefaultSectionProperties()
        {
            // The built-in section uses twentieths of a point. 12240 by 15840 is 8.5 by 11 inches,
            // margins of 1440 are one inch, and header and footer distances of 720 are half an
            // inch. It carries no header or footer references.
            return XElement.Parse(@"<w:sectPr xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main"">
                                <w:pgSz w:w=""12240"" w:h=""15840""/>
                                <w:pgMar w:top=""1440"" w:right=""1440"" w:bottom=""1440"" w:left=""1440"" w:header=""720"" w:footer=""720"" w:gutter=""0""/>
                                <w:cols w:space=""720""/>
                                <w:docGrid w:linePitch=""360""/>
                              </w:sectPr>");
        }
        /// <summary>
        /// Each matching heading starts a new chunk, and elements before the first heading form an
        /// untitled chunk of their own. Example: body [p, Heading1 'Intro', p, p, Heading2
        /// 'Details', p] with levels {1,2} and the marker included yields [p], then [Heading1, p,
        /// p] titled Intro, then [Heading2, p] titled Details.
        /// </summary>
        private List<Document> SplitByHeadings(HeadingSplitOptions options)
        {
            var documents = new List<Document>();
            var body = _document._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName));
            if (body == null) return documents;
            var acceptedLevels = BuildAcceptedHeadingLevels(options);
            // Custom style ids compare without regard to case, and a null list means there are no
            // custom headings.
            var customStyleIds = new HashSet<string>(options.CustomHeadingStyleIds ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
            // The body-level sectPr is left out of the walk so it never lands in a chunk;
            // AppendChunkDocument supplies each chunk's section properties instead.
            var bodyElements = body.Elements().Where(e => !IsBodyLevelSectPr(e)).ToList();
            List<XElement> currentChunk = new List<XElement>();
            string currentTitle = null;
            for (int i = 0; i < bodyElements.Count; i++)
            {
                var element = bodyElements[i];
                if (IsHeadingElementMatching(element, acceptedLevels, customStyleIds, out int headingLevel, out string headingText))
                {
                    if (currentChunk.Any())
                    {
                        AppendChunkDocument(documents, currentChunk, currentTitle, options);
                    }
                    // The heading text becomes the next chunk's title even when the heading
                    // paragraph itself is excluded from the chunk.
                    currentTitle = headingText;
                    currentChunk = new List<XElement>();
                    if (options.IncludeSplitMarkerInNewDocument)
                    {
                        currentChunk.Add(element);
                    }
                }
                else
                {
                    currentChunk.Add(element);
                }
            }
            if (currentChunk.Any())
            {
                AppendChunkDocument(documents, currentChunk, currentTitle, options);
            }
            // This covers the case where nothing was added. Examples are a body made of a single
            // heading that was excluded as the marker, or every chunk being rejected by
            // SkipEmptyDocuments. The whole body is then tried once as an untitled chunk, which
            // SkipEmptyDocuments can still reject.
            if (documents.Count == 0 && bodyElements.Any())
            {
                AppendChunkDocument(documents, bodyElements.ToList(), null, options);
            }
            return RemoveEmpty(documents);
        }
        /// <summary>
        /// A non-empty SpecificHeadingLevels list takes precedence and keeps only values from 1 to
        /// 9. Otherwise HeadingLevel is clamped to 1..9 and every level up to it is accepted.
        /// Examples: HeadingLevel 2 gives {1,2}, 0 gives {1}, 12 gives 1 to 9, and a specific list
        /// {0, 3, 10} gives {3}.
        /// </summary>
        private HashSet<int> BuildAcceptedHeadingLevels(HeadingSplitOptions options)
        {
            var accepted = new HashSet<int>();
            if (options.SpecificHeadingLevels != null && options.SpecificHeadingLevels.Count > 0)
            {
                foreach (var level in options.SpecificHeadingLevels)
                {
                    if (level >= 1 && level <= 9) accepted.Add(level);
                }
            }
            else
            {
                int cap = options.HeadingLevel;
                if (cap < 1) cap = 1;
                if (cap > 9) cap = 9;
                for (int i = 1; i <= cap; i++) accepted.Add(i);
            }
            return accepted;
        }
        private bool IsHeadingElementMatching(XElement element, HashSet<int> acceptedLevels, HashSet<string> customStyleIds, out int headingLevel, out string headingText)
        {
            headingLevel = 0;
            headingText = null;
            // Only direct w:p body children are tested, so headings inside tables or block content
            // controls never start a chunk.
            if (element == null || element.Name.LocalName != "p") return false;
            var pStyle = element.Element(XName.Get("pPr", Document.w.NamespaceName))
                ?.Element(XName.Get("pStyle", Document.w.NamespaceName));
            if (pStyle == null) return false;
            string styleId = pStyle.Attribute(XName.Get("val", Document.w.NamespaceName))?.Value;
            if (string.IsNullOrEmpty(styleId)) return false;
            // Built-in heading ids are matched by prefix, ignoring case, and the rest of the id is
            // parsed as the level: 'Heading2' gives 2 and 'heading3' gives 3. An id such as
            // 'HeadingTitle' fails the parse and is then checked against the custom list.
            if (styleId.StartsWith("Heading", StringComparison.OrdinalIgnoreCase))
            {
                int level;
                if (int.TryParse(styleId.Substring("Heading".Length), out level) && acceptedLevels.Contains(level))
                {
                    headingLevel = level;
                    headingText = ExtractText(element);
                    return true;
                }
            }
            // Custom heading styles match whatever their level and report level 0.
            if (customStyleIds.Contains(styleId))
            {
                headingLevel = 0;
                headingText = ExtractText(element);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Chunks the body the same way as the heading split, with an element that holds a
        /// qualifying bookmarkStart as the split point. The regex is built once with default
        /// options, so it is case-sensitive, and an invalid pattern throws before the walk starts.
        /// </summary>
        private List<Document> SplitByBookmarks(BookmarkSplitOptions options)
        {
            var documents = new List<Document>();
            var body = _document._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName));
            if (body == null) return documents;
            Regex pattern = string.IsNullOrEmpty(options.BookmarkNamePattern)
                ? null
                : new Regex(options.BookmarkNamePattern);
            var bodyElements = body.Elements().Where(e => !IsBodyLevelSectPr(e)).ToList();
            List<XElement> currentChunk = new List<XElement>();
            string currentTitle = null;
            for (int i = 0; i < bodyElements.Count; i++)
            {
                var element = bodyElements[i];
                if (IsBookmarkSplitPoint(element, options, pattern, out string bookmarkName))
                {
                    if (currentChunk.Any())
                    {
                        AppendChunkDocument(documents, currentChunk, currentTitle, options);
                    }
                    // The bookmark name becomes the title only when UseBookmarkNameAsDocumentName
                    // is on; otherwise the chunk stays untitled.
                    currentTitle = options.UseBookmarkNameAsDocumentName ? bookmarkName : null;
                    currentChunk = new List<XElement>();
                    if (options.IncludeSplitMarkerInNewDocument)
                    {
                        currentChunk.Add(element);
                    }
                }
                else
                {
                    currentChunk.Add(element);
                }
            }
            if (currentChunk.Any())
            {
                AppendChunkDocument(documents, currentChunk, currentTitle, options);
            }
            if (documents.Count == 0 && bodyElements.Any())
            {
                AppendChunkDocument(documents, bodyElements.ToList(), null, options);
            }
            return RemoveEmpty(documents);
        }
        private bool IsBookmarkSplitPoint(XElement element, BookmarkSplitOptions options, Regex pattern, out string bookmarkName)
        {
            bookmarkName = null;
            if (element == null) return false;
            // Searches the element and all its descendants, so a bookmark inside a run or a table
            // cell makes the whole top-level element a split point. The first bookmarkStart that
            // passes every filter wins and supplies the name.
            var bookmarkStarts = element.DescendantsAndSelf(XName.Get("bookmarkStart", Document.w.NamespaceName));
            foreach (var bm in bookmarkStarts)
            {
                var name = bm.Attribute(XName.Get("name", Document.w.NamespaceName))?.Value;
                if (string.IsNullOrEmpty(name)) continue;
                // Names that begin with an underscore count as internal. Scope UserOnly skips
                // them, InternalOnly keeps only them, and any other Scope value keeps both kinds.
                bool isInternal = name.StartsWith("_");
                switch (options.Scope)
                {
                    case BookmarkScope.UserOnly: if (isInternal) continue; break;
                    case BookmarkScope.InternalOnly: if (!isInternal) continue; break;
                }
                // A pattern, when given, overrides the BookmarkNames list, and with neither every
                // named bookmark in scope is a split point. The list comparison uses the caller's
                // NameComparison, so 'Intro' matches 'intro' only under a case-insensitive
                // comparison.
                if (pattern != null)
                {
                    if (!pattern.IsMatch(name)) continue;
                }
                else if (options.BookmarkNames != null && options.BookmarkNames.Count > 0)
                {
                    if (!options.BookmarkNames.Any(n => string.Equals(n, name, options.NameComparison))) continue;
                }
                bookmarkName = name;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Chunks the body like the bookmark split, with content controls (w:sdt) chosen by tag,
        /// alias and content type as split points. When UsePlaceholderTagAsDocumentName is on, the
        /// title is the control's tag, or its alias when it has no tag.
        /// </summary>
        private List<Document> SplitByPlaceholders(PlaceholderSplitOptions options)
        {
            var documents = new List<Document>();
            var body = _document._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName));
            if (body == null) return documents;
            Regex pattern = string.IsNullOrEmpty(options.TagPattern)
                ? null
                : new Regex(options.TagPattern);
            var bodyElements = body.Elements().Where(e => !IsBodyLevelSectPr(e)).ToList();
            List<XElement> currentChunk = new List<XElement>();
            string currentTitle = null;
            for (int i = 0; i < bodyElements.Count; i++)
            {
                var element = bodyElements[i];
                if (IsPlaceholderSplitPoint(element, options, pattern, out string placeholderTag))
                {
                    if (currentChunk.Any())
                    {
                        AppendChunkDocument(documents, currentChunk, currentTitle, options);
                    }
                    currentTitle = options.UsePlaceholderTagAsDocumentName ? placeholderTag : null;
                    currentChunk = new List<XElement>();
                    if (options.IncludeSplitMarkerInNewDocument)
                    {
                        currentChunk.Add(element);
                    }
                }
                else
                {
                    currentChunk.Add(element);
                }
            }
            if (currentChunk.Any())
            {
                AppendChunkDocument(documents, currentChunk, currentTitle, options);
            }
            if (documents.Count == 0 && bodyElements.Any())
            {
                AppendChunkDocument(documents, bodyElements.ToList(), null, options);
            }
            return RemoveEmpty(documents);
        }
        /// <summary>
        /// Decides whether an element is a split point for the placeholder
        /// split. Checks the element itself when it is a block-level SDT,
        /// otherwise the SDT elements among its descendants.
        /// </summary>
        private bool IsPlaceholderSplitPoint(XElement element, PlaceholderSplitOptions options, Regex tagPattern, out string placeholderTag)
        {
            placeholderTag = null;
            if (element == null) return false;
            IEnumerable<XElement> candidates;
            // A body-level content control is its own only candidate, so controls nested inside it
            // are never examined. Scope Inline rejects it outright.
            if (element.Name.LocalName == "sdt" && element.Name.NamespaceName == Document.w.NamespaceName)
            {
                if (options.Scope == PlaceholderScope.Inline) return false;
                candidates = new[] { element };
            }
            else
            {
                // For any other element, Scope 0 disables the search. Every other scope examines
                // each w:sdt below the element, such as inline controls inside a paragraph.
                if (options.Scope == 0) return false;
                candidates = element.Descendants(XName.Get("sdt", Document.w.NamespaceName));
            }
            foreach (var placeholder in candidates)
            {
                var sdtPr = placeholder.Element(XName.Get("sdtPr", Document.w.NamespaceName));
                if (sdtPr == null) continue;
                var tagElement = sdtPr.Element(XName.Get("tag", Document.w.NamespaceName));
                var aliasElement = sdtPr.Element(XName.Get("alias", Document.w.NamespaceName));
                string tag = tagElement?.Attribute(XName.Get("val", Document.w.NamespaceName))?.Value;
                string alias = aliasElement?.Attribute(XName.Get("val", Document.w.NamespaceName))?.Value;
                // The content-type filter is skipped for All. Otherwise a control whose detected
                // type is outside the mask is passed over; for example, ContentTypes
                // PlainText|DatePicker skips a control with w:dropDownList.
                if (options.ContentTypes != PlaceholderContentTypes.All)
                {
                    PlaceholderContentTypes detected = DetectPlaceholderType(sdtPr);
                    if ((options.ContentTypes & detected) == 0) continue;
                }
                // tagOrAliasSpecified is true only when a tag criterion exists, either a pattern
                // or a non-empty PlaceholderTags list. Aliases are tracked separately by
                // aliasSpecified.
                bool tagOrAliasSpecified = (tagPattern != null) ||
                                            (options.PlaceholderTags != null && options.PlaceholderTags.Count > 0);
                bool aliasSpecified = options.PlaceholderAliases != null && options.PlaceholderAliases.Count > 0;
                bool tagMatched = false;
                // A tag pattern takes precedence over the PlaceholderTags list. The list match
                // ignores case, while the regex is case-sensitive. A control without a tag never
                // satisfies a tag criterion.
                if (tagPattern != null)
                {
                    tagMatched = !string.IsNullOrEmpty(tag) && tagPattern.IsMatch(tag);
                }
                else if (options.PlaceholderTags != null && options.PlaceholderTags.Count > 0)
                {
                    tagMatched = !string.IsNullOrEmpty(tag) && options.PlaceholderTags.Contains(tag, StringComparer.OrdinalIgnoreCase);
                }
                bool aliasMatched = aliasSpecified && !string.IsNullOrEmpty(alias) && options.PlaceholderAliases.Contains(alias, StringComparer.OrdinalIgnoreCase);
                bool matched;
                // When both tag and alias criteria are given, either match is enough. When only
                // one kind is given, that kind must match. When neither is given, any candidate
                // that passed the type filter is a split point.
                if (tagOrAliasSpecified && aliasSpecified)
                    matched = tagMatched || aliasMatched;
                else if (tagOrAliasSpecified)
                    matched = tagMatched;
                else if (aliasSpecified)
                    matched = aliasMatched;
                else
                    matched = true;
                if (matched)
                {
                    // The reported name prefers the tag and falls back to the alias. It is null
                    // when the control has neither, which leaves the chunk untitled.
                    placeholderTag = !string.IsNullOrEmpty(tag) ? tag : alias;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks the type markers in a fixed order and returns the first one present. The checkbox
        /// marker is looked up in the Word 2010 wordml namespace rather than the main one. A
        /// control with none of these markers is reported as PlainText, so the type filter treats
        /// it as plain text.
        /// </summary>
        private PlaceholderContentTypes DetectPlaceholderType(XElement sdtPr)
        {
            string wordMlNamespace = Document.w.NamespaceName;
            if (sdtPr.Element(XName.Get("richText", wordMlNamespace)) != null) return PlaceholderContentTypes.RichText;
            if (sdtPr.Element(XName.Get("text", wordMlNamespace)) != null) return PlaceholderContentTypes.PlainText;
            if (sdtPr.Element(XName.Get("dropDownList", wordMlNamespace)) != null) return PlaceholderContentTypes.DropDownList;
            if (sdtPr.Element(XName.Get("comboBox", wordMlNamespace)) != null) return PlaceholderContentTypes.ComboBox;
            if (sdtPr.Element(XName.Get("date", wordMlNamespace)) != null) return PlaceholderContentTypes.DatePicker;
            if (sdtPr.Element(XName.Get("checkbox", "http://schemas.microsoft.com/office/word/2010/wordml")) != null) return PlaceholderContentTypes.CheckBox;
            if (sdtPr.Element(XName.Get("docPartList", wordMlNamespace)) != null || sdtPr.Element(XName.Get("docPartObj", wordMlNamespace)) != null) return PlaceholderContentTypes.BuildingBlockGallery;
            if (sdtPr.Element(XName.Get("picture", wordMlNamespace)) != null) return PlaceholderContentTypes.Picture;
            return PlaceholderContentTypes.PlainText;
        }
        /// <summary>
        /// Each element joins the current chunk before it is tested, so the element that holds the
        /// break ends the chunk it belongs to. An element counts once however many breaks it
        /// contains. Example: interval 2 with breaks in elements 3, 5 and 8 of 9 yields elements 1
        /// to 5, then 6 to 9.
        /// </summary>
        private List<Document> SplitByPageBreaks(PageBreakSplitOptions options)
        {
            var documents = new List<Document>();
            var body = _document._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName));
            if (body == null) return documents;
            var bodyElements = body.Elements().Where(e => !IsBodyLevelSectPr(e)).ToList();
            // An interval of zero or less is treated as 1, so every break splits.
            int interval = Math.Max(1, options.PageBreakInterval);
            int pageCounter = 0;
            List<XElement> currentChunk = new List<XElement>();
            for (int i = 0; i < bodyElements.Count; i++)
            {
                var element = bodyElements[i];
                currentChunk.Add(element);
                if (ContainsPageBreak(element, options.IncludeSectionPageBreaks))
                {
                    pageCounter++;
                    if (pageCounter >= interval)
                    {
                        // A MaxDocuments above zero caps the output: splitting stops once Count+1
                        // reaches the cap, which leaves the last slot for the remainder. With
                        // MaxDocuments 3, at most two documents come from splits, and everything
                        // after the second goes into the third.
                        if (options.MaxDocuments <= 0 || documents.Count + 1 < options.MaxDocuments)
                        {
                            AppendChunkDocument(documents, currentChunk, null, options);
                            currentChunk = new List<XElement>();
                            pageCounter = 0;
                        }
                    }
                }
            }
            // The tail after the last split, or the whole body if nothing split, goes through
            // AppendChunkDocument, which can still drop it when it is empty.
            if (currentChunk.Any())
            {
                AppendChunkDocument(documents, currentChunk, null, options);
            }
            return RemoveEmpty(documents);
        }
        /// <summary>
        /// A w:br counts only when its w:type is 'page' in any letter case. A w:br without a type
        /// is a line break and does not count.
        /// </summary>
        private bool ContainsPageBreak(XElement element, bool includeSectionPageBreaks)
        {
            if (element == null) return false;
            foreach (var br in element.Descendants(XName.Get("br", Document.w.NamespaceName)))
            {
                if (string.Equals(br.Attribute(XName.Get("type", Document.w.NamespaceName))?.Value, "page", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            // Section breaks count only when asked, through any sectPr that GetSectionProperties
            // finds. No type, nextPage, evenPage or oddPage counts as a page break, while
            // continuous and nextColumn do not.
            if (includeSectionPageBreaks)
            {
                var sectPr = GetSectionProperties(element);
                if (sectPr != null)
                {
                    string sectionBreakValue = sectPr.Element(XName.Get("type", Document.w.NamespaceName))?.Attribute(XName.Get("val", Document.w.NamespaceName))?.Value;
                    if (string.IsNullOrEmpty(sectionBreakValue) || sectionBreakValue == "nextPage" || sectionBreakValue == "evenPage" || sectionBreakValue == "oddPage")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Mirrors the page-break split but counts elements that hold a column break. With
        /// OnlyInMultiColumnSections on, a break counts only when the section containing it has two
        /// or more columns.
        /// </summary>
        private List<Document> SplitByColumnBreaks(ColumnBreakSplitOptions options)
        {
            var documents = new List<Document>();
            var body = _document._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName));
            if (body == null) return documents;
            var bodyElements = body.Elements().Where(e => !IsBodyLevelSectPr(e)).ToList();
            int interval = Math.Max(1, options.ColumnBreakInterval);
            int columnCounter = 0;
            List<XElement> currentChunk = new List<XElement>();
            for (int i = 0; i < bodyElements.Count; i++)
            {
                var element = bodyElements[i];
                currentChunk.Add(element);
                if (ContainsColumnBreak(element))
                {
                    if (!options.OnlyInMultiColumnSections || IsInMultiColumnSection(i, bodyElements))
                    {
                        columnCounter++;
                        if (columnCounter >= interval)
                        {
                            if (options.MaxDocuments <= 0 || documents.Count + 1 < options.MaxDocuments)
                            {
                                AppendChunkDocument(documents, currentChunk, null, options);
                                currentChunk = new List<XElement>();
                                columnCounter = 0;
                            }
                        }
                    }
                }
            }
            if (currentChunk.Any())
            {
                AppendChunkDocument(documents, currentChunk, null, options);
            }
            return RemoveEmpty(documents);
        }
        /// <summary>
        /// Matches a w:br of type 'column', in any letter case, anywhere inside the element.
        /// </summary>
        private bool ContainsColumnBreak(XElement element)
        {
            if (element == null) return false;
            foreach (var br in element.Descendants(XName.Get("br", Document.w.NamespaceName)))
            {
                if (string.Equals(br.Attribute(XName.Get("type", Document.w.NamespaceName))?.Value, "column", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A paragraph-level sectPr describes the section that ends at that paragraph, so the
        /// search runs forward from the element itself to the first sectPr, and that sectPr
        /// decides. With none ahead, the element is in the final section, described by the
        /// body-level sectPr. That sectPr is missing from the caller's filtered list, so it is read
        /// from the source body directly.
        /// </summary>
        private bool IsInMultiColumnSection(int elementIndex, List<XElement> bodyElements)
        {
            for (int i = elementIndex; i < bodyElements.Count; i++)
            {
                var sectPr = GetSectionProperties(bodyElements[i]);
                if (sectPr != null)
                {
                    return SectPrHasMultipleColumns(sectPr);
                }
            }
            var bodySectPr = _document._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName))?.Element(XName.Get("sectPr", Document.w.NamespaceName));
            return bodySectPr != null && SectPrHasMultipleColumns(bodySectPr);
        }
        /// <summary>
        /// A parseable w:num decides on its own, so num='1' means a single column even when w:col
        /// children exist. Without a usable num, the explicit w:col entries are counted. No w:cols
        /// at all means one column.
        /// </summary>
        private bool SectPrHasMultipleColumns(XElement sectPr)
        {
            var colsEl = sectPr.Element(XName.Get("cols", Document.w.NamespaceName));
            if (colsEl == null) return false;
            var numAttr = colsEl.Attribute(XName.Get("num", Document.w.NamespaceName));
            if (numAttr != null && int.TryParse(numAttr.Value, out int n)) return n >= 2;
            return colsEl.Elements(XName.Get("col", Document.w.NamespaceName)).Count() >= 2;
        }
        /// <summary>
        /// Builds and appends one document for a chunk from the chunk-based splitters. Empty input
        /// adds nothing, and with SkipEmptyDocuments a chunk that IsEmptyChunk judges empty is
        /// dropped as well.
        /// </summary>
        private void AppendChunkDocument(List<Document> documents, List<XElement> content, string title, SplitOptions options)
        {
            if (content == null || content.Count == 0) return;
            if (options.SkipEmptyDocuments && IsEmptyChunk(content)) return;
            try
            {
                // PreserveHeadersAndFooters gives the new document a copy of the source's
                // body-level sectPr, with its header and footer references and page setup;
                // otherwise it gets the built-in layout without references. These splitters remove
                // body-level sectPr from their chunks, so this value is always the one
                // CreateSectionDocument appends.
                XElement sectPr = options.PreserveHeadersAndFooters ? GetDefaultSectionProperties(_document) : CreateDefaultSectionProperties();
                Document newDoc = CreateSectionDocument(content, sectPr, _document);
                if (newDoc != null)
                {
                    ExportAppliedStylesAndSettings(_document, newDoc, content);
                    if (!string.IsNullOrEmpty(title))
                    {
                        // The chunk's title is stored as dc:title, and write failures are ignored.
                        // Split may overwrite it afterwards through NameSelector.
                        try { newDoc.AddCoreProperty("dc:title", title); } catch { }
                    }
                    documents.Add(newDoc);
                }
            }
            catch (Exception ex)
            {
                // Wrapped the same way as in AddSectionDocument: a plain Exception with the type,
                // message and stack trace in its text.
                throw new Exception($"{ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}");
            }
        }
        /// <summary>
        /// A chunk is empty when none of its elements has content. Tables and block content
        /// controls always count as content, and paragraphs count when they hold non-whitespace
        /// text, an image blip or a chart. Other body children, such as a bare bookmark marker, are
        /// ignored, and two paragraphs holding only spaces make an empty chunk.
        /// </summary>
        private bool IsEmptyChunk(List<XElement> content)
        {
            foreach (var el in content)
            {
                if (el.Name.LocalName == "tbl" || el.Name.LocalName == "sdt") return false;
                if (el.Name.LocalName == "p")
                {
                    if (!string.IsNullOrWhiteSpace(ExtractText(el))) return false;
                    if (el.Descendants(XName.Get("blip", Document.a.NamespaceName)).Any()) return false;
                    if (el.Descendants(XName.Get("chart", Document.c.NamespaceName)).Any()) return false;
                }
            }
            return true;
        }
        private List<Document> RemoveEmpty(List<Document> documents)
        {
            return documents;
        }
        /// <summary>
        /// Identifies a sectPr that is itself a body child; the chunk splitters filter these out of
        /// their walk.
        /// </summary>
        private bool IsBodyLevelSectPr(XElement element)
        {
            return element != null && element.Name.LocalName == "sectPr" && element.Name.NamespaceName == Document.w.NamespaceName;
        }
        /// <summary>
        /// Joins every w:t below the element in document order and trims the result, so runs
        /// 'Chapter ' and '1 ' give 'Chapter 1'. Text inside nested elements such as hyperlinks is
        /// included.
        /// </summary>
        private string ExtractText(XElement element)
        {
            if (element == null) return null;
            StringBuilder textBuilder = new StringBuilder();
            foreach (var textElement in element.Descendants(XName.Get("t", Document.w.NamespaceName)))
            {
                textBuilder.Append(textElement.Value);
            }
            return textBuilder.ToString().Trim();
        }
        /// <summary>
        /// Runs each export step in turn on the freshly built document. Each step writes parts and
        /// relationships into newDoc's package so that the ids left in the cloned XML resolve
        /// there.
        /// </summary>
        private void ExportAppliedStylesAndSettings(Document originalDoc, Document newDoc, List<XElement> sectionContent)
        {
            ExportAppliedStyles(originalDoc, newDoc, sectionContent);
            ExportAppliedNumbering(originalDoc, newDoc, sectionContent);
            ExportAppliedFonts(originalDoc, newDoc, sectionContent);
            ExportAppliedImagesAndCharts(originalDoc, newDoc, sectionContent);
            ExportAppliedHyperlinks(originalDoc, newDoc, sectionContent);
            ExportAppliedHeadersFooters(originalDoc, newDoc, sectionContent);
            ExportAppliedFootNotesAndEndNotes(originalDoc, newDoc, sectionContent);
            ExportAppliedComments(originalDoc, newDoc, sectionContent);
        }
        /// <summary>
        /// Copies the source comments referenced by the new body and renumbers them from 0. The
        /// range runs from the id of the first commentRangeStart to the id of the last, and every
        /// id in between is copied. The source lists are indexed by position, so the comment with
        /// id n is taken to be the n-th w:comment. Example: ranges with ids 4, 5 and 6 copy source
        /// comments 4 to 6, and their markers become 0, 1 and 2.
        /// </summary>
        private void ExportAppliedComments(Document originalDoc, Document newDoc, List<XElement> sectionContent)
        {
            if (originalDoc.Comments != null && originalDoc.Comments.Count > 0)
            {
                var commentsStart = newDoc._mainDoc.Root.Descendants(Document.w + "commentRangeStart").ToList();
                var commentsEnd = newDoc._mainDoc.Root.Descendants(Document.w + "commentRangeEnd").ToList();
                var commentsReferences = newDoc._mainDoc.Root.Descendants(Document.w + "commentReference").ToList();
                try
                {
                    // With no commentRangeStart, or a non-numeric id, the parse throws. Like any
                    // other failure in this block, it is swallowed, and none of the later comment
                    // steps run.
                    int start = int.Parse(commentsStart.FirstOrDefault()?.GetAttribute(Document.w + "id", ""));
                    int end = int.Parse(commentsStart.LastOrDefault()?.GetAttribute(Document.w + "id", ""));
                    newDoc.InitializeCommentsParts();
                    var xmlComments = originalDoc.m_comments?.Xml?.Descendants(Document.w + "comment").ToArray();
                    var xmlCommentsEx = originalDoc.m_commentsEx?.Xml?.Descendants().ToArray();
                    var xmlCommentsIds = originalDoc.m_commentsIds?.Xml?.Descendants().ToArray();
                    var xmlCommentsExtensible = originalDoc.m_commentsExtensible?.Xml?.Descendants().ToArray();

                    int j = 0;
                    for (int i = start; i <= end; i++)
                    {
                        var xmlComment = xmlComments[start + j];
                        newDoc.CopyCommentInComments(xmlComment, j);
                        // The people entry is chosen by comparing each person's w15 author
                        // attribute with the comment's w15 author attribute; the first match is
                        // copied.
                        newDoc.CopyPersonInPeople(originalDoc.m_people?.Xml?.Descendants(Document.w15 + "person")
                            .FirstOrDefault(p => p.GetAttribute(Document.w15 + "author", "") == xmlComment.GetAttribute(Document.w15 + "author", "")));
                        newDoc.CopyCommentInCommentIds(xmlCommentsIds[start + j]);
                        newDoc.CopyCommentInCommentEx(xmlCommentsEx[start + j]);
                        newDoc.CopyCommentInCommentExtensible(xmlCommentsExtensible[start + j]);

                        // Start and end index update
                        commentsStart?[j]?.SetAttributeValue(Document.w + "id", j);
                        commentsEnd?[j]?.SetAttributeValue(Document.w + "id", j);
                        commentsReferences?[j]?.SetAttributeValue(Document.w + "id", j);
                        j++;
                    }
                    // Writes the accumulated comment XML into the new package once every copy in
                    // the range is done.
                    newDoc.SaveCommentsOnPackages();
                }
                catch { }
            }
        }
        /// <summary>
        /// Builds a styles part that holds only the styles the chunk uses plus their dependencies.
        /// Ids come from the val attribute of every listed style-reference element inside the
        /// chunk, and AddDependentStyles then extends them. Ids with no matching w:style in the
        /// source are dropped silently.
        /// </summary>
        private void ExportAppliedStyles(Document originalDoc, Document newDoc, List<XElement> sectionContent)
        {
            if (originalDoc._styles != null)
            {
                var stylesInSection = new HashSet<string>();
                var styleAttributes = new[] { "pStyle", "rStyle", "tblStyle", "tcStyle", "cnfStyle", "numStyleLink", "styleLink", "basedOn", "next" };
                foreach (var element in sectionContent)
                {
                    foreach (var attr in styleAttributes)
                    {
                        var styleElements = element.Descendants(XName.Get(attr, Document.w.NamespaceName));
                        foreach (var styleElement in styleElements)
                        {
                            string styleId = styleElement.Attribute(XName.Get("val", Document.w.NamespaceName))?.Value;
                            if (!string.IsNullOrEmpty(styleId))
                            {
                                stylesInSection.Add(styleId);
                            }
                        }
                    }
                }
                AddDependentStyles(originalDoc._styles, stylesInSection);
                // Starts from a base document derived from the source styles and appends a deep
                // copy of each used style.
                var newStylesDoc = SplitHelperFunctions.CreateBaseStylesDocument(originalDoc._styles);
                foreach (var styleId in stylesInSection)
                {
                    var style = originalDoc._styles.Descendants(XName.Get("style", Document.w.NamespaceName))
                        .FirstOrDefault(s => s.Attribute(XName.Get("styleId", Document.w.NamespaceName))?.Value == styleId);
                    if (style != null)
                    {
                        newStylesDoc.Root.Add(new XElement(style));
                    }
                }
                if (newDoc._stylesPart == null)
                {
                    Uri partUriStyles = new Uri("/word/styles.xml", UriKind.Relative);
                    newDoc._stylesPart = newDoc._package.CreatePart(partUriStyles,
                        "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml",
                        System.IO.Packaging.CompressionOption.Normal);
                }
                // FileMode.Create replaces whatever the part held, and _styles is switched to the
                // document just written so memory and package agree.
                using (Stream partStream = newDoc._stylesPart.GetStream(FileMode.Create))
                {
                    newStylesDoc.Save(partStream);
                }
                newDoc._styles = newStylesDoc;
            }
        }
        /// <summary>
        /// Breadth-first walk over basedOn, link and next references that adds the ids it finds to
        /// styleIds in place. processedStyles stops cycles, such as a paragraph style linked back
        /// to its character style. Example: {Heading1}, where Heading1 is based on Normal, linked
        /// to Heading1Char and followed by Normal, ends as {Heading1, Normal, Heading1Char}.
        /// </summary>
        private void AddDependentStyles(XDocument originalStylesDoc, HashSet<string> styleIds)
        {
            var stylesQueue = new Queue<string>(styleIds);
            var processedStyles = new HashSet<string>();
            while (stylesQueue.Any())
            {
                var currentStyleId = stylesQueue.Dequeue();
                if (processedStyles.Contains(currentStyleId)) continue;
                processedStyles.Add(currentStyleId);
                var style = originalStylesDoc.Descendants(XName.Get("style", Document.w.NamespaceName))
                                             .FirstOrDefault(s => s.Attribute(XName.Get("styleId", Document.w.NamespaceName))?.Value == currentStyleId);
                if (style != null)
                {
                    var basedOnElement = style.Element(XName.Get("basedOn", Document.w.NamespaceName));
                    if (basedOnElement != null)
                    {
                        string baseStyleId = basedOnElement.Attribute(XName.Get("val", Document.w.NamespaceName))?.Value;
                        if (!string.IsNullOrEmpty(baseStyleId) && !styleIds.Contains(baseStyleId))
                        {
                            styleIds.Add(baseStyleId);
                            stylesQueue.Enqueue(baseStyleId);
                        }
                    }
                    var linkElement = style.Element(XName.Get("link", Document.w.NamespaceName));
                    if (linkElement != null)
                    {
                        string linkedStyleId = linkElement.Attribute(XName.Get("val", Document.w.NamespaceName))?.Value;
                        if (!string.IsNullOrEmpty(linkedStyleId) && !styleIds.Contains(linkedStyleId))
                        {
                            styleIds.Add(linkedStyleId);
                            stylesQueue.Enqueue(linkedStyleId);
                        }
                    }
                    var nextElement = style.Element(XName.Get("next", Document.w.NamespaceName));
                    if (nextElement != null)
                    {
                        string nextStyleId = nextElement.Attribute(XName.Get("val", Document.w.NamespaceName))?.Value;
                        if (!string.IsNullOrEmpty(nextStyleId) && !styleIds.Contains(nextStyleId))
                        {
                            styleIds.Add(nextStyleId);
                            stylesQueue.Enqueue(nextStyleId);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies the whole numbering definitions document, not just the lists the chunk uses. If
        /// the new package lacks them, it creates the numbering part and its relationship from the
        /// main part.
        /// </summary>
        private void ExportAppliedNumbering(Document originalDoc, Document newDoc, List<XElement> sectionContent)
        {
            if (originalDoc._numbering != null)
            {
                var newNumberingDoc = new XDocument(originalDoc._numbering);
                if (newDoc._numberingPart == null)
                {
                    Uri partUriNumbering = new Uri("/word/numbering.xml", UriKind.Relative);
                    newDoc._numberingPart = newDoc._package.CreatePart(partUriNumbering,
                        "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml",
                        System.IO.Packaging.CompressionOption.Normal);
                    // The relationship is added only when none of that type exists yet, so a
                    // second run does not duplicate it.
                    if (!newDoc.PackagePart.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/numbering").Any())
                    {
                        newDoc.PackagePart.CreateRelationship(partUriNumbering, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/numbering");
                    }
                }
                using (Stream partStream = newDoc._numberingPart.GetStream(FileMode.Create))
                {
                    newNumberingDoc.Save(partStream);
                }
                newDoc._numbering = newNumberingDoc;
            }
        }
        /// <summary>
        /// Footnotes and endnotes are each copied in full when the source has them, with the same
        /// part-and-relationship setup as numbering. Note references in the chunk keep their
        /// original ids, and since nothing is filtered, those ids are present in the copy.
        /// </summary>
        private void ExportAppliedFootNotesAndEndNotes(Document originalDoc, Document newDoc, List<XElement> sectionContent)
        {
            if (originalDoc._footnotes != null)
            {
                var newFootnotesDoc = new XDocument(originalDoc._footnotes);
                if (newDoc._footnotesPart == null)
                {
                    Uri partUriFootnotes = new Uri("/word/footnotes.xml", UriKind.Relative);
                    newDoc._footnotesPart = newDoc._package.CreatePart(partUriFootnotes,
                        "application/vnd.openxmlformats-officedocument.wordprocessingml.footnotes+xml",
                        System.IO.Packaging.CompressionOption.Normal);
                    if (!newDoc.PackagePart.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes").Any())
                    {
                        newDoc.PackagePart.CreateRelationship(partUriFootnotes, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes");
                    }
                }
                using (Stream partStream = newDoc._footnotesPart.GetStream(FileMode.Create))
                {
                    newFootnotesDoc.Save(partStream);
                }
                newDoc._footnotes = newFootnotesDoc;
            }
            if (originalDoc._endnotes != null)
            {
                var newEndnotesDoc = new XDocument(originalDoc._endnotes);
                if (newDoc._endnotesPart == null)
                {
                    Uri partUriEndnotes = new Uri("/word/endnotes.xml", UriKind.Relative);
                    newDoc._endnotesPart = newDoc._package.CreatePart(partUriEndnotes,
                        "application/vnd.openxmlformats-officedocument.wordprocessingml.endnotes+xml",
                        System.IO.Packaging.CompressionOption.Normal);
                    if (!newDoc.PackagePart.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/endnotes").Any())
                    {
                        newDoc.PackagePart.CreateRelationship(partUriEndnotes, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/endnotes");
                    }
                }
                using (Stream partStream = newDoc._endnotesPart.GetStream(FileMode.Create))
                {
                    newEndnotesDoc.Save(partStream);
                }
                newDoc._endnotes = newEndnotesDoc;
            }
        }
        /// <summary>
        /// Copies the entire font table the same way, regardless of which fonts the chunk uses.
        /// </summary>
        private void ExportAppliedFonts(Document originalDoc, Document newDoc, List<XElement> sectionContent)
        {
            if (originalDoc._fontTable != null)
            {
                var newFontTable = new XDocument(originalDoc._fontTable);
                if (newDoc._fontTablePart == null)
                {
                    Uri partUriFonts = new Uri("/word/fontTable.xml", UriKind.Relative);
                    newDoc._fontTablePart = newDoc._package.CreatePart(partUriFonts,
                        "application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml",
                        System.IO.Packaging.CompressionOption.Normal);
                    if (!newDoc.PackagePart.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable").Any())
                    {
                        newDoc.PackagePart.CreateRelationship(partUriFonts, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable");
                    }
                }
                using (Stream partStream = newDoc._fontTablePart.GetStream(FileMode.Create))
                {
                    newFontTable.Save(partStream);
                }
                newDoc._fontTable = newFontTable;
            }
        }
        /// <summary>
        /// Collects relationship ids from a:blip r:embed and c:chart r:id inside the chunk and
        /// copies each target part from the source package once. The relationship is then recreated
        /// on the new main part under the same id, so the cloned XML still points at it.
        /// </summary>
        private void ExportAppliedImagesAndCharts(Document originalDoc, Document newDoc, List<XElement> sectionContent)
        {
            var relationshipIds = new HashSet<string>();
            foreach (var element in sectionContent)
            {
                foreach (var blip in element.Descendants(XName.Get("blip", Document.a.NamespaceName)))
                {
                    var embedAttr = blip.Attribute(XName.Get("embed", Document.r.NamespaceName));
                    if (embedAttr != null && !string.IsNullOrEmpty(embedAttr.Value))
                    {
                        relationshipIds.Add(embedAttr.Value);
                    }
                }
                foreach (var chart in element.Descendants(XName.Get("chart", Document.c.NamespaceName)))
                {
                    var idAttr = chart.Attribute(XName.Get("id", Document.r.NamespaceName));
                    if (idAttr != null && !string.IsNullOrEmpty(idAttr.Value))
                    {
                        relationshipIds.Add(idAttr.Value);
                    }
                }
            }
            foreach (var relId in relationshipIds)
            {
                var originalRel = originalDoc.PackagePart.GetRelationship(relId);
                if (originalRel != null)
                {
                    string targetUri = originalRel.TargetUri.OriginalString;
                    // Targets are normalized to an absolute path under /word: 'media/image1.png'
                    // becomes '/media/image1.png' and then '/word/media/image1.png'.
                    if (!targetUri.StartsWith("/")) targetUri = "/" + targetUri;
                    if (!targetUri.StartsWith("/word/")) targetUri = "/word" + targetUri;
                    Uri mediaUri = new Uri(targetUri, UriKind.Relative);
                    // A part already present, such as an image used twice, is not copied again,
                    // and its chart helpers are not revisited.
                    if (!newDoc._package.PartExists(mediaUri))
                    {
                        var originalMediaPart = originalDoc._package.GetPart(mediaUri);
                        var newMediaPart = newDoc._package.CreatePart(mediaUri, originalMediaPart.ContentType, System.IO.Packaging.CompressionOption.Normal);
                        using (Stream originalStream = originalMediaPart.GetStream())
                        using (Stream newStream = newMediaPart.GetStream(FileMode.Create))
                        {
                            originalStream.CopyTo(newStream);
                        }
                        // If this is a chart part, copy its related parts as well
                        if (targetUri.StartsWith("/word/charts/chart"))
                        {
                            CopyChartRelatedParts(originalDoc, newDoc, targetUri);
                        }
                    }
                    // The relationship is created only if the new main part does not already have
                    // one with that id.
                    if (!newDoc.PackagePart.GetRelationships().Any(pr => pr.Id == originalRel.Id))
                    {
                        newDoc.PackagePart.CreateRelationship(originalRel.TargetUri, originalRel.TargetMode, originalRel.RelationshipType, originalRel.Id);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the colors, style and rels parts that share the chart's number, plus any embedded
        /// package target listed in the chart's rels.
        /// </summary>
        private void CopyChartRelatedParts(Document originalDoc, Document newDoc, string chartPartPath)
        {
            // Parse out the chart1 part to derive its number (e.g. /word/charts/chart1.xml -> chart1)
            string partName = Path.GetFileNameWithoutExtension(chartPartPath); // "chart1"
            int chartId = ExtractChartId(partName);
            // Common auxiliary parts produced by Word for charts:
            // /word/charts/colors{n}.xml, /word/charts/style{n}.xml, /word/charts/_rels/chart{n}.xml.rels
            var auxiliaryCandidates = new List<string>
    {
        $"/word/charts/colors{chartId}.xml",
        $"/word/charts/style{chartId}.xml",
        $"/word/charts/_rels/{partName}.xml.rels",
    };
            // Inspect the chart's own rels to discover embedded package targets and copy them too.
            string chartRelsPath = "/word/charts/_rels/" + partName + ".xml.rels";
            if (originalDoc._package.PartExists(new Uri(chartRelsPath, UriKind.Relative)))
            {
                var chartRelsPart = originalDoc._package.GetPart(new Uri(chartRelsPath, UriKind.Relative));
                if (chartRelsPart != null)
                {
                    using (Stream s = chartRelsPart.GetStream())
                    {
                        var doc = XDocument.Load(s);
                        var nsR = Document.rel;
                        foreach (var rel in doc.Root.Elements(XName.Get("Relationship", nsR.NamespaceName)))
                        {
                            var type = rel.Attribute("Type")?.Value ?? "";
                            // Only relationships whose Type ends with 'package' are followed, and
                            // each one's Target is added to the candidates.
                            if (type.EndsWith("package"))
                            {
                                string external = rel.Attribute("Target")?.Value;
                                if (!string.IsNullOrEmpty(external))
                                {
                                    // Package target may be rooted ("/word/...") or relative ("../...")
                                    if (!external.StartsWith("/word/") && external.StartsWith("../"))
                                    {
                                        // Replace swaps every '../' in the target, so
                                        // '../embeddings/a.bin' becomes '/word/embeddings/a.bin'.
                                        // A target that is neither under /word/ nor starts with
                                        // '../' is kept as written.
                                        external = external.Replace("../", "/word/");
                                    }
                                    auxiliaryCandidates.Add(external);
                                }
                            }
                        }
                    }
                }
            }
            // Copy each auxiliary part that exists in the source but not in the destination
            foreach (var cand in auxiliaryCandidates)
            {
                Uri candUri = new Uri(cand, UriKind.Relative);
                // Candidates missing from the source are skipped, and parts already in the
                // destination are left alone, so parts shared by two charts are copied once.
                if (originalDoc._package.PartExists(candUri) && !newDoc._package.PartExists(candUri))
                {
                    var origPart = originalDoc._package.GetPart(candUri);
                    var newPart = newDoc._package.CreatePart(candUri, origPart.ContentType, System.IO.Packaging.CompressionOption.Normal);
                    using (Stream src = origPart.GetStream())
                    using (Stream dst = newPart.GetStream(FileMode.Create))
                    {
                        src.CopyTo(dst);
                    }
                }
            }
        }
        /// <summary>
        /// Reads the trailing run of digits: 'chart12' gives 12, and a name with no trailing digits
        /// such as 'chart' gives 0.
        /// </summary>
        private int ExtractChartId(string chartName)
        {
            int i = chartName.Length - 1;
            while (i >= 0 && char.IsDigit(chartName[i])) i--;
            string digits = chartName.Substring(i + 1);
            return digits.Length > 0 ? int.Parse(digits) : 0;
        }
        /// <summary>
        /// Collects r:id values from w:hyperlink elements in the chunk; hyperlinks without an r:id,
        /// such as internal anchors, are not collected. Each id that names a hyperlink relationship
        /// on the source main part gets a matching relationship on the new main part, with the same
        /// target, mode, type and id.
        /// </summary>
        private void ExportAppliedHyperlinks(Document originalDoc, Document newDoc, List<XElement> sectionContent)
        {
            var hyperlinkIds = new HashSet<string>();
            foreach (var element in sectionContent)
            {
                foreach (var hyperlink in element.Descendants(XName.Get("hyperlink", Document.w.NamespaceName)))
                {
                    var idAttr = hyperlink.Attribute(XName.Get("id", Document.r.NamespaceName));
                    if (idAttr != null && !string.IsNullOrEmpty(idAttr.Value))
                    {
                        hyperlinkIds.Add(idAttr.Value);
                    }
                }
            }
            foreach (var hyperlinkId in hyperlinkIds)
            {
                var originalHyperlinkRel = originalDoc.PackagePart.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink")
                                           .FirstOrDefault(r => r.Id == hyperlinkId);
                if (originalHyperlinkRel != null)
                {
                    var newHyperlinkRel = newDoc.PackagePart.CreateRelationship(originalHyperlinkRel.TargetUri, originalHyperlinkRel.TargetMode, originalHyperlinkRel.RelationshipType, hyperlinkId);
                    string assignedRelId = newHyperlinkRel?.Id;
                    // Every w:hyperlink under the collected elements that carries the old id is
                    // given the id the new relationship reports.
                    foreach (var element in sectionContent.Descendants(XName.Get("hyperlink", Document.w.NamespaceName)))
                    {
                        var idAttr = element?.Attribute(XName.Get("id", Document.r.NamespaceName));
                        if (idAttr != null && idAttr.Value == hyperlinkId)
                        {
                            idAttr.SetValue(assignedRelId);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Picks the sectPr whose header and footer references are copied. It tries the last chunk
        /// element's paragraph sectPr first, then a sectPr directly under that element, then the
        /// source's body-level sectPr.
        /// </summary>
        private void ExportAppliedHeadersFooters(Document originalDoc, Document newDoc, List<XElement> sectionContent)
        {
            var lastParagraph = sectionContent.LastOrDefault();
            var sectPr = lastParagraph?.Element(XName.Get("pPr", Document.w.NamespaceName))
                                      ?.Element(XName.Get("sectPr", Document.w.NamespaceName));
            if (sectPr == null)
            {
                sectPr = sectionContent.LastOrDefault()?.Element(XName.Get("sectPr", Document.w.NamespaceName));
            }
            if (sectPr == null)
            {
                sectPr = originalDoc._mainDoc.Root.Element(XName.Get("body", Document.w.NamespaceName))
                                                  ?.Element(XName.Get("sectPr", Document.w.NamespaceName));
            }
            if (sectPr != null)
            {
                // Each header and footer reference is resolved through the source main part. Its
                // part is copied once along with its own relationships, and the main-part
                // relationship is recreated under the same id so the r:id values in the sectPr
                // resolve.
                var headerAndFooterReferences = sectPr.Elements(XName.Get("headerReference", Document.w.NamespaceName))
                                                      .Concat(sectPr.Elements(XName.Get("footerReference", Document.w.NamespaceName)));
                foreach (var reference in headerAndFooterReferences)
                {
                    string relId = reference.Attribute(XName.Get("id", Document.r.NamespaceName))?.Value;
                    if (!string.IsNullOrEmpty(relId))
                    {
                        var originalRel = originalDoc.PackagePart.GetRelationship(relId);
                        if (originalRel != null)
                        {
                            string targetUri = originalRel.TargetUri.OriginalString;
                            if (!targetUri.StartsWith("/")) targetUri = "/" + targetUri;
                            // Same normalization as for media: a relative 'header1.xml' becomes
                            // '/word/header1.xml'.
                            if (!targetUri.StartsWith("/word/")) targetUri = "/word" + targetUri;
                            Uri headerFooterUri = new Uri(targetUri, UriKind.Relative);
                            if (newDoc._package.PartExists(headerFooterUri) == false)
                            {
                                var originalHeaderFooterPart = originalDoc._package.GetPart(headerFooterUri);
                                var newHeaderFooterPart = newDoc._package.CreatePart(headerFooterUri, originalHeaderFooterPart.ContentType, System.IO.Packaging.CompressionOption.Normal);
                                using (Stream originalStream = originalHeaderFooterPart.GetStream())
                                using (Stream newStream = newHeaderFooterPart.GetStream(FileMode.Create))
                                {
                                    originalStream.CopyTo(newStream);
                                }
                                // Headers and footers can have relationships of their own, such as
                                // images, and these are copied recursively.
                                CopyPartRelationships(originalDoc, newDoc, originalHeaderFooterPart, newHeaderFooterPart);
                            }
                            if (!newDoc.PackagePart.GetRelationships().Any(pr => pr.Id == originalRel.Id))
                            {
                                newDoc.PackagePart.CreateRelationship(headerFooterUri, originalRel.TargetMode, originalRel.RelationshipType, originalRel.Id);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies the internal targets of a part's relationships into the new package and recreates
        /// each relationship on the new part under the same id. Relationships with an external
        /// target are not recreated.
        /// </summary>
        private void CopyPartRelationships(Document originalDoc, Document newDoc, System.IO.Packaging.PackagePart originalSourcePart, System.IO.Packaging.PackagePart newTargetPart)
        {
            foreach (var originalRel in originalSourcePart.GetRelationships())
            {
                if (originalRel.TargetMode == TargetMode.Internal)
                {
                    string targetUri = originalRel.TargetUri.OriginalString;
                    // A relative target is resolved by prefixing '/word/', so 'media/image2.png'
                    // becomes '/word/media/image2.png'. Rooted targets are used as they are.
                    if (!targetUri.StartsWith("/")) targetUri = "/word/" + targetUri;
                    Uri embeddedTargetUri = new Uri(targetUri, UriKind.Relative);
                    // Only parts not yet in the new package are copied and recursed into, which
                    // also ends the recursion when two parts refer to each other.
                    if (!newDoc._package.PartExists(embeddedTargetUri))
                    {
                        try
                        {
                            var originalTargetPart = originalDoc._package.GetPart(embeddedTargetUri);
                            var newTargetPartInNew = newDoc._package.CreatePart(embeddedTargetUri, originalTargetPart.ContentType, System.IO.Packaging.CompressionOption.Normal);
                            using (Stream src = originalTargetPart.GetStream())
                            using (Stream dst = newTargetPartInNew.GetStream(FileMode.Create))
                            {
                                src.CopyTo(dst);
                            }
                            CopyPartRelationships(originalDoc, newDoc, originalTargetPart, newTargetPartInNew);
                        }
                        catch (Exception ex)
                        {
                            // A failure is rethrown with the target URI in the message; the
                            // original exception is not kept as InnerException.
                            throw new Exception($"Error copying target part {embeddedTargetUri}: {ex.Message}");
                        }
                    }
                    if (!newTargetPart.GetRelationships().Any(r => r.Id == originalRel.Id))
                    {
                        newTargetPart.CreateRelationship(embeddedTargetUri, originalRel.TargetMode, originalRel.RelationshipType, originalRel.Id);
                    }
                }
            }
        }
    }
}
