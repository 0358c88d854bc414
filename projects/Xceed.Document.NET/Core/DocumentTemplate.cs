using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>The parts of a new, blank document: a Letter page, an empty body, the built-in styles the code names.</summary>
  internal static class DocumentTemplate
  {
    private static XNamespace w { get { return Document.w; } }

    internal static object[] RootNamespaces()
    {
      // Every root gets the same prefix declarations, as new attribute objects on each call.
      return new object[]
      {
        new XAttribute( XNamespace.Xmlns + "w", Document.w ), new XAttribute( XNamespace.Xmlns + "r", Document.r ),
        new XAttribute( XNamespace.Xmlns + "wp", Document.wp ), new XAttribute( XNamespace.Xmlns + "a", Document.a ),
        new XAttribute( XNamespace.Xmlns + "pic", Document.pic ), new XAttribute( XNamespace.Xmlns + "v", Document.v ),
        new XAttribute( XNamespace.Xmlns + "o", Document.o ), new XAttribute( XNamespace.Xmlns + "w10", Document.w10 ),
        new XAttribute( XNamespace.Xmlns + "w14", Document.w14 ), new XAttribute( XNamespace.Xmlns + "w15", Document.w15 ),
        new XAttribute( XNamespace.Xmlns + "w16cid", Document.w16cid ), new XAttribute( XNamespace.Xmlns + "w16cex", Document.w16cex ),
        new XAttribute( XNamespace.Xmlns + "cr", Document.cr ),
      };
    }

    internal static XElement SectionProperties()
    {
      // Sizes are in twentieths of a point. 12240 × 15840 is 8.5 × 11 in, margins of 1440 are 1
      // in, and header and footer distances of 720 are 0.5 in.
      return new XElement( w + "sectPr",
        new XElement( w + "pgSz", new XAttribute( w + "w", "12240" ), new XAttribute( w + "h", "15840" ) ),
        new XElement( w + "pgMar", new XAttribute( w + "top", "1440" ), new XAttribute( w + "right", "1440" ), new XAttribute( w + "bottom", "1440" ),
          new XAttribute( w + "left", "1440" ), new XAttribute( w + "header", "720" ), new XAttribute( w + "footer", "720" ), new XAttribute( w + "gutter", "0" ) ),
        new XElement( w + "cols", new XAttribute( w + "space", "720" ) ) );
    }

    internal static XDocument MainDocument()
    {
      return new XDocument( new XElement( w + "document", RootNamespaces(), new XElement( w + "body", SectionProperties() ) ) );
    }

    /// <summary>
    /// A null basedOn leaves out w:basedOn, because LINQ to XML ignores null content.
    /// </summary>
    private static XElement Style( string type, string id, string name, string basedOn, params object[] properties )
    {
      return new XElement( w + "style", new XAttribute( w + "type", type ), new XAttribute( w + "styleId", id ),
        new XElement( w + "name", new XAttribute( w + "val", name ) ),
        basedOn == null ? null : new XElement( w + "basedOn", new XAttribute( w + "val", basedOn ) ),
        properties );
    }

    internal static XDocument Styles()
    {
      var styles = new XElement( w + "styles", RootNamespaces(),
        new XElement( w + "docDefaults",
          new XElement( w + "rPrDefault", new XElement( w + "rPr",
            new XElement( w + "rFonts", new XAttribute( w + "ascii", "Calibri" ), new XAttribute( w + "hAnsi", "Calibri" ), new XAttribute( w + "cs", "Calibri" ) ),
            new XElement( w + "sz", new XAttribute( w + "val", "22" ) ), new XElement( w + "szCs", new XAttribute( w + "val", "22" ) ) ) ),
          new XElement( w + "pPrDefault", new XElement( w + "pPr", new XElement( w + "spacing", new XAttribute( w + "after", "160" ), new XAttribute( w + "line", "259" ), new XAttribute( w + "lineRule", "auto" ) ) ) ) ),
        Style( "paragraph", "Normal", "Normal", null, new XAttribute( w + "default", "1" ) ),
        Style( "paragraph", "Title", "Title", "Normal", new XElement( w + "rPr", new XElement( w + "sz", new XAttribute( w + "val", "56" ) ) ) ),
        Style( "paragraph", "ListParagraph", "List Paragraph", "Normal", new XElement( w + "pPr", new XElement( w + "ind", new XAttribute( w + "left", "720" ) ) ) ),
        Style( "paragraph", "CommentText", "annotation text", "Normal", new XElement( w + "rPr", new XElement( w + "sz", new XAttribute( w + "val", "20" ) ) ) ),
        Style( "character", "CommentReference", "annotation reference", null, new XElement( w + "rPr", new XElement( w + "sz", new XAttribute( w + "val", "16" ) ) ) ),
        Style( "table", "TableGrid", "Table Grid", null, new XElement( w + "tblPr", Borders( w + "tblBorders", "single" ) ) ),
        Style( "paragraph", "Header", "header", "Normal" ) );
      // The size is 36 − 2 × level, floored at 22: level 1 gets 34 (17 pt), level 6 gets 24, and
      // levels 7 to 9 get 22 (11 pt). outlineLvl is zero-based, so it is level − 1.
      for( int level = 1; level <= 9; level++ )
        styles.Add( Style( "paragraph", "Heading" + level, "heading " + level, "Normal",
          new XElement( w + "pPr", new XElement( w + "keepNext" ), new XElement( w + "spacing", new XAttribute( w + "before", "240" ) ), new XElement( w + "outlineLvl", new XAttribute( w + "val", level - 1 ) ) ),
          new XElement( w + "rPr", new XElement( w + "b" ), new XElement( w + "sz", new XAttribute( w + "val", System.Math.Max( 22, 36 - 2 * level ) ) ) ) ) );
      return new XDocument( styles );
    }

    internal static XElement Borders( XName name, string style )
    {
      // Border sz is in eighths of a point, so 4 is 0.5 pt.
      return new XElement( name, new[] { "top", "left", "bottom", "right", "insideH", "insideV" }.Select( side =>
        new XElement( w + side, new XAttribute( w + "val", style ), new XAttribute( w + "sz", "4" ), new XAttribute( w + "space", "0" ), new XAttribute( w + "color", "auto" ) ) ) );
    }

    internal static XDocument Settings()
    {
      return new XDocument( new XElement( w + "settings", RootNamespaces(),
        new XElement( w + "defaultTabStop", new XAttribute( w + "val", "720" ) ),
        new XElement( w + "compat", new XElement( w + "compatSetting", new XAttribute( w + "name", "compatibilityMode" ), new XAttribute( w + "uri", "http://schemas.microsoft.com/office/word" ), new XAttribute( w + "val", "15" ) ) ),
        new XElement( w + "rsids" ) ) );
    }

    internal static XDocument FontTable()
    {
      return new XDocument( new XElement( w + "fonts", RootNamespaces(),
        new[] { "Calibri", "Times New Roman", "Symbol", "Courier New", "Wingdings" }.Select( name => new XElement( w + "font", new XAttribute( w + "name", name ) ) ) ) );
    }
  }
}
