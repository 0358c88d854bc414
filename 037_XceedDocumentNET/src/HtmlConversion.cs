/*
 * Turns a Document into HTML in four phases. First, builders resolve relationships, images,
 * numbering and styles into a semantic model. Next, an HTML DOM is built from that model and
 * serialized to a string. Finally, images, fonts and a stylesheet are written to disk when the
 * options choose external files. The extractor and resolvers created in phase 1 go to both
 * builders and are read again by the file writers, and the options object is shared across the
 * run: in external-stylesheet mode the computed href is stored back into it. HtmlConverterHelpers
 * supplies the unit conversions, number formats, name sanitizing, and color and font lookups used
 * across the exporter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Xceed.Document.NET
{
    // HTML CONVERTER
    //
    // Top-level orchestrator for the DOCX HTML exporter pipeline:
    //   Document → SemanticDocument → HtmlDomRoot → serialized HTML
    //
    // Supports internal stylesheet, inline styles, and external stylesheets.
    // External stylesheet mode writes a .css file to the resolved CSS output path.

    internal sealed class HtmlConverter
    {
        private readonly Document _document;
        private readonly HtmlConversionOptions _options;

        internal HtmlConverter(Document document, HtmlConversionOptions options)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            _document = document;
            // Options are never null after construction: a null argument is replaced by a default
            // HtmlConversionOptions.
            _options = options ?? new HtmlConversionOptions();
        }

        /// Convert the DOCX document to an HTML string.
        internal string ConvertToHtml()
        {
            // No HTML path is passed, so in external-stylesheet mode the href cannot be relative
            // to the HTML file and comes from an alias or the CSS output directory instead.
            return ConvertToHtml(null);
        }

        /// Convert the DOCX document to an HTML string.
        private string ConvertToHtml(string htmlFilePath)
        {
            // htmlFilePath is used only to compute a relative stylesheet href. The strategy read
            // here goes to both the DOM builder and the serializer so that markup and doctype
            // agree.
            IHtmlDoctypeStrategy strategy = _options.DoctypeStrategy;

            // Phase 1: Build semantic model
            HtmlRelationshipService relationshipService = new HtmlRelationshipService(_document);
            HtmlImageExtractor imageExtractor = new HtmlImageExtractor(_document, relationshipService, _options);
            HtmlNumberingResolver numberingResolver = new HtmlNumberingResolver(_document);
            HtmlStyleResolver styleResolver = new HtmlStyleResolver(_document, _options);

            // The same extractor and resolver instances are passed to the DOM builder below and to
            // the file writers in phase 4, so they must not be recreated between phases.
            HtmlSemanticModelBuilder semanticBuilder = new HtmlSemanticModelBuilder(
                _document, _options, relationshipService, imageExtractor, numberingResolver, styleResolver);
            SemanticDocument semanticDoc = semanticBuilder.Build();

            // Compute CSS href for external stylesheet mode
            if (_options.CssMode == CssEmbeddingMode.ExternalStylesheet
                && _options.ExternalCssHref == null)
            {
                // This runs before the DOM builder is created with the same options object and
                // stores the href back into the options, so a later conversion with these options
                // keeps this href instead of computing a new one.
                _options.ExternalCssHref = ComputeCssHref(htmlFilePath);
            }

            // Phase 2: Build HTML DOM
            HtmlDomBuilder domBuilder = new HtmlDomBuilder(
                semanticDoc, _options, strategy, imageExtractor, numberingResolver, styleResolver);
            HtmlDomElement root = domBuilder.Build();

            // Phase 3: Serialize
            bool minify = !_options.PrettyFormat || _options.Minify;
            // Output is minified when PrettyFormat is false or Minify is true; only PrettyFormat
            // true with Minify false gives indented output.
            HtmlDomSerializer serializer = new HtmlDomSerializer(
                strategy, minify, _options.Validate);
            string html = serializer.Serialize(root);

            // Phase 4: External resource files (images and fonts live on disk, stylesheet is separate file)
            if (_options.ImageMode == ImageEmbeddingMode.ExternalFiles)
            {
                // Resource files are written only after serialization, so a failing write throws
                // after the HTML string exists but before it is returned.
                WriteExternalImages(imageExtractor);
            }

            if (_options.FontMode == FontEmbeddingMode.EmbedAsExternalFiles)
            {
                WriteExternalFonts(semanticDoc);
            }

            if (_options.CssMode == CssEmbeddingMode.ExternalStylesheet)
            {
                // CompoundListCss is read from the DOM builder after Build, so this write must
                // follow phase 2.
                WriteExternalStylesheet(styleResolver, semanticDoc, domBuilder.CompoundListCss);
            }

            return html;
        }

        /// Convert the DOCX document to an HTML string and write to a stream.
        internal void Convert(Stream outputStream)
        {
            if (outputStream == null)
                throw new ArgumentNullException("outputStream");

            // GetBytes adds no byte-order mark; the stream is written but neither flushed nor
            // closed here.
            string html = ConvertToHtml(null);
            byte[] bytes = Encoding.UTF8.GetBytes(html);
            outputStream.Write(bytes, 0, bytes.Length);
        }

        /// Convert the DOCX document to an HTML file.
        internal void Convert(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath");

            // Conversion runs first, so external images, fonts and CSS are already on disk before
            // the HTML file's directory is created and the file is saved.
            string html = ConvertToHtml(filePath);

            string directory = Path.GetDirectoryName(filePath);
            // A bare file name has an empty directory part; the file then goes to the current
            // working directory and no folder is created.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Unlike the stream overload, File.WriteAllText with Encoding.UTF8 writes a byte-order
            // mark first.
            File.WriteAllText(filePath, html, Encoding.UTF8);
        }

        // File aggregation and I/O

        private void WriteExternalImages(HtmlImageExtractor imageExtractor)
        {
            IList<HtmlExternalResource> externalImages = imageExtractor.GetExternalImages();
            foreach (HtmlExternalResource img in externalImages)
            {
                // Entries without data or without a path are skipped. RelativePath is used
                // directly as the file path, so it resolves against the current working directory.
                // Its folders are created first and an existing file is overwritten.
                if (img.Data != null && !string.IsNullOrEmpty(img.RelativePath))
                {
                    string dir = Path.GetDirectoryName(img.RelativePath);
                    if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    File.WriteAllBytes(img.RelativePath, img.Data);
                }
            }
        }

        /// Write extracted font data to disk in the resolved font output directory.
        /// When ResourceFolder is set, ResolvedFontOutputDirectory joins it with FontOutputDirectory
        /// unless the directory is absolute.
        private void WriteExternalFonts(SemanticDocument semanticDoc)
        {
            string outputDir = _options.ResolvedFontOutputDirectory;
            // The directory is created before any font data is checked, so it exists even when no
            // font writes a file.
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            foreach (SemanticFontDeclaration decl in semanticDoc.FontDeclarations)
            {
                // Each declaration yields up to four files, one per style variant; a variant
                // without data is skipped inside WriteFontVariant.
                WriteFontVariant(outputDir, decl.FontName, decl.EmbeddedRegularData, "");
                WriteFontVariant(outputDir, decl.FontName, decl.EmbeddedBoldData, "-bold");
                WriteFontVariant(outputDir, decl.FontName, decl.EmbeddedItalicData, "-italic");
                WriteFontVariant(outputDir, decl.FontName, decl.EmbeddedBoldItalicData, "-bolditalic");
            }
        }

        private void WriteFontVariant(string outputDir, string fontName, byte[] data, string variantSuffix)
        {
            // Skips null or empty data and fonts without a name.
            if (data == null || data.Length == 0 || string.IsNullOrEmpty(fontName))
                return;

            // A repeated sanitized name and suffix overwrites the existing file in outputDir.
            string fileName = HtmlConverterHelpers.GetFontVariantFileName(fontName, variantSuffix, data);
            string filePath = Path.Combine(outputDir, fileName);
            File.WriteAllBytes(filePath, data);
        }

        /// Write the CSS stylesheet to the resolved output path. The href is computed by ComputeCssHref
        /// relative to the HTML file or resolved via CssFolderAlias.
        private void WriteExternalStylesheet(
            HtmlStyleResolver styleResolver, SemanticDocument semanticDoc, string compoundListCss = null)
        {
            HtmlCssStylesheet stylesheet = styleResolver.GenerateStylesheet(semanticDoc);
            // No file is written when the generated stylesheet is null or has neither rules nor
            // font faces, even if compound list CSS was passed in.
            if (stylesheet == null || (stylesheet.Rules.Count == 0 && stylesheet.FontFaceRules.Count == 0))
            {
                return;
            }

            string filePath = _options.ResolvedCssFilePath;
            string dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // Font-face blocks come before ordinary rules. Each block is preceded by a blank line,
            // and each property sits on its own two-space-indented line ending in a semicolon,
            // followed by a closing brace line.
            StringBuilder sb = new StringBuilder();
            foreach (HtmlCssFontFaceRule faceRule in stylesheet.FontFaceRules)
            {
                sb.AppendLine();
                sb.AppendLine("@font-face {");
                foreach (KeyValuePair<string, string> prop in faceRule.Properties)
                {
                    sb.Append("  ");
                    sb.Append(prop.Key);
                    sb.Append(": ");
                    sb.Append(prop.Value);
                    sb.AppendLine(";");
                }
                sb.AppendLine("}");
            }
            foreach (HtmlCssRule rule in stylesheet.Rules)
            {
                sb.AppendLine();
                sb.Append(rule.Selector);
                sb.AppendLine(" {");
                foreach (KeyValuePair<string, string> prop in rule.Properties)
                {
                    sb.Append("  ");
                    sb.Append(prop.Key);
                    sb.Append(": ");
                    sb.Append(prop.Value);
                    sb.AppendLine(";");
                }
                sb.AppendLine("}");
            }

            // Append compound-numbered list CSS
            if (!string.IsNullOrEmpty(compoundListCss))
            {
                // The compound list CSS is appended verbatim after all rules, under a marker
                // comment.
                sb.AppendLine();
                sb.AppendLine("/* Compound-numbered list CSS counters */");
                sb.Append(compoundListCss);
            }

            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        /// Compute the href for the external CSS link in the HTML head.
        private string ComputeCssHref(string htmlFilePath)
        {
            // A preset href is returned untouched.
            if (!string.IsNullOrEmpty(_options.ExternalCssHref))
                return _options.ExternalCssHref;

            string cssFileName = _options.ExternalCssFileName ?? "styles.css";
            string alias = _options.CssFolderAlias ?? _options.ResourceFolderAlias;

            // CssFolderAlias wins over ResourceFolderAlias. With either set, the href is alias
            // plus file name and no path math is done: "/assets/" and "styles.css" give
            // "/assets/styles.css".
            if (!string.IsNullOrEmpty(alias))
                return alias.TrimEnd('/') + "/" + cssFileName;

            string resolvedPath = _options.ResolvedCssFilePath;

            // Any exception from path or URI handling is swallowed, and the directory-based
            // fallback at the end is used instead.
            try
            {
                string absoluteCssPath = Path.GetFullPath(resolvedPath);

                // Without an HTML path (string or stream conversion) the fallback is used as well.
                if (!string.IsNullOrEmpty(htmlFilePath))
                {
                    string htmlDir = Path.GetFullPath(Path.GetDirectoryName(Path.GetFullPath(htmlFilePath)) ?? ".");
                    string cssDir = Path.GetFullPath(Path.GetDirectoryName(absoluteCssPath) ?? ".");

                    // The folders are compared case-insensitively; for the same folder only the
                    // file name is returned, e.g. "styles.css".
                    if (string.Equals(htmlDir, cssDir, StringComparison.OrdinalIgnoreCase))
                        return Path.GetFileName(absoluteCssPath);

                    // The trailing separator makes MakeRelativeUri treat the HTML folder as a
                    // directory; without it the last folder would count as a file and drop out.
                    // Example: HTML in C:\out and CSS at C:\out\css\styles.css give
                    // "css/styles.css".
                    Uri htmlUri = new Uri(htmlDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
                    Uri cssUri = new Uri(absoluteCssPath);
                    // Unescaping restores characters such as spaces that the URI form
                    // percent-encodes.
                    string relative = Uri.UnescapeDataString(htmlUri.MakeRelativeUri(cssUri).ToString());
                    return relative.Replace('\\', '/');
                }
            }
            catch
            {
            }

            // The fallback is built from CssOutputDirectory alone, without ResourceFolder:
            // "css\sub\" with "styles.css" gives "css/sub/styles.css".
            string cssDirName = (_options.CssOutputDirectory ?? "css").Replace('\\', '/').TrimEnd('/');
            return cssDirName + "/" + cssFileName;
        }
    }

    // HELPERS

    /// Utility functions for HTML conversion: CSS units, colors, fonts, identifiers.
    internal static class HtmlConverterHelpers
    {
        /// <summary>
        /// Fixed divisors: 240 twips give 12 pt, 24 half-points give 12 pt, 914400 EMU give 72 pt,
        /// and 952500 EMU give 100 px.
        /// </summary>
        internal static double TwipsToPt(double twips) => twips / 20.0;
        internal static double TwipsToInches(double twips) => twips / 1440.0;
        internal static double HalfPointsToPt(double halfPoints) => halfPoints / 2.0;
        internal static double EmuToPt(double emu) => emu / 12700.0;
        internal static double EmuToPx(double emu) => emu / 9525.0;

        internal static string FormatPt(double points)
        {
            // Invariant culture keeps a period as the decimal mark. At most two decimals are
            // written and trailing zeros are dropped, so 12.0 gives "12pt" and 10.5 gives
            // "10.5pt".
            return string.Format(CultureInfo.InvariantCulture, "{0:0.##}pt", points);
        }

        internal static string FormatPx(double pixels)
        {
            // At most one decimal, so 100.26 gives "100.3px".
            return string.Format(CultureInfo.InvariantCulture, "{0:0.#}px", pixels);
        }

        internal static string FormatIn(double inches)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.##}in", inches);
        }

        internal static string FormatPct(double percent)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.#}%", percent);
        }

        /// <summary>
        /// Letters and digits are lowercased, hyphen and underscore are kept, spaces become hyphens
        /// and everything else is dropped: "Heading 1" gives "docx-heading-1". An id made only of
        /// dropped characters yields just "docx-", and different ids can map to the same class.
        /// </summary>
        internal static string SanitizeCssClassName(string styleId)
        {
            if (string.IsNullOrEmpty(styleId))
                return "docx-unknown";
            StringBuilder sb = new StringBuilder("docx-");
            for (int i = 0; i < styleId.Length; i++)
            {
                char c = styleId[i];
                if (char.IsLetterOrDigit(c) || c == '-' || c == '_')
                {
                    sb.Append(char.ToLowerInvariant(c));
                }
                else if (c == ' ')
                {
                    sb.Append('-');
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Case is kept, and letters, digits, hyphen, underscore and dot pass through while spaces
        /// become underscores: "Times New Roman" gives "Times_New_Roman". A name with nothing kept
        /// gives "unknown".
        /// </summary>
        internal static string SanitizeFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "unknown";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.')
                    sb.Append(c);
                else if (c == ' ')
                    sb.Append('_');
            }
            return sb.Length > 0 ? sb.ToString() : "unknown";
        }

        internal static string GenerateDeterministicId(string prefix, int number)
        {
            // Pads to at least four digits: ("img", 7) gives "img-0007", while 12345 gives
            // "img-12345".
            return string.Format(CultureInfo.InvariantCulture, "{0}-{1:D4}", prefix, number);
        }

        internal static string ComposeIdentifier(string prefix, string core)
        {
            // An empty prefix returns core unchanged, without a leading hyphen.
            if (string.IsNullOrEmpty(prefix))
                return core;

            return prefix + "-" + core;
        }

        internal static string ComposeDataAttribute(string prefix, string suffix)
        {
            // ("xceed", "style") gives "data-xceed-style"; without a prefix the result is
            // "data-style".
            if (!string.IsNullOrEmpty(prefix))
                return "data-" + prefix + "-" + suffix;

            return "data-" + suffix;
        }

        /// Deobfuscate embedded font data in place using the fontKey GUID.
        /// The key is a hex GUID like "{ 00A10000-0000-0000-0000-000000000000 }".
        /// The first 32 bytes of the data are XOR'd with the reversed key bytes (cycling).
        /// Returns the data unchanged if deobfuscation is not possible.
        internal static byte[] DeobfuscateEmbeddedFont(byte[] data, string fontKey)
        {
            // Any failed precondition returns the input untouched: fewer than 32 bytes, no key, a
            // key that is not exactly 32 hex digits after removing braces and hyphens, or a pair
            // that fails to parse.
            if (data == null || data.Length < 32)
                return data;

            if (string.IsNullOrEmpty(fontKey))
                return data;

            string hex = fontKey.Trim().TrimStart('{').TrimEnd('}').Replace("-", "");
            if (hex.Length != 32)
                return data;

            byte[] keyBytes = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                if (!byte.TryParse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber,
                    System.Globalization.CultureInfo.InvariantCulture, out keyBytes[i]))
                    return data;
            }

            // After reversal the key's last hex pair is applied to byte 0, and i % 16 runs through
            // the 16 key bytes twice across the 32 bytes.
            Array.Reverse(keyBytes);

            for (int i = 0; i < 32; i++)
            {
                // The caller's array is changed in place and the same reference is returned, so
                // applying this twice with one key restores the input.
                data[i] ^= keyBytes[i % 16];
            }

            return data;
        }

        /// Get the file extension for font data (e.g., "ttf", "otf").
        internal static string GetFontFileExtension(byte[] data)
        {
            if (data == null || data.Length < 4)
                return "ttf";

            // Only this four-byte signature selects "otf"; null, short or any other data is
            // treated as TrueType.
            if (data[0] == 0x4F && data[1] == 0x54 && data[2] == 0x54 && data[3] == 0x4F)
                return "otf";

            return "ttf";
        }

        /// Get the MIME type for font data.
        internal static string GetFontMimeType(byte[] data)
        {
            // The MIME type and CSS format both reuse the extension check, so a font's file
            // extension, type and @font-face format always agree.
            string ext = GetFontFileExtension(data);
            return ext == "otf" ? "font/otf" : "font/ttf";
        }

        /// Get the font format string for @font-face CSS URL syntax (truetype or opentype).
        internal static string GetFontCssFormat(byte[] data)
        {
            string ext = GetFontFileExtension(data);
            return ext == "otf" ? "opentype" : "truetype";
        }

        internal static string GetFontVariantFileName(string fontName, string variantSuffix, byte[] data)
        {
            string baseName = SanitizeFileName(fontName);
            string ext = GetFontFileExtension(data);
            // ("Times New Roman", "-bold", TrueType data) gives "Times_New_Roman-bold.ttf".
            return baseName + variantSuffix + "." + ext;
        }

        internal static string ConvertDocxColor(string colorValue)
        {
            // Empty input and "auto" (matched case-sensitively) return null.
            if (string.IsNullOrEmpty(colorValue) || colorValue == "auto")
                return null;
            // A value already starting with '#' passes through without validation.
            if (colorValue.StartsWith("#"))
                return colorValue;
            // "FF0000" gives "#FF0000"; any other form, such as a color name or a three-digit
            // value, gives null.
            if (colorValue.Length == 6)
            {
                if (Regex.IsMatch(colorValue, "^[0-9a-fA-F]{6}$"))
                {
                    return "#" + colorValue;
                }
            }
            return null;
        }

        internal static double ParseDouble(string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0;
            double result;
            // A failed parse leaves result at 0, so unparsable text reads as 0. NumberStyles.Any
            // also accepts thousands separators and exponents, so "1,500" gives 1500.
            double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            return result;
        }

        internal static int ParseInt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0;
            int result;
            // Integer style rejects decimals, so "12.5" reads as 0.
            int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            return result;
        }

        internal static string GetGenericFontFallback(string fontName)
        {
            if (string.IsNullOrEmpty(fontName))
                return "sans-serif";
            string lower = fontName.ToLowerInvariant();
            // Monospace keywords are checked first, so a name matching both lists, such as "Times
            // Mono", yields monospace.
            if (lower.Contains("courier") || lower.Contains("consolas") || lower.Contains("mono") || lower.Contains("lucida console") || lower.Contains("cascadia"))
                return "monospace";
            // Matching is by substring: "Century Gothic" yields serif because it contains
            // "century". Names matching neither list give sans-serif.
            if (lower.Contains("times") || lower.Contains("roman") || lower.Contains("georgia") || lower.Contains("garamond") || lower.Contains("palatino") || lower.Contains("bodoni") || lower.Contains("book antiqua")
                || lower.Contains("cambria") || lower.Contains("baskerville") || lower.Contains("century") || lower.Contains("didot") || lower.Contains("minion") || lower.Contains("caslon"))
                return "serif";
            return "sans-serif";
        }
    }
}
