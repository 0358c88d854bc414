using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>
  /// A list: a numbering instance (w:num over a w:abstractNum in numbering.xml) and its item
  /// paragraphs, each carrying w:numPr with the level and the numId.
  /// </summary>
  public class List : DocumentElement
  {
    internal List( Document document, ListOptions options ) : base( document, null )
    {
      this.ListOptions = options;
      this.Items = new List<Paragraph>();
      // NumId must exist before the first item is added, because that item's numPr carries it.
      this.NumId = this.CreateNumbering();
      // This empty first item is reused by the next AddListItem instead of adding a second
      // paragraph.
      this.AddListItem( string.Empty );
    }

    internal List( Document document, int numId ) : base( document, null )
    {
      this.NumId = numId;
      // Items are the paragraphs at any level whose numId text equals this NumId in
      // invariant-culture form.
      this.Items = document.Paragraphs.Where( p => p.Xml.Element( Document.w + "pPr" )?.Element( Document.w + "numPr" )?.Element( Document.w + "numId" )?.Attribute( Document.w + "val" )?.Value == numId.ToString( CultureInfo.InvariantCulture ) ).ToList();
      // Only level 0's numFmt decides the type. A missing abstractNum or lvl gives null, which is
      // read as Numbered.
      var format = this.GetAbstractNum()?.Element( Document.w + "lvl" )?.Element( Document.w + "numFmt" )?.Attribute( Document.w + "val" )?.Value;
      this.ListOptions = new ListOptions { ListType = format == "bullet" ? ListItemType.Bulleted : ListItemType.Numbered };
    }

    public List<Paragraph> Items { get; private set; }
    public int NumId { get; private set; }
    public ListOptions ListOptions { get; set; }

    public List AddListItem( string text, int level = 0, Formatting formatting = null )
    {
      // Nine levels, 0 to 8, match the nine lvl elements CreateNumbering writes.
      if( level < 0 || level > 8 )
        throw new ArgumentOutOfRangeException( "level", "A list level is from 0 to 8." );
      // A list is created with its first item (HTMLList fills it); while that item is still
      // empty, the first AddListItem writes into it.
      if( this.Items.Count == 1 && !this.Items[ 0 ].Xml.Elements().Any( e => e.Name != Document.w + "pPr" ) )
      {
        // Only the level is rewritten; the first item's numPr and ilvl are expected to be there
        // already.
        this.Items[ 0 ].Properties.Element( Document.w + "numPr" ).Element( Document.w + "ilvl" ).SetAttributeValue( Document.w + "val", level );
        if( !string.IsNullOrEmpty( text ) )
          this.Items[ 0 ].Append( text, formatting );
        return this;
      }
      var paragraph = new Paragraph( this.Document, new XElement( Document.w + "p" ), 0 );
      paragraph.StyleId = "ListParagraph";
      paragraph.Properties.Add( new XElement( Document.w + "numPr",
        new XElement( Document.w + "ilvl", new XAttribute( Document.w + "val", level ) ),
        new XElement( Document.w + "numId", new XAttribute( Document.w + "val", this.NumId ) ) ) );
      if( !string.IsNullOrEmpty( text ) )
        paragraph.Append( text, formatting );
      this.Items.Add( paragraph );
      return this;
    }

    private XElement GetAbstractNum()
    {
      var numbering = this.Document._numbering?.Root;
      var num = numbering?.Elements( Document.w + "num" ).FirstOrDefault( n => n.Attribute( Document.w + "numId" )?.Value == this.NumId.ToString( CultureInfo.InvariantCulture ) );
      var abstractId = num?.Element( Document.w + "abstractNumId" )?.Attribute( Document.w + "val" )?.Value;
      return numbering?.Elements( Document.w + "abstractNum" ).FirstOrDefault( n => n.Attribute( Document.w + "abstractNumId" )?.Value == abstractId );
    }

    /// <summary>Writes an abstractNum with nine levels from the options, and a num pointing at it.</summary>
    private int CreateNumbering()
    {
      var document = this.Document;
      if( document._numbering == null )
      {
        document._numbering = new XDocument( new XElement( Document.w + "numbering", DocumentTemplate.RootNamespaces() ) );
        document.GetNumberingPart();
      }
      var root = document._numbering.Root;
      // Ids continue after the highest existing one. With none, abstractNumId is -1+1 = 0 and
      // numId is 0+1 = 1; with numIds 1 and 3, the next is 4. An id that is not an integer throws.
      int abstractId = root.Elements( Document.w + "abstractNum" ).Select( e => int.Parse( e.Attribute( Document.w + "abstractNumId" ).Value, CultureInfo.InvariantCulture ) ).DefaultIfEmpty( -1 ).Max() + 1;
      int numId = root.Elements( Document.w + "num" ).Select( e => int.Parse( e.Attribute( Document.w + "numId" ).Value, CultureInfo.InvariantCulture ) ).DefaultIfEmpty( 0 ).Max() + 1;
      var abstractNum = new XElement( Document.w + "abstractNum", new XAttribute( Document.w + "abstractNumId", abstractId ),
        new XElement( Document.w + "multiLevelType", new XAttribute( Document.w + "val", "hybridMultilevel" ) ) );
      for( int level = 0; level < 9; level++ )
      {
        // When LevelsConfigs has fewer than nine entries, the remaining levels use the defaults.
        var config = this.ListOptions.LevelsConfigs != null && level < this.ListOptions.LevelsConfigs.Count ? this.ListOptions.LevelsConfigs[ level ] : null;
        abstractNum.Add( this.CreateLevel( level, config ) );
      }
      // The new abstractNum goes after the last existing one, or first in the root, so every
      // abstractNum stays ahead of the num elements.
      var lastAbstract = root.Elements( Document.w + "abstractNum" ).LastOrDefault();
      if( lastAbstract != null )
        lastAbstract.AddAfterSelf( abstractNum );
      else
        root.AddFirst( abstractNum );
      root.Add( new XElement( Document.w + "num", new XAttribute( Document.w + "numId", numId ),
        new XElement( Document.w + "abstractNumId", new XAttribute( Document.w + "val", abstractId ) ) ) );
      return numId;
    }

    private XElement CreateLevel( int level, ListLevelConfig config )
    {
      bool bulleted = this.ListOptions.ListType == ListItemType.Bulleted;
      var format = config?.NumberingFormat ?? ( bulleted ? NumberingFormat.bullet : NumberingFormat.decimalNormal );
      // Bullet glyphs repeat every three levels by level % 3, so level 4 uses the second. Numbered
      // text refers to its own level, e.g. "%3." at level 2.
      var text = config?.NumberingLevelText ?? ( format == NumberingFormat.bullet ? new[] { "\u2022", "o", "\u25AA" }[ level % 3 ] : "%" + ( level + 1 ) + "." );
      // Indentation.Left is in points and is multiplied by 20 for twips: 18 pt gives 360. The
      // default is 720 twips per level, so level 2 gets 2160.
      var left = config?.Indentation != null ? ( int )( config.Indentation.Left * 20 ) : 720 * ( level + 1 );
      var lvl = new XElement( Document.w + "lvl", new XAttribute( Document.w + "ilvl", level ),
        config == null || config.StartNumber.HasValue ? new XElement( Document.w + "start", new XAttribute( Document.w + "val", config?.StartNumber ?? 1 ) ) : null,
        new XElement( Document.w + "numFmt", new XAttribute( Document.w + "val", format == NumberingFormat.decimalNormal ? "decimal" : format.ToString() ) ),
        new XElement( Document.w + "lvlText", new XAttribute( Document.w + "val", text ) ),
        new XElement( Document.w + "lvlJc", new XAttribute( Document.w + "val", "left" ) ),
        new XElement( Document.w + "pPr", new XElement( Document.w + "ind", new XAttribute( Document.w + "left", left ), new XAttribute( Document.w + "hanging", 360 ) ) ) );
      // The config's formatting is copied, so the level does not share its XElement with the
      // caller's Formatting.
      if( config?.Formatting != null )
        lvl.Add( new XElement( config.Formatting.Xml ) );
      else if( format == NumberingFormat.bullet )
        lvl.Add( new Formatting { FontFamily = new Font( "Symbol" ) }.Xml );
      return lvl;
    }
  }

  public class ListOptions
  {
    public ListItemType ListType { get; set; }
    public ObservableCollection<ListLevelConfig> LevelsConfigs { get; set; }
  }

  /// <summary>How one level of a list is numbered and indented.</summary>
  public class ListLevelConfig
  {
    /// <summary>Null: the list type's own format (bullets or decimal numbers).</summary>
    public NumberingFormat? NumberingFormat { get; set; }
    public string NumberingLevelText { get; set; }
    public Formatting Formatting { get; set; }
    public Indentation Indentation { get; set; }
    public int? StartNumber { get; set; } = 1;
  }

  /// <summary>Indentation, in points.</summary>
  public class Indentation
  {
    public float Left { get; set; }
  }
}
