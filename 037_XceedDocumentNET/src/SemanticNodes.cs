using System.Collections.Generic;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Base class for all semantic nodes in the HTML conversion pipeline.
    /// </summary>
    internal abstract class SemanticNode
    {
        /// <summary>
        /// Collections are created here and exposed with private setters, so they are never null
        /// and cannot be replaced from outside.
        /// </summary>
        internal SemanticNode()
        {
            Children = new List<SemanticNode>();
            // A sorted dictionary keeps properties in ordinal key order, so anything that
            // enumerates them gets a stable order.
            Properties = new SortedDictionary<string, string>();
        }

        /// <summary>Child nodes contained within this node.</summary>
        internal List<SemanticNode> Children { get; private set; }

        /// <summary>Arbitrary properties attached to this node (e.g., style, alignment overrides).</summary>
        internal SortedDictionary<string, string> Properties { get; private set; }
    }

    /// <summary>
    /// Semantic representation of a Word document. Carries document-level
    /// metadata (title, language, author) and referenced style definitions
    /// as primitive properties.
    /// </summary>
    internal sealed class SemanticDocument : SemanticNode
    {
        /// <summary>
        /// All collections start empty rather than null, so builders can add to them directly.
        /// </summary>
        internal SemanticDocument()
        {
            Sections = new List<SemanticSection>();
            Styles = new List<SemanticStyle>();
            FootnoteDefinitions = new List<SemanticNoteDefinition>();
            EndnoteDefinitions = new List<SemanticNoteDefinition>();
            CommentDefinitions = new List<SemanticCommentDefinition>();
            FontDeclarations = new List<SemanticFontDeclaration>();
            // Theme maps are sorted by key, so output that enumerates them is deterministic.
            ThemeColors = new SortedDictionary<string, string>();
            ThemeFonts = new SortedDictionary<string, string>();
        }

        /// <summary>Document title from core properties.</summary>
        internal string Title { get; set; }

        /// <summary>Document language (BCP-47 tag).</summary>
        internal string Language { get; set; }

        /// <summary>Document subject.</summary>
        internal string Subject { get; set; }

        /// <summary>Document author.</summary>
        internal string Author { get; set; }

        /// <summary>Document keywords for metadata extraction.</summary>
        internal string Keywords { get; set; }

        /// <summary>Sections (page layouts) in document order.</summary>
        internal List<SemanticSection> Sections { get; private set; }

        /// <summary>Referenced word/styles.xml style definitions.</summary>
        internal List<SemanticStyle> Styles { get; private set; }

        /// <summary>Footnote definitions.</summary>
        internal List<SemanticNoteDefinition> FootnoteDefinitions { get; private set; }

        /// <summary>Endnote definitions.</summary>
        internal List<SemanticNoteDefinition> EndnoteDefinitions { get; private set; }

        /// <summary>Comment definitions.</summary>
        internal List<SemanticCommentDefinition> CommentDefinitions { get; private set; }

        /// <summary>Font declarations.</summary>
        internal List<SemanticFontDeclaration> FontDeclarations { get; private set; }

        /// <summary>Theme colors keyed by name (e.g., accent1).</summary>
        internal SortedDictionary<string, string> ThemeColors { get; private set; }

        /// <summary>Theme fonts (major/minor) keyed by category.</summary>
        internal SortedDictionary<string, string> ThemeFonts { get; private set; }

        /// <summary>Base font size in points for the document.</summary>
        internal double DefaultFontSizePt { get; set; }

        /// <summary>Base font family for the document.</summary>
        internal string DefaultFontFamily { get; set; }
    }

    /// <summary>
    /// Semantic representation of a section: a page layout with margins,
    /// orientation, columns, and optional header/footer content.
    /// </summary>
    internal sealed class SemanticSection : SemanticNode
    {
        /// <summary>
        /// All six header and footer lists start empty. An empty list means that variant is absent
        /// for the section.
        /// </summary>
        internal SemanticSection()
        {
            HeaderContent = new List<SemanticNode>();
            FooterContent = new List<SemanticNode>();
            HeaderContentFirst = new List<SemanticNode>();
            HeaderContentEven = new List<SemanticNode>();
            FooterContentFirst = new List<SemanticNode>();
            FooterContentEven = new List<SemanticNode>();
        }

        /// <summary>Section break type (nextPage, continuous, etc).</summary>
        internal SemanticSectionBreakType BreakType { get; set; }

        /// <summary>Page width in twips.</summary>
        internal double PageWidthTwips { get; set; }

        /// <summary>Page height in twips.</summary>
        internal double PageHeightTwips { get; set; }

        /// <summary>Top margin in twips.</summary>
        internal double MarginTopTwips { get; set; }

        /// <summary>Bottom margin in twips.</summary>
        internal double MarginBottomTwips { get; set; }

        /// <summary>Left margin in twips.</summary>
        internal double MarginLeftTwips { get; set; }

        /// <summary>Right margin in twips.</summary>
        internal double MarginRightTwips { get; set; }

        /// <summary>Distance from page edge to header text (twips).</summary>
        internal double HeaderDistanceTwips { get; set; }

        /// <summary>Distance from page edge to footer text (twips).</summary>
        internal double FooterDistanceTwips { get; set; }

        /// <summary>Gutter margin in twips (for page binding).</summary>
        internal double GutterTwips { get; set; }

        /// <summary>Number of columns (1 = single-column, 2 = two-column, etc).</summary>
        internal int ColumnCount { get; set; }

        /// <summary>Column spacing in twips (if multiple columns).</summary>
        internal double ColumnSpaceTwips { get; set; }

        /// <summary>Whether text direction is RTL (right-to-left).</summary>
        internal bool IsRtl { get; set; }

        /// <summary>Content of the default header, if present.</summary>
        internal List<SemanticNode> HeaderContent { get; private set; }

        /// <summary>Content of the default footer, if present.</summary>
        internal List<SemanticNode> FooterContent { get; private set; }

        /// <summary>Content of first-page header, if present.</summary>
        internal List<SemanticNode> HeaderContentFirst { get; private set; }

        /// <summary>Content of even-page header, if present.</summary>
        internal List<SemanticNode> HeaderContentEven { get; private set; }

        /// <summary>Content of first-page footer, if present.</summary>
        internal List<SemanticNode> FooterContentFirst { get; private set; }

        /// <summary>Content of even-page footer, if present.</summary>
        internal List<SemanticNode> FooterContentEven { get; private set; }
    }
}
