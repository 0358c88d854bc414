/*
 * Holds a tree of plain data objects for document content: paragraphs, tables with rows and cells,
 * runs, hyperlinks, breaks, tabs, images, shapes, charts, content controls and note or comment
 * references all derive from SemanticNode. Styles, borders, fonts, note and comment bodies, and
 * list definitions are standalone records. Container types create their child lists in the
 * constructor behind a private setter, so outside code adds to them but never replaces or nulls
 * them. Nullable numeric members use null for "not given", which keeps an explicit zero distinct.
 * The only computed member is the list level gutter width at the end.
 */
using System.Collections.Generic;

namespace Xceed.Document.NET
{
  /// <summary>
  /// Block node whose inline content lives in Runs. Non-nullable members such as HeadingLevel,
  /// ListItemLevel, ListNumId and the flags read 0 or false when nothing assigned them, so for
  /// those an unset value cannot be told apart from a real 0.
  /// </summary>
  internal sealed class SemanticParagraph : SemanticNode
  {
    internal SemanticParagraph()
    {
      this.Runs = new List<SemanticRun>();
    }

    internal string StyleId
    {
      get;
      set;
    }

    internal string StyleName
    {
      get;
      set;
    }

    internal int HeadingLevel
    {
      get;
      set;
    }

    internal SemanticAlignment Alignment
    {
      get;
      set;
    }

    /// <summary>
    /// Spacing and the four indents below are nullable, so null means no value was supplied while 0
    /// stays a real setting.
    /// </summary>
    internal double? SpacingBeforePt
    {
      get;
      set;
    }

    internal double? SpacingAfterPt
    {
      get;
      set;
    }

    internal double? LineSpacingPt
    {
      get;
      set;
    }

    internal SemanticLineSpacingRule LineSpacingRule
    {
      get;
      set;
    }

    internal double? IndentLeftPt
    {
      get;
      set;
    }

    internal double? IndentRightPt
    {
      get;
      set;
    }

    internal double? IndentFirstLinePt
    {
      get;
      set;
    }

    internal double? IndentHangingPt
    {
      get;
      set;
    }

    internal bool IndentExplicit
    {
      get;
      set;
    }

    /// <summary>
    /// IsListItem, ListItemLevel and ListNumId are independent fields. Nothing here ties ListNumId
    /// to a SemanticListDefinition.NumId, so matching them is left to the code reading the tree.
    /// </summary>
    internal bool IsListItem
    {
      get;
      set;
    }

    internal int ListItemLevel
    {
      get;
      set;
    }

    internal int ListNumId
    {
      get;
      set;
    }

    internal bool KeepWithNext
    {
      get;
      set;
    }

    internal bool KeepLinesTogether
    {
      get;
      set;
    }

    internal bool PageBreakBefore
    {
      get;
      set;
    }

    internal bool IsRtl
    {
      get;
      set;
    }

    internal string BackgroundColor
    {
      get;
      set;
    }

    internal bool IsDropCap
    {
      get;
      set;
    }

    /// <summary>
    /// DropCapLines and DropCapFontSizePt are plain values that read 0 until set, whatever
    /// IsDropCap holds.
    /// </summary>
    internal int DropCapLines
    {
      get;
      set;
    }

    internal double DropCapFontSizePt
    {
      get;
      set;
    }

    internal bool IsTocEntry
    {
      get;
      set;
    }

    internal int TocLevel
    {
      get;
      set;
    }

    internal string TocTabLeader
    {
      get;
      set;
    }

    /// <summary>
    /// Held as an int, unlike the double-valued Pt members around it.
    /// </summary>
    internal int TocTabPosTwips
    {
      get;
      set;
    }

    /// <summary>
    /// Each border is a reference that stays null when no border was given; the four sides are
    /// stored independently.
    /// </summary>
    internal SemanticBorder BorderTop
    {
      get;
      set;
    }

    internal SemanticBorder BorderBottom
    {
      get;
      set;
    }

    internal SemanticBorder BorderLeft
    {
      get;
      set;
    }

    internal SemanticBorder BorderRight
    {
      get;
      set;
    }

    /// <summary>
    /// Created empty in the constructor and not assignable from outside, so it is never null and
    /// runs are appended to it.
    /// </summary>
    internal List<SemanticRun> Runs
    {
      get;
      private set;
    }
  }

  /// <summary>
  /// Table node whose Rows list is created empty. Each row holds cells and each cell holds any
  /// SemanticNode, so a table can nest inside a cell.
  /// </summary>
  internal sealed class SemanticTable : SemanticNode
  {
    internal SemanticTable()
    {
      this.Rows = new List<SemanticTableRow>();
    }

    internal string StyleId
    {
      get;
      set;
    }

    internal SemanticAlignment Alignment
    {
      get;
      set;
    }

    internal double? WidthPt
    {
      get;
      set;
    }

    internal SemanticWidthType WidthType
    {
      get;
      set;
    }

    internal double? IndentPt
    {
      get;
      set;
    }

    /// <summary>
    /// The float fields are stored whatever IsFloating holds. The four margins are plain doubles
    /// that read 0 when never set, unlike the nullable padding values below.
    /// </summary>
    internal bool IsFloating
    {
      get;
      set;
    }

    internal string FloatSide
    {
      get;
      set;
    }

    internal double FloatMarginTopPt
    {
      get;
      set;
    }

    internal double FloatMarginRightPt
    {
      get;
      set;
    }

    internal double FloatMarginBottomPt
    {
      get;
      set;
    }

    internal double FloatMarginLeftPt
    {
      get;
      set;
    }

    internal SemanticBorder BorderTop
    {
      get;
      set;
    }

    internal SemanticBorder BorderBottom
    {
      get;
      set;
    }

    internal SemanticBorder BorderLeft
    {
      get;
      set;
    }

    internal SemanticBorder BorderRight
    {
      get;
      set;
    }

    internal SemanticBorder BorderInsideH
    {
      get;
      set;
    }

    internal SemanticBorder BorderInsideV
    {
      get;
      set;
    }

    internal double? CellSpacingPt
    {
      get;
      set;
    }

    /// <summary>
    /// One shared padding value plus four per-side values, all nullable, so a side left null stays
    /// distinct from one set to 0.
    /// </summary>
    internal double? DefaultCellPaddingPt
    {
      get;
      set;
    }

    internal double? DefaultCellPaddingTopPt
    {
      get;
      set;
    }

    internal double? DefaultCellPaddingBottomPt
    {
      get;
      set;
    }

    internal double? DefaultCellPaddingLeftPt
    {
      get;
      set;
    }

    internal double? DefaultCellPaddingRightPt
    {
      get;
      set;
    }

    /// <summary>
    /// Unlike the other collections here, this dictionary is not created in the constructor and has
    /// a public setter, so it stays null until assigned and readers need a null check. Its default
    /// comparer makes key lookups case-sensitive.
    /// </summary>
    internal Dictionary<string, SemanticTableConditionalFormat> StyleConditionals
    {
      get;
      set;
    }

    internal List<SemanticTableRow> Rows
    {
      get;
      private set;
    }
  }

  /// <summary>
  /// Formatting record for one conditional table part. Its borders are plain strings rather than
  /// SemanticBorder objects.
  /// </summary>
  internal sealed class SemanticTableConditionalFormat
  {
    internal string BackgroundColor { get; set; }
    internal string TextColor { get; set; }
    internal bool IsBold { get; set; }
    internal bool IsItalic { get; set; }
    internal string BorderTop { get; set; }
    internal string BorderBottom { get; set; }
    internal string BorderLeft { get; set; }
    internal string BorderRight { get; set; }
  }

  internal sealed class SemanticTableRow : SemanticNode
  {
    /// <summary>
    /// Cells starts empty and cannot be reassigned from outside.
    /// </summary>
    internal SemanticTableRow()
    {
      this.Cells = new List<SemanticTableCell>();
    }

    internal bool IsHeader
    {
      get;
      set;
    }

    internal double? HeightPt
    {
      get;
      set;
    }

    internal bool HeightExact
    {
      get;
      set;
    }

    /// <summary>
    /// Stored as a raw string on rows and cells alike, with no parsing here.
    /// </summary>
    internal string CnfStyle
    {
      get;
      set;
    }

    internal List<SemanticTableCell> Cells
    {
      get;
      private set;
    }
  }

  internal sealed class SemanticTableCell : SemanticNode
  {
    internal SemanticTableCell()
    {
      // Content holds arbitrary nodes, so a cell can carry paragraphs, nested tables or any other
      // node type.
      this.Content = new List<SemanticNode>();
    }

    /// <summary>
    /// ColSpan and RowSpan have no initializer, so a cell never given a span reports 0 rather than
    /// 1.
    /// </summary>
    internal int ColSpan
    {
      get;
      set;
    }

    internal int RowSpan
    {
      get;
      set;
    }

    /// <summary>
    /// Kept separately from RowSpan; nothing here derives one from the other.
    /// </summary>
    internal bool IsMergedVertically
    {
      get;
      set;
    }

    internal double? WidthPt
    {
      get;
      set;
    }

    internal SemanticWidthType WidthType
    {
      get;
      set;
    }

    internal string BackgroundColor
    {
      get;
      set;
    }

    internal SemanticVerticalAlignment VerticalAlignment
    {
      get;
      set;
    }

    internal SemanticBorder BorderTop
    {
      get;
      set;
    }

    internal SemanticBorder BorderBottom
    {
      get;
      set;
    }

    internal SemanticBorder BorderLeft
    {
      get;
      set;
    }

    internal SemanticBorder BorderRight
    {
      get;
      set;
    }

    internal double? PaddingTopPt
    {
      get;
      set;
    }

    internal double? PaddingBottomPt
    {
      get;
      set;
    }

    internal double? PaddingLeftPt
    {
      get;
      set;
    }

    internal double? PaddingRightPt
    {
      get;
      set;
    }

    internal string CnfStyle
    {
      get;
      set;
    }

    internal List<SemanticNode> Content
    {
      get;
      private set;
    }
  }

  /// <summary>
  /// Leaf inline node with no constructor, so Text and every string member start null.
  /// </summary>
  internal sealed class SemanticRun : SemanticNode
  {
    internal string Text
    {
      get;
      set;
    }

    internal string StyleId
    {
      get;
      set;
    }

    internal string FontFamily
    {
      get;
      set;
    }

    internal double? FontSizePt
    {
      get;
      set;
    }

    internal string Color
    {
      get;
      set;
    }

    internal string HighlightColor
    {
      get;
      set;
    }

    internal bool IsBold
    {
      get;
      set;
    }

    /// <summary>
    /// Stored independently of IsBold, so false on both means neither was set; nothing here stops
    /// both from being true. The same holds for IsItalicOff.
    /// </summary>
    internal bool IsBoldOff
    {
      get;
      set;
    }

    internal bool IsItalic
    {
      get;
      set;
    }

    internal bool IsItalicOff
    {
      get;
      set;
    }

    internal bool IsUnderline
    {
      get;
      set;
    }

    internal SemanticUnderlineType UnderlineType
    {
      get;
      set;
    }

    internal string UnderlineColor
    {
      get;
      set;
    }

    internal bool IsStrikethrough
    {
      get;
      set;
    }

    internal bool IsDoubleStrikethrough
    {
      get;
      set;
    }

    /// <summary>
    /// Superscript and subscript are separate flags with nothing in this class keeping them
    /// exclusive.
    /// </summary>
    internal bool IsSuperscript
    {
      get;
      set;
    }

    internal bool IsSubscript
    {
      get;
      set;
    }

    internal bool IsSmallCaps
    {
      get;
      set;
    }

    internal bool IsAllCaps
    {
      get;
      set;
    }

    internal bool IsHidden
    {
      get;
      set;
    }

    internal bool IsRtl
    {
      get;
      set;
    }

    /// <summary>
    /// Nullable, so null means no spacing or kerning was given, as distinct from 0.
    /// </summary>
    internal double? CharacterSpacingPt
    {
      get;
      set;
    }

    internal double? KerningPt
    {
      get;
      set;
    }

    internal SemanticBorder Border
    {
      get;
      set;
    }

    internal string ShadingColor
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Runs accepts only SemanticRun, so a hyperlink's content is limited to text runs. IsExternal is
  /// set on its own and is not derived from Uri or Anchor.
  /// </summary>
  internal sealed class SemanticHyperlink : SemanticNode
  {
    internal SemanticHyperlink()
    {
      this.Runs = new List<SemanticRun>();
    }

    internal string Uri
    {
      get;
      set;
    }

    internal string Anchor
    {
      get;
      set;
    }

    internal string Tooltip
    {
      get;
      set;
    }

    internal bool IsExternal
    {
      get;
      set;
    }

    internal List<SemanticRun> Runs
    {
      get;
      private set;
    }
  }

  internal sealed class SemanticBreak : SemanticNode
  {
    internal SemanticBreakType BreakType
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Carries no data; its type alone marks a tab in a content list.
  /// </summary>
  internal sealed class SemanticTab : SemanticNode
  {
  }

  /// <summary>
  /// Carries only an id string and an endnote flag, the same pair a SemanticNoteDefinition holds,
  /// so references and definitions can be paired by comparing those values.
  /// </summary>
  internal sealed class SemanticNoteReference : SemanticNode
  {
    internal string NoteId
    {
      get;
      set;
    }

    internal bool IsEndnote
    {
      get;
      set;
    }
  }

  internal sealed class SemanticCommentReference : SemanticNode
  {
    internal string CommentId
    {
      get;
      set;
    }
  }

  /// <summary>
  /// The setter stores the array reference as given, so later changes to that array by its producer
  /// are visible through ImageData.
  /// </summary>
  internal sealed class SemanticImage : SemanticNode
  {
    internal string RelationshipId
    {
      get;
      set;
    }

    internal string ContentType
    {
      get;
      set;
    }

    internal byte[] ImageData
    {
      get;
      set;
    }

    internal string AltText
    {
      get;
      set;
    }

    internal string Title
    {
      get;
      set;
    }

    internal double? WidthPt
    {
      get;
      set;
    }

    internal double? HeightPt
    {
      get;
      set;
    }

    internal SemanticWrapType WrapType
    {
      get;
      set;
    }

    /// <summary>
    /// Position objects are references that stay null when no position was supplied.
    /// </summary>
    internal SemanticHorizontalPosition HorizontalPosition
    {
      get;
      set;
    }

    internal SemanticVerticalPosition VerticalPosition
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Offset, reference frame and alignment are all kept side by side; nothing here decides which
  /// applies when both OffsetPt and Alignment are set. OffsetPt reads 0 when unset.
  /// </summary>
  internal sealed class SemanticHorizontalPosition
  {
    internal double OffsetPt
    {
      get;
      set;
    }

    internal string RelativeFrom
    {
      get;
      set;
    }

    internal string Alignment
    {
      get;
      set;
    }
  }

  internal sealed class SemanticVerticalPosition
  {
    internal double OffsetPt
    {
      get;
      set;
    }

    internal string RelativeFrom
    {
      get;
      set;
    }

    internal string Alignment
    {
      get;
      set;
    }
  }

  internal sealed class SemanticShape : SemanticNode
  {
    internal SemanticShape()
    {
      this.Content = new List<SemanticNode>();
    }

    internal string ShapeType
    {
      get;
      set;
    }

    internal double? WidthPt
    {
      get;
      set;
    }

    internal double? HeightPt
    {
      get;
      set;
    }

    internal string FillColor
    {
      get;
      set;
    }

    internal string StrokeColor
    {
      get;
      set;
    }

    internal double? StrokeWidthPt
    {
      get;
      set;
    }

    internal bool IsTextBox
    {
      get;
      set;
    }

    internal SemanticWrapType WrapType
    {
      get;
      set;
    }

    internal SemanticHorizontalPosition HorizontalPosition
    {
      get;
      set;
    }

    internal SemanticVerticalPosition VerticalPosition
    {
      get;
      set;
    }

    internal List<SemanticNode> Content
    {
      get;
      private set;
    }
  }

  /// <summary>
  /// Keeps fallback bytes and their content type next to the relationship id, so a consumer has
  /// image data even when it does not process the chart itself.
  /// </summary>
  internal sealed class SemanticChart : SemanticNode
  {
    internal string RelationshipId
    {
      get;
      set;
    }

    internal byte[] FallbackImageData
    {
      get;
      set;
    }

    internal string FallbackContentType
    {
      get;
      set;
    }

    internal string AltText
    {
      get;
      set;
    }

    internal double? WidthPt
    {
      get;
      set;
    }

    internal double? HeightPt
    {
      get;
      set;
    }
  }

  internal sealed class SemanticContentControl : SemanticNode
  {
    internal SemanticContentControl()
    {
      // Content is created empty and holds any node type, so a control can wrap block or inline
      // content.
      this.Content = new List<SemanticNode>();
    }

    internal string Tag
    {
      get;
      set;
    }

    internal string Alias
    {
      get;
      set;
    }

    internal SemanticContentControlType ControlType
    {
      get;
      set;
    }

    internal List<SemanticNode> Content
    {
      get;
      private set;
    }
  }

  internal sealed class SemanticStyle
  {
    /// <summary>
    /// SortedDictionary enumerates entries ordered by key under the default string comparer,
    /// whatever order they were added in, which keeps any text built from it stable between runs.
    /// </summary>
    internal SemanticStyle()
    {
      this.CssProperties = new SortedDictionary<string, string>();
    }

    internal string StyleId
    {
      get;
      set;
    }

    internal string StyleName
    {
      get;
      set;
    }

    /// <summary>
    /// Holds another style's id as a plain string; nothing here resolves it or checks for loops.
    /// </summary>
    internal string BasedOnStyleId
    {
      get;
      set;
    }

    internal string StyleType
    {
      get;
      set;
    }

    internal bool IsDefault
    {
      get;
      set;
    }

    internal SortedDictionary<string, string> CssProperties
    {
      get;
      private set;
    }
  }

  /// <summary>
  /// A null border reference means no border was given. WidthPt and SpacePt are plain doubles that
  /// read 0 when unset.
  /// </summary>
  internal sealed class SemanticBorder
  {
    internal string Style
    {
      get;
      set;
    }

    internal double WidthPt
    {
      get;
      set;
    }

    internal string Color
    {
      get;
      set;
    }

    internal double SpacePt
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Four embedded byte arrays, one per face, but only the regular face has a content-type member.
  /// </summary>
  internal sealed class SemanticFontDeclaration
  {
    internal string FontName
    {
      get;
      set;
    }

    internal string AltName
    {
      get;
      set;
    }

    internal string Panose
    {
      get;
      set;
    }

    internal string Charset
    {
      get;
      set;
    }

    internal string Family
    {
      get;
      set;
    }

    internal string Pitch
    {
      get;
      set;
    }

    internal byte[] EmbeddedRegularData
    {
      get;
      set;
    }

    internal byte[] EmbeddedBoldData
    {
      get;
      set;
    }

    internal byte[] EmbeddedItalicData
    {
      get;
      set;
    }

    internal byte[] EmbeddedBoldItalicData
    {
      get;
      set;
    }

    internal string EmbeddedRegularContentType
    {
      get;
      set;
    }
  }

  internal sealed class SemanticNoteDefinition
  {
    /// <summary>
    /// Content is created empty and may hold any node, mirroring how body content is stored.
    /// </summary>
    internal SemanticNoteDefinition()
    {
      this.Content = new List<SemanticNode>();
    }

    internal string Id
    {
      get;
      set;
    }

    internal bool IsEndnote
    {
      get;
      set;
    }

    internal List<SemanticNode> Content
    {
      get;
      private set;
    }
  }

  internal sealed class SemanticCommentDefinition
  {
    internal SemanticCommentDefinition()
    {
      this.Content = new List<SemanticNode>();
    }

    internal string Id
    {
      get;
      set;
    }

    internal string Author
    {
      get;
      set;
    }

    /// <summary>
    /// Kept as the raw string; no date parsing happens here.
    /// </summary>
    internal string Date
    {
      get;
      set;
    }

    internal string Initials
    {
      get;
      set;
    }

    internal List<SemanticNode> Content
    {
      get;
      private set;
    }
  }

  internal sealed class SemanticListDefinition
  {
    /// <summary>
    /// Levels starts empty. Nothing ties a level's index in the list to its Level value, so lookups
    /// by level number need to compare Level.
    /// </summary>
    internal SemanticListDefinition()
    {
      this.Levels = new List<SemanticListLevel>();
    }

    internal int NumId
    {
      get;
      set;
    }

    internal int AbstractNumId
    {
      get;
      set;
    }

    internal List<SemanticListLevel> Levels
    {
      get;
      private set;
    }
  }

  internal sealed class SemanticListLevel
  {
    /// <summary>
    /// With no explicit values, Bullet is 0 and so is the ListType of a level whose type was never
    /// set.
    /// </summary>
    internal enum SemanticListType
    {
      Bullet,
      Decimal,
      LowerAlpha,
      UpperAlpha,
      LowerRoman,
      UpperRoman,
      None,
      Other,
    }

    internal int Level
    {
      get;
      set;
    }

    internal SemanticListType ListType
    {
      get;
      set;
    }

    internal string NumberFormat
    {
      get;
      set;
    }

    internal string LevelText
    {
      get;
      set;
    }

    /// <summary>
    /// Plain int that reads 0 when never set, while LevelRestart below is nullable so "not given"
    /// is kept apart from 0.
    /// </summary>
    internal int StartValue
    {
      get;
      set;
    }

    internal double? TabStopPt
    {
      get;
      set;
    }

    internal double? IndentPt
    {
      get;
      set;
    }

    internal double? HangingPt
    {
      get;
      set;
    }

    internal double? FirstLinePt
    {
      get;
      set;
    }

    internal string SuffixType
    {
      get;
      set;
    }

    internal string LevelJustification
    {
      get;
      set;
    }

    internal int? LevelRestart
    {
      get;
      set;
    }

    internal bool IsLegalNumbering
    {
      get;
      set;
    }

    internal string ParagraphStyleId
    {
      get;
      set;
    }

    internal string BulletChar
    {
      get;
      set;
    }

    internal string BulletFont
    {
      get;
      set;
    }

    /// <summary>
    /// The picture-bullet size members are plain doubles that read 0 when unset, whatever
    /// IsPicBullet holds.
    /// </summary>
    internal bool IsPicBullet
    {
      get;
      set;
    }
    internal string PicBulletRelId {
      get;
      set;
    }
    internal double PicBulletWidthPt {
      get;
      set;
    }
    internal double PicBulletHeightPt {
      get;
      set;
    }
    internal bool IsCompoundNumbering {
      get;
      set;
    }

    /// <summary>
    /// Stored on the level itself, set independently of SemanticListDefinition.AbstractNumId.
    /// </summary>
    internal int AbstractNumId {
      get;
      set;
    }

    /// <summary>
    /// Width between a list label's start and its text. With a tab suffix and a positive tab stop
    /// it is the larger of the hanging indent and the distance from the label start to the tab
    /// stop. Otherwise it is a positive hanging indent, or 18.0 when there is none.
    /// </summary>
    internal double EffectiveGutterPt
    {
      get
      {
        // Missing hanging or indent values count as 0, so the arithmetic below never sees null.
        double hanging = this.HangingPt ?? 0.0;
        double indent = this.IndentPt ?? 0.0;
        // A null or empty suffix is treated like "tab". The comparison is exact and
        // case-sensitive, so any other text skips the tab-stop rule.
        if (string.IsNullOrEmpty(this.SuffixType) || this.SuffixType == "tab")
        {
          if (this.TabStopPt.HasValue && this.TabStopPt.Value > 0.0)
          {
            // The label starts at indent minus hanging. For example, indent 36 and hanging 18 put
            // it at 18, and a tab stop at 54 then gives 36.
            double labelStart = indent - hanging;
            double toTabStop = this.TabStopPt.Value - labelStart;
            // Max keeps the gutter at least as wide as the hanging indent: with tab stop 27 the
            // distance is 9, so 18 is returned. If hanging is 0 and the tab stop lies left of the
            // indent, the distance is negative and 0 is returned, so the 18.0 fallback below is
            // not reached.
            return System.Math.Max(hanging, toTabStop);
          }
        }
        // Reached when the suffix is not a tab or no positive tab stop exists. A zero or negative
        // hanging falls through to the fixed value.
        if (hanging > 0.0)
          return hanging;
        return 18.0;
      }
    }
  }
}
