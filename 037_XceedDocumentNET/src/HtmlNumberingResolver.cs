/*
 * Turns the WordprocessingML numbering XML into per-numId list definitions and answers
 * HTML-rendering questions about them. ResolveListDefinition finds the w:num element for a numId
 * and follows its abstractNumId to a w:abstractNum. It parses each w:lvl with ParseLevel, applies
 * the w:lvlOverride entries and caches the result. Every query method (list-style type, start
 * value, indent, gutter, picture bullet, compound CSS) goes through that resolver, so each numId
 * is parsed once per instance. The picture-bullet map is built lazily before levels are parsed,
 * because ParseLevel reads it. GenerateCompoundCounterCss then turns multi-placeholder level text
 * into scoped CSS counters through BuildCounterContent and EscapeCssString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Resolves OOXML numbering definitions (w:numbering) into semantic list definitions
    /// suitable for HTML conversion.
    /// </summary>
    internal sealed class HtmlNumberingResolver
    {
        /// <summary>
        /// Every element and attribute lookup in this class is qualified with this namespace, so
        /// numbering XML written under a different namespace URI matches nothing and resolves to
        /// null.
        /// </summary>
        private static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace v = "urn:schemas-microsoft-com:vml";
        /// <summary>
        /// May be null when built from a null document or a document without numbering; every
        /// resolution path checks it and returns null or a default.
        /// </summary>
        private readonly XDocument _numberingDoc;
        private readonly Document _document;
        /// <summary>
        /// Holds only successfully resolved definitions. A numId that resolves to null is not
        /// stored, so it is searched for again on each call.
        /// </summary>
        private readonly Dictionary<int, SemanticListDefinition> _resolvedDefinitions;

        // Lazy-built map of numPicBulletId -> (relId, widthPt, heightPt), parsed from
        // the w:numPicBullet/w:pict/v:shape/v:imagedata elements at the numbering root.
        private Dictionary<string, PicBulletInfo> _picBulletInfo;

        /// <summary>
        /// With this constructor _document stays null, so GetNumberingPart always returns null and
        /// picture-bullet images cannot be located through a package.
        /// </summary>
        internal HtmlNumberingResolver(XDocument numberingDoc)
        {
            _numberingDoc = numberingDoc;
            _document = null;
            _resolvedDefinitions = new Dictionary<int, SemanticListDefinition>();
        }

        /// <summary>
        /// A null document chains a null numbering document, so every query then falls back to its
        /// default value.
        /// </summary>
        internal HtmlNumberingResolver(Document document)
            : this(document?._numbering)
        {
            _document = document;
        }

        /// <summary>
        /// Resolves a list definition from OOXML numbering parts.
        /// </summary>
        internal SemanticListDefinition ResolveListDefinition(int numId)
        {
            // A cache hit returns the same SemanticListDefinition instance, so changes a caller
            // makes to it are seen by later queries.
            if (_resolvedDefinitions.ContainsKey(numId))
                return _resolvedDefinitions[numId];

            if (_numberingDoc == null || _numberingDoc.Root == null)
                return null;

            // The numId is compared as invariant text against the raw attribute, so an attribute
            // written as "07" does not match numId 7.
            var numElement = _numberingDoc.Root
                .Elements(w + "num")
                .FirstOrDefault(n => (string)n.Attribute(w + "numId") == numId.ToString(CultureInfo.InvariantCulture));
            if (numElement == null)
                return null;

            var abstractNumIdElement = numElement.Element(w + "abstractNumId");
            if (abstractNumIdElement == null)
                return null;

            var abstractNumId = (string)abstractNumIdElement.Attribute(w + "val");
            if (string.IsNullOrEmpty(abstractNumId))
                return null;

            // The abstractNumId is matched as raw text on both sides, with no numeric parsing.
            var abstractNumElement = _numberingDoc.Root
                .Elements(w + "abstractNum")
                .FirstOrDefault(an => (string)an.Attribute(w + "abstractNumId") == abstractNumId);
            if (abstractNumElement == null)
                return null;

            var def = new SemanticListDefinition();
            def.NumId = numId;
            int parsedAbstractId;
            // If the id is not an integer, parsedAbstractId stays 0 and that 0 is stamped on the
            // definition and on every level.
            int.TryParse(abstractNumId, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedAbstractId);
            def.AbstractNumId = parsedAbstractId;

            // Parse legacy picBullets before levels: lvlPicBulletId values in abstractNum reference
            // numPicBullet entries keyed by w:numPicBulletId.
            EnsurePicBulletMap();

            // Parse all levels
            var lvlElements = abstractNumElement.Elements(w + "lvl").OrderBy(l => (string)l.Attribute(w + "ilvl"));

            // Levels are ordered by the ilvl attribute as text, which gives numeric order for
            // single-digit levels 0–8. Duplicate ilvl values are all added, and lookups by level
            // then take the first one.
            foreach (var lvl in lvlElements)
            {
                var level = ParseLevel(lvl, parsedAbstractId);
                def.Levels.Add(level);
            }

            // Apply level overrides (w:lvlOverride in num element)
            var overrideElements = numElement.Elements(w + "lvlOverride");
            foreach (var lvlOverride in overrideElements)
            {
                int ovIlvl;
                // An override whose ilvl cannot be parsed is skipped entirely.
                if (int.TryParse((string)lvlOverride.Attribute(w + "ilvl"), NumberStyles.Integer, CultureInfo.InvariantCulture, out ovIlvl))
                {
                    var existingLevel = def.Levels.FirstOrDefault(l => l.Level == ovIlvl);
                    var overrideLvl = lvlOverride.Element(w + "lvl");
                    if (overrideLvl != null)
                    {
                        // A full w:lvl override replaces the matching level in its list position.
                        // Its Level is forced to the override's ilvl even if the inner w:lvl says
                        // otherwise. With no matching level it is appended at the end, after the
                        // ordered levels.
                        var overrideParsed = ParseLevel(overrideLvl, parsedAbstractId);
                        overrideParsed.Level = ovIlvl;
                        if (existingLevel != null)
                            def.Levels[def.Levels.IndexOf(existingLevel)] = overrideParsed;
                        else
                            def.Levels.Add(overrideParsed);
                    }
                    else
                    {
                        // startOverride is read only when the override has no w:lvl child, and
                        // only if a level with that ilvl already exists. For example,
                        // startOverride val="5" on ilvl 0 makes level 0 start at 5.
                        var startOverride = lvlOverride.Element(w + "startOverride");
                        int sv;
                        if (startOverride != null && existingLevel != null && int.TryParse((string)startOverride.Attribute(w + "val"), NumberStyles.Integer, CultureInfo.InvariantCulture, out sv))
                        {
                            existingLevel.StartValue = sv;
                        }
                    }
                }
            }

            // Only reached after a complete parse, so the cache never holds a partially built
            // definition.
            _resolvedDefinitions[numId] = def;
            return def;
        }

        /// <summary>
        /// Builds one level from a w:lvl element. Missing children fall back to defaults: ilvl 0,
        /// start 1, decimal format and "%N." text. Picture-bullet details need EnsurePicBulletMap
        /// to have run first.
        /// </summary>
        private SemanticListLevel ParseLevel(XElement lvl, int abstractNumId)
        {
            var level = new SemanticListLevel();

            int ilvl;
            int.TryParse((string)lvl.Attribute(w + "ilvl"), NumberStyles.Integer, CultureInfo.InvariantCulture, out ilvl);
            level.Level = ilvl;
            level.AbstractNumId = abstractNumId;

            var startElement = lvl.Element(w + "start");
            int startValue;
            // A missing or non-integer w:start gives 1.
            if (startElement != null && int.TryParse((string)startElement.Attribute(w + "val"), NumberStyles.Integer, CultureInfo.InvariantCulture, out startValue))
                level.StartValue = startValue;
            else
                level.StartValue = 1;

            var numFmtElement = lvl.Element(w + "numFmt");
            // A missing w:numFmt defaults to "decimal". A w:numFmt without a val yields null,
            // which MapNumberFormat turns into Bullet.
            level.NumberFormat = numFmtElement != null ? (string)numFmtElement.Attribute(w + "val") : "decimal";
            level.ListType = MapNumberFormat(level.NumberFormat);

            var lvlTextElement = lvl.Element(w + "lvlText");
            // A missing w:lvlText defaults to "%N." with N = ilvl + 1. For example, ilvl 2 gives
            // "%3.".
            level.LevelText = lvlTextElement != null ? (string)lvlTextElement.Attribute(w + "val") : string.Format("%{0}.", ilvl + 1);

            var lvlRestart = lvl.Element(w + "lvlRestart");
            if (lvlRestart != null)
            {
                int lr;
                // LevelRestart stays unset when the value is missing or non-numeric.
                if (int.TryParse((string)lvlRestart.Attribute(w + "val"), NumberStyles.Integer, CultureInfo.InvariantCulture, out lr))
                    level.LevelRestart = lr;
            }

            var pStyle = lvl.Element(w + "pStyle");
            if (pStyle != null)
                level.ParagraphStyleId = (string)pStyle.Attribute(w + "val");

            var isLgl = lvl.Element(w + "isLgl");
            if (isLgl != null)
            {
                var val = (string)isLgl.Attribute(w + "val");
                // A bare w:isLgl, or a val of "1" or "true" in any case, turns legal numbering on.
                // Any other value, such as "0" or "false", turns it off.
                level.IsLegalNumbering = string.IsNullOrEmpty(val) || val == "1" || val.Equals("true", StringComparison.OrdinalIgnoreCase);
            }

            // Accepts w:suffix as well as w:suff and keeps the val text as it is.
            var suff = lvl.Element(w + "suff") ?? lvl.Element(w + "suffix");
            if (suff != null)
                level.SuffixType = (string)suff.Attribute(w + "val");

            var lvlJc = lvl.Element(w + "lvlJc");
            if (lvlJc != null)
            {
                var jc = (string)lvlJc.Attribute(w + "val");
                // Maps the bidi-neutral start and end values to left and right. Other values such
                // as "center" pass through unchanged.
                if (jc == "start") jc = "left";
                else if (jc == "end") jc = "right";
                level.LevelJustification = jc;
            }

            // Detect compound numbering from level text (multiple %N placeholders)
            if (level.ListType != SemanticListLevel.SemanticListType.Bullet
                && !string.IsNullOrEmpty(level.LevelText))
            {
                // Counts "%" followed by a single digit. "%1.%2." has two and is compound; "%1."
                // has one and is not.
                var placeholders = System.Text.RegularExpressions.Regex.Matches(level.LevelText, @"%\d");
                level.IsCompoundNumbering = placeholders.Count > 1;
            }

            // Bullet rendering properties
            if (level.ListType == SemanticListLevel.SemanticListType.Bullet)
            {
                // For bullets the raw level text is the bullet character itself, which
                // GetHtmlListStyleType compares against known characters.
                level.BulletChar = level.LevelText;

                var rPr = lvl.Element(w + "rPr");
                if (rPr != null)
                {
                    var rFonts = rPr.Element(w + "rFonts");
                    if (rFonts != null)
                    {
                        // Takes the ascii font and falls back to hAnsi only when ascii is absent.
                        level.BulletFont = (string)rFonts.Attribute(w + "ascii")
                            ?? (string)rFonts.Attribute(w + "hAnsi");
                    }
                }

                var planBulletId = lvl.Element(w + "lvlPicBulletId");
                if (planBulletId != null)
                {
                    // IsPicBullet is set even when the id is missing or absent from the map. In
                    // that case PicBulletRelId stays null and the sizes keep their defaults.
                    level.IsPicBullet = true;
                    var picBulletId = (string)planBulletId.Attribute(w + "val");
                    PicBulletInfo info;
                    if (picBulletId != null
                        && _picBulletInfo != null
                        && _picBulletInfo.TryGetValue(picBulletId, out info))
                    {
                        level.PicBulletRelId = info.RelId;
                        level.PicBulletWidthPt = info.WidthPt;
                        level.PicBulletHeightPt = info.HeightPt;
                    }
                }
            }

            // ---- Paragraph properties: indentation ----
            var pPr = lvl.Element(w + "pPr");
            // The indent values stay unset when w:pPr or w:ind is missing; GetLevelIndent later
            // reports such unset values as 0.
            var ind = pPr?.Element(w + "ind");
            if (ind != null)
            {
                double leftTwips;
                if (double.TryParse((string)ind.Attribute(w + "left") ?? (string)ind.Attribute(w + "start"),
                    NumberStyles.Any, CultureInfo.InvariantCulture, out leftTwips))
                {
                    // Twips divided by 20 gives points. For example, left="720" gives 36pt. "left"
                    // is preferred over "start".
                    level.IndentPt = leftTwips / 20d;
                }

                double hangingTwips;
                if (double.TryParse((string)ind.Attribute(w + "hanging"), NumberStyles.Any,
                    CultureInfo.InvariantCulture, out hangingTwips))
                {
                    level.HangingPt = hangingTwips / 20d;
                }

                double firstLineTwips;
                if (double.TryParse((string)ind.Attribute(w + "firstLine"), NumberStyles.Any,
                    CultureInfo.InvariantCulture, out firstLineTwips))
                {
                    level.FirstLinePt = firstLineTwips / 20d;
                }
            }

            // ---- w:tabs > w:tab: tab stop position (usable as gutter fallback) ----
            var tabs = pPr?.Element(w + "tabs");
            // The tab stop is stored for later use as a gutter fallback.
            if (tabs != null)
            {
                // Prefer a "num" tab position if present (rare); otherwise first tab.
                var tabStop = tabs.Elements(w + "tab")
                    .FirstOrDefault(t => (string)t.Attribute(w + "val") == "num")
                    ?? tabs.Elements(w + "tab").FirstOrDefault();
                // Prefers a tab with val="num"; otherwise it takes the first tab of any kind.
                if (tabStop != null)
                {
                    double tabTwips;
                    if (double.TryParse((string)tabStop.Attribute(w + "pos"), NumberStyles.Any,
                        CultureInfo.InvariantCulture, out tabTwips))
                    {
                        // For example, pos="1080" twips becomes 54pt.
                        level.TabStopPt = tabTwips / 20d;
                    }
                }
            }

            return level;
        }

        /// <summary>
        /// Gets the HTML list type (CSS list-style-type) for a numbering level.
        /// </summary>
        internal string GetHtmlListStyleType(int numId, int level)
        {
            // An unresolved numId or a missing level gives "disc".
            var def = ResolveListDefinition(numId);
            if (def == null)
                return "disc";

            var lvl = def.Levels.FirstOrDefault(l => l.Level == level);
            if (lvl == null)
                return "disc";

            if (lvl.ListType == SemanticListLevel.SemanticListType.Bullet)
            {
                // CSS list-style-type cannot name an image, so picture bullets fall back to
                // "disc".
                if (lvl.IsPicBullet)
                    return "disc";

                if (!string.IsNullOrEmpty(lvl.BulletChar) && !string.IsNullOrEmpty(lvl.BulletFont))
                {
                    var font = lvl.BulletFont;
                    var ch = lvl.BulletChar;

                    // Font names are matched as case-insensitive substrings. In a Wingdings font,
                    // only the two listed characters give "square"; any other character gives
                    // "disc".
                    if (font.IndexOf("Wingdings", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        if (ch == "\uF0A7" || ch == "§")
                            return "square";
                        return "disc";
                    }
                    // In a Symbol font, only "o" becomes "circle"; everything else becomes "disc".
                    if (font.IndexOf("Symbol", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        if (ch == "\uF0B7" || ch == "•")
                            return "disc";
                        if (ch == "o")
                            return "circle";
                        return "disc";
                    }
                    // A Courier font with "o" gives "circle". Other fonts and characters fall
                    // through to "disc".
                    if (font.IndexOf("Courier", StringComparison.OrdinalIgnoreCase) >= 0 && ch == "o")
                        return "circle";
                }

                return "disc";
            }

            // Other falls into the default case and gives "disc", even though IsOrderedList counts
            // it as ordered.
            switch (lvl.ListType)
            {
                case SemanticListLevel.SemanticListType.Decimal:
                    return "decimal";
                case SemanticListLevel.SemanticListType.LowerAlpha:
                    return "lower-alpha";
                case SemanticListLevel.SemanticListType.UpperAlpha:
                    return "upper-alpha";
                case SemanticListLevel.SemanticListType.LowerRoman:
                    return "lower-roman";
                case SemanticListLevel.SemanticListType.UpperRoman:
                    return "upper-roman";
                case SemanticListLevel.SemanticListType.None:
                    return "none";
                default:
                    return "disc";
            }
        }

        /// <summary>
        /// Checks if a list level uses compound numbering (multiple levelText placeholders).
        /// </summary>
        internal bool IsCompoundNumbering(int numId, int level)
        {
            // False for an unresolved numId or a missing level.
            var def = ResolveListDefinition(numId);
            if (def == null) return false;
            var lvl = def.Levels.FirstOrDefault(l => l.Level == level);
            return lvl != null && lvl.IsCompoundNumbering;
        }

        /// <summary>
        /// True when at least one level of the definition has more than one placeholder;
        /// GenerateCompoundCounterCss checks the same condition.
        /// </summary>
        internal bool IsAnyLevelCompound(int numId)
        {
            var def = ResolveListDefinition(numId);
            if (def == null) return false;
            return def.Levels.Any(l => l.IsCompoundNumbering);
        }

        /// <summary>
        /// Returns 1 when the numId or level cannot be resolved, and otherwise the start value
        /// after overrides.
        /// </summary>
        internal int GetStartValue(int numId, int level)
        {
            var def = ResolveListDefinition(numId);
            if (def == null) return 1;
            var lvl = def.Levels.FirstOrDefault(l => l.Level == level);
            return lvl != null ? lvl.StartValue : 1;
        }

        /// <summary>
        /// Any format other than Bullet and None, including Other, counts as ordered.
        /// </summary>
        internal bool IsOrderedList(int numId, int level)
        {
            var def = ResolveListDefinition(numId);
            if (def == null) return false;
            var lvl = def.Levels.FirstOrDefault(l => l.Level == level);
            if (lvl == null) return false;
            return lvl.ListType != SemanticListLevel.SemanticListType.Bullet
                && lvl.ListType != SemanticListLevel.SemanticListType.None;
        }

        /// <summary>
        /// Exposes the resolved left-indent and hanging-indent in points for a numbering level.
        /// Also accessible via SemanticListLevel when ResolveListDefinition is called first.
        /// </summary>
        internal bool GetLevelIndent(int numId, int level, out double indentPt, out double hangingPt)
        {
            // Returns false with both outputs 0 when unresolved. An indent the level never
            // declared is reported as 0 with a true result, so callers cannot tell unset from
            // zero.
            indentPt = 0d;
            hangingPt = 0d;
            var def = ResolveListDefinition(numId);
            if (def == null) return false;
            var lvl = def.Levels.FirstOrDefault(l => l.Level == level);
            if (lvl == null) return false;
            indentPt = lvl.IndentPt.GetValueOrDefault();
            hangingPt = lvl.HangingPt.GetValueOrDefault();
            return true;
        }

        /// <summary>
        /// Returns the resolved effective gutter (in points) for a numbering level.
        /// </summary>
        internal double GetEffectiveGutter(int numId, int level)
        {
            // 18pt is the fallback when the numId or level cannot be resolved.
            var def = ResolveListDefinition(numId);
            if (def == null) return 18.0;
            var lvl = def.Levels.FirstOrDefault(l => l.Level == level);
            return lvl != null ? lvl.EffectiveGutterPt : 18.0;
        }

        /// <summary>
        /// Returns the image relationship ID for a picture bullet at the given level, or null.
        /// </summary>
        internal string GetPicBulletRelId(int numId, int level)
        {
            // Null when unresolved, when the level is not a picture bullet, or when its id was not
            // found in the picture-bullet map.
            var def = ResolveListDefinition(numId);
            if (def == null) return null;
            var lvl = def.Levels.FirstOrDefault(l => l.Level == level);
            return lvl?.PicBulletRelId;
        }

        /// <summary>
        /// Returns the local picture-bullet dimensions, when declared, in points.
        /// </summary>
        internal void GetPicBulletSize(int numId, int level, out double widthPt, out double heightPt)
        {
            // Both outputs stay 0 when unresolved or when the VML shape declared no usable size.
            widthPt = 0d;
            heightPt = 0d;
            var def = ResolveListDefinition(numId);
            var lvl = def?.Levels.FirstOrDefault(l => l.Level == level);
            if (lvl == null) return;
            widthPt = lvl.PicBulletWidthPt;
            heightPt = lvl.PicBulletHeightPt;
        }

        /// <summary>
        /// Returns the numbering PackagePart (word/numbering.xml) for resolving image references.
        /// </summary>
        internal PackagePart GetNumberingPart()
        {
            // Without a Document there is no package to search.
            if (_document == null)
                return null;
            try
            {
                // Package.GetPart throws when the part is absent. The catch turns that, and any
                // other failure, into null.
                var uri = new Uri("/word/numbering.xml", UriKind.Relative);
                return _document._package.GetPart(uri);
            }
            catch { return null; }
        }

        /// <summary>
        /// Generates scoped CSS that reproduces typical Word numbering for one list definition
        /// when semantic &lt;ol&gt; rendering cannot express nested counters correctly.
        /// Uses per-level selectors and counters scoped by the identifier prefix.
        /// </summary>
        internal string GenerateCompoundCounterCss(int numId, string identifierPrefix = "xceed")
        {
            // Returns an empty string unless at least one level is compound. When one is, blocks
            // are emitted for every numbered level, because a compound marker reads the counters
            // of other levels.
            var def = ResolveListDefinition(numId);
            if (def == null)
                return string.Empty;

            if (!def.Levels.Any(l => l.IsCompoundNumbering))
                return string.Empty;

            var sb = new StringBuilder();
            // Bullet and None levels get no counter; Other levels are included.
            foreach (var lvl in def.Levels.Where(l => l.ListType != SemanticListLevel.SemanticListType.Bullet && l.ListType != SemanticListLevel.SemanticListType.None))
            {
                var listToken = string.Format("cl-{0}-{1}", numId, lvl.Level);
                var cssSelector = "ol." + HtmlConverterHelpers.ComposeIdentifier(identifierPrefix, listToken);
                var counterName = HtmlConverterHelpers.ComposeIdentifier(identifierPrefix, string.Format("ctr-{0}-{1}", numId, lvl.Level));
                var counterContent = BuildCounterContent(def, lvl, numId, identifierPrefix);
                // The counter is reset to start − 1 because the first li's counter-increment
                // raises it to start. Start 3 resets to 2, so the first item shows 3. Start 0 is
                // clamped to 0, so the first item shows 1.
                var startMinus = Math.Max(0, lvl.StartValue - 1);

                // ---- compose <li> padding and marker width ----
                var effectiveGutterPt = lvl.EffectiveGutterPt;
                // Counts "%digit" pairs with the same rule as ParseLevel. "%1.%2." gives 2 refs
                // and a minimum of 26pt, so with an 18pt gutter the padding becomes 26pt.
                var levelText = lvl.LevelText ?? string.Empty;
                var refCount = 0;
                for (var ci = 0; ci < levelText.Length - 1; ci++)
                {
                    if (levelText[ci] == '%' && char.IsDigit(levelText[ci + 1]))
                        refCount++;
                }
                // A minimum marker width safeguard: compound markers need at least 10pt per ref plus 6pt separator.
                var minMarkerWidthPt = (refCount * 10d) + 6d;
                var finalPaddingPt = Math.Max(effectiveGutterPt, minMarkerWidthPt);

                // w:lvlJc justification drives text-align on the marker itself. HTML list markers are
                // positioned via ::before, so we scope text-align on the pseudo-element.
                var justifyStyle = "";
                // Emitted only for a non-left value made of letters and hyphens, such as "right"
                // or "center". This keeps arbitrary text out of the CSS.
                if (!string.IsNullOrEmpty(lvl.LevelJustification) && lvl.LevelJustification != "left"
                    && Regex.IsMatch(lvl.LevelJustification, "^[A-Za-z-]+$"))
                {
                    justifyStyle = "\n  text-align: " + lvl.LevelJustification + ";";
                }

                sb.AppendLine();
                // list-style none removes the native markers. The li padding and the ::before
                // negative margin use the same width, so the generated marker sits inside the
                // padding.
                sb.AppendLine(cssSelector + " { list-style: none; counter-reset: " + counterName + " " + startMinus.ToString(CultureInfo.InvariantCulture) + "; }");
                sb.AppendLine(cssSelector + " > li { padding-left: " + string.Format(CultureInfo.InvariantCulture, "{0:0.##}pt", finalPaddingPt) + "; }");
                sb.AppendLine(cssSelector + " > li::before {");
                sb.AppendLine("  display: inline-block;");
                sb.AppendLine("  width: " + string.Format(CultureInfo.InvariantCulture, "{0:0.##}pt", finalPaddingPt) + ";");
                sb.AppendLine("  margin-left: -" + string.Format(CultureInfo.InvariantCulture, "{0:0.##}pt", finalPaddingPt) + ";" + justifyStyle);
                sb.AppendLine("  content: " + counterContent + ";");
                sb.AppendLine("  counter-increment: " + counterName + ";");
                sb.AppendLine("}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Walks the level text and builds a CSS content value. Literal runs become escaped quoted
        /// strings, and each "%N" becomes counter(level N−1's counter, style). "%1.%2." yields
        /// level 0's counter, '.', level 1's counter, '.'.
        /// </summary>
        private string BuildCounterContent(SemanticListDefinition def, SemanticListLevel lvl, int numId, string identifierPrefix)
        {
            var lt = lvl.LevelText ?? string.Format("%{0}.", lvl.Level + 1);
            var sb = new StringBuilder();
            var i = 0;
            var current = new StringBuilder();

            while (i < lt.Length)
            {
                if (lt[i] == '%' && i + 1 < lt.Length && char.IsDigit(lt[i + 1]))
                {
                    if (current.Length > 0)
                    {
                        if (sb.Length > 0)
                            sb.Append(" ");
                        sb.Append("'" + EscapeCssString(current.ToString()) + "'");
                        current.Clear();
                    }

                    // Only one digit is read, so "%10" is "%1" followed by a literal "0". "%0"
                    // gives −1, which matches no level and therefore uses decimal.
                    var refLevel = lt[i + 1] - '0' - 1;
                    // Legal numbering renders referenced levels as decimal;
                    // otherwise the referenced level's number format is used.
                    var cssStyleForRef = lvl.IsLegalNumbering && refLevel != lvl.Level
                        ? "decimal"
                        : MapNumFmtToCssCounterStyle(def, refLevel);

                    var refCounterName = HtmlConverterHelpers.ComposeIdentifier(identifierPrefix, string.Format("ctr-{0}-{1}", numId, refLevel));
                    if (sb.Length > 0)
                        sb.Append(" ");
                    sb.Append("counter(" + refCounterName + ", " + cssStyleForRef + ")");
                    i += 2;
                    continue;
                }

                current.Append(lt[i]);
                i++;
            }

            if (current.Length > 0)
            {
                if (sb.Length > 0)
                    sb.Append(" ");
                sb.Append("'" + EscapeCssString(current.ToString()) + "'");
            }

            // An empty level text gives "''", so the content declaration is never empty.
            return sb.Length > 0 ? sb.ToString() : "''";
        }

        /// <summary>
        /// Backslash and single quote get a backslash prefix. Control characters, DEL, &lt;, &gt;,
        /// &amp; and double quote become a CSS hex escape plus a space, so '&lt;' becomes "\3C ".
        /// The space ends the escape, so a following hex-like character is not absorbed into it.
        /// </summary>
        private static string EscapeCssString(string text)
        {
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (c == '\\' || c == '\'')
                    sb.Append('\\').Append(c);
                else if (c < 0x20 || c == 0x7F || c == '<' || c == '>' || c == '&' || c == '"')
                    sb.Append('\\').Append(((int)c).ToString("X", CultureInfo.InvariantCulture)).Append(' ');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private string MapNumFmtToCssCounterStyle(SemanticListDefinition def, int refLevel)
        {
            // Scan for the referenced level in this def, falling back to decimal on miss.
            var target = def.Levels.FirstOrDefault(l => l.Level == refLevel);
            // A reference to a level that does not exist falls back to decimal.
            if (target == null)
                return "decimal";

            switch (target.ListType)
            {
                case SemanticListLevel.SemanticListType.Decimal:
                    return "decimal";
                case SemanticListLevel.SemanticListType.LowerAlpha:
                    return "lower-alpha";
                case SemanticListLevel.SemanticListType.UpperAlpha:
                    return "upper-alpha";
                case SemanticListLevel.SemanticListType.LowerRoman:
                    return "lower-roman";
                case SemanticListLevel.SemanticListType.UpperRoman:
                    return "upper-roman";
                default:
                    return "decimal";
            }
        }

        /// <summary>
        /// The format is lowercased before the switch, so "lowerLetter" and "LOWERLETTER" both give
        /// LowerAlpha. Null or empty gives Bullet, and an unknown value such as "ordinal" gives
        /// Other.
        /// </summary>
        private SemanticListLevel.SemanticListType MapNumberFormat(string numFmt)
        {
            if (string.IsNullOrEmpty(numFmt))
                return SemanticListLevel.SemanticListType.Bullet;

            switch (numFmt.ToLowerInvariant())
            {
                case "bullet":
                    return SemanticListLevel.SemanticListType.Bullet;
                case "decimal":
                    return SemanticListLevel.SemanticListType.Decimal;
                case "lowerletter":
                case "lowerLetter":
                    return SemanticListLevel.SemanticListType.LowerAlpha;
                case "upperletter":
                case "upperLetter":
                    return SemanticListLevel.SemanticListType.UpperAlpha;
                case "lowerroman":
                case "lowerRoman":
                    return SemanticListLevel.SemanticListType.LowerRoman;
                case "upperroman":
                case "upperRoman":
                    return SemanticListLevel.SemanticListType.UpperRoman;
                case "none":
                    return SemanticListLevel.SemanticListType.None;
                default:
                    return SemanticListLevel.SemanticListType.Other;
            }
        }

        /// <summary>
        /// Builds a lookup table of w:numPicBulletId -> (relId, widthPt, heightPt) once, parsed out of
        /// the numbering root's w:numPicBullet/w:pict/v:shape/v:imagedata elements.
        /// </summary>
        private void EnsurePicBulletMap()
        {
            // Builds the map only once per resolver, and later calls return at once.
            if (_picBulletInfo != null)
                return;

            // The map is assigned before the root check, so a missing root leaves an empty map and
            // no retry.
            _picBulletInfo = new Dictionary<string, PicBulletInfo>(StringComparer.Ordinal);
            if (_numberingDoc?.Root == null)
                return;

            XNamespace vml = "urn:schemas-microsoft-com:vml";
            XNamespace relNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

            foreach (var pictBullet in _numberingDoc.Root.Elements(w + "numPicBullet"))
            {
                // An entry is skipped when it lacks an id, an imagedata element or an r:id.
                var id = (string)pictBullet.Attribute(w + "numPicBulletId");
                if (string.IsNullOrEmpty(id))
                    continue;

                // Only the first v:imagedata under each numPicBullet is used.
                var imageData = pictBullet.Descendants(vml + "imagedata").FirstOrDefault();
                if (imageData == null)
                    continue;

                var relId = (string)imageData.Attribute(relNs + "id");
                if (string.IsNullOrEmpty(relId))
                    continue;

                double widthPt = 0d;
                double heightPt = 0d;
                // The size comes from the style of the enclosing v:shape. Without one, both values
                // stay 0.
                var shape = imageData.Ancestors(vml + "shape").FirstOrDefault();
                if (shape != null)
                {
                    var style = (string)shape.Attribute("style");
                    if (!string.IsNullOrEmpty(style))
                        ParseVmlSizeStyle(style, out widthPt, out heightPt);
                }

                // With duplicate ids, the last entry wins.
                _picBulletInfo[id] = new PicBulletInfo
                {
                    RelId = relId,
                    WidthPt = widthPt,
                    HeightPt = heightPt
                };
            }
        }

        /// <summary>
        /// Value holder for one picture bullet: the image relationship id and its declared size in
        /// points, with 0 meaning undeclared.
        /// </summary>
        private sealed class PicBulletInfo
        {
            internal string RelId;
            internal double WidthPt;
            internal double HeightPt;
        }

        /// <summary>
        /// Splits "key:value" declarations on ';' and keeps only width and height.
        /// "width:9pt;height:12pt" gives 9 and 12. A value that is non-positive or cannot be parsed
        /// leaves 0, and later duplicates overwrite earlier ones.
        /// </summary>
        private static void ParseVmlSizeStyle(string style, out double widthPt, out double heightPt)
        {
            widthPt = 0d;
            heightPt = 0d;

            foreach (var part in style.Split(';'))
            {
                var colon = part.IndexOf(':');
                // Skips empty fragments and fragments that start with a colon.
                if (colon <= 0)
                    continue;

                var key = part.Substring(0, colon).Trim().ToLowerInvariant();
                var value = part.Substring(colon + 1).Trim();

                if (key != "width" && key != "height")
                    continue;

                var points = ParseLengthToPoints(value);
                if (points <= 0)
                    continue;

                if (key == "width")
                    widthPt = points;
                else
                    heightPt = points;
            }
        }

        /// <summary>
        /// Reads leading digits, dots and signs as the number and the rest as the unit. "12px"
        /// gives 9pt, "0.5in" gives 36pt and "1cm" gives about 28.35pt. No unit means points, and
        /// an unknown unit such as "em" gives 0.
        /// </summary>
        private static double ParseLengthToPoints(string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0d;

            int idx = 0;
            while (idx < value.Length && (char.IsDigit(value[idx]) || value[idx] == '.' || value[idx] == '-' || value[idx] == '+'))
                idx++;

            var numberPart = value.Substring(0, idx).Trim();
            var unitPart = value.Substring(idx).Trim().ToLowerInvariant();

            double number;
            // A zero, negative or unparseable number gives 0, which callers treat as undeclared.
            if (!double.TryParse(numberPart, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                || number <= 0)
            {
                return 0d;
            }

            switch (unitPart)
            {
                case "pt":
                case "":
                    return number;
                case "px":
                    return number * 72d / 96d;
                case "in":
                    return number * 72d;
                case "cm":
                    return number * 72d / 2.54;
                case "mm":
                    return number * 72d / 25.4;
                case "pc":
                    return number * 12d;
                default:
                    return 0d;
            }
        }
    }
}
