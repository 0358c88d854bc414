/*
 * Turns a SemanticDocument into an HtmlDomElement tree: an html root holding a head (charset and
 * metadata, then an embedded style element or a stylesheet link) and a body whose container div
 * holds one div per section, followed by optional footnote and endnote sections. Build is the
 * entry point: it resets the note and section counters and precomputes the compound list CSS,
 * because BuildHead embeds that CSS. It then builds the head and the body. Section, block, inline,
 * table, list and note builders call one another recursively, appending children to the parent
 * element they are given. The strategy supplies HTML or XHTML element names, and the numbering
 * resolver, style resolver and image extractor supply list, CSS and image data. The note counters
 * and the ordered-list counter map are shared across the whole body walk, so reference numbers and
 * list start values depend on document order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Packaging;
using System.Linq;
using System.Text;

namespace Xceed.Document.NET
{
  internal sealed class HtmlDomBuilder
  {
    private readonly SemanticDocument _semDoc;
    private readonly HtmlConversionOptions _options;
    /// <summary>
    /// Every element name and some attribute names pass through this strategy, so HTML versus XHTML
    /// casing and namespaces are decided there; IsXhtml additionally selects the charset meta form
    /// in BuildHead.
    /// </summary>
    private readonly IHtmlDoctypeStrategy _strategy;
    private readonly HtmlImageExtractor _imageExtractor;
    private readonly HtmlNumberingResolver _numberingResolver;
    private readonly HtmlStyleResolver _styleResolver;

    // Counters for footnotes and endnotes (sequential numbering)
    private int _footnoteCounter;
    /// <summary>
    /// Footnote and endnote counters advance once per reference in BuildNoteReference, so the
    /// visible number is the reference's position in document order (first footnote reference shows
    /// 1, the second 2), independent of the note's own NoteId.
    /// </summary>
    private int _endnoteCounter;
    /// <summary>
    /// Incremented at the start of each BuildSection, so the first section is 1; it feeds the
    /// section id, the per-section class name and the "not the first section" check for page
    /// breaks.
    /// </summary>
    private int _sectionCounter;

    // Compound list CSS cache
    private string _compoundListCss;
    /// <summary>
    /// Maps a list key of (numId &lt;&lt; 8) | level to the number of items already emitted for
    /// that list level, so a later group of the same ordered list continues numbering; numId 3,
    /// level 1 gives key 769. Build does not clear it, so it keeps growing for the lifetime of this
    /// instance.
    /// </summary>
    private readonly Dictionary<long, int> _listCounterTracker = new Dictionary<long, int>();

    /// <summary>
    /// Null until Build runs; afterwards it holds the compound counter and picture-bullet CSS,
    /// which may be an empty string when no list needs it.
    /// </summary>
    internal string CompoundListCss => _compoundListCss;

    internal HtmlDomBuilder(
        SemanticDocument semDoc,
        HtmlConversionOptions options,
        IHtmlDoctypeStrategy strategy,
        HtmlImageExtractor imageExtractor,
        HtmlNumberingResolver numberingResolver,
        HtmlStyleResolver styleResolver)
    {
      // The constructor only stores the collaborators; no document work happens until Build is
      // called.
      _semDoc = semDoc;
      _options = options;
      _strategy = strategy;
      _imageExtractor = imageExtractor;
      _numberingResolver = numberingResolver;
      _styleResolver = styleResolver;
    }

    /// <summary>
    /// Counters are reset first so section ids and note numbers restart from 1 on each call; the
    /// compound list CSS must be computed before BuildHead, which appends it to the embedded style
    /// element.
    /// </summary>
    internal HtmlDomElement Build()
    {
      _footnoteCounter = 0;
      _endnoteCounter = 0;
      _sectionCounter = 0;

      // Pre-compute compound list CSS
      _compoundListCss = BuildCompoundListCss();

      // Build HTML root
      var html = new HtmlDomElement(_strategy.NormalizeElementName("html"));

      // Add namespace for XHTML
      var ns = _strategy.GetRootNamespace();
      // The xmlns attribute is written only when the strategy returns a namespace, which is how
      // XHTML output gets its root namespace while plain HTML gets none.
      if (!string.IsNullOrEmpty(ns))
      {
        html.SetAttribute("xmlns", ns);
      }

      // Set language attribute
      if (!string.IsNullOrEmpty(_semDoc.Language))
      {
        // The attribute name goes through the strategy so an XHTML strategy can choose its own
        // form of the language attribute.
        html.SetAttribute(
            _strategy.NormalizeAttributeName("lang"),
            _semDoc.Language);
      }

      // Build <head>
      var head = BuildHead();
      html.AppendChild(head);

      // Build <body>
      var body = BuildBody();
      // Building the body is what advances the section and note counters, since every section,
      // note reference and notes list is produced inside it.
      html.AppendChild(body);

      return html;
    }

    #region Head

    /// <summary>
    /// Produces the head in a fixed order: charset meta, optional title and author, the generator
    /// meta, optional subject and keywords, then either an embedded style element or a stylesheet
    /// link depending on CssMode.
    /// </summary>
    private HtmlDomElement BuildHead()
    {
      var head = new HtmlDomElement(_strategy.NormalizeElementName("head"));

      // <meta charset="utf-8">
      var meta = new HtmlDomElement(_strategy.NormalizeElementName("meta"));
      // XHTML output uses the http-equiv Content-Type form of the charset declaration, while HTML
      // output uses the short charset attribute.
      if (_strategy.IsXhtml())
      {
        meta.SetAttribute("http-equiv", "Content-Type");
        meta.SetAttribute("content", "text/html; charset=utf-8");
      }
      else
      {
        meta.SetAttribute("charset", "utf-8");
      }
      head.AppendChild(meta);

      // <title>
      if (!string.IsNullOrEmpty(_semDoc.Title))
      {
        // A title element is emitted only for a non-empty document title; an empty or null title
        // leaves the head without one.
        var title = new HtmlDomElement(_strategy.NormalizeElementName("title"));
        title.AppendChild(new HtmlDomText(_semDoc.Title));
        head.AppendChild(title);
      }

      // <meta name="author">
      if (!string.IsNullOrEmpty(_semDoc.Author))
      {
        var authorMeta = new HtmlDomElement(_strategy.NormalizeElementName("meta"));
        authorMeta.SetAttribute("name", "author");
        authorMeta.SetAttribute("content", _semDoc.Author);
        head.AppendChild(authorMeta);
      }

      // <meta name="generator">
      var genMeta = new HtmlDomElement(_strategy.NormalizeElementName("meta"));
      // The generator meta is written unconditionally, unlike the other metadata entries, which
      // depend on non-empty values or options.
      genMeta.SetAttribute("name", "generator");
      genMeta.SetAttribute("content", "Xceed Words for .NET");
      head.AppendChild(genMeta);

      // Optional document properties
      if (_options.ExportDocumentProperties)
      {
        // Subject and keywords are emitted only when ExportDocumentProperties is on and the value
        // is non-empty; each becomes its own named meta element.
        if (!string.IsNullOrEmpty(_semDoc.Subject))
        {
          var subjectMeta = new HtmlDomElement(_strategy.NormalizeElementName("meta"));
          subjectMeta.SetAttribute("name", "subject");
          subjectMeta.SetAttribute("content", _semDoc.Subject);
          head.AppendChild(subjectMeta);
        }

        if (!string.IsNullOrEmpty(_semDoc.Keywords))
        {
          var kwMeta = new HtmlDomElement(_strategy.NormalizeElementName("meta"));
          kwMeta.SetAttribute("name", "keywords");
          kwMeta.SetAttribute("content", _semDoc.Keywords);
          head.AppendChild(kwMeta);
        }
      }

      // Font-face declarations and CSS rules via stylesheet.
      if (_options.CssMode == CssEmbeddingMode.EmbedStyleElement)
      {
        // When the generated stylesheet is null or has no rules, no style element is written at
        // all, so any font-face rules and the compound list CSS are also left out in that case.
        var cssStylesheet = _styleResolver.GenerateStylesheet(_semDoc);
        if (cssStylesheet != null && cssStylesheet.Rules.Count > 0)
        {
          var styleEl = new HtmlDomElement(_strategy.NormalizeElementName("style"));
          styleEl.SetAttribute("type", "text/css");
          var cssText = SerializeCssRules(cssStylesheet);

          // Append minimal list CSS from counters.
          if (!string.IsNullOrEmpty(_compoundListCss))
          {
            // The list CSS is appended after the stylesheet rules so its selectors come later in
            // the cascade than the general rules.
            cssText += _compoundListCss;
          }

          styleEl.AppendChild(new HtmlDomText(cssText));
          head.AppendChild(styleEl);
        }
      }
      else if (_options.CssMode == CssEmbeddingMode.ExternalStylesheet)
      {
        // ExternalStylesheet mode writes only a link; the CSS text itself is not part of this
        // tree. InlineStyles mode adds nothing to the head at all.
        var link = new HtmlDomElement(_strategy.NormalizeElementName("link"));
        link.SetAttribute("rel", "stylesheet");
        link.SetAttribute("type", "text/css");

        // Determine href approach.
        string href = _options.ExternalCssHref;
        // Href precedence is an explicit ExternalCssHref, then alias plus file name, then the
        // output directory; for example alias "res/" with no file name gives "res/styles.css", and
        // no alias with CssOutputDirectory "out\css\" gives "out/css/styles.css".
        if (string.IsNullOrEmpty(href))
        {
          // Build from folder alias and file name.
          var folderAlias = _options.CssFolderAlias ?? _options.ResourceFolderAlias;
          var fileName = _options.ExternalCssFileName ?? "styles.css";

          if (!string.IsNullOrEmpty(folderAlias))
          {
            href = folderAlias.TrimEnd('/') + "/" + fileName;
          }
          else
          {
            // Physical path — convert to URL-style forward slashes.
            href = (_options.CssOutputDirectory ?? "css").Replace('\\', '/').TrimEnd('/') + "/" + fileName;
          }
        }

        link.SetAttribute("href", href);
        head.AppendChild(link);
      }

      return head;
    }
    #endregion

    #region Body

    private HtmlDomElement BuildBody()
    {
      var body = new HtmlDomElement(_strategy.NormalizeElementName("body"));
      // The container starts as the body but is replaced by the docx-container div, so all
      // sections and note lists end up inside that div rather than directly in the body.
      var container = body;

      // Create a CSS container div for the document content so the stylesheet
      // body/section/paragraph variables have a target.
      var div = new HtmlDomElement(_strategy.NormalizeElementName("div"));
      div.AddCssClass(CssClass("docx-container"));
      body.AppendChild(div);
      container = div;

      // Build each section
      foreach (var section in _semDoc.Sections)
      {
        // Sections are emitted in the order of _semDoc.Sections; each call increments
        // _sectionCounter, which BuildSection relies on for ids and break handling.
        var sectionEl = BuildSection(section);
        container.AppendChild(sectionEl);
      }

      // Footnotes and endnotes are collected by the SemanticDocument
      // and emitted at the end of the body as a footnotes section
      if (_options.IncludeFootnotes && _semDoc.FootnoteDefinitions.Count > 0)
      {
        // The notes sections come after every section has been built, so the reference counters
        // have already been advanced by the time the definitions are listed.
        var fnSection = BuildNotesSection(_semDoc.FootnoteDefinitions, isEndnote: false);
        container.AppendChild(fnSection);
      }

      if (_options.IncludeEndnotes && _semDoc.EndnoteDefinitions.Count > 0)
      {
        var enSection = BuildNotesSection(_semDoc.EndnoteDefinitions, isEndnote: true);
        container.AppendChild(enSection);
      }

      return body;
    }

    #endregion

    #region Section

    /// <summary>
    /// Builds one section div: classes and id, inline layout styles, the default header and header
    /// variants, the block content, then the default footer and footer variants, in that order.
    /// </summary>
    private HtmlDomElement BuildSection(SemanticSection section)
    {
      _sectionCounter++;

      var div = new HtmlDomElement(_strategy.NormalizeElementName("div"));
      div.AddCssClass(CssClass("docx-section"));
      // The id is derived from the counter, so ids depend only on section order; the first section
      // uses number 1.
      div.SetAttribute(
          "id", HtmlConverterHelpers.GenerateDeterministicId("sect", _sectionCounter));

      // An ordinal SortedDictionary is used here and for every style map in this class so inline
      // style properties are always written in the same alphabetical order for the same input.
      var sectionStyles = new SortedDictionary<string, string>(StringComparer.Ordinal);

      // Page setup padding delegated to a per-section CSS class.
      if (_options.ExportPageSetup || _options.ExportPageMargins)
      {
        // The per-section class is built by hand rather than through CssClass, but with the same
        // prefix rule; prefix "x-" on the third section gives "x-Section_3", and no prefix gives
        // "Section_3".
        var sectionClass = (!string.IsNullOrEmpty(_options.CssClassNamePrefix)
            ? _options.CssClassNamePrefix
            : string.Empty) + "Section_" + _sectionCounter.ToString(CultureInfo.InvariantCulture);
        div.AddCssClass(sectionClass);
      }

      // Column layout
      if (section.ColumnCount > 1)
      {
        // Column styles are emitted only for more than one column; the gap is converted from twips
        // to points and is omitted when the spacing is zero or negative.
        sectionStyles["column-count"] = section.ColumnCount.ToString(CultureInfo.InvariantCulture);

        if (section.ColumnSpaceTwips > 0)
        {
          var gapPt = HtmlConverterHelpers.TwipsToPt(section.ColumnSpaceTwips);
          sectionStyles["column-gap"] = HtmlConverterHelpers.FormatPt(gapPt);
        }
      }

      // RTL
      if (section.IsRtl)
      {
        sectionStyles["direction"] = "rtl";
      }

      // Section break (if not first section)
      if (_options.PreserveSectionBreaks &&
          section.BreakType == SemanticSectionBreakType.NextPage &&
          _sectionCounter > 1)
      {
        // A page break before the section is added only for NextPage breaks, only when
        // PreserveSectionBreaks is on, and never for the first section (counter 1).
        sectionStyles["page-break-before"] = "always";
      }

      ApplyInlineStyles(div, sectionStyles);

      // Headers
      if (_options.IncludeHeaders && section.HeaderContent.Count > 0)
      {
        // The default header is built node by node through BuildBlockElement, not
        // BuildBlockChildren, so drop-cap paragraphs yield nothing here and list items become
        // plain paragraphs instead of grouped lists.
        var header = new HtmlDomElement(_strategy.NormalizeElementName("header"));
        header.AddCssClass(CssClass("docx-header"));
        header.AddCssClass(CssClass("docx-header-default"));

        // Build header content
        foreach (var node in section.HeaderContent)
        {
          // Null results (drop caps and unsupported node types) are skipped rather than appended.
          var el = BuildBlockElement(node);
          if (el != null)
          {
            header.AppendChild(el);
          }
        }

        div.AppendChild(header);
      }

      // Additional header variants (first page, even page) - emitted before content.
      if (_options.IncludeHeaders)
      {
        // First-page and even-page header variants are emitted after the default header and before
        // the content; AppendHeaderFooterVariant skips empty or null content lists.
        AppendHeaderFooterVariant(div, "header", "docx-header-first", section.HeaderContentFirst);
        AppendHeaderFooterVariant(div, "header", "docx-header-even", section.HeaderContentEven);
      }

      // Content
      BuildBlockChildren(section.Children, div);

      // Footers
      if (_options.IncludeFooters && section.FooterContent.Count > 0)
      {
        // Footers mirror the header handling and are placed after the section content, with the
        // default footer before its first-page and even-page variants.
        var footer = new HtmlDomElement(_strategy.NormalizeElementName("footer"));
        footer.AddCssClass(CssClass("docx-footer"));
        footer.AddCssClass(CssClass("docx-footer-default"));

        foreach (var node in section.FooterContent)
        {
          var el = BuildBlockElement(node);
          if (el != null)
          {
            footer.AppendChild(el);
          }
        }

        div.AppendChild(footer);
      }

      // Additional footer variants (first page, even page)
      if (_options.IncludeFooters)
      {
        AppendHeaderFooterVariant(div, "footer", "docx-footer-first", section.FooterContentFirst);
        AppendHeaderFooterVariant(div, "footer", "docx-footer-even", section.FooterContentEven);
      }

      // The returned div already contains its header, content and footer children; the caller only
      // appends it to the container.
      return div;
    }

    /// <summary>
    /// Uses an index-driven loop instead of foreach because drop caps and list groups consume
    /// several nodes at once; each branch sets i to the first node not yet handled.
    /// </summary>
    private void BuildBlockChildren(List<SemanticNode> children, HtmlDomElement parent)
    {
      int i = 0;
      while (i < children.Count)
      {
        var node = children[i];

        // Handle drop cap: DropCapParagraph + next Paragraph pattern
        var dcPara = node as SemanticParagraph;
        // A drop-cap paragraph is rendered together with the next ordinary paragraph: its text
        // becomes a floated span at the start of that paragraph's wrapper.
        if (dcPara != null && dcPara.IsDropCap)
        {
          // Gather drop cap text
          var dcText = string.Concat(dcPara.Children.OfType<SemanticRun>().Select(r => r.Text ?? ""));
          if (string.IsNullOrEmpty(dcText) && dcPara.Children.Count > 0)
          {
            dcText = string.Concat(dcPara.Children.SelectMany(c => c is SemanticRun r
                ? new[] { r } : Enumerable.Empty<SemanticRun>()).Select(r => r.Text ?? ""));
          }

          // Find the next non-drop-cap paragraph
          int nextIdx = i + 1;
          SemanticParagraph nextPara = null;
          // The scan skips further drop-cap paragraphs and any non-paragraph node such as a table;
          // when a target is found, those skipped nodes are not emitted, because i jumps straight
          // past the target.
          while (nextIdx < children.Count)
          {
            var np = children[nextIdx] as SemanticParagraph;
            if (np != null && !np.IsDropCap)
            {
              nextPara = np;
              break;
            }
            nextIdx++;
          }

          // Without a following paragraph or with empty drop-cap text, nothing is emitted for the
          // drop cap and the loop moves to the next node.
          if (nextPara != null && !string.IsNullOrEmpty(dcText))
          {
            // Determine wrapper element: heading or paragraph
            var wrapperTag = (nextPara.HeadingLevel >= 1 && nextPara.HeadingLevel <= 6)
                ? "h" + nextPara.HeadingLevel.ToString(CultureInfo.InvariantCulture)
                : "p";
            // The wrapper takes the tag of the paragraph it merges with: HeadingLevel 2 gives h2,
            // and a level outside 1 to 6 gives p.
            var wrapper = new HtmlDomElement(_strategy.NormalizeElementName(wrapperTag));

            if (!string.IsNullOrEmpty(nextPara.StyleId))
            {
              wrapper.AddCssClass(CssClass(HtmlConverterHelpers.SanitizeCssClassName(nextPara.StyleId)));
            }

            // Apply alignment and overflow styles
            var wrapperStyles = new SortedDictionary<string, string>(StringComparer.Ordinal);
            // In InlineStyles mode the wrapper receives the full paragraph style set; in
            // stylesheet modes only alignment is carried over, unlike BuildParagraph, which also
            // writes spacing, borders and hanging indent.
            if (_options.CssMode == CssEmbeddingMode.InlineStyles)
            {
              CollectParagraphStyles(nextPara, wrapperStyles);
            }
            else
            {
              if (nextPara.Alignment == SemanticAlignment.Right)
                wrapperStyles["text-align"] = "right";
              else if (nextPara.Alignment == SemanticAlignment.Center)
                wrapperStyles["text-align"] = "center";
              else if (nextPara.Alignment == SemanticAlignment.Justify)
                wrapperStyles["text-align"] = "justify";
            }
            // Hidden overflow makes the wrapper contain the floated drop-cap span so the float
            // does not spill into the following block.
            wrapperStyles["overflow"] = "hidden";
            ApplyInlineStyles(wrapper, wrapperStyles);

            // Create the drop cap span
            double fontSizePt = dcPara.DropCapFontSizePt > 0 ? dcPara.DropCapFontSizePt : 58.5;
            var dropCapSpan = new HtmlDomElement(_strategy.NormalizeElementName("span"));
            dropCapSpan.AddCssClass(CssClass("docx-dropcap"));
            var dcStyles = new SortedDictionary<string, string>(StringComparer.Ordinal);
            dcStyles["float"] = "left";
            dcStyles["font-size"] = HtmlConverterHelpers.FormatPt(fontSizePt);
            dcStyles["line-height"] = "0.85";
            dcStyles["margin-right"] = "4pt";
            dcStyles["margin-top"] = "2pt";
            ApplyInlineStyles(dropCapSpan, dcStyles);
            dropCapSpan.AppendChild(new HtmlDomText(dcText));
            wrapper.AppendChild(dropCapSpan);

            // Add remaining paragraph content
            BuildInlineChildren(nextPara.Children, wrapper);

            parent.AppendChild(wrapper);
            // Both the drop-cap paragraph and the merged paragraph are consumed, so processing
            // resumes after the merged one.
            i = nextIdx + 1;
            continue;
          }

          // If we didn't find a following paragraph, skip
          i++;
          continue;
        }
        else if (dcPara != null && dcPara.IsListItem)
        {
          // List items are grouped into ol or ul elements; BuildListGroup returns the index of the
          // first node it did not consume.
          i = BuildListGroup(children, i, parent);
          continue;
        }

        var el = BuildBlockElement(node);
        if (el != null)
        {
          parent.AppendChild(el);
        }
        i++;
      }
    }
    #endregion

    #region Block Elements

    /// <summary>
    /// Dispatches a block node to its builder; null input and any node type other than paragraph,
    /// table, content control or shape return null, which every caller checks before appending.
    /// </summary>
    private HtmlDomElement BuildBlockElement(SemanticNode node)
    {
      if (node == null)
        return null;

      if (node is SemanticParagraph para)
        return BuildParagraph(para);

      if (node is SemanticTable table)
        return BuildTable(table);

      if (node is SemanticContentControl sdt)
        return BuildContentControl(sdt);

      if (node is SemanticShape shape)
        return BuildShape(shape);

      return null;
    }

    /// <summary>
    /// Builds a p or heading element with a style class, optional roundtrip data attribute, inline
    /// styles and inline children, or a TOC flex row for TOC entries.
    /// </summary>
    private HtmlDomElement BuildParagraph(SemanticParagraph para)
    {
      // Drop-cap paragraphs produce nothing here; only BuildBlockChildren can pair them with their
      // following paragraph.
      if (para.IsDropCap)
      {
        // Return null; drop cap is handled by BuildBlockChildren
        return null;
      }

      string tag;
      // HeadingLevel 1 to 6 maps to h1 to h6; any other value, including 0 or 7, gives p.
      if (para.HeadingLevel >= 1 && para.HeadingLevel <= 6)
      {
        tag = "h" + para.HeadingLevel.ToString(CultureInfo.InvariantCulture);
      }
      else
      {
        tag = "p";
      }

      var el = new HtmlDomElement(_strategy.NormalizeElementName(tag));

      // Style-based CSS class, defaulting to the Normal style.
      var styleName = !string.IsNullOrEmpty(para.StyleId) ? para.StyleId : "Normal";

      // A paragraph without a StyleId still gets the class for "Normal", so stylesheet rules for
      // the default style apply to it.
      el.AddCssClass(CssClass(HtmlConverterHelpers.SanitizeCssClassName(styleName)));

      // Roundtrip info: store original style ID
      if (_options.ExportRoundtripInformation && !string.IsNullOrEmpty(para.StyleId))
      {
        // The roundtrip attribute stores the original StyleId only when one was set, so the
        // "Normal" fallback is never written back as data.
        el.SetAttribute(
            HtmlConverterHelpers.ComposeDataAttribute(
                _options.CssIdentifierPrefix,
                "style"),
            para.StyleId);
      }

      var styles = new SortedDictionary<string, string>(StringComparer.Ordinal);

      // InlineStyles mode writes the complete paragraph formatting; the stylesheet modes write
      // alignment, spacing, line height, background, borders and hanging indent inline, but not
      // plain left, right or first-line indentation.
      if (_options.CssMode == CssEmbeddingMode.InlineStyles)
      {
        CollectParagraphStyles(para, styles);
      }
      else
      {
        // In stylesheet modes, only emit per-paragraph overrides
        if (para.Alignment == SemanticAlignment.Center) styles["text-align"] = "center";
        else if (para.Alignment == SemanticAlignment.Right) styles["text-align"] = "right";
        else if (para.Alignment == SemanticAlignment.Justify) styles["text-align"] = "justify";

        if (para.SpacingBeforePt != null) styles["margin-top"] = HtmlConverterHelpers.FormatPt(para.SpacingBeforePt.Value);
        if (para.SpacingAfterPt != null) styles["margin-bottom"] = HtmlConverterHelpers.FormatPt(para.SpacingAfterPt.Value);

        if (para.LineSpacingPt != null && para.LineSpacingPt.Value > 0)
        {
          if (para.LineSpacingRule == SemanticLineSpacingRule.ProportionalMultiplier)
          {
            // A proportional rule writes a unitless multiplier with up to two decimals, so 1.15
            // gives "1.15" and 2.0 gives "2"; exact and at-least rules write points instead.
            styles["line-height"] = string.Format(CultureInfo.InvariantCulture, "{0:0.##}", para.LineSpacingPt.Value);
          }
          else
          {
            // For exact and atLeast, emit the value in points
            styles["line-height"] = HtmlConverterHelpers.FormatPt(para.LineSpacingPt.Value);
          }
        }

        // Background color
        if (para.BackgroundColor != null)
        {
          styles["background-color"] = para.BackgroundColor;
        }

        // Paragraph borders
        if (para.BorderTop != null)
          styles["border-top"] = FormatBorder(para.BorderTop);
        if (para.BorderBottom != null)
          styles["border-bottom"] = FormatBorder(para.BorderBottom);
        if (para.BorderLeft != null)
          styles["border-left"] = FormatBorder(para.BorderLeft);
        if (para.BorderRight != null)
          styles["border-right"] = FormatBorder(para.BorderRight);

        // Border spacing
        if ((para.BorderTop != null || para.BorderBottom != null ||
             para.BorderLeft != null || para.BorderRight != null) &&
            !styles.ContainsKey("padding"))
        {
          // Padding is never set earlier on this path, so any paragraph border also adds the fixed
          // "2pt 4pt" padding.
          styles["padding"] = "2pt 4pt";
        }

        // Indentation (hanging) — handle hanging indentation.
        if (para.IndentHangingPt != null && para.IndentHangingPt.Value > 0)
        {
          // With left 36pt and hanging 18pt this gives padding-left 36pt and text-indent -18pt,
          // pulling the first line back; without a left indent the hanging value is used for both.
          var leftPt = para.IndentLeftPt ?? para.IndentHangingPt.Value;
          styles["padding-left"] = HtmlConverterHelpers.FormatPt(leftPt);
          styles["text-indent"] = "-" + HtmlConverterHelpers.FormatPt(para.IndentHangingPt.Value);
        }
      }

      // RTL
      if (para.IsRtl)
      {
        // Direction, page-break and keep settings are applied in every CSS mode, after the
        // mode-specific styles.
        styles["direction"] = "rtl";
      }

      // Page break
      if (para.PageBreakBefore && _options.PreservePageBreaks)
      {
        // A page break before the paragraph needs both the paragraph flag and PreservePageBreaks,
        // while keep-with-next and keep-lines-together are written regardless of options.
        styles["page-break-before"] = "always";
      }

      // Keep with next
      if (para.KeepWithNext)
      {
        styles["page-break-after"] = "avoid";
      }

      // Keep lines together
      if (para.KeepLinesTogether)
      {
        styles["page-break-inside"] = "avoid";
        styles["break-inside"] = "avoid";
      }

      // The styles are attached before children are built; for TOC entries BuildTocEntry adds its
      // flex properties to this same element afterwards.
      ApplyInlineStyles(el, styles);

      // TOC entry: split children at SemanticTab into title | leader | page
      if (para.IsTocEntry)
      {
        // TOC entries return early because BuildTocEntry builds the children itself; they must not
        // be built a second time below.
        BuildTocEntry(para, el);
        return el;
      }

      // Build inline children
      BuildInlineChildren(para.Children, el);

      return el;
    }

    /// <summary>
    /// Splits a TOC paragraph at its first tab into a title span, an empty leader span and a page
    /// span inside a flex row; everything before the first tab, whether a SemanticTab node or a tab
    /// character, is title, and everything after is page.
    /// </summary>
    private void BuildTocEntry(SemanticParagraph para, HtmlDomElement container)
    {

      var beforeTabChildren = new List<SemanticNode>();
      var afterTabChildren = new List<SemanticNode>();
      bool foundTab = false;

      foreach (var child in para.Children)
      {
        // Once the first tab is found, all remaining children go to the page side unchanged,
        // including any further tabs.
        if (foundTab)
        {
          afterTabChildren.Add(child);
          continue;
        }

        if (child is SemanticTab)
        {
          foundTab = true;
          continue;
        }

        // Check for tab characters within runs (our SemanticRun model may store
        // tab as a string "\t" rather than a SemanticTab child node)
        if (child is SemanticRun run && !string.IsNullOrEmpty(run.Text) && run.Text.Contains('\t'))
        {
          // Split the run at the tab character
          var tabIndex = run.Text.IndexOf('\t');
          // Example: run text "Intro\t5" splits into "Intro" and "5"; only the first tab splits,
          // so "A\tB\tC" gives "A" and "B\tC".
          var beforeText = run.Text.Substring(0, tabIndex);
          var afterText = run.Text.Substring(tabIndex + 1);

          if (!string.IsNullOrEmpty(beforeText))
          {
            var beforeRun = new SemanticRun();
            beforeRun.Text = beforeText;
            beforeRun.IsBold = run.IsBold;
            beforeRun.IsItalic = run.IsItalic;
            beforeRun.Color = run.Color;
            beforeRun.FontSizePt = run.FontSizePt;
            beforeRun.FontFamily = run.FontFamily;
            beforeRun.StyleId = run.StyleId;
            // The title part keeps bold, italic, color, size, family and style; empty halves
            // produce no run at all.
            beforeTabChildren.Add(beforeRun);
          }

          foundTab = true;

          if (!string.IsNullOrEmpty(afterText))
          {
            var afterRun = new SemanticRun();
            afterRun.Text = afterText;
            afterRun.FontSizePt = run.FontSizePt;
            afterRun.StyleId = run.StyleId;
            // The page part keeps only font size and style id, so bold, italic, color and family
            // of the original run do not reach the page number.
            afterTabChildren.Add(afterRun);
          }

          continue;
        }

        // Check for hyperlink containing tab in runs
        if (child is SemanticHyperlink link)
        {
          // A hyperlink is only split when one of its Runs contains a tab; the split itself walks
          // the link's Children list.
          bool linkHasTab = link.Runs.Any(r => r.Text != null && r.Text.Contains('\t'));
          if (linkHasTab)
          {
            foreach (var linkChild in link.Children)
            {
              if (linkChild is SemanticRun linkRun &&
                  linkRun.Text != null && linkRun.Text.Contains('\t') &&
                  !foundTab)
              {
                var tabIndex = linkRun.Text.IndexOf('\t');
                var beforeText = linkRun.Text.Substring(0, tabIndex);
                var afterText = linkRun.Text.Substring(tabIndex + 1);

                if (!string.IsNullOrEmpty(beforeText))
                {
                  var beforeRun = new SemanticRun();
                  beforeRun.Text = beforeText;
                  beforeRun.IsBold = linkRun.IsBold;
                  beforeRun.IsItalic = linkRun.IsItalic;
                  beforeRun.FontSizePt = linkRun.FontSizePt;
                  beforeRun.StyleId = linkRun.StyleId;
                  // Text before the tab is rewrapped in a new hyperlink with the same target, so
                  // the title stays clickable.
                  var beforeLink = new SemanticHyperlink();
                  beforeLink.Uri = link.Uri;
                  beforeLink.Anchor = link.Anchor;
                  beforeLink.IsExternal = link.IsExternal;
                  beforeLink.Runs.Add(beforeRun);
                  beforeLink.Children.Add(beforeRun);
                  beforeTabChildren.Add(beforeLink);
                }

                foundTab = true;

                if (!string.IsNullOrEmpty(afterText))
                {
                  var afterRun = new SemanticRun();
                  afterRun.Text = afterText;
                  afterRun.FontSizePt = linkRun.FontSizePt;
                  // Text after the tab becomes a plain run outside any hyperlink, so the page
                  // number is not linked.
                  afterTabChildren.Add(afterRun);
                }
              }
              else if (foundTab)
              {
                // Link children after the tab are moved to the page side as bare nodes, outside
                // the hyperlink.
                afterTabChildren.Add(linkChild);
              }
              else
              {
                // Add to current builder or before-tab children
                var lastChild = beforeTabChildren.Count > 0
                    ? beforeTabChildren[beforeTabChildren.Count - 1] as SemanticHyperlink
                    : null;

                if (lastChild == null)
                {
                  lastChild = new SemanticHyperlink();
                  lastChild.Uri = link.Uri;
                  lastChild.Anchor = link.Anchor;
                  lastChild.IsExternal = link.IsExternal;
                  beforeTabChildren.Add(lastChild);
                }

                if (lastChild != null)
                {
                  // Only SemanticRun children are added to Runs; every child is kept in Children.
                  if (linkChild is SemanticRun childRun)
                    lastChild.Runs.Add(childRun);
                  lastChild.Children.Add(linkChild);
                }
              }
            }
            // The original link is never added itself; its content has already been distributed to
            // both sides.
            continue;
          }
        }

        // Nodes without a tab, including hyperlinks whose runs hold no tab, go to the title side
        // whole.
        beforeTabChildren.Add(child);
      }

      // Create the flex container
      var flexStyles = new SortedDictionary<string, string>(StringComparer.Ordinal);
      // Flex with baseline alignment lines up title, leader and page number on one row; the leader
      // is styled only through its class.
      flexStyles["display"] = "flex";
      flexStyles["align-items"] = "baseline";
      ApplyInlineStyles(container, flexStyles);

      // Title span
      var titleSpan = new HtmlDomElement(_strategy.NormalizeElementName("span"));
      titleSpan.AddCssClass(CssClass("toc-title"));
      BuildInlineChildren(beforeTabChildren, titleSpan);
      container.AppendChild(titleSpan);

      // Leader span
      var leaderSpan = new HtmlDomElement(_strategy.NormalizeElementName("span"));
      leaderSpan.AddCssClass(CssClass("toc-leader"));
      container.AppendChild(leaderSpan);

      // Page span
      var pageSpan = new HtmlDomElement(_strategy.NormalizeElementName("span"));
      pageSpan.AddCssClass(CssClass("toc-page"));
      // When the paragraph has no tab at all, the page span is emitted empty and all content is in
      // the title span.
      BuildInlineChildren(afterTabChildren, pageSpan);
      container.AppendChild(pageSpan);
    }

    /// <summary>
    /// Fills the full inline style set for a paragraph in InlineStyles mode; left alignment and
    /// unset values add nothing, so the browser or stylesheet defaults apply.
    /// </summary>
    private void CollectParagraphStyles(
        SemanticParagraph para,
        SortedDictionary<string, string> styles)
    {
      // Alignment
      switch (para.Alignment)
      {
        case SemanticAlignment.Center:
          styles["text-align"] = "center";
          break;
        case SemanticAlignment.Right:
          styles["text-align"] = "right";
          break;
        case SemanticAlignment.Justify:
          styles["text-align"] = "justify";
          break;
      }

      // Spacing
      if (para.SpacingBeforePt != null)
      {
        styles["margin-top"] = HtmlConverterHelpers.FormatPt(para.SpacingBeforePt.Value);
      }

      if (para.SpacingAfterPt != null)
      {
        styles["margin-bottom"] = HtmlConverterHelpers.FormatPt(para.SpacingAfterPt.Value);
      }

      // Line spacing
      if (para.LineSpacingPt != null && para.LineSpacingPt.Value > 0)
      {
        if (para.LineSpacingRule == SemanticLineSpacingRule.ProportionalMultiplier)
        {
          styles["line-height"] = string.Format(
              CultureInfo.InvariantCulture, "{0:0.##}", para.LineSpacingPt.Value);
        }
        else
        {
          styles["line-height"] = HtmlConverterHelpers.FormatPt(para.LineSpacingPt.Value);
        }
      }

      // Indentation (hanging) — handle hanging indentation.
      if (para.IndentHangingPt != null && para.IndentHangingPt.Value > 0)
      {
        // Hanging indentation takes precedence: when it is positive, the left, right and
        // first-line branches below are skipped, so a right indent is not written for such
        // paragraphs.
        var leftPt = para.IndentLeftPt ?? para.IndentHangingPt.Value;
        var indentPt = para.IndentHangingPt.Value;

        styles["padding-left"] = HtmlConverterHelpers.FormatPt(leftPt);
        styles["text-indent"] = "-" + HtmlConverterHelpers.FormatPt(indentPt);
      }
      else
      {
        // Explicit indentation (left/right/firstLine)
        if (para.IndentLeftPt != null)
        {
          // Negative indents are clamped to 0 unless AllowNegativeIndent is set, and a resulting 0
          // is omitted; -10pt gives no margin by default and margin-left -10pt with the option.
          double leftPt = _options.AllowNegativeIndent
              ? para.IndentLeftPt.Value
              : Math.Max(0, para.IndentLeftPt.Value);
          if (leftPt != 0)
            styles["margin-left"] = HtmlConverterHelpers.FormatPt(leftPt);
        }

        if (para.IndentRightPt != null)
        {
          double rightPt = _options.AllowNegativeIndent
              ? para.IndentRightPt.Value
              : Math.Max(0, para.IndentRightPt.Value);
          if (rightPt != 0)
            styles["margin-right"] = HtmlConverterHelpers.FormatPt(rightPt);
        }

        if (para.IndentFirstLinePt != null && para.IndentFirstLinePt.Value > 0)
        {
          // Only a positive first-line indent is written as text-indent; a zero first-line indent
          // falls through to the explicit-indent case below.
          styles["text-indent"] = HtmlConverterHelpers.FormatPt(para.IndentFirstLinePt.Value);
        }
        else if (para.IndentExplicit && (para.IndentFirstLinePt == null || para.IndentFirstLinePt.Value == 0))
        {
          // Emit text-indent: 0 when explicit direct indentation with no firstLine/hanging
          styles["text-indent"] = "0";
        }
      }

      // Shading / Background color
      if (para.BackgroundColor != null)
      {
        // The background color string is copied as given, without conversion.
        styles["background-color"] = para.BackgroundColor;
      }

      // Borders
      if (para.BorderTop != null)
        styles["border-top"] = FormatBorder(para.BorderTop);
      if (para.BorderBottom != null)
        styles["border-bottom"] = FormatBorder(para.BorderBottom);
      if (para.BorderLeft != null)
        styles["border-left"] = FormatBorder(para.BorderLeft);
      if (para.BorderRight != null)
        styles["border-right"] = FormatBorder(para.BorderRight);

      // Border spacing
      if ((para.BorderTop != null || para.BorderBottom != null ||
           para.BorderLeft != null || para.BorderRight != null) &&
          !styles.ContainsKey("padding"))
      {
        // As in BuildParagraph, padding has no other source here, so any border adds "2pt 4pt"
        // padding.
        styles["padding"] = "2pt 4pt";
      }
    }

    #endregion

    #region Inline Elements

    /// <summary>
    /// Applies CssClassNamePrefix to a class name, e.g. prefix "x-" turns "docx-section" into
    /// "x-docx-section"; several classes in this class, such as docx-table or docx-shape, are added
    /// without it.
    /// </summary>
    private string CssClass(string baseName)
    {
      if (string.IsNullOrEmpty(_options.CssClassNamePrefix))
        return baseName;
      return _options.CssClassNamePrefix + baseName;
    }

    /// <summary>
    /// Dispatches inline nodes by type to their builders and appends non-null results; node types
    /// not listed here produce no output.
    /// </summary>
    private void BuildInlineChildren(
        List<SemanticNode> children,
        HtmlDomElement parent)
    {
      foreach (var child in children)
      {
        if (child is SemanticRun run)
        {
          BuildRun(run, parent);
        }
        else if (child is SemanticHyperlink link)
        {
          var anchor = BuildHyperlink(link);
          if (anchor != null)
            parent.AppendChild(anchor);
        }
        else if (child is SemanticImage image)
        {
          var img = BuildImage(image);
          if (img != null)
            parent.AppendChild(img);
        }
        else if (child is SemanticBreak brk)
        {
          var brkEl = BuildBreak(brk);
          if (brkEl != null)
            parent.AppendChild(brkEl);
        }
        else if (child is SemanticNoteReference noteRef)
        {
          var noteEl = BuildNoteReference(noteRef);
          if (noteEl != null)
            parent.AppendChild(noteEl);
        }
        else if (child is SemanticCommentReference commentRef)
        {
          // Comment references become empty anchors with an id built from the comment id, only
          // when IncludeComments is on; the anchor class is not prefixed.
          if (_options.IncludeComments)
          {
            var commentEl = new HtmlDomElement(_strategy.NormalizeElementName("a"));
            commentEl.SetAttribute("id", "comment-" + commentRef.CommentId);
            commentEl.AddCssClass("docx-comment-anchor");
            parent.AppendChild(commentEl);
          }
        }
        else if (child is SemanticShape shape)
        {
          var shapeEl = BuildShape(shape);
          if (shapeEl != null)
            parent.AppendChild(shapeEl);
        }
        else if (child is SemanticChart chart)
        {
          var chartEl = BuildChart(chart);
          if (chartEl != null)
            parent.AppendChild(chartEl);
        }
      }
    }

    /// <summary>
    /// Emits a run as a bare text node when it has no formatting, otherwise as a nest of formatting
    /// elements around the text; child nodes such as tabs are emitted before the run's text.
    /// </summary>
    private void BuildRun(SemanticRun run, HtmlDomElement parent)
    {
      // Hidden text: skip entirely (unless IncludeRevisions preserves them)
      if (run.IsHidden && !_options.IncludeRevisions)
        return;

      // Handle inline children (e.g., SemanticTab)
      if (run.Children.Count > 0)
      {
        BuildInlineChildren(run.Children, parent);
      }

      // A run with children but no text contributes only its children.
      if (string.IsNullOrEmpty(run.Text))
        return;

      // If no formatting is needed, emit a raw text node to avoid wrapper elements
      bool hasAnyFormatting = run.IsBold || run.IsBoldOff || run.IsItalic || run.IsItalicOff ||
        run.IsUnderline || run.IsStrikethrough ||
        run.IsDoubleStrikethrough || run.IsSuperscript || run.IsSubscript ||
        run.IsSmallCaps || run.IsAllCaps || run.IsHidden ||
        run.FontSizePt.GetValueOrDefault() > 0 ||
        !string.IsNullOrEmpty(run.FontFamily) ||
        !string.IsNullOrEmpty(run.Color) ||
        !string.IsNullOrEmpty(run.HighlightColor) ||
        !string.IsNullOrEmpty(run.ShadingColor) ||
        run.Border != null ||
        !string.IsNullOrEmpty(run.StyleId) ||
        run.IsRtl;

      // Example: a run with only text "abc" and no flags becomes the text node "abc" with no span
      // around it.
      if (!hasAnyFormatting)
      {
        parent.AppendChild(new HtmlDomText(run.Text));
        return;
      }

      // BuildRunWrapper returns the outer and inner ends of the nested chain; the text goes into
      // the innermost element and the outermost is attached to the parent.
      BuildRunWrapper(run, out var outermost, out var innermost);
      innermost.AppendChild(new HtmlDomText(run.Text));
      parent.AppendChild(outermost);
    }

    /// <summary>
    /// Returns true when any run formatting property is set; it tests the same properties as the
    /// hasAnyFormatting condition in BuildRun.
    /// </summary>
    private bool RunNeedsWrapper(SemanticRun run)
    {
      return run.IsBold || run.IsBoldOff || run.IsItalic ||
             run.IsItalicOff || run.IsUnderline || run.IsStrikethrough ||
             run.IsDoubleStrikethrough || run.IsSuperscript ||
             run.IsSubscript || run.IsSmallCaps || run.IsAllCaps ||
             run.IsHidden || run.IsBoldOff || run.IsItalicOff ||
             run.FontSizePt.GetValueOrDefault() > 0 ||
             !string.IsNullOrEmpty(run.FontFamily) ||
             !string.IsNullOrEmpty(run.Color) ||
             !string.IsNullOrEmpty(run.HighlightColor) ||
             !string.IsNullOrEmpty(run.ShadingColor) ||
             run.Border != null ||
             !string.IsNullOrEmpty(run.StyleId) ||
             run.IsRtl;
    }

    /// <summary>
    /// Builds the wrapper chain in a fixed nesting order: strong, em, s, sup, sub, then a styled
    /// span for everything that has no dedicated element; bold plus italic plus color gives strong
    /// &gt; em &gt; span(color) &gt; text.
    /// </summary>
    private void BuildRunWrapper(
        SemanticRun run,
        out HtmlDomElement outermost,
        out HtmlDomElement innermost)
    {
      outermost = null;
      innermost = null;

      // Bold
      if (run.IsBold)
      {
        var strong = new HtmlDomElement(_strategy.NormalizeElementName("strong"));
        NestElement(ref outermost, ref innermost, strong);
      }

      // Italic
      if (run.IsItalic)
      {
        var em = new HtmlDomElement(_strategy.NormalizeElementName("em"));
        NestElement(ref outermost, ref innermost, em);
      }

      // Strikethrough
      if (run.IsStrikethrough && !run.IsDoubleStrikethrough)
      {
        // The s element is used only for single strikethrough; double strikethrough is written as
        // CSS on the span.
        var s = new HtmlDomElement(_strategy.NormalizeElementName("s"));
        NestElement(ref outermost, ref innermost, s);
      }

      // Superscript
      if (run.IsSuperscript)
      {
        var sup = new HtmlDomElement(_strategy.NormalizeElementName("sup"));
        NestElement(ref outermost, ref innermost, sup);
      }

      // Subscript
      if (run.IsSubscript)
      {
        var sub = new HtmlDomElement(_strategy.NormalizeElementName("sub"));
        NestElement(ref outermost, ref innermost, sub);
      }

      // The span is needed for any property that can only be expressed as CSS or a class,
      // including the bold-off and italic-off overrides.
      bool needsSpan = run.IsUnderline || run.IsSmallCaps || run.IsAllCaps ||
                       run.IsHidden || run.IsBoldOff || run.IsItalicOff ||
                       run.IsDoubleStrikethrough ||
                       run.FontSizePt.GetValueOrDefault() > 0 ||
                       !string.IsNullOrEmpty(run.FontFamily) ||
                       !string.IsNullOrEmpty(run.Color) ||
                       !string.IsNullOrEmpty(run.HighlightColor) ||
                       !string.IsNullOrEmpty(run.ShadingColor) ||
                       run.Border != null ||
                       !string.IsNullOrEmpty(run.StyleId) ||
                       run.IsRtl;

      // A span is also created when no element was added at all, so the wrapper chain is non-empty
      // after this block.
      if (needsSpan || (outermost == null))
      {
        var span = new HtmlDomElement(_strategy.NormalizeElementName("span"));

        if (!string.IsNullOrEmpty(run.StyleId))
        {
          // The run style class is sanitized but added without CssClassNamePrefix, unlike
          // paragraph and list item classes.
          span.AddCssClass(HtmlConverterHelpers.SanitizeCssClassName(run.StyleId));
        }

        var styles = new SortedDictionary<string, string>(StringComparer.Ordinal);

        if (run.IsUnderline)
        {
          string ulStyle;
          // Dash, DotDash and DotDashDot all map to dashed; any underline type not listed,
          // including plain single, maps to solid.
          switch (run.UnderlineType)
          {
            case SemanticUnderlineType.Double: ulStyle = "double"; break;
            case SemanticUnderlineType.Dotted: ulStyle = "dotted"; break;
            case SemanticUnderlineType.Dash:
            case SemanticUnderlineType.DotDash:
            case SemanticUnderlineType.DotDotDash: ulStyle = "dashed"; break;
            case SemanticUnderlineType.Wave: ulStyle = "wavy"; break;
            default: ulStyle = "solid"; break;
          }
          styles["text-decoration"] = "underline";
          // The longhand properties are added only for non-solid or colored underlines; a plain
          // solid underline writes just text-decoration: underline.
          var hasNonSolidOrColor = ulStyle != "solid" || !string.IsNullOrEmpty(run.UnderlineColor);
          if (hasNonSolidOrColor)
          {
            styles["text-decoration-line"] = "underline";
            styles["text-decoration-style"] = ulStyle;
          }
          if (!string.IsNullOrEmpty(run.UnderlineColor))
          {
            styles["text-decoration-color"] = run.UnderlineColor;
          }
        }

        // Double strikethrough overwrites the underline's text-decoration values with a combined
        // line, e.g. "underline line-through", and sets the style to double for both lines.
        if (run.IsDoubleStrikethrough)
        {
          // Double strikethrough: use CSS text-decoration-style: double with line-through
          var decorationLine = run.IsUnderline ? "underline line-through" : "line-through";
          styles["text-decoration-line"] = decorationLine;
          styles["text-decoration-style"] = "double";
          styles["text-decoration"] = decorationLine; // shorthand fallback
        }

        if (run.IsSmallCaps)
        {
          styles["font-variant"] = "small-caps";
        }

        if (run.IsAllCaps)
        {
          styles["text-transform"] = "uppercase";
        }

        if (run.IsHidden)
        {
          styles["display"] = "none";
        }

        if (run.FontSizePt.GetValueOrDefault() > 0)
        {
          // Relative mode divides by the document's default font size: 16.5pt with a base of 11pt
          // gives "1.5em"; when the base is zero or negative, 11 is used as the divisor.
          if (_options.ExportRelativeFontSize)
          {
            // Emit relative em units relative to document default/base font size (typically 11pt)
            // Use style resolver's default font size (11pt if not available)
            var baseFontSize = _styleResolver.GetDefaultFontSizePt();
            var relativeSize = baseFontSize > 0 ? (run.FontSizePt.Value / baseFontSize) : (run.FontSizePt.Value / 11.0);
            styles["font-size"] = string.Format(CultureInfo.InvariantCulture, "{0:0.###}em", relativeSize);
          }
          else
          {
            styles["font-size"] = HtmlConverterHelpers.FormatPt(run.FontSizePt.Value);
          }
        }

        if (!string.IsNullOrEmpty(run.FontFamily))
        {
          // Quote font family name and add generic fallback
          string escapedFamily = run.FontFamily.Replace("\\", "\\\\").Replace("'", "\\'")
              .Replace("\r", "\\D ").Replace("\n", "\\A ");
          var generic = HtmlConverterHelpers.GetGenericFontFallback(run.FontFamily);
          styles["font-family"] = "'" + escapedFamily + "', " + generic;
        }

        if (!string.IsNullOrEmpty(run.Color))
        {
          styles["color"] = run.Color;
        }

        if (!string.IsNullOrEmpty(run.HighlightColor))
        {
          // Highlight names are mapped to CSS colors; shading fills the same background-color
          // property only when there is no highlight, so highlight wins when both are set.
          styles["background-color"] = MapHighlightColor(run.HighlightColor);
        }

        if (!string.IsNullOrEmpty(run.ShadingColor))
        {
          // Run shading maps directly to background-color unless highlighted
          if (string.IsNullOrEmpty(run.HighlightColor))
          {
            styles["background-color"] = run.ShadingColor;
          }
        }

        if (run.Border != null)
        {
          var borderCss = FormatBorder(run.Border);
          // A border whose style resolves to "none" adds nothing; any visible run border also gets
          // "1pt 2pt" padding.
          if (borderCss != "none")
          {
            styles["border"] = borderCss;
            styles["padding"] = "1pt 2pt";
          }
        }

        if (run.IsRtl)
        {
          styles["direction"] = "rtl";
        }

        // BoldOff / ItalicOff are handled by the span's CSS (font-weight: normal).
        // The span is the innermost element when needsSpan is true, preventing inheritance.
        if (run.IsBoldOff)
        {
          // Bold-off and italic-off reset weight and style on the span so formatting inherited
          // from the paragraph or its class is cancelled for this run.
          styles["font-weight"] = "normal";
        }
        if (run.IsItalicOff)
        {
          styles["font-style"] = "normal";
        }

        ApplyInlineStyles(span, styles);

        // The span is nested inside any strong, em, s, sup or sub created above, so it is always
        // the innermost element when present.
        NestElement(ref outermost, ref innermost, span);
      }

      // Ensure there is at least a plain span wrapper when no specific formatting
      if (outermost == null)
      {
        outermost = new HtmlDomElement(_strategy.NormalizeElementName("span"));
        innermost = outermost;
      }
    }

    /// <summary>
    /// Appends an element to the current chain: the first element becomes both ends, each later one
    /// becomes the child of the previous innermost and the new innermost.
    /// </summary>
    private void NestElement(
        ref HtmlDomElement outermost,
        ref HtmlDomElement innermost,
        HtmlDomElement element)
    {
      if (outermost == null)
      {
        outermost = element;
        innermost = element;
        return;
      }

      innermost.AppendChild(element);
      innermost = element;
    }

    /// <summary>
    /// External links get href, target and rel; internal links use "#" plus the anchor, or become a
    /// bare id target when they have no runs; a link with neither an external URI nor an anchor
    /// becomes an a element without href.
    /// </summary>
    private HtmlDomElement BuildHyperlink(SemanticHyperlink link)
    {
      var anchor = new HtmlDomElement(_strategy.NormalizeElementName("a"));

      if (link.IsExternal && !string.IsNullOrEmpty(link.Uri))
      {
        // A URI with a script or data scheme gets no href, while target and rel are still set on
        // the element.
        if (!IsScriptUri(link.Uri))
        {
          anchor.SetAttribute("href", link.Uri);
        }
        anchor.SetAttribute("target", "_blank");
        anchor.SetAttribute("rel", "noopener noreferrer");
      }
      else if (!string.IsNullOrEmpty(link.Anchor))
      {
        if (link.Runs.Count == 0)
        {
          // Pure bookmark anchor (no visible runs)
          anchor.SetAttribute("id", link.Anchor);
          // A bookmark target returns immediately, so it never gets a title or content.
          return anchor;
        }
        anchor.SetAttribute("href", "#" + link.Anchor);
      }

      if (!string.IsNullOrEmpty(link.Tooltip))
      {
        anchor.SetAttribute("title", link.Tooltip);
      }

      // Only the link's Runs are rendered inside the anchor; other child nodes of the link are not
      // emitted here.
      foreach (var run in link.Runs)
      {
        BuildRun(run, anchor);
      }

      return anchor;
    }

    /// <summary>
    /// Decides whether a URI starts with a javascript, vbscript or data scheme after all spaces and
    /// control characters are removed; " java\tscript:x" becomes "javascript:x" and returns true.
    /// </summary>
    private static bool IsScriptUri(string uri)
    {
      // Browsers ignore whitespace and control characters when reading a scheme.
      var sb = new StringBuilder(uri.Length);
      foreach (var ch in uri)
      {
        if (ch > ' ')
          sb.Append(ch);
      }

      var normalized = sb.ToString();
      int colon = normalized.IndexOf(':');
      // No colon, or a colon in first position, means there is no scheme, so the URI is treated as
      // not a script URI; "/page#a" and ":x" both return false.
      if (colon <= 0)
        return false;

      var scheme = normalized.Substring(0, colon);
      return scheme.Equals("javascript", StringComparison.OrdinalIgnoreCase) ||
             scheme.Equals("vbscript", StringComparison.OrdinalIgnoreCase) ||
             scheme.Equals("data", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Builds an img element, or returns null in Omit mode; source, alt text, title, size and
    /// wrap-based float or centering are added in that order.
    /// </summary>
    private HtmlDomElement BuildImage(SemanticImage image)
    {
      if (_options.ImageMode == ImageEmbeddingMode.Omit)
        return null;

      var img = new HtmlDomElement(_strategy.NormalizeElementName("img"));

      // Image source
      if (_options.ImageMode == ImageEmbeddingMode.EmbedBase64)
      {
        // In Base64 mode the bytes are inlined as a data URI with the extractor's MIME type; when
        // no bytes are found the img is emitted without any src.
        var imageData = _imageExtractor.ExtractImageData(image.RelationshipId);
        if (imageData != null)
        {
          var mimeType = _imageExtractor.GetImageMimeType(image.RelationshipId);
          var base64 = Convert.ToBase64String(imageData);
          img.SetAttribute("src", string.Format(
              CultureInfo.InvariantCulture,
              "data:{0};base64,{1}",
              mimeType,
              base64));
        }
      }
      else if (_options.ImageMode == ImageEmbeddingMode.ExternalFiles)
      {
        // Reference the image through its external source path
        var src = _imageExtractor.GetImageSource(image.RelationshipId, null);
        if (!string.IsNullOrEmpty(src))
        {
          img.SetAttribute("src", src);
        }
      }

      // Alt text (always emit, even if empty, for accessibility)
      img.SetAttribute("alt", image.AltText ?? "");

      // Title
      if (!string.IsNullOrEmpty(image.Title))
      {
        img.SetAttribute("title", image.Title);
      }

      // Dimensions
      var imgStyles = new SortedDictionary<string, string>(StringComparer.Ordinal);

      // WidthPt and HeightPt are nullable, so a null size compares false and adds no style, just
      // like zero.
      if (image.WidthPt > 0)
      {
        imgStyles["width"] = HtmlConverterHelpers.FormatPt(image.WidthPt.Value);
      }

      if (image.HeightPt > 0)
      {
        imgStyles["height"] = HtmlConverterHelpers.FormatPt(image.HeightPt.Value);
      }

      // Wrap type → float/display logic
      switch (image.WrapType)
      {
        // Square-left, tight and through wraps float the image, left by default; explicit right
        // alignment floats right, and center alignment uses a centered block instead of a float.
        case SemanticWrapType.SquareLeft:
        case SemanticWrapType.Tight:
        case SemanticWrapType.Through:
          {
            var floatValue = "left";
            if (image.HorizontalPosition != null)
            {
              var alignment = image.HorizontalPosition.Alignment;
              if (alignment == "right")
              {
                floatValue = "right";
              }
              else if (alignment == "center")
              {
                // Center alignment: use block display with auto margins
                imgStyles["display"] = "block";
                imgStyles["margin"] = "0.5em auto";
                // This break leaves the switch, so a centered image gets block display and auto
                // margins but no float property.
                break;  // break out of the switch
              }
              else if (string.IsNullOrEmpty(alignment) && image.HorizontalPosition.OffsetPt > 0)
              {
                // No explicit alignment; infer from positional offset.
                var relativeRight = image.HorizontalPosition.OffsetPt + (image.WidthPt ?? 0);
                // With no alignment the offset decides the side: offset 250 gives right, offset
                // 100 with width 320 gives a right edge of 420, which is over 400, so right, and
                // offset 100 with width 200 stays left.
                if (image.HorizontalPosition.OffsetPt > 234 || relativeRight > 400)
                {
                  floatValue = "right";
                }
              }
            }
            imgStyles["float"] = floatValue;
            if (floatValue == "right")
            {
              // The margin on the side facing the text is 1em and the side against the edge is 0,
              // so text wraps with a gap only where it meets the image.
              imgStyles["margin"] = "0.5em 0 0.5em 1em";
            }
            else
            {
              imgStyles["margin"] = "0.5em 1em 0.5em 0";
            }
            break;
          }

        // Top-and-bottom wrap centers the image on its own line; wrap types not listed here add no
        // positioning styles.
        case SemanticWrapType.TopBottom:
          imgStyles["display"] = "block";
          imgStyles["margin"] = "0.5em auto";
          break;
      }

      ApplyInlineStyles(img, imgStyles);

      return img;
    }

    /// <summary>
    /// Builds a table element with collapsed borders, width, alignment, float and style-implied
    /// outer border, then splits rows into thead and tbody sections built by BuildTableRow.
    /// </summary>
    private HtmlDomElement BuildTable(SemanticTable table)
    {
      var el = new HtmlDomElement(_strategy.NormalizeElementName("table"));

      if (!string.IsNullOrEmpty(table.StyleId))
      {
        el.AddCssClass(HtmlConverterHelpers.SanitizeCssClassName(table.StyleId));
      }

      el.AddCssClass("docx-table");

      var styles = new SortedDictionary<string, string>(StringComparer.Ordinal);
      styles["border-collapse"] = "collapse";

      // Width scaled by WidthType.
      if (table.WidthType == SemanticWidthType.Pct)
      {
        // Percentage widths use WidthPt as the percentage value and are written through FormatPct
        // rather than as points.
        styles["width"] = HtmlConverterHelpers.FormatPct(table.WidthPt.Value);
      }
      else if (table.WidthType == SemanticWidthType.Dxa && table.WidthPt != null && table.WidthPt.Value > 0)
      {
        styles["width"] = HtmlConverterHelpers.FormatPt(table.WidthPt.Value);
      }
      else if (table.IsFloating)
      {
        // A floating table without its own width is as wide as the sum of its first row's cell
        // widths, when every one of those cells has a Dxa width: 100pt and 150pt give 250pt.
        double totalCellWidthPt = 0;
        bool allCellsHaveWidth = table.Rows.Count > 0;

        if (allCellsHaveWidth)
        {
          foreach (var cell in table.Rows[0].Cells)
          {
            if (cell.WidthType == SemanticWidthType.Dxa && cell.WidthPt != null)
            {
              totalCellWidthPt += cell.WidthPt.Value;
            }
            else
            {
              // One cell without a Dxa width cancels the sum, leaving the table without a width
              // property.
              allCellsHaveWidth = false;
              break;
            }
          }
        }

        if (allCellsHaveWidth && totalCellWidthPt > 0)
        {
          styles["width"] = HtmlConverterHelpers.FormatPt(totalCellWidthPt);
        }
      }
      else
      {
        // Default to 100% for non-floating tables
        styles["width"] = "100%";
      }

      // Alignment
      switch (table.Alignment)
      {
        // Centering uses auto margins on both sides and right alignment only on the left; other
        // alignments leave the margins unset.
        case SemanticAlignment.Center:
          styles["margin-left"] = "auto";
          styles["margin-right"] = "auto";
          break;
        case SemanticAlignment.Right:
          styles["margin-left"] = "auto";
          break;
      }

      // Floating table
      if (table.IsFloating)
      {
        if (table.FloatSide != null)
        {
          styles["float"] = table.FloatSide;

          // Use default margins if not specified
          var topPt = table.FloatMarginTopPt > 0 ? table.FloatMarginTopPt : 0.0;
          // Missing float margins default to top 0, right 5, bottom 5 and left 0 points; each side
          // is replaced only by a positive value.
          var rightPt = table.FloatMarginRightPt > 0 ? table.FloatMarginRightPt : 5.0;
          var bottomPt = table.FloatMarginBottomPt > 0 ? table.FloatMarginBottomPt : 5.0;
          var leftPt = table.FloatMarginLeftPt > 0 ? table.FloatMarginLeftPt : 0.0;

          if (table.FloatSide == "right")
          {
            // For a right float the left and right values swap places in the margin shorthand, so
            // the default gap of 5 is written on the table's left side, where the text is.
            styles["margin"] = string.Format(
                CultureInfo.InvariantCulture,
                "{0} {1} {2} {3}",
                HtmlConverterHelpers.FormatPt(topPt),
                HtmlConverterHelpers.FormatPt(leftPt),
                HtmlConverterHelpers.FormatPt(bottomPt),
                HtmlConverterHelpers.FormatPt(rightPt));
          }
          else
          {
            styles["margin"] = string.Format(
                CultureInfo.InvariantCulture,
                "{0} {1} {2} {3}",
                HtmlConverterHelpers.FormatPt(topPt),
                HtmlConverterHelpers.FormatPt(rightPt),
                HtmlConverterHelpers.FormatPt(bottomPt),
                HtmlConverterHelpers.FormatPt(leftPt));
          }
        }
      }

      // Table-level outer border implied by a known table style.
      if (!string.IsNullOrEmpty(table.StyleId) && !styles.ContainsKey("border"))
      {
        // The border check has no earlier source in this method, so any table whose style has a
        // known outer border gets it as its border property.
        var tableOuterBorder = GetTableStyleOuterBorder(table.StyleId, table.StyleConditionals);
        if (tableOuterBorder != null)
        {
          styles["border"] = tableOuterBorder;
        }
      }

      ApplyInlineStyles(el, styles);

      // When Accessibility == Full, a first row flagged by its firstRow cnfStyle bit
      // is also treated as a header row.
      bool overrideFirstRowIsHeader =
          _options.Accessibility == AccessibilityMode.Full &&
          table.Rows.Count > 0 &&
          !table.Rows[0].IsHeader &&
          CnfBitSet(table.Rows[0].CnfStyle, 0);

      // Classify rows into header rows (<thead>) and body rows (<tbody>).
      var headerRows = new List<SemanticTableRow>();
      var bodyRows = new List<SemanticTableRow>();

      // Every row flagged IsHeader goes into thead, wherever it is in the table, so a flagged row
      // in the middle is rendered before all body rows.
      for (int i = 0; i < table.Rows.Count; i++)
      {
        var row = table.Rows[i];
        if (row.IsHeader || (overrideFirstRowIsHeader && i == 0))
          headerRows.Add(row);
        else
          bodyRows.Add(row);
      }

      if (headerRows.Count > 0)
      {
        var thead = new HtmlDomElement(_strategy.NormalizeElementName("thead"));
        for (int hIdx = 0; hIdx < headerRows.Count; hIdx++)
        {
          var row = headerRows[hIdx];
          // Only rows promoted through cnfStyle are neutralized; rows flagged as headers keep the
          // default bold, centered th rendering.
          var treatAsHeader = !row.IsHeader; // row only qualifies via the header-row CnfStyle override
          // The row index passed on is the position in the emitted order, header rows first, and
          // the edge border logic in the cells uses it to find the first and last rows.
          var rowEl = BuildTableRow(row, isHeader: true, table,
                                    rowIndex: hIdx, totalRows: table.Rows.Count,
                                    neutralizeThDefaults: treatAsHeader);
          thead.AppendChild(rowEl);
        }
        el.AppendChild(thead);
      }

      // Emit <tbody> for body rows (rows that weren't promoted to header).
      if (bodyRows.Count > 0)
      {
        var tbody = new HtmlDomElement(_strategy.NormalizeElementName("tbody"));
        for (int bIdx = 0; bIdx < bodyRows.Count; bIdx++)
        {
          // Body row indices continue after the header rows, so with two header rows the first
          // body row is index 2.
          int overallRowIdx = headerRows.Count + bIdx;
          var rowEl = BuildTableRow(bodyRows[bIdx], isHeader: false, table,
                                    rowIndex: overallRowIdx, totalRows: table.Rows.Count,
                                    neutralizeThDefaults: false);
          tbody.AppendChild(rowEl);
        }
        el.AppendChild(tbody);
      }
      else if (headerRows.Count == 0)
      {
        // Degenerate: no rows at all — emit bare <tr> elements without sections.
        for (int i = 0; i < table.Rows.Count; i++)
        {
          var rowEl = BuildTableRow(table.Rows[i], isHeader: false, table,
                                   rowIndex: i, totalRows: table.Rows.Count,
                                   neutralizeThDefaults: false);
          el.AppendChild(rowEl);
        }
      }

      return el;
    }

    /// <summary>
    /// Builds one tr with an optional height and one cell element per cell that is not a vertically
    /// merged continuation.
    /// </summary>
    private HtmlDomElement BuildTableRow(
        SemanticTableRow row,
        bool isHeader,
        SemanticTable table,
        int rowIndex = 0,
        int totalRows = 0,
        bool neutralizeThDefaults = false)
    {
      var tr = new HtmlDomElement(_strategy.NormalizeElementName("tr"));

      // Row height
      if (row.HeightPt > 0)
      {
        var rowStyles = new SortedDictionary<string, string>(StringComparer.Ordinal);
        rowStyles["height"] = HtmlConverterHelpers.FormatPt(row.HeightPt.Value);
        ApplyInlineStyles(tr, rowStyles);
      }

      // Vertically merged continuation cells are not emitted.
      int colIndex = 0;
      // The column count and column index count emitted cells, not grid columns, so a cell with
      // colspan 3 still advances the index by one; right-edge detection depends on this count.
      int totalCols = row.Cells.Count(c => !c.IsMergedVertically);

      foreach (var cell in row.Cells)
      {
        if (cell.IsMergedVertically)
          continue;

        var cellEl = BuildTableCell(cell, isHeader, table, row, rowIndex, totalRows,
                                    colIndex, totalCols, neutralizeThDefaults);
        tr.AppendChild(cellEl);
        colIndex++;
      }

      return tr;
    }

    /// <summary>
    /// Builds a th or td with spans, widths, table-style conditional colors and bold, vertical
    /// alignment, borders, padding and block content, in that order.
    /// </summary>
    private HtmlDomElement BuildTableCell(
        SemanticTableCell cell,
        bool isHeader,
        SemanticTable table,
        SemanticTableRow row = null,
        int rowIndex = 0,
        int totalRows = 0,
        int colIndex = 0,
        int totalCols = 0,
        bool neutralizeThDefaults = false)
    {
      var tag = isHeader ? "th" : "td";
      var el = new HtmlDomElement(_strategy.NormalizeElementName(tag));

      // Spans
      if (cell.ColSpan > 1)
      {
        // Spans are written only above 1, so a span of 0 or 1 produces no attribute.
        el.SetAttribute("colspan", cell.ColSpan.ToString(CultureInfo.InvariantCulture));
      }

      if (cell.RowSpan > 1)
      {
        el.SetAttribute("rowspan", cell.RowSpan.ToString(CultureInfo.InvariantCulture));
      }

      var styles = new SortedDictionary<string, string>(StringComparer.Ordinal);

      // Header cells promoted only through cnfStyle keep body-like text defaults
      if (isHeader && neutralizeThDefaults)
      {
        // Rows promoted through cnfStyle still use th, but font-weight and text-align are reset to
        // body-like values; a bold from the table style below overwrites the font-weight again.
        styles["font-weight"] = "normal";
        styles["text-align"] = "left";
      }

      // Width
      if (cell.WidthType == SemanticWidthType.Pct && cell.WidthPt > 0)
      {
        // Cell widths follow the table rule: percentages through FormatPct and Dxa widths in
        // points; other width types or non-positive values add no width.
        styles["width"] = HtmlConverterHelpers.FormatPct(cell.WidthPt.Value);
      }
      else if (cell.WidthType == SemanticWidthType.Dxa && cell.WidthPt > 0)
      {
        styles["width"] = HtmlConverterHelpers.FormatPt(cell.WidthPt.Value);
      }

      // Table-style conditional formatting
      var cellCnf = cell.CnfStyle ?? "";
      // Missing cnfStyle strings become empty strings so the bit checks can run without null
      // tests.
      var rowCnf = (row != null ? row.CnfStyle : null) ?? "";

      string bgColor = cell.BackgroundColor;
      string textColor = null;
      bool bold = false;
      string condRight = null;
      string condLeft = null;
      string condBottom = null;
      string condTop = null;

      // Conditional formatting is resolved only for tables with a StyleId; without a precomputed
      // conditional map, the values stay as the cell supplied them.
      if (!string.IsNullOrEmpty(table.StyleId))
      {
        if (table.StyleConditionals != null)
        {
          ResolveTableStyleConditionalFromData(table.StyleConditionals, cellCnf, rowCnf,
              ref bgColor, ref textColor, ref bold,
              ref condRight, ref condLeft, ref condBottom, ref condTop);
        }
        else
        {
          ResolveTableStyleConditional(table.StyleId, cellCnf, rowCnf,
              ref bgColor, ref textColor, ref bold,
              ref condRight, ref condLeft, ref condBottom, ref condTop);
        }
      }

      if (!string.IsNullOrEmpty(bgColor))
      {
        styles["background-color"] = bgColor;
      }

      if (!string.IsNullOrEmpty(textColor))
      {
        styles["color"] = textColor;
      }

      // Bold from the table style is the last writer of font-weight, so it wins over the
      // neutralized header value.
      if (bold)
      {
        styles["font-weight"] = "bold";
      }

      // Vertical alignment
      switch (cell.VerticalAlignment)
      {
        case SemanticVerticalAlignment.Center:
          styles["vertical-align"] = "middle";
          break;
        case SemanticVerticalAlignment.Bottom:
          styles["vertical-align"] = "bottom";
          break;
        // Cells without a center or bottom setting are aligned to the top.
        default:
          styles["vertical-align"] = "top";
          break;
      }

      // Borders
      ApplyCellBordersWithConditional(styles, cell, table, condTop, condRight, condBottom, condLeft,
          rowIndex, totalRows, colIndex, totalCols);

      // Padding: cell margins override the table defaults
      var paddingTop = cell.PaddingTopPt ?? table.DefaultCellPaddingTopPt;
      var paddingBottom = cell.PaddingBottomPt ?? table.DefaultCellPaddingBottomPt;
      var paddingLeft = cell.PaddingLeftPt ?? table.DefaultCellPaddingLeftPt;
      var paddingRight = cell.PaddingRightPt ?? table.DefaultCellPaddingRightPt;

      if (paddingTop != null || paddingBottom != null || paddingLeft != null || paddingRight != null)
      {
        styles["padding-top"] = HtmlConverterHelpers.FormatPt(paddingTop.GetValueOrDefault());
        styles["padding-bottom"] = HtmlConverterHelpers.FormatPt(paddingBottom.GetValueOrDefault());
        styles["padding-left"] = HtmlConverterHelpers.FormatPt(paddingLeft.GetValueOrDefault());
        styles["padding-right"] = HtmlConverterHelpers.FormatPt(paddingRight.GetValueOrDefault());
      }
      else
      {
        // Word's default cell margins
        styles["padding-top"] = "0pt";
        styles["padding-bottom"] = "0pt";
        styles["padding-left"] = "5.4pt";
        styles["padding-right"] = "5.4pt";
      }

      ApplyInlineStyles(el, styles);

      // Cell content goes through BuildBlockChildren, so lists and drop caps are grouped inside
      // cells as in the main body.
      BuildBlockChildren(cell.Content, el);

      if (isHeader && _options.Accessibility >= AccessibilityMode.Structure)
      {
        // The scope attribute is added to header cells only at Structure accessibility or above.
        el.SetAttribute("scope", "col");
      }

      return el;
    }

    /// <summary>
    /// Leaves every ref value exactly as passed in, so a styled table without a conditional map
    /// keeps only the cell's own background and no table-style text color, bold or borders.
    /// </summary>
    private void ResolveTableStyleConditional(
        string styleId,
        string cellCnf,
        string rowCnf,
        ref string bgColor,
        ref string textColor,
        ref bool bold,
        ref string borderRight,
        ref string borderLeft,
        ref string borderBottom,
        ref string borderTop)
    {
      // Intentionally empty: without pre-computed conditional data no
      // style-derived formatting is resolved.
    }

    /// <summary>
    /// Resolves table-style-driven conditional formatting from the table's
    /// pre-computed conditional map. Cell and row cnfStyle bits are combined so the
    /// row's firstRow/lastRow/band flags still apply when the cell carries none.
    /// </summary>
    private void ResolveTableStyleConditionalFromData(
        Dictionary<string, SemanticTableConditionalFormat> styleConditionals,
        string cellCnf,
        string rowCnf,
        ref string bgColor,
        ref string textColor,
        ref bool bold,
        ref string borderRight,
        ref string borderLeft,
        ref string borderBottom,
        ref string borderTop)
    {
      if (styleConditionals == null) return;

      // Bits are read as '1' characters by position; a string shorter than a position counts as
      // unset, so "1" alone sets only the first-row bit.
      bool CellBit(int pos) => cellCnf != null && cellCnf.Length > pos && cellCnf[pos] == '1';
      bool RowBit(int pos) => rowCnf != null && rowCnf.Length > pos && rowCnf[pos] == '1';

      // Row-oriented flags accept bits from either the cell or its row, while column, vertical
      // band and corner flags come from the cell's own cnfStyle only.
      bool firstRow = CellBit(0) || RowBit(0);
      bool lastRow = CellBit(1) || RowBit(1);
      bool firstCol = CellBit(2);
      bool lastCol = CellBit(3);
      bool band1Horz = CellBit(6) || RowBit(6);
      bool band2Horz = CellBit(7) || RowBit(7);
      bool band1Vert = CellBit(4);
      bool band2Vert = CellBit(5);
      bool nwCell = CellBit(8);
      bool neCell = CellBit(9);
      bool swCell = CellBit(10);
      bool seCell = CellBit(11);

      // Local accumulators so the per-call defaults stay applied unless overridden.
      // Caller threads these back through the ref params.
      string localBgColor = bgColor;
      string localTextColor = textColor;
      bool localBold = bold;
      string localBorderTop = borderTop;
      string localBorderBottom = borderBottom;
      string localBorderLeft = borderLeft;
      string localBorderRight = borderRight;

      // An explicit cell fill wins over any conditional style fill.
      bool cellHasExplicitBg = !string.IsNullOrEmpty(bgColor);
      void Apply(string key)
      {
        // Each conditional is looked up by its name; a missing entry changes nothing, a present
        // one overwrites text color and borders, sets bold without ever clearing it, and changes
        // the background only when the cell has no fill of its own.
        if (!styleConditionals.TryGetValue(key, out var cond)) return;
        if (!string.IsNullOrEmpty(cond.BackgroundColor) && !cellHasExplicitBg)
          localBgColor = cond.BackgroundColor;
        if (!string.IsNullOrEmpty(cond.TextColor))
          localTextColor = cond.TextColor;
        if (cond.IsBold)
          localBold = true;
        if (cond.BorderTop != null) localBorderTop = cond.BorderTop;
        if (cond.BorderBottom != null) localBorderBottom = cond.BorderBottom;
        if (cond.BorderLeft != null) localBorderLeft = cond.BorderLeft;
        if (cond.BorderRight != null) localBorderRight = cond.BorderRight;
      }

      // Base wholeTable first — every other conditional layers on top.
      Apply("wholeTable");

      // Applying lowest priority first means higher priorities overwrite:
      // bands, then firstCol/lastCol, then lastRow/firstRow, then corners.
      if (band1Horz) Apply("band1Horz");
      if (band2Horz) Apply("band2Horz");
      if (band1Vert) Apply("band1Vert");
      if (band2Vert) Apply("band2Vert");
      if (firstCol) Apply("firstCol");
      if (lastCol) Apply("lastCol");
      if (lastRow) Apply("lastRow");
      if (firstRow) Apply("firstRow");
      if (nwCell) Apply("nwCell");
      if (neCell) Apply("neCell");
      if (swCell) Apply("swCell");
      if (seCell) Apply("seCell");

      // Thread the accumulators back out.
      bgColor = localBgColor;
      textColor = localTextColor;
      bold = localBold;
      borderTop = localBorderTop;
      borderBottom = localBorderBottom;
      borderLeft = localBorderLeft;
      borderRight = localBorderRight;
    }

    /// <summary>
    /// Emit per-cell border styling using (in priority order)
    /// explicit tcBorders → conditional table-style border → table outer border
    /// (only on edge cells) → tblBorders insideH/insideV.
    /// </summary>
    private void ApplyCellBordersWithConditional(
      SortedDictionary<string, string> styles,
      SemanticTableCell cell,
      SemanticTable table,
      string condTop,
      string condRight,
      string condBottom,
      string condLeft,
      int rowIndex = 0,
      int totalRows = 0,
      int colIndex = 0,
      int totalCols = 0)
    {
      // Edge cells use the table's outer border for that side when one is present.
      bool isTopEdge    = rowIndex == 0;
      // A totalRows or totalCols of 0 disables bottom and right edge detection, while row 0 and
      // column 0 still count as top and left edges; rowIndex 2 with totalRows 3 is a bottom edge.
      bool isBottomEdge = totalRows > 0 && rowIndex == (totalRows - 1);
      bool isLeftEdge   = colIndex == 0;
      bool isRightEdge  = totalCols > 0 && colIndex == (totalCols - 1);

      string TopCss()
      {
        if (cell.BorderTop != null) return FormatBorder(cell.BorderTop);
        if (condTop != null) return condTop;
        if (isTopEdge && table.BorderTop != null) return FormatBorder(table.BorderTop);
        // When a side falls through to the inside border, edge cells of a table without an outer
        // border for that side also receive the inside line.
        if (table.BorderInsideH != null) return FormatBorder(table.BorderInsideH);
        return null;
      }
      string BottomCss()
      {
        if (cell.BorderBottom != null) return FormatBorder(cell.BorderBottom);
        if (condBottom != null) return condBottom;
        if (isBottomEdge && table.BorderBottom != null) return FormatBorder(table.BorderBottom);
        if (table.BorderInsideH != null) return FormatBorder(table.BorderInsideH);
        return null;
      }
      string LeftCss()
      {
        if (cell.BorderLeft != null) return FormatBorder(cell.BorderLeft);
        if (condLeft != null) return condLeft;
        if (isLeftEdge && table.BorderLeft != null) return FormatBorder(table.BorderLeft);
        if (table.BorderInsideV != null) return FormatBorder(table.BorderInsideV);
        return null;
      }
      string RightCss()
      {
        if (cell.BorderRight != null) return FormatBorder(cell.BorderRight);
        if (condRight != null) return condRight;
        if (isRightEdge && table.BorderRight != null) return FormatBorder(table.BorderRight);
        if (table.BorderInsideV != null) return FormatBorder(table.BorderInsideV);
        return null;
      }

      var topCss = TopCss();
      var bottomCss = BottomCss();
      var leftCss = LeftCss();
      var rightCss = RightCss();

      // Sides with no border source at all write no property, leaving that side to stylesheet
      // rules or the browser default.
      if (topCss != null) styles["border-top"] = topCss;
      if (bottomCss != null) styles["border-bottom"] = bottomCss;
      if (leftCss != null) styles["border-left"] = leftCss;
      if (rightCss != null) styles["border-right"] = rightCss;
    }

    /// <summary>
    /// Returns the outer border implied by a known table style, or null
    /// (no decoration) for any other style.
    /// </summary>
    private string GetTableStyleOuterBorder(string styleId, Dictionary<string, SemanticTableConditionalFormat> styleConditionals)
    {
      // Compare against the style id with hyphens removed.
      var key = styleId.Replace("-", "");
      if (key == "LightListAccent3")
      {
        return "1pt solid #9BBB59";
      }
      return null;
    }

    /// <summary>
    /// Helper for callers that don't have row/col position or
    /// pre-extracted conditional borders.
    /// </summary>
    private void ApplyCellBorders(
        SortedDictionary<string, string> styles,
        SemanticTableCell cell,
        SemanticTable table)
    {
      // With the default position arguments the cell counts as a top and left edge but never a
      // bottom or right edge, and no conditional borders are considered.
      ApplyCellBordersWithConditional(styles, cell, table, null, null, null, null);
    }

    /// <summary>
    /// Turns a border into a CSS "width style color" shorthand; null, "none" and "nil" styles give
    /// "none".
    /// </summary>
    private string FormatBorder(SemanticBorder border)
    {
      if (border == null)
        return "none";

      if (border.Style == "none" || border.Style == "nil")
        return "none";

      // Map DOCX border style names to CSS
      var cssStyle = MapBorderStyle(border.Style);

      // Double-line borders: CSS "double" with a thin width renders as a sliver,
      // so widths below 2.25pt are bumped to 3pt to keep the double line visible.
      var effectiveWidthPt = border.WidthPt;
      // A 0.5pt double border would render as 3pt; double borders of 2.25pt or more keep their own
      // width.
      if (cssStyle == "double" && effectiveWidthPt < 2.25)
      {
        effectiveWidthPt = 3.0;
      }

      return string.Format(
          CultureInfo.InvariantCulture,
          "{0} {1} {2}",
          HtmlConverterHelpers.FormatPt(effectiveWidthPt),
          cssStyle,
          border.Color);
    }

    private string MapBorderStyle(string docxStyle)
    {
      // Missing and unrecognized style names map to solid; thin-thick combinations and triple map
      // to double, and wave styles map to solid.
      if (string.IsNullOrEmpty(docxStyle)) return "solid";

      switch (docxStyle)
      {
        case "single": return "solid";
        case "double": return "double";
        case "dotted": return "dotted";
        case "dashed":
        case "dashSmallGap": return "dashed";
        case "dotDash": return "dashed";
        case "dotDotDash": return "dashed";
        case "triple": return "double"; // Approximate
        case "thick": return "solid";
        case "thinThickSmallGap":
        case "thinThickLargeGap":
        case "thickThinSmallGap":
        case "thickThinLargeGap":
        case "thinThickMediumGap":
        case "thickThinMediumGap": return "double";
        case "doubleWave":
        case "wave": return "solid";
        case "inset": return "inset";
        case "outset": return "outset";
        case "none":
        case "nil": return "none";
        default: return "solid";
      }
    }

    #endregion

    #region Numbering

    /// <summary>
    /// Builds compound list counter CSS using CSS counters from complex lists
    /// (levels with lvlText like %1.%2).
    /// </summary>
    private string BuildCompoundListCss()
    {
      // Step 1: Collect all referenced num IDs (recursively from all sections).
      var seenNumIds = new HashSet<int>();
      // Only section bodies and table cells inside them are searched; list ids used only in
      // headers, footers, notes, shapes or content controls are not collected here.
      CollectListNumIds(_semDoc.Sections, seenNumIds);

      var sb = new StringBuilder();

      // Step 2: Generate compound CSS only for numIds referenced in the document.
      foreach (var numId in seenNumIds)
      {
        string css = _numberingResolver.GenerateCompoundCounterCss(
            numId, _options.CssIdentifierPrefix);

        if (!string.IsNullOrEmpty(css))
        {
          sb.Append(css);
        }
      }

      // Step 3: PicBullet CSS (data URIs for numbering.xml picBullet definitions).
      string picBulletCss = BuildPicBulletCss(seenNumIds);
      if (!string.IsNullOrEmpty(picBulletCss))
      {
        sb.Append(picBulletCss);
      }

      return sb.ToString();
    }

    /// <summary>
    /// Writes one li::before rule per picture-bullet level, using the bullet image as a background
    /// data URI; levels without a positive width and height, a relationship id or a resolvable data
    /// URI are skipped.
    /// </summary>
    private string BuildPicBulletCss(HashSet<int> seenNumIds)
    {
      if (seenNumIds == null || seenNumIds.Count == 0)
        return string.Empty;

      var sb = new StringBuilder();
      var numberingPart = _numberingResolver.GetNumberingPart();
      var classPrefix = _options.CssIdentifierPrefix;

      foreach (var numId in seenNumIds)
      {
        // Walk all levels (not just 0) since picBullets can be per-level
        var listDef = _numberingResolver.ResolveListDefinition(numId);
        if (listDef == null)
          continue;

        foreach (var lvl in listDef.Levels)
        {
          if (!lvl.IsPicBullet || lvl.PicBulletWidthPt <= 0 ||
              lvl.PicBulletHeightPt <= 0 ||
              string.IsNullOrEmpty(lvl.PicBulletRelId))
            continue;

          string dataUri = _imageExtractor.GetImageDataUri(
              lvl.PicBulletRelId, numberingPart);
          if (string.IsNullOrEmpty(dataUri))
            continue;

          // The selector's class uses the same prefix and "pb-numId-level" pattern as
          // BuildListGroup, so numId 4 level 1 gives the class for "pb-4-1", which only lists
          // built with that class pick up.
          string className = "ul." + HtmlConverterHelpers.ComposeIdentifier(
              classPrefix, string.Format("pb-{0}-{1}", numId, lvl.Level));

          string widthCss = HtmlConverterHelpers.FormatPt(lvl.PicBulletWidthPt);
          string heightCss = HtmlConverterHelpers.FormatPt(lvl.PicBulletHeightPt);

          sb.AppendLine();
          sb.AppendLine(className + " > li::before {");
          sb.AppendLine("  content: \"\";");
          sb.AppendLine("  display: inline-block;");
          sb.AppendLine("  width: " + widthCss + ";");
          sb.AppendLine("  height: " + heightCss + ";");
          sb.AppendLine("  margin-right: 0.5em;");
          sb.AppendLine("  vertical-align: middle;");
          sb.AppendLine("  background: url('" + dataUri + "') no-repeat center / contain;");
          sb.AppendLine("}");
        }
      }

      return sb.ToString();
    }

    /// <summary>
    /// Adds the numId of every list paragraph under each section to result; the HashSet keeps each
    /// id once no matter how many items use it.
    /// </summary>
    private void CollectListNumIds(IEnumerable<SemanticSection> sections, HashSet<int> result)
    {
      if (sections == null) return;

      foreach (var section in sections)
      {
        CollectListNumIdsFromNodes(section.Children, result);
      }
    }

    /// <summary>
    /// Recurses only into table cells; other node types are not searched.
    /// </summary>
    private void CollectListNumIdsFromNodes(
        IEnumerable<SemanticNode> nodes, HashSet<int> result)
    {
      if (nodes == null) return;

      foreach (var node in nodes)
      {
        var para = node as SemanticParagraph;
        if (para != null && para.IsListItem)
        {
          result.Add(para.ListNumId);
        }
        else if (node is SemanticTable tbl)
        {
          foreach (var row in tbl.Rows)
          {
            foreach (var cell in row.Cells)
            {
              CollectListNumIdsFromNodes(cell.Children, result);
            }
          }
        }
      }
    }

    /// <summary>
    /// Emits one ol or ul for a run of list paragraphs at one level and returns the index of the
    /// first node it did not consume. The node at startIndex must be a list paragraph because it is
    /// cast directly. Deeper levels recurse into the last li, and parentAbsoluteIndentPt is the
    /// parent level's content offset.
    /// </summary>
    private int BuildListGroup(
        List<SemanticNode> children,
        int startIndex,
        HtmlDomElement parent,
        double parentAbsoluteIndentPt = 0)
    {
      var first = (SemanticParagraph)children[startIndex];
      int currentLevel = first.ListItemLevel;
      int numId = first.ListNumId;
      bool isOrdered = _numberingResolver.IsOrderedList(numId, currentLevel);
      string listTag = isOrdered ? "ol" : "ul";

      var listEl = new HtmlDomElement(_strategy.NormalizeElementName(listTag));
      listEl.AddCssClass(CssClass("docx-list"));

      // The inline-text mode check comes after the list element is created; in that mode the
      // element is discarded and paragraphs with text prefixes are produced instead.
      if (_options.ExportListLabels == ExportListLabels.AsInlineText)
      {
        return BuildListGroupAsInlineText(children, startIndex, parent, numId, currentLevel);
      }

      var listStyles = new SortedDictionary<string, string>(StringComparer.Ordinal);

      // Level indentation from numbering.xml.
      double level0IndentPt, hanging0IndentPt;
      bool hasIndent = _numberingResolver.GetLevelIndent(
          numId, currentLevel, out level0IndentPt, out hanging0IndentPt);

      // Gutter width (lvl.Suff).
      double level0GutterPt = _numberingResolver.GetEffectiveGutter(
          numId, currentLevel);

      // The label's left position is indent minus hanging, clamped to 0; indent 36 and hanging 18
      // give 18, and with a gutter of 18 the content starts at 36, which nested groups receive as
      // their parent offset.
      double level0TextPt = hasIndent ? Math.Max(0, level0IndentPt - hanging0IndentPt) : 0;
      double level0ContentPt = level0TextPt + level0GutterPt;

      bool isCompound = _numberingResolver.IsAnyLevelCompound(numId);

      if (hasIndent && hanging0IndentPt > 0)
      {
        // Nested lists are positioned relative to the parent's content: a nested level with indent
        // 72 and hanging 18 has its label at 54, minus a parent offset of 36 gives margin-left
        // 18pt; non-compound lists clamp a negative result to 0.
        double effectiveLabelLeft = level0TextPt - parentAbsoluteIndentPt;
        if (!isCompound)
        {
          effectiveLabelLeft = Math.Max(0, effectiveLabelLeft);
        }
        listStyles["margin-left"] = HtmlConverterHelpers.FormatPt(effectiveLabelLeft);
      }
      else
      {
        // Without numbering indentation, or with no hanging indent, a fixed 1.5em padding is used
        // for the marker area.
        listStyles["margin-left"] = "0";
        listStyles["padding-left"] = "1.5em";
      }

      if (isCompound)
      {
        // Compound lists get a per-level class and no padding; their numbering comes from the
        // counter CSS that BuildCompoundListCss obtained from the resolver.
        listEl.AddCssClass(HtmlConverterHelpers.ComposeIdentifier(_options.CssIdentifierPrefix,
            string.Format("cl-{0}-{1}", numId, currentLevel)));

        listStyles["padding-left"] = "0";
      }
      else if (!isOrdered)
      {
        if (hasIndent && hanging0IndentPt > 0)
        {
          // The gutter becomes the left padding, leaving room between the marker and the text.
          listStyles["padding-left"] = HtmlConverterHelpers.FormatPt(
              level0GutterPt);
        }

        // Check for per-level picBullet (VML image bullet from numbering.xml)
        string picBulletRelId = _numberingResolver.GetPicBulletRelId(numId, currentLevel);
        if (!string.IsNullOrEmpty(picBulletRelId))
        {
          _numberingResolver.GetPicBulletSize(
              numId, currentLevel,
              out double pbW, out double pbH);
          // The data URI is requested only when the bullet has a positive size; with one, the pb-
          // class draws the image and the native marker is turned off.
          var dataUri = (pbW > 0 && pbH > 0)
            ? _imageExtractor.GetImageDataUri(
              picBulletRelId, _numberingResolver.GetNumberingPart())
            : null;
          if (!string.IsNullOrEmpty(dataUri))
          {
            string picClass = HtmlConverterHelpers.ComposeIdentifier(
                _options.CssIdentifierPrefix,
                string.Format("pb-{0}-{1}", numId, currentLevel));
            listEl.AddCssClass(picClass);
            listStyles["list-style"] = "none";
          }
          else
          {
            // Fallback: use the resource URL rather than dropping the bullet image.
            var srcFromRes = _imageExtractor.GetImageSource(
                picBulletRelId, _numberingResolver.GetNumberingPart());
            if (!string.IsNullOrEmpty(srcFromRes))
            {
              // Without a data URI the bullet image is referenced by URL through list-style-image,
              // and with no URL either the list falls back to disc bullets.
              listStyles["list-style-image"] = "url('" + srcFromRes + "')";
            }
            else
            {
              listStyles["list-style-image"] = "none";
              listStyles["list-style-type"] = "disc";
            }
          }
        }
        else
        {
          listStyles["list-style-image"] = "none";
          string bulletType = _numberingResolver.GetHtmlListStyleType(numId, currentLevel);
          if (!string.IsNullOrEmpty(bulletType))
          {
            listStyles["list-style-type"] = bulletType;
          }
        }
      }
      else
      {
        if (hasIndent && hanging0IndentPt > 0)
        {
          listStyles["padding-left"] = HtmlConverterHelpers.FormatPt(
              level0GutterPt);
        }

        // Ordered lists always clear list-style-image and use outside markers, with the marker
        // type from the resolver when it supplies one.
        listStyles["list-style-image"] = "none";
        listStyles["list-style-position"] = "outside";

        string listStyleType = _numberingResolver.GetHtmlListStyleType(numId, currentLevel);
        if (!string.IsNullOrEmpty(listStyleType))
        {
          listStyles["list-style-type"] = listStyleType;
        }
      }

      ApplyInlineStyles(listEl, listStyles);

      // Set start number for ordered lists, continuing the counter of earlier
      // groups of the same list and level.
      if (isOrdered && !isCompound)
      {
        // The tracker key combines numId and level; a second group of the same ordered list, start
        // 1, after 3 emitted items gets start 4, while a first value of 1 writes no start
        // attribute.
        long stackKey = ((long)numId << 8) | currentLevel;
        _listCounterTracker.TryGetValue(stackKey, out int prior);
        int start = _numberingResolver.GetStartValue(numId, currentLevel);
        int firstValue = prior > 0 ? start + prior : start;
        if (firstValue != 1)
        {
          listEl.SetAttribute("start", firstValue.ToString(CultureInfo.InvariantCulture));
        }
      }

      int i = startIndex;
      int emittedItemsAtThisLevel = 0;
      while (i < children.Count)
      {
        var item = children[i] as SemanticParagraph;
        // The group ends at a non-list node, an item at a shallower level, or an item at the same
        // level from another list; deeper items join the group whatever their numId.
        if (item == null || !item.IsListItem || item.ListItemLevel < currentLevel ||
            (item.ListItemLevel == currentLevel && item.ListNumId != numId))
          break;

        if (item.ListItemLevel > currentLevel)
        {
          // Nest deeper levels inside the last list item.
          var nestedTarget = listEl.ChildElements.LastOrDefault();
          // A deeper item with no preceding li at this level gets an empty li created to hold the
          // nested list.
          if (nestedTarget == null)
          {
            nestedTarget = new HtmlDomElement(_strategy.NormalizeElementName("li"));
            listEl.AppendChild(nestedTarget);
          }

          i = BuildListGroup(children, i, nestedTarget, level0ContentPt);
        }
        else
        {
          var li = new HtmlDomElement(_strategy.NormalizeElementName("li"));
          if (!string.IsNullOrEmpty(item.StyleId))
          {
            li.AddCssClass(CssClass(HtmlConverterHelpers.SanitizeCssClassName(item.StyleId)));
          }

          var liStyles = new SortedDictionary<string, string>(StringComparer.Ordinal);
          // Zero margin and text indent on each li stop paragraph indentation styles from shifting
          // items away from the list's own indent.
          liStyles["margin-left"] = "0";
          liStyles["text-indent"] = "0";
          ApplyInlineStyles(li, liStyles);

          BuildInlineChildren(item.Children, li);
          listEl.AppendChild(li);
          emittedItemsAtThisLevel++;
          i++;
        }
      }

      if (isOrdered && !isCompound)
      {
        long key = ((long)numId << 8) | currentLevel;
        _listCounterTracker.TryGetValue(key, out int prior);
        // Only items at this level are counted, so nested items do not advance the parent level's
        // counter.
        _listCounterTracker[key] = prior + emittedItemsAtThisLevel;
      }

      parent.AppendChild(listEl);
      return i;
    }

    /// <summary>
    /// Emits list items as flat p elements with a text prefix instead of ol or ul, recursing for
    /// deeper levels into the same parent; returns the first index not consumed.
    /// </summary>
    private int BuildListGroupAsInlineText(
        List<SemanticNode> children,
        int startIndex,
        HtmlDomElement parent,
        int numId,
        int currentLevel)
    {
      // Use a counter dictionary to track per-level counts independently of CSS counters
      var deepCounts = new Dictionary<int, int>();

      int i = startIndex;
      while (i < children.Count)
      {
        var para = children[i] as SemanticParagraph;
        if (para == null || !para.IsListItem ||
            para.ListItemLevel < currentLevel ||
            (para.ListItemLevel == currentLevel && para.ListNumId != numId))
          break;

        if (para.ListItemLevel > currentLevel)
        {
          i = BuildListGroupAsInlineText(children, i, parent, para.ListNumId, para.ListItemLevel);
          continue;
        }

        string prefix;
        // The ordered test is made per paragraph with its own numId and level, so bullet and
        // numbered items can alternate inside one group.
        if (_numberingResolver.IsOrderedList(para.ListNumId, para.ListItemLevel))
        {
          if (!deepCounts.ContainsKey(para.ListItemLevel))
            deepCounts[para.ListItemLevel] = 1;
          else
            deepCounts[para.ListItemLevel]++;
          int counter = deepCounts[para.ListItemLevel];
          prefix = counter.ToString(CultureInfo.InvariantCulture) + ". ";
        }
        else
        {
          prefix = "• ";
        }

        var p = new HtmlDomElement(_strategy.NormalizeElementName("p"));
        if (!string.IsNullOrEmpty(para.StyleId))
        {
          p.AddCssClass(CssClass(HtmlConverterHelpers.SanitizeCssClassName(para.StyleId)));
        }
        p.AppendChild(new HtmlDomText(prefix));
        BuildInlineChildren(para.Children, p);
        parent.AppendChild(p);

        i++;
      }

      return i;
    }

    #endregion

    #region Notes

    /// <summary>
    /// Builds a superscript link to the note definition; the visible number comes from the running
    /// footnote or endnote counter, while the href and id use the note's own id with an "fn" or
    /// "en" prefix.
    /// </summary>
    private HtmlDomElement BuildNoteReference(SemanticNoteReference noteRef)
    {
      // Determine if footnote or endnote
      bool isEndnote = noteRef.IsEndnote;
      string prefix = isEndnote ? "en" : "fn";
      string noteId = noteRef.NoteId;

      // Increment counter
      if (isEndnote)
        _endnoteCounter++;
      else
        _footnoteCounter++;

      int counter = isEndnote ? _endnoteCounter : _footnoteCounter;

      // superscript wrapper with anchor inside (document order: <sup><a></a></sup>)
      var sup = new HtmlDomElement(_strategy.NormalizeElementName("sup"));
      sup.AddCssClass("docx-note-ref");

      var anchor = new HtmlDomElement(_strategy.NormalizeElementName("a"));
      // For a footnote with NoteId "3" the link points to "#fn-3" and gets the id "fn-ref-3",
      // which the back link in BuildNotesSection targets.
      anchor.SetAttribute("href", "#" + prefix + "-" + noteId);
      anchor.SetAttribute("id", prefix + "-ref-" + noteId);

      if (_options.Accessibility >= AccessibilityMode.Structure)
      {
        string typeLabel = isEndnote ? "Endnote" : "Footnote";
        anchor.SetAttribute("role", "doc-noteref");
        // The accessible label uses the running counter, so the second footnote reference reads
        // "Footnote 2".
        anchor.SetAttribute(_strategy.NormalizeAttributeName("aria-label"), typeLabel + " " + counter.ToString(CultureInfo.InvariantCulture));
      }

      anchor.AppendChild(new HtmlDomText(counter.ToString(CultureInfo.InvariantCulture)));
      sup.AppendChild(anchor);

      return sup;
    }

    /// <summary>
    /// Builds the notes section: a separator hr and an ol with one li per definition, each li
    /// holding the note content followed by a back link to its reference.
    /// </summary>
    private HtmlDomElement BuildNotesSection(
        List<SemanticNoteDefinition> notes,
        bool isEndnote)
    {
      string prefix = isEndnote ? "en" : "fn";

      var section = new HtmlDomElement(_strategy.NormalizeElementName("section"));
      section.AddCssClass(isEndnote ? "docx-endnotes" : "docx-footnotes");

      if (_options.Accessibility >= AccessibilityMode.Structure)
      {
        section.SetAttribute("role", isEndnote ? "doc-endnotes" : "doc-footnotes");
      }

      // Separator (element only, class-based styling)
      var separator = new HtmlDomElement(_strategy.NormalizeElementName("hr"));
      separator.AddCssClass("docx-notes-separator");
      section.AppendChild(separator);

      var list = new HtmlDomElement(_strategy.NormalizeElementName("ol"));
      list.AddCssClass("docx-notes-list");

      foreach (var note in notes)
      {
        var li = new HtmlDomElement(_strategy.NormalizeElementName("li"));
        // The li id uses the same prefix and id scheme as the reference href, so "fn-3" links both
        // ways.
        li.SetAttribute("id", prefix + "-" + note.Id);

        if (_options.Accessibility >= AccessibilityMode.Structure)
        {
          li.SetAttribute("role", isEndnote ? "doc-endnote" : "doc-footnote");
        }

        // Note content
        foreach (var child in note.Content)
        {
          // Note content goes through BuildBlockElement one node at a time, so list items in notes
          // are rendered as plain paragraphs and drop caps produce nothing.
          var el = BuildBlockElement(child);
          if (el != null)
            li.AppendChild(el);
        }

        // Back-reference to the document reference
        var backAnchor = new HtmlDomElement(_strategy.NormalizeElementName("a"));
        backAnchor.SetAttribute("href", "#" + prefix + "-ref-" + note.Id);
        backAnchor.AddCssClass("docx-note-backref");
        backAnchor.AppendChild(new HtmlDomText("↩"));
        li.AppendChild(backAnchor);

        list.AppendChild(li);
      }

      section.AppendChild(list);

      return section;
    }

    #endregion

    #region Shape / Chart / Hyperlink Fallbacks

    /// <summary>
    /// Renders a shape as a div with size, fill and stroke styles; only text boxes get their block
    /// content rendered, any other shape stays an empty styled box.
    /// </summary>
    private HtmlDomElement BuildShape(SemanticShape shape)
    {
      var div = new HtmlDomElement(_strategy.NormalizeElementName("div"));
      div.AddCssClass("docx-shape");

      var styles = new SortedDictionary<string, string>(StringComparer.Ordinal);

      if (shape.WidthPt > 0)
      {
        styles["width"] = HtmlConverterHelpers.FormatPt(shape.WidthPt.Value);
      }

      if (shape.HeightPt > 0)
      {
        // The height is a minimum rather than a fixed height so text box content can grow the box.
        styles["min-height"] = HtmlConverterHelpers.FormatPt(shape.HeightPt.Value);
      }

      if (!string.IsNullOrEmpty(shape.FillColor))
      {
        styles["background-color"] = shape.FillColor;
      }

      if (!string.IsNullOrEmpty(shape.StrokeColor))
      {
        // The stroke is always drawn at 1px whatever the shape's own line width.
        styles["border"] = "1px solid " + shape.StrokeColor;
      }

      if (shape.IsTextBox)
      {
        div.AddCssClass("docx-textbox");
        styles["overflow"] = "hidden";
        styles["padding"] = "5pt";
      }

      ApplyInlineStyles(div, styles);

      // Render text box content
      if (shape.IsTextBox)
      {
        BuildBlockChildren(shape.Content, div);
      }

      return div;
    }

    /// <summary>
    /// Charts are not rendered; a grey flex box of the chart's size shows the centered text
    /// "[Chart]".
    /// </summary>
    private HtmlDomElement BuildChart(SemanticChart chart)
    {
      var div = new HtmlDomElement(_strategy.NormalizeElementName("div"));
      div.AddCssClass("docx-chart");

      var styles = new SortedDictionary<string, string>(StringComparer.Ordinal);

      if (chart.WidthPt > 0)
      {
        styles["width"] = HtmlConverterHelpers.FormatPt(chart.WidthPt.Value);
      }

      if (chart.HeightPt > 0)
      {
        styles["height"] = HtmlConverterHelpers.FormatPt(chart.HeightPt.Value);
      }

      // Placeholder representation
      styles["background-color"] = "#f0f0f0";
      styles["display"] = "flex";
      styles["align-items"] = "center";
      styles["justify-content"] = "center";

      ApplyInlineStyles(div, styles);

      var label = new HtmlDomElement(_strategy.NormalizeElementName("span"));
      label.AppendChild(new HtmlDomText("[Chart]"));
      div.AppendChild(label);

      return div;
    }

    /// <summary>
    /// Content controls become a div around their content; the tag is kept in a data-tag attribute,
    /// and the content is grouped through BuildBlockChildren so lists inside still form list
    /// elements.
    /// </summary>
    private HtmlDomElement BuildContentControl(SemanticContentControl sdt)
    {
      // SDTs are rendered as divs wrapping their content.
      var el = new HtmlDomElement(_strategy.NormalizeElementName("div"));
      el.AddCssClass("docx-sdt");

      if (!string.IsNullOrEmpty(sdt.Tag))
      {
        el.SetAttribute("data-tag", sdt.Tag);
      }

      BuildBlockChildren(sdt.Content, el);

      return el;
    }

    private HtmlDomElement BuildBreak(SemanticBreak brk)
    {
      // Line breaks become br; page breaks become a page-break div only with PreservePageBreaks
      // and a br otherwise; column breaks become a div that breaks after the column; any other
      // break type gives br.
      switch (brk.BreakType)
      {
        case SemanticBreakType.Line:
          return new HtmlDomElement(_strategy.NormalizeElementName("br"));

        case SemanticBreakType.Page:
          if (_options.PreservePageBreaks)
          {
            var div = new HtmlDomElement(_strategy.NormalizeElementName("div"));
            div.AddCssClass("docx-page-break");

            var styles = new SortedDictionary<string, string>(StringComparer.Ordinal);

            styles["page-break-after"] = "always";

            ApplyInlineStyles(div, styles);

            return div;
          }
          return new HtmlDomElement(_strategy.NormalizeElementName("br"));

        case SemanticBreakType.Column:
          {
            var div = new HtmlDomElement(_strategy.NormalizeElementName("div"));
            div.AddCssClass("docx-column-break");

            var styles = new SortedDictionary<string, string>(StringComparer.Ordinal);

            styles["break-after"] = "column";

            ApplyInlineStyles(div, styles);

            return div;
          }

        default:
          return new HtmlDomElement(_strategy.NormalizeElementName("br"));
      }
    }

    #endregion

    #region CSS Helpers

    /// <summary>
    /// Adds each property to the element in the dictionary's sorted order; an empty dictionary adds
    /// nothing.
    /// </summary>
    private void ApplyInlineStyles(
        HtmlDomElement element,
        SortedDictionary<string, string> styles)
    {
      if (styles.Count == 0)
        return;

      foreach (var kvp in styles)
      {
        element.AddInlineStyle(kvp.Key, kvp.Value);
      }
    }

    /// <summary>
    /// Tests one cnfStyle bit; a null, empty or too short string counts as unset, so position 0 is
    /// set for "1000".
    /// </summary>
    private static bool CnfBitSet(string cnf, int pos)
    {
      return !string.IsNullOrEmpty(cnf) &&
             cnf.Length > pos &&
             cnf[pos] == '1';
    }

    /// <summary>
    /// Appends a <c>&lt;header&gt;</c> or <c>&lt;footer&gt;</c> element of a
    /// specific variant (indicated by <paramref name="variantClass"/>) to
    /// the section div.
    /// </summary>
    private void AppendHeaderFooterVariant(
        HtmlDomElement sectionDiv,
        string tagName,
        string variantClass,
        List<SemanticNode> content)
    {
      // An empty or null variant list produces no element, so a section with no first-page or
      // even-page content gets no extra header or footer.
      if (content == null || content.Count == 0)
        return;

      // Each variant carries both the shared header or footer class and its variant class, both
      // prefixed through CssClass.
      var credsClass = tagName == "header" ? "docx-header" : "docx-footer";
      var el = new HtmlDomElement(_strategy.NormalizeElementName(tagName));
      el.AddCssClass(CssClass(credsClass));
      el.AddCssClass(CssClass(variantClass));

      foreach (var node in content)
      {
        var blockEl = BuildBlockElement(node);
        if (blockEl != null)
          el.AppendChild(blockEl);
      }

      sectionDiv.AppendChild(el);
    }

    /// <summary>
    /// Maps highlight color names to hex colors; an empty name returns the CSS name "yellow", and
    /// an unrecognized name falls back to the same hex value as yellow.
    /// </summary>
    private string MapHighlightColor(string docxHighlight)
    {
      if (string.IsNullOrEmpty(docxHighlight))
        return "yellow";

      switch (docxHighlight)
      {
        case "yellow": return "#FFFF00";
        case "green": return "#00FF00";
        case "cyan": return "#00FFFF";
        case "magenta": return "#FF00FF";
        case "blue": return "#0000FF";
        case "red": return "#FF0000";
        case "darkBlue": return "#000080";
        case "darkCyan": return "#008080";
        case "darkGreen": return "#008000";
        case "darkMagenta": return "#800080";
        case "darkRed": return "#800000";
        case "darkYellow": return "#808000";
        case "darkGray": return "#808080";
        case "lightGray": return "#C0C0C0";
        case "black": return "#000000";
        case "white": return "#FFFFFF";
        default: return "#FFFF00";
      }
    }

    #endregion

    #region CSS Serialization

    /// <summary>
    /// Serializes all font-face rules and CSS rules from the dynamic stylesheet
    /// into a CSS text string.
    /// </summary>
    private string SerializeCssRules(HtmlCssStylesheet stylesheet)
    {
      var sb = new StringBuilder();

      // Font-face rules
      foreach (var ff in stylesheet.FontFaceRules)
      {
        sb.AppendLine();
        sb.AppendLine("@font-face {");
        foreach (var prop in ff.Properties)
        {
          sb.Append("  ");
          sb.Append(prop.Key);
          sb.Append(": ");
          sb.Append(prop.Value);
          sb.AppendLine(";");
        }
        sb.AppendLine("}");
      }

      // CSS rules
      foreach (var rule in stylesheet.Rules)
      {
        sb.AppendLine();
        sb.Append(rule.Selector);
        sb.AppendLine(" {");
        foreach (var prop in rule.Properties)
        {
          sb.Append("  ");
          sb.Append(prop.Key);
          sb.Append(": ");
          sb.Append(prop.Value);
          sb.AppendLine(";");
        }
        sb.AppendLine("}");
      }

      return sb.ToString();
    }

    #endregion
  }
}
