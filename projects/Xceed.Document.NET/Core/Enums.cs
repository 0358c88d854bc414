namespace Xceed.Document.NET
{
  // Enums the 037 files use with no declaration in any folder; values as the files use them,
  // names as OOXML writes them where the files read them by name.

  public enum ElementAlignment { Center, Max, Min }
  /// <summary>
  /// The XmlName string is the OOXML token for each member, so keep it exact. The member name can
  /// change.
  /// </summary>
  public enum LineEndSize { [XmlName( "sm" )] Small, [XmlName( "med" )] Medium, [XmlName( "lg" )] Large }
  public enum LineDashStyle
  {
    [XmlName( "solid" )] Solid, [XmlName( "dot" )] Dot, [XmlName( "dash" )] Dash, [XmlName( "lgDash" )] LargeDash, [XmlName( "dashDot" )] DashDot,
    [XmlName( "lgDashDot" )] LargeDashDot, [XmlName( "lgDashDotDot" )] LargeDashDotDot, [XmlName( "sysDash" )] SystemDash, [XmlName( "sysDot" )] SystemDot,
    [XmlName( "sysDashDot" )] SystemDashDot, [XmlName( "sysDashDotDot" )] SystemDashDotDot
  }
  public enum DataLabelPositionType
  {
    [XmlName( "bestFit" )] BestFit, [XmlName( "b" )] Bottom, [XmlName( "ctr" )] Center, [XmlName( "inBase" )] InsideBase, [XmlName( "inEnd" )] InsideEnd,
    [XmlName( "l" )] Left, [XmlName( "outEnd" )] OutsideEnd, [XmlName( "r" )] Right, [XmlName( "t" )] Top
  }
  public enum LineEndType { [XmlName( "none" )] None, [XmlName( "triangle" )] Triangle, [XmlName( "stealth" )] Stealth, [XmlName( "diamond" )] Diamond, [XmlName( "oval" )] Oval, [XmlName( "arrow" )] Arrow }
  public enum ChartLegendPosition { [XmlName( "t" )] Top, [XmlName( "b" )] Bottom, [XmlName( "l" )] Left, [XmlName( "r" )] Right, [XmlName( "tr" )] TopRight }
  public enum LegendPosition { Top, Bottom, Left, Right }
  /// <summary>
  /// These member names spell the OOXML tokens themselves, so renaming one changes what is read or
  /// written.
  /// </summary>
  public enum AxisTitleUnderlineStyle { none, sng, dbl, heavy, dotted, dash, wavy }
  public enum AxisTitleStrikeThrough { noStrike, sngStrike, dblStrike }
  public enum AxisTitleCapitalization { none, small, all }
  public enum ParentLabelLayout { [XmlName( "none" )] None, [XmlName( "overlapping" )] Overlapping, [XmlName( "banner" )] Banner }
  public enum OfPieTypeValues { [XmlName( "pie" )] Pie, [XmlName( "bar" )] Bar }
  public enum MarkerSymbolType { Picture, CIRCLE, DASH, DIAMOND, DOT, NONE, SQUARE, STAR, TRIANGLE, X, AUTO }
  public enum LineJoinType { Round, Bevel, Miter }
  public enum LineFillType { None, Solid, Gradient, Automatic }
  public enum LineCapType { [XmlName( "flat" )] Flat, [XmlName( "rnd" )] Round, [XmlName( "sq" )] Square }
  public enum CompoundLineType { [XmlName( "sng" )] Single, [XmlName( "dbl" )] Double, [XmlName( "thickThin" )] ThickThin, [XmlName( "thinThick" )] ThinThick, [XmlName( "tri" )] Triple }
  public enum GradientType { Linear, Radial, Rectangle }

  public enum NumberingFormat
  {
    bullet, decimalNormal, upperRoman, lowerRoman, upperLetter, lowerLetter, decimalZero, none, disc, circle, square,
    chineseLegalSimplified, hebrew1, ideographLegalTraditional, iroha, irohaFullWidth, japaneseCounting, japaneseLegal,
    koreanCounting, koreanLegal, russianLower, thaiLetters, thaiNumbers, vietnameseCounting
  }
  public enum ListItemType { Bulleted, Numbered }
  /// <summary>
  /// Order matters here. GetHeadingType casts level − 1, so Heading1 must stay 0 and Heading9 must
  /// stay 8.
  /// </summary>
  public enum HeadingType { Heading1, Heading2, Heading3, Heading4, Heading5, Heading6, Heading7, Heading8, Heading9 }
  public enum BookmarkScope { All, InternalOnly, UserOnly }
  public enum ContainerType { None, TOC, Section, Cell, Table, Header, Footer, Paragraph, Body, Shape }
  public enum DocumentTypes { Document, PDF }

  public enum HtmlDoctypeType { Html5, Html401Strict, Html401Transitional, Html401Frameset, Xhtml10Strict, Xhtml10Transitional, Xhtml10Frameset, Xhtml11 }
  public enum CssEmbeddingMode { InlineStyles, InternalStylesheet, EmbedStyleElement, ExternalStylesheet }
  public enum FontEmbeddingMode { ReferenceOnly, EmbedAsBase64, EmbedAsExternalFiles }
  public enum ImageEmbeddingMode { EmbedBase64, Base64DataUri, ExternalFiles, Omit }
  public enum AccessibilityMode { Basic, Structure, Full }
  public enum ExportListLabels { Auto, AsInlineText }

  /// <summary>
  /// None is 0, so a default value means no alignment. The rest come in threes (left, centered,
  /// right) per anchor.
  /// </summary>
  public enum WrappingHorizontalAlignment
  {
    None,
    LeftRelativeToMargin, CenteredRelativeToMargin, RightRelativeToMargin,
    LeftRelativeToPage, CenteredRelativeToPage, RightRelativeToPage,
    LeftRelativeToColumn, CenteredRelativeToColumn, RightRelativeToColumn,
    LeftRelativeToCharacter, CenteredRelativeToCharacter, RightRelativeToCharacter,
    LeftRelativeToLeftMargin, CenteredRelativeToLeftMargin, RightRelativeToLeftMargin,
    LeftRelativeToRightMargin, CenteredRelativeToRightMargin, RightRelativeToRightMargin,
    LeftRelativeToInsideMargin, CenteredRelativeToInsideMargin, RightRelativeToInsideMargin,
    LeftRelativeToOutsideMargin, CenteredRelativeToOutsideMargin, RightRelativeToOutsideMargin,
    InsideOfMargin, OutsideOfMargin, InsideOfPage, OutsideOfPage
  }

  /// <summary>
  /// None is 0, so a default value means no alignment. The rest come in fives (top, centered,
  /// bottom, inside, outside) per anchor.
  /// </summary>
  public enum WrappingVerticalAlignment
  {
    None,
    TopRelativeToMargin, CenteredRelativeToMargin, BottomRelativeToMargin, InsideRelativeToMargin, OutsideRelativeToMargin,
    TopRelativeToPage, CenteredRelativeToPage, BottomRelativeToPage, InsideRelativeToPage, OutsideRelativeToPage,
    TopRelativeToLine, CenteredRelativeToLine, BottomRelativeToLine, InsideRelativeToLine, OutsideRelativeToLine,
    TopRelativeToTopMargin, CenteredRelativeToTopMargin, BottomRelativeToTopMargin, InsideRelativeToTopMargin, OutsideRelativeToTopMargin,
    TopRelativeToBottomMargin, CenteredRelativeToBottomMargin, BottomRelativeToBottomMargin, InsideRelativeToBottomMargin, OutsideRelativeToBottomMargin,
    TopRelativeToInsideMargin, CenteredRelativeToInsideMargin, BottomRelativeToInsideMargin, InsideRelativeToInsideMargin, OutsideRelativeToInsideMargin,
    TopRelativeToOutsideMargin, CenteredRelativeToOutsideMargin, BottomRelativeToOutsideMargin, InsideRelativeToOutsideMargin, OutsideRelativeToOutsideMargin
  }
}
