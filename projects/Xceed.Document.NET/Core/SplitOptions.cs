using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>How DocumentSplitter cuts a document; the subclass matches the criteria.</summary>
  public abstract class SplitOptions
  {
    /// <summary>
    /// Each subclass fixes its criteria here, and the private setter keeps it from changing
    /// afterwards.
    /// </summary>
    protected SplitOptions( SplitCriteria criteria )
    {
      this.Criteria = criteria;
    }

    public SplitCriteria Criteria { get; private set; }
    /// <summary>Names each piece (dc:title) from the piece and its index.</summary>
    public Func<Document, int, string> NameSelector { get; set; }
    public bool SkipEmptyDocuments { get; set; } = true;
    public bool PreserveHeadersAndFooters { get; set; } = true;
  }

  public class HeadingSplitOptions : SplitOptions
  {
    public HeadingSplitOptions() : base( SplitCriteria.Headings ) { }
    public int HeadingLevel { get; set; } = 1;
    public List<int> SpecificHeadingLevels { get; set; }
    public List<string> CustomHeadingStyleIds { get; set; }
    public bool IncludeSplitMarkerInNewDocument { get; set; } = true;
  }

  public class BookmarkSplitOptions : SplitOptions
  {
    public BookmarkSplitOptions() : base( SplitCriteria.Bookmarks ) { }
    public List<string> BookmarkNames { get; set; }
    public string BookmarkNamePattern { get; set; }
    public StringComparison NameComparison { get; set; } = StringComparison.Ordinal;
    public BookmarkScope Scope { get; set; } = BookmarkScope.UserOnly;
    public bool UseBookmarkNameAsDocumentName { get; set; }
    public bool IncludeSplitMarkerInNewDocument { get; set; } = true;
  }

  public class PlaceholderSplitOptions : SplitOptions
  {
    public PlaceholderSplitOptions() : base( SplitCriteria.Placeholders ) { }
    public List<string> PlaceholderTags { get; set; }
    public List<string> PlaceholderAliases { get; set; }
    public string TagPattern { get; set; }
    public PlaceholderScope Scope { get; set; } = PlaceholderScope.Both;
    public PlaceholderContentTypes ContentTypes { get; set; } = PlaceholderContentTypes.All;
    public bool UsePlaceholderTagAsDocumentName { get; set; }
    public bool IncludeSplitMarkerInNewDocument { get; set; } = true;
  }

  public class SectionSplitOptions : SplitOptions
  {
    public SectionSplitOptions() : base( SplitCriteria.Sections ) { }
    public SectionBreakTypes SectionBreakTypes { get; set; } = SectionBreakTypes.All;
    public int MinimumElementsPerSection { get; set; }
    public bool InheritSectionProperties { get; set; } = true;
  }

  public class PageBreakSplitOptions : SplitOptions
  {
    public PageBreakSplitOptions() : base( SplitCriteria.PageBreaks ) { }
    /// <summary>
    /// A default of 1 cuts at every page break.
    /// </summary>
    public int PageBreakInterval { get; set; } = 1;
    public int MaxDocuments { get; set; }
    public bool IncludeSectionPageBreaks { get; set; }
  }

  public class ColumnBreakSplitOptions : SplitOptions
  {
    public ColumnBreakSplitOptions() : base( SplitCriteria.ColumnBreaks ) { }
    /// <summary>
    /// A default of 1 cuts at every column break.
    /// </summary>
    public int ColumnBreakInterval { get; set; } = 1;
    public int MaxDocuments { get; set; }
    public bool OnlyInMultiColumnSections { get; set; }
  }

  internal static class SplitHelperFunctions
  {
    /// <summary>A styles document with the original's root, docDefaults, latent styles and styles.</summary>
    internal static XDocument CreateBaseStylesDocument( XDocument originalStyles )
    {
      // Without an original styles document or root, the pieces fall back to the template styles.
      if( originalStyles?.Root == null )
        return DocumentTemplate.Styles();
      // The root is deep-copied, so edits to a piece's styles never reach the source document.
      return new XDocument( new XElement( originalStyles.Root ) );
    }
  }
}
