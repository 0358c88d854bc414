namespace Xceed.Document.NET
{
    /// <summary>
    /// Controls how the HTML exporter behaves and which aspects of the DOCX
    /// document are preserved when rendering the output.
    /// 
    /// Default behavior targets HTML5 with an internal stylesheet and Base64 images.
    /// Other DOCTYPE strategies can be configured via the DoctypeStrategy property.
    /// </summary>
    public class HtmlConversionOptions
    {
        /// Initializes a new instance with default settings.
        public HtmlConversionOptions()
        {
            // DOCTYPE and markup strategy
            DoctypeStrategy = HtmlDoctypeStrategyFactory.Create(
                HtmlDoctypeType.Html5);

            // Resource embedding modes
            CssMode = CssEmbeddingMode.InternalStylesheet;
            // Images default to data URIs, so a plain conversion writes no image files to disk.
            ImageMode = ImageEmbeddingMode.Base64DataUri;
            FontMode = FontEmbeddingMode.ReferenceOnly;

            // Accessibility
            Accessibility = AccessibilityMode.Basic;

            // Output formatting
            Minify = false;
            Validate = false;
            PerformanceMode = false;
            // Pretty formatting is on by default, so the serializer gets minify=false unless
            // Minify is set or PrettyFormat is cleared.
            DeterministicOrdering = true; // Ensure reproducible output

            // Metadata
            Title = null;
            Language = null;

            // External file settings (when using external modes)
            ExternalCssFileName = "styles.css";
            // These directory defaults match the fallbacks used by the Resolved* properties when a
            // directory is set to null.
            ImageOutputDirectory = "images";
            FontOutputDirectory = "fonts";
            CssOutputDirectory = "css";

            // Semantic content controls
            IncludeHeaders = true;
            IncludeFooters = true;
            IncludeFootnotes = true;
            IncludeEndnotes = true;
            IncludeComments = false;
            // Comments and revisions are off by default, so only the document body plus headers,
            // footers and notes are exported.
            IncludeRevisions = false;

            // Layout and pagination
            PreservePageBreaks = true;
            PreserveSectionBreaks = true;

            // CSS class naming
            CssClassNamePrefix = null;

            // Roundtrip and extended preservation
            CssIdentifierPrefix = "xceed";
            // A non-null default prefix here, unlike CssClassNamePrefix which defaults to null.
            ExportDocumentProperties = false;
            AllowNegativeIndent = false;

            // Page and image controls
            ExportPageSetup = true;
            ExportPageMargins = true;
            ScaleImageToShapeSize = true;
            // 96 DPI is the CSS pixel density, which matches EmuToPx dividing by 9525 EMU per
            // pixel (914400 EMU per inch / 96).
            ImageResolution = 96;

            // Table width output
            TableWidthOutputMode = TableWidthOutputMode.All;

            // List rendering
            ExportListLabels = ExportListLabels.Auto;

            // Font size semantics (relative units)
            ExportRelativeFontSize = false;

            // Pretty formatting with indentation and line breaks
            PrettyFormat = true;

            // Roundtrip support
            ExportRoundtripInformation = false;

            // Resource folder alias
            ResourceFolder = null;
            // All aliases default to null so that the ?? chains below fall through to the output
            // directories.
            ResourceFolderAlias = null;
            ImagesFolderAlias = null;
            FontsFolderAlias = null;
            CssFolderAlias = null;
            // A null href lets HtmlConverter compute it during external-stylesheet conversion;
            // once computed it is written back into these options.
            ExternalCssHref = null;
        }

        /// Specifies the DOCTYPE strategy for the HTML output document.
        /// 
        /// Supported types include:
        /// - HTML5 (default)
        /// - HTML 4.01 Strict, Transitional, Frameset
        /// - XHTML 1.0 Strict, Transitional, Frameset
        /// - XHTML 1.1
        public IHtmlDoctypeStrategy DoctypeStrategy { get; set; }

        /// Controls how CSS is included in the document.
        /// 
        /// - InternalStylesheet: All CSS in embedded <style> blocks (default)
        /// - InlineStyles: All CSS in style attributes on elements
        /// - ExternalStylesheet: CSS in a separate file referenced by a link element
        public CssEmbeddingMode CssMode { get; set; }

        /// Controls how images are extracted and embedded in the HTML document.
        /// 
        /// - Base64DataUri: Images embedded as data: URIs in img src (default)
        /// - ExternalFiles: Images exported to external files
        public ImageEmbeddingMode ImageMode { get; set; }

        /// Controls how fonts are represented in the HTML document.
        /// 
        /// - ReferenceOnly: Font names used in CSS, actual font files not included (default)
        /// - EmbedAsExternalFiles: Export fonts as external files
        public FontEmbeddingMode FontMode { get; set; }

        /// The level of accessibility support for the HTML document.
        /// 
        /// - Basic: default
        public AccessibilityMode Accessibility { get; set; }

        /// Controls whether the output HTML is minified.
        public bool Minify { get; set; }

        /// Controls whether the output is validated during serialization.
        public bool Validate { get; set; }

        /// Option for optimizing HTML conversion of large documents.
        public bool PerformanceMode { get; set; }

        /// When true, ensures reproducible output across runs.
        public bool DeterministicOrdering { get; set; }

        /// The document title set in <title> element.
        public string Title { get; set; }

        /// The document language set in lang attribute.
        public string Language { get; set; }

        /// The output filename for external CSS files.
        /// 
        /// Only applies when CssMode is ExternalStylesheet.
        public string ExternalCssFileName { get; set; }

        /// The output directory for external CSS files.
        /// 
        /// Only applies when CssMode is ExternalStylesheet.
        /// 
        /// If ResourceFolder is set, this is combined with it unless
        /// CssOutputDirectory is an absolute path.
        public string CssOutputDirectory { get; set; }

        /// The output directory for image files.
        /// Only applies when ImageMode is ExternalFiles.
        /// 
        /// If ResourceFolder is set, this is combined with it unless
        /// ImageOutputDirectory is an absolute path.
        public string ImageOutputDirectory { get; set; }

        /// The output directory for font files.
        /// Only applies when FontMode is EmbedAsExternalFiles.
        /// 
        /// If ResourceFolder is set, this is combined with it unless
        /// FontOutputDirectory is an absolute path.
        public string FontOutputDirectory { get; set; }

        /// Export header content into the HTML document.
        public bool IncludeHeaders { get; set; }

        /// Export footer content into the HTML document.
        public bool IncludeFooters { get; set; }

        /// Export footnote content into the HTML document.
        public bool IncludeFootnotes { get; set; }

        /// Export endnote content into the HTML document.
        public bool IncludeEndnotes { get; set; }

        /// Export comment content.
        public bool IncludeComments { get; set; }

        /// Export revision/change markup.
        public bool IncludeRevisions { get; set; }

        /// Preserve explicit page break markers from the document flow.
        public bool PreservePageBreaks { get; set; }

        /// Preserve logical section boundaries from section properties.
        public bool PreserveSectionBreaks { get; set; }

        /// A prefix used when generating unique CSS class names.
        /// 
        /// Prevents class name collisions when multiple documents are combined.
        public string CssClassNamePrefix { get; set; }

        /// Prefix for identifiers in HTML output.
        /// Prevents collisions when multiple source documents are concatenated.
        public string CssIdentifierPrefix { get; set; }

        /// Export document properties (author, keywords, subject, etc.) as metadata.
        public bool ExportDocumentProperties { get; set; }

        /// Allow negative indent values to be exported to CSS.
        public bool AllowNegativeIndent { get; set; }

        /// Export page setup (portrait/landscape, size) to print styles.
        public bool ExportPageSetup { get; set; }

        /// Export page margins to print styles.
        public bool ExportPageMargins { get; set; }

        /// When exporting images, scale to the shape's extents
        /// rather than the raw bitmap size.
        public bool ScaleImageToShapeSize { get; set; }

        /// Resolution (DPI) used when exporting images.
        public int ImageResolution { get; set; }

        /// Controls which table widths are emitted.
        public TableWidthOutputMode TableWidthOutputMode { get; set; }

        /// Controls how list labels are exported.
        public ExportListLabels ExportListLabels { get; set; }

        /// Export font sizes as relative units rather than absolute pt.
        public bool ExportRelativeFontSize { get; set; }

        /// Generate pretty-formatted HTML with indentation and line breaks.
        /// Default is true. Set to false for minified output.
        public bool PrettyFormat { get; set; }

        /// Export Open XML roundtrip information.
        public bool ExportRoundtripInformation { get; set; }

        /// Base folder that image/CSS/font output paths resolve under.
        /// 
        /// - When set, CssOutputDirectory/ImageOutputDirectory/FontOutputDirectory
        ///   are interpreted as relative to this folder, unless they are rooted.
        /// - When not set, the output directories are used as-is, relative to
        ///   the current working directory.
        public string ResourceFolder { get; set; }

        /// Alias used as the folder of resource references in the output.
        /// 
        /// Used unless a more specific alias (CssFolderAlias etc.) is also set.
        /// 
        /// Example: set ResourceFolderAlias to "/assets/receipts/" to emit
        /// href="/assets/receipts/styles.css".
        public string ResourceFolderAlias { get; set; }

        /// Alias for the image folder.
        /// 
        /// Relative order of precedence:
        /// ImagesFolderAlias > ResourceFolderAlias > ImageOutputDirectory.
        public string ImagesFolderAlias { get; set; }

        /// Alias for the font folder.
        /// 
        /// Relative order of precedence:
        /// FontsFolderAlias > ResourceFolderAlias > FontOutputDirectory.
        public string FontsFolderAlias { get; set; }

        /// Alias for the CSS stylesheet folder.
        /// 
        /// Relative order of precedence:
        /// CssFolderAlias > ResourceFolderAlias > CssOutputDirectory.
        public string CssFolderAlias { get; set; }

        /// Explicit href= value for the external stylesheet link in head.
        /// 
        /// When null, the href is derived from CssFolderAlias or ResourceFolderAlias,
        /// or else from the location of the CSS file relative to the HTML file.
        public string ExternalCssHref { get; set; }

        /// The resolved folder for image references in CSS/HTML emission.
        /// 
        /// Uses the first one set of ImagesFolderAlias, ResourceFolderAlias
        /// and ImageOutputDirectory, falling back to "images".
        internal string ResolvedImageAlias {
            // Only null falls through; an empty alias string is returned as-is and yields an empty
            // folder in references. The final "images" applies only if ImageOutputDirectory was
            // set to null.
            get {
                return ImagesFolderAlias
                    ?? ResourceFolderAlias
                    ?? ImageOutputDirectory
                    ?? "images";
            }
        }

        /// <summary>
        /// Same precedence as ResolvedImageAlias: FontsFolderAlias, then ResourceFolderAlias, then
        /// FontOutputDirectory, then "fonts".
        /// </summary>
        internal string ResolvedFontAlias {
            get {
                return FontsFolderAlias
                    ?? ResourceFolderAlias
                    ?? FontOutputDirectory
                    ?? "fonts";
            }
        }

        /// <summary>
        /// ComputeCssHref uses CssFolderAlias ?? ResourceFolderAlias directly and also skips empty
        /// strings, so it can differ from this property when an alias is "".
        /// </summary>
        internal string ResolvedCssAlias {
            get {
                return CssFolderAlias
                    ?? ResourceFolderAlias
                    ?? CssOutputDirectory
                    ?? "css";
            }
        }

        /// Resolved output directory paths that combine ResourceFolder with the
        /// per-kind directory when the per-kind directory is not rooted.
        internal string ResolvedImageOutputDirectory
        {
            // Unlike the aliases, the disk path ignores every alias setting and only combines with
            // ResourceFolder.
            get
            {
                string dir = ImageOutputDirectory ?? "images";
                return CombineWithResourceFolder(dir);
            }
        }

        internal string ResolvedFontOutputDirectory
        {
            get
            {
                string dir = FontOutputDirectory ?? "fonts";
                return CombineWithResourceFolder(dir);
            }
        }

        internal string ResolvedCssOutputDirectory
        {
            get
            {
                string dir = CssOutputDirectory ?? "css";
                return CombineWithResourceFolder(dir);
            }
        }

        internal string ResolvedCssFilePath
        {
            get
            {
                // With defaults and ResourceFolder "out", this gives out/css/styles.css (separator
                // per platform).
                string file = ExternalCssFileName ?? "styles.css";
                return System.IO.Path.Combine(ResolvedCssOutputDirectory, file);
            }
        }

        /// When ResourceFolder is set, prepend it to the given relative directory.
        /// When the directory is rooted (absolute) or ResourceFolder is not set, return
        /// the directory unchanged.
        private string CombineWithResourceFolder(string directory)
        {
            // An empty directory becomes ".", so files land directly in ResourceFolder or the
            // working directory.
            if (string.IsNullOrEmpty(directory))
                directory = ".";

            // Rooted paths bypass ResourceFolder entirely; "C:\x" or "/x" is returned unchanged.
            if (System.IO.Path.IsPathRooted(directory))
                return directory;

            // Relative paths with no ResourceFolder resolve later against the process's current
            // working directory, not the HTML file's folder.
            if (!string.IsNullOrEmpty(ResourceFolder))
                return System.IO.Path.Combine(ResourceFolder, directory);

            return directory;
        }
    }
}
