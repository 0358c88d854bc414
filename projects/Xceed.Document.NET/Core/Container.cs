using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  /// <summary>An element that holds paragraphs and tables: the body, a header, a cell, a comments part.</summary>
  public class Container : DocumentElement
  {
    internal Container( Document document, XElement xml ) : base( document, xml )
    {
    }

    public virtual List<Paragraph> Paragraphs
    {
      get
      {
        // A container without XML has no paragraphs.
        if( this.Xml == null )
          return new List<Paragraph>();
        // Descendants also reaches paragraphs inside tables in this container. Each call builds
        // fresh wrappers over the same elements, and each one carries this container's package
        // part.
        return this.Xml.Descendants( Document.w + "p" ).Select( p => new Paragraph( this.Document, p, 0 ) { PackagePart = this.PackagePart } ).ToList();
      }
    }

    public Paragraph InsertParagraph()
    {
      return this.InsertParagraph( string.Empty );
    }

    public Paragraph InsertParagraph( string text )
    {
      var paragraph = new Paragraph( this.Document, new XElement( Document.w + "p" ), 0 ) { PackagePart = this.PackagePart };
      if( !string.IsNullOrEmpty( text ) )
        paragraph.Append( text );
      return this.InsertParagraph( paragraph );
    }

    public Paragraph InsertParagraph( Paragraph paragraph )
    {
      this.AppendElement( paragraph.Xml );
      return paragraph;
    }

    public Table InsertTable( int rowCount, int columnCount )
    {
      // This check also keeps Create from dividing by zero columns.
      if( rowCount < 1 || columnCount < 1 )
        throw new ArgumentOutOfRangeException( rowCount < 1 ? "rowCount" : "columnCount", "A table has at least one row and one column." );
      // The available width is in points and the table wants twips: 468 points gives 9360.
      var table = Table.Create( this.Document, rowCount, columnCount, ( int )( this.GetAvailableWidth() * 20 ) );
      this.AppendElement( table.Xml );
      return table;
    }

    internal virtual void AppendElement( XElement element )
    {
      this.Xml.Add( element );
    }
  }

  /// <summary>A paragraph (w:p): its runs, text, style and properties.</summary>
  public class Paragraph : DocumentElement
  {
    private List<Comment> m_comments;
    /// <summary>Lists inserted after this item while it is not yet in a body; the HTML import places them.</summary>
    internal readonly List<List> ListsAfter = new List<List>();

    internal Paragraph( Document document, XElement xml, int startIndex, ContainerType parentContainerType = ContainerType.None ) : base( document, xml )
    {
    }

    /// <summary>The text of the runs: w:t as is, w:tab as a tab, w:br and w:cr as a line break.</summary>
    public string Text
    {
      // Only children of w:r count, so the elements of w:rPr and anything outside runs add
      // nothing.
      get { return string.Concat( this.Xml.Descendants().Where( e => e.Parent.Name == Document.w + "r" ).Select( RunElementText ) ); }
    }

    private static string RunElementText( XElement element )
    {
      if( element.Name == Document.w + "t" ) return element.Value;
      if( element.Name == Document.w + "tab" ) return "\t";
      if( element.Name == Document.w + "br" || element.Name == Document.w + "cr" ) return "\n";
      return string.Empty;
    }

    public string StyleId
    {
      // Without a pStyle the paragraph reports "Normal".
      get { return this.Properties.Element( Document.w + "pStyle" )?.Attribute( Document.w + "val" )?.Value ?? "Normal"; }
      set
      {
        var pPr = this.Properties;
        pPr.Element( Document.w + "pStyle" )?.Remove();
        // A null or empty value only removes the style. A new pStyle is added first because it
        // leads pPr in the schema.
        if( !string.IsNullOrEmpty( value ) )
          pPr.AddFirst( new XElement( Document.w + "pStyle", new XAttribute( Document.w + "val", value ) ) );
      }
    }

    /// <summary>Space after the paragraph, in points.</summary>
    public float LineSpacingAfter
    {
      get
      {
        var after = this.Properties.Element( Document.w + "spacing" )?.Attribute( Document.w + "after" )?.Value;
        // The stored value is in twentieths of a point: "240" reads as 12. A non-numeric value
        // throws.
        return after == null ? 0f : float.Parse( after, CultureInfo.InvariantCulture ) / 20f;
      }
      // The value is rounded to whole twentieths: 12.5 points is stored as 250.
      set { this.GetOrCreateProperty( "spacing" ).SetAttributeValue( Document.w + "after", ( ( int )Math.Round( value * 20 ) ).ToString( CultureInfo.InvariantCulture ) ); }
    }

    public List<Comment> Comments
    {
      get
      {
        // The list is built once and then cached; later changes to the document's comments reach
        // it only through AddComment here. Without a document it is empty.
        if( m_comments == null )
        {
          // Only commentRangeStart elements that are direct children of the paragraph are matched.
          var ids = new HashSet<string>( this.Xml.Elements( Document.w + "commentRangeStart" ).Select( e => e.Attribute( Document.w + "id" )?.Value ) );
          m_comments = this.Document?.Comments.Where( c => ids.Contains( c.Id.ToString( CultureInfo.InvariantCulture ) ) ).ToList() ?? new List<Comment>();
        }
        return m_comments;
      }
    }

    internal XElement Properties
    {
      get
      {
        // Reading the properties adds an empty pPr as the first child when there is none, so even
        // a read changes the XML.
        var pPr = this.Xml.Element( Document.w + "pPr" );
        if( pPr == null )
          this.Xml.AddFirst( pPr = new XElement( Document.w + "pPr" ) );
        return pPr;
      }
    }

    private XElement GetOrCreateProperty( string name )
    {
      var element = this.Properties.Element( Document.w + name );
      if( element == null )
        this.Properties.Add( element = new XElement( Document.w + name ) );
      return element;
    }

    public Paragraph Append( string text )
    {
      return this.Append( text, null );
    }

    /// <summary>Appends a run with the text (tabs and line breaks as their elements) and the formatting.</summary>
    public Paragraph Append( string text, Formatting formatting )
    {
      var run = new XElement( Document.w + "r" );
      // The run gets its own copy of the formatting's rPr, placed first in the run.
      if( formatting != null )
        run.Add( new XElement( formatting.Xml ) );
      // Only CRLF is folded; a lone "\r" stays in the text. "a\tb\nc" gives t(a), tab, t(b), br,
      // t(c), and empty pieces add no w:t.
      var pieces = ( text ?? string.Empty ).Replace( "\r\n", "\n" ).Split( '\n' );
      for( int i = 0; i < pieces.Length; i++ )
      {
        if( i > 0 )
          run.Add( new XElement( Document.w + "br" ) );
        var tabs = pieces[ i ].Split( '\t' );
        for( int j = 0; j < tabs.Length; j++ )
        {
          if( j > 0 )
            run.Add( new XElement( Document.w + "tab" ) );
          if( tabs[ j ].Length > 0 )
            run.Add( new XElement( Document.w + "t", new XAttribute( XNamespace.Xml + "space", "preserve" ), tabs[ j ] ) );
        }
      }
      this.Xml.Add( run );
      return this;
    }

    /// <summary>Applies the heading style of the level (Heading1 to Heading9).</summary>
    public Paragraph Heading( HeadingType headingType )
    {
      // The enum member name is used as the style id, so it has to match a style id in the
      // document.
      this.StyleId = headingType.ToString();
      return this;
    }

    /// <summary>Inserts the list's items after this paragraph.</summary>
    public List InsertListAfterSelf( List list )
    {
      // A paragraph not yet in a tree only queues the list.
      if( this.Xml.Parent == null )
      {
        this.ListsAfter.Add( list );
        return list;
      }
      XElement previous = this.Xml;
      foreach( var item in list.Items )
      {
        // Items already placed somewhere are skipped rather than moved. Each inserted item becomes
        // the anchor for the next, which keeps the list's order.
        if( item.Xml.Parent != null )
          continue;
        previous.AddAfterSelf( item.Xml );
        previous = item.Xml;
      }
      return list;
    }

    /// <summary>
    /// Finds the run holding the character at the index, splits it there and hands the run that
    /// starts at the index to splitRun (a new empty run at the end when the index is past the text).
    /// </summary>
    internal void SplitRuns( int index, int editType, Action<XElement> splitRun, Action<XElement> splitRunAfter )
    {
      if( index < 0 )
        throw new ArgumentOutOfRangeException( "index" );
      int count = 0;
      // Only direct w:r children are counted, so runs nested in other elements (such as
      // hyperlinks) do not advance the index.
      foreach( var run in this.Xml.Elements( Document.w + "r" ).ToList() )
      {
        var text = string.Concat( run.Elements().Select( RunElementText ) );
        // A run that ends exactly at the index does not match, so the index falls to the start of
        // the next run. For runs "ab" and "cd", index 2 splits nothing and hands over "cd"; index
        // 3 hands over "d".
        if( index < count + text.Length )
        {
          var second = SplitRun( run, index - count );
          splitRun?.Invoke( second );
          splitRunAfter?.Invoke( second );
          return;
        }
        count += text.Length;
      }
      // Past the last character a new empty run is appended. splitRunAfter is not invoked on this
      // path.
      var end = new XElement( Document.w + "r" );
      this.Xml.Add( end );
      splitRun?.Invoke( end );
    }

    /// <summary>Splits the run at the offset into two runs with the same properties; returns the second.</summary>
    private static XElement SplitRun( XElement run, int offset )
    {
      // Offset 0 returns the run itself, without copying it.
      if( offset == 0 )
        return run;
      var properties = run.Element( Document.w + "rPr" );
      // Both halves get the run's attributes and their own copy of w:rPr, so later formatting of
      // one half leaves the other alone.
      var first = new XElement( Document.w + "r", run.Attributes(), properties == null ? null : new XElement( properties ) );
      var second = new XElement( Document.w + "r", run.Attributes(), properties == null ? null : new XElement( properties ) );
      int position = 0;
      foreach( var element in run.Elements().Where( e => e.Name != Document.w + "rPr" ) )
      {
        var text = RunElementText( element );
        // Elements wholly before the offset go to the first run and those at or after it to the
        // second. Only a w:t can straddle the offset, because tabs and breaks count one character.
        // Zero-length elements at the offset stay in the first run.
        if( position + text.Length <= offset )
          first.Add( new XElement( element ) );
        else if( position >= offset )
          second.Add( new XElement( element ) );
        else
        {
          // A straddling w:t is split into two w:t with space preserved; any other attributes it
          // had are dropped. For "hello" at offset 2 this gives "he" and "llo".
          first.Add( new XElement( Document.w + "t", new XAttribute( XNamespace.Xml + "space", "preserve" ), text.Substring( 0, offset - position ) ) );
          second.Add( new XElement( Document.w + "t", new XAttribute( XNamespace.Xml + "space", "preserve" ), text.Substring( offset - position ) ) );
        }
        position += text.Length;
      }
      // The first half goes in front and the second takes the original's place, so the original
      // element ends up detached; a caller holding it no longer holds a run in the paragraph.
      run.AddBeforeSelf( first );
      run.ReplaceWith( second );
      return second;
    }

    /// <summary>Appends an inline picture of the image, in points.</summary>
    public Paragraph AppendPicture( Image image, double widthInPoints, double heightInPoints )
    {
      // One point is 12700 EMUs, so 72 points gives 914400. The cast truncates any fraction.
      const int EmusPerPoint = 12700;
      // One new drawing id is used for both the docPr id and its name.
      var id = HelperFunctions.GetNextDocPrId( this.Document );
      long cx = ( long )( widthInPoints * EmusPerPoint ), cy = ( long )( heightInPoints * EmusPerPoint );
      XNamespace wp = Document.wp, a = Document.a, pic = Document.pic;
      this.Xml.Add( new XElement( Document.w + "r", new XElement( Document.w + "drawing",
        new XElement( wp + "inline", new XAttribute( "distT", 0 ), new XAttribute( "distB", 0 ), new XAttribute( "distL", 0 ), new XAttribute( "distR", 0 ),
          new XElement( wp + "extent", new XAttribute( "cx", cx ), new XAttribute( "cy", cy ) ),
          new XElement( wp + "docPr", new XAttribute( "id", id ), new XAttribute( "name", "Picture " + id ), new XAttribute( "descr", image.FileName ?? string.Empty ) ),
          new XElement( a + "graphic", new XElement( a + "graphicData", new XAttribute( "uri", pic.NamespaceName ),
            new XElement( pic + "pic",
              new XElement( pic + "nvPicPr", new XElement( pic + "cNvPr", new XAttribute( "id", 0 ), new XAttribute( "name", image.FileName ?? "image" ) ), new XElement( pic + "cNvPicPr" ) ),
              new XElement( pic + "blipFill", new XElement( a + "blip", new XAttribute( Document.r + "embed", image.Id ) ), new XElement( a + "stretch", new XElement( a + "fillRect" ) ) ),
              new XElement( pic + "spPr",
                new XElement( a + "xfrm", new XElement( a + "off", new XAttribute( "x", 0 ), new XAttribute( "y", 0 ) ), new XElement( a + "ext", new XAttribute( "cx", cx ), new XAttribute( "cy", cy ) ) ),
                new XElement( a + "prstGeom", new XAttribute( "prst", "rect" ), new XElement( a + "avLst" ) ) ) ) ) ) ) ) ) );
      return this;
    }

    /// <summary>Puts a comment on the whole paragraph: its range marks and reference run.</summary>
    public Comment AddComment( string text, string author, DateTime date )
    {
      if( string.IsNullOrEmpty( text ) )
        throw new ArgumentNullException( "text", "Comment text cannot be null or empty." );
      if( string.IsNullOrEmpty( author ) )
        throw new ArgumentNullException( "author", "Comment author cannot be null or empty." );
      // The comment is created in the document first so that its Id exists before the marks are
      // written.
      var comment = this.Document.AddComment( text, author, date );
      comment.ParentParagraph = this;
      var start = new XElement( Document.w + "commentRangeStart", new XAttribute( Document.w + "id", comment.Id ) );
      // The range start follows pPr because pPr has to stay the paragraph's first child. The range
      // therefore covers the whole content, with its end and the reference run appended last.
      var pPr = this.Xml.Element( Document.w + "pPr" );
      if( pPr != null )
        pPr.AddAfterSelf( start );
      else
        this.Xml.AddFirst( start );
      this.Xml.Add( new XElement( Document.w + "commentRangeEnd", new XAttribute( Document.w + "id", comment.Id ) ), comment.CreateCommentReferenceRun() );
      // The comment is also recorded in the comment ids, extensible comments and people parts.
      this.Document.GetCommentsIds().AddCommentElement( comment );
      this.Document.GetCommentsExtensible().AddCommentElement( comment );
      this.Document.GetPeople().AddPerson( comment.Person );
      // A list already read takes it; otherwise the getter finds it by its range start.
      m_comments?.Add( comment );
      return comment;
    }

    /// <summary>Appends a signature line (a VML shape with o:signatureline) set up from the options.</summary>
    public SignatureLine InsertSignatureLine( SignatureLineOptions options )
    {
      if( options == null )
        throw new ArgumentNullException( "options" );
      // A blank PNG serves as the image of the unsigned line.
      var image = this.Document.AddImage( new System.IO.MemoryStream( HelperFunctions.BlankPng ), ".png" );
      var id = Guid.NewGuid();
      // Signature lines add VML shapes but no wp:docPr, so the shapes already there count too.
      var shapeId = "_x0000_i" + ( 1025 + HelperFunctions.GetNextDocPrId( this.Document ) + this.Document._mainDoc.Descendants( Document.v + "shape" ).Count() );
      var pict = new XElement( Document.w + "pict",
        new XElement( Document.v + "shapetype", new XAttribute( "id", "_x0000_t75" ), new XAttribute( "coordsize", "21600,21600" ), new XAttribute( Document.o + "spt", "75" ),
          new XAttribute( Document.o + "preferrelative", "t" ), new XAttribute( "path", "m@4@5l@4@11@9@11@9@5xe" ), new XAttribute( "filled", "f" ), new XAttribute( "stroked", "f" ),
          new XElement( Document.v + "path", new XAttribute( Document.o + "extrusionok", "f" ), new XAttribute( "gradientshapeok", "t" ), new XAttribute( Document.o + "connecttype", "rect" ) ),
          new XElement( Document.o + "lock", new XAttribute( Document.v + "ext", "edit" ), new XAttribute( "aspectratio", "t" ) ) ),
        new XElement( Document.v + "shape", new XAttribute( "id", shapeId ), new XAttribute( "type", "#_x0000_t75" ), new XAttribute( "style", "width:192pt;height:96pt" ),
          new XElement( Document.v + "imagedata", new XAttribute( Document.r + "id", image.Id ), new XAttribute( Document.o + "title", "" ) ),
          new XElement( Document.o + "lock", new XAttribute( Document.v + "ext", "edit" ), new XAttribute( "ungrouping", "t" ), new XAttribute( "rotation", "t" ), new XAttribute( "cropping", "t" ),
            new XAttribute( "verticies", "t" ), new XAttribute( "text", "t" ), new XAttribute( "grouping", "t" ) ),
          new XElement( Document.o + "signatureline", new XAttribute( Document.v + "ext", "edit" ), new XAttribute( "id", "{" + id.ToString().ToUpperInvariant() + "}" ),
            new XAttribute( "provid", "{00000000-0000-0000-0000-000000000000}" ),
            new XAttribute( Document.o + "suggestedsigner", options.Signer ?? string.Empty ), new XAttribute( Document.o + "suggestedsigner2", options.SignerTitle ?? string.Empty ),
            new XAttribute( Document.o + "suggestedsigneremail", options.SignerEmail ?? string.Empty ),
            new XAttribute( Document.o + "signinginstructions", options.Instructions ?? string.Empty ),
            new XAttribute( "allowcomments", options.AllowComments ? "true" : "false" ), new XAttribute( "showsigndate", options.ShowDate ? "true" : "false" ),
            new XAttribute( "issignatureline", "t" ) ) ) );
      var run = new XElement( Document.w + "r", pict );
      this.Xml.Add( run );
      var signatureLine = new SignatureLine( this.Document, run );
      // The wrapping options are copied only for a floating wrap style; in line with text, the
      // shape keeps its default layout.
      if( options.WrapStyle != WrapStyle.WrapInLineWithText )
      {
        ILayoutWrappingObject wrapping = signatureLine;
        wrapping.WrapStyle = options.WrapStyle;
        wrapping.WrapTextPosition = options.WrapTextPosition;
        wrapping.HorizontalAlignment = options.HorizontalAlignment;
        wrapping.HorizontalOffset = options.HorizontalOffset;
        wrapping.HorizontalOffsetAlignmentFrom = options.HorizontalOffsetAlignmentFrom;
        wrapping.VerticalAlignment = options.VerticalAlignment;
        wrapping.VerticalOffset = options.VerticalOffset;
        wrapping.VerticalOffsetAlignmentFrom = options.VerticalOffsetAlignmentFrom;
        wrapping.DistanceFromTextLeft = options.DistanceFromTextLeft;
        wrapping.DistanceFromTextRight = options.DistanceFromTextRight;
        wrapping.DistanceFromTextTop = options.DistanceFromTextTop;
        wrapping.DistanceFromTextBottom = options.DistanceFromTextBottom;
        if( options.WrapPolygon != null )
          wrapping.WrapPolygon = options.WrapPolygon;
      }
      return signatureLine;
    }
  }

  /// <summary>A table (w:tbl) of rows of cells.</summary>
  public class Table : DocumentElement
  {
    internal Table( Document document, XElement xml ) : base( document, xml )
    {
    }

    internal static Table Create( Document document, int rowCount, int columnCount, int widthTwips )
    {
      // Integer division drops the remainder. For example, 9360 twips over 7 columns gives 1337
      // each, 9359 in all.
      int cellWidth = widthTwips / columnCount;
      var xml = new XElement( Document.w + "tbl",
        new XElement( Document.w + "tblPr",
          new XElement( Document.w + "tblStyle", new XAttribute( Document.w + "val", "TableGrid" ) ),
          new XElement( Document.w + "tblW", new XAttribute( Document.w + "w", "0" ), new XAttribute( Document.w + "type", "auto" ) ),
          DocumentTemplate.Borders( Document.w + "tblBorders", "single" ),
          new XElement( Document.w + "tblLook", new XAttribute( Document.w + "val", "04A0" ) ) ),
        new XElement( Document.w + "tblGrid", Enumerable.Range( 0, columnCount ).Select( i => new XElement( Document.w + "gridCol", new XAttribute( Document.w + "w", cellWidth ) ) ) ),
        Enumerable.Range( 0, rowCount ).Select( i => new XElement( Document.w + "tr",
          Enumerable.Range( 0, columnCount ).Select( j => new XElement( Document.w + "tc",
            new XElement( Document.w + "tcPr", new XElement( Document.w + "tcW", new XAttribute( Document.w + "w", cellWidth ), new XAttribute( Document.w + "type", "dxa" ) ) ),
            new XElement( Document.w + "p" ) ) ) ) ) );
      return new Table( document, xml );
    }

    public List<Row> Rows
    {
      get { return this.Xml.Elements( Document.w + "tr" ).Select( r => new Row( this.Document, r ) ).ToList(); }
    }

    /// <summary>Sets one of the table's borders: style (single, double, dashed, none...), size in eighths of a point, colour.</summary>
    public void SetBorder( TableBorderType borderType, string style, int size, Color color )
    {
      var tblPr = this.Xml.Element( Document.w + "tblPr" );
      var borders = tblPr.Element( Document.w + "tblBorders" );
      if( borders == null )
        tblPr.Add( borders = new XElement( Document.w + "tblBorders" ) );
      // The border enum name with its first letter lowered becomes the element name, e.g. InsideH
      // gives insideH.
      var name = char.ToLowerInvariant( borderType.ToString()[ 0 ] ) + borderType.ToString().Substring( 1 );
      // An existing border on that side is replaced, so each side appears only once.
      borders.Element( Document.w + name )?.Remove();
      borders.Add( new XElement( Document.w + name, new XAttribute( Document.w + "val", style ), new XAttribute( Document.w + "sz", size ),
        new XAttribute( Document.w + "space", "0" ), new XAttribute( Document.w + "color", color == Color.Empty ? "auto" : color.ToHex() ) ) );
      // Borders are re-sorted into the schema order. A name missing from the list has index -1 and
      // sorts first, and OrderBy keeps the existing order among equals.
      var order = new[] { "top", "left", "bottom", "right", "insideH", "insideV" };
      var sorted = borders.Elements().OrderBy( e => Array.IndexOf( order, e.Name.LocalName ) ).ToList();
      borders.RemoveNodes();
      borders.Add( sorted );
    }
  }

  /// <summary>A table row (w:tr).</summary>
  public class Row : DocumentElement
  {
    internal Row( Document document, XElement xml ) : base( document, xml )
    {
    }

    public List<Cell> Cells
    {
      get { return this.Xml.Elements( Document.w + "tc" ).Select( c => new Cell( this.Document, c ) ).ToList(); }
    }
  }

  /// <summary>A table cell (w:tc): a container of paragraphs.</summary>
  public class Cell : Container
  {
    internal Cell( Document document, XElement xml ) : base( document, xml )
    {
    }

    public override List<Paragraph> Paragraphs
    {
      // Unlike the base, only the cell's direct w:p children are taken, so paragraphs of a table
      // nested in the cell are left out. No package part is set on them.
      get { return this.Xml.Elements( Document.w + "p" ).Select( p => new Paragraph( this.Document, p, 0 ) ).ToList(); }
    }
  }

  /// <summary>A section: its properties (w:sectPr) with the page size, margins and header references.</summary>
  public class Section : DocumentElement
  {
    internal Section( Document document, XElement sectPr ) : base( document, sectPr )
    {
    }

    /// <summary>
    /// The defaults of 12240 by 15840 twips are 612 by 792 points, and the margins' 1440 twips are
    /// 72 points.
    /// </summary>
    public double PageWidth { get { return this.GetTwips( "pgSz", "w", 12240 ) / 20d; } set { this.SetTwips( "pgSz", "w", value ); } }
    public double PageHeight { get { return this.GetTwips( "pgSz", "h", 15840 ) / 20d; } set { this.SetTwips( "pgSz", "h", value ); } }
    public double MarginLeft { get { return this.GetTwips( "pgMar", "left", 1440 ) / 20d; } set { this.SetTwips( "pgMar", "left", value ); } }
    public double MarginRight { get { return this.GetTwips( "pgMar", "right", 1440 ) / 20d; } set { this.SetTwips( "pgMar", "right", value ); } }
    public double MarginTop { get { return this.GetTwips( "pgMar", "top", 1440 ) / 20d; } set { this.SetTwips( "pgMar", "top", value ); } }
    public double MarginBottom { get { return this.GetTwips( "pgMar", "bottom", 1440 ) / 20d; } set { this.SetTwips( "pgMar", "bottom", value ); } }

    /// <summary>Gives the section a new, empty default header.</summary>
    public Header AddHeader()
    {
      return this.AddHeader( "default" );
    }

    /// <summary>The header of the type (default, first or even), or null.</summary>
    internal Header GetHeader( string type )
    {
      var reference = this.Xml.Elements( Document.w + "headerReference" ).FirstOrDefault( h => h.Attribute( Document.w + "type" )?.Value == type );
      return reference == null ? null : this.Document.GetHeader( reference.Attribute( Document.r + "id" ).Value );
    }

    /// <summary>
    /// A new header of the type; a first-page header turns on the section's title page, an
    /// even-page one the document's different odd and even headers.
    /// </summary>
    internal Header AddHeader( string type )
    {
      var header = this.Document.CreateHeader();
      // Any reference of the same type is removed, so the section keeps only one header per type.
      // The new reference goes first, ahead of the other section properties.
      this.Xml.Elements( Document.w + "headerReference" ).Where( h => h.Attribute( Document.w + "type" )?.Value == type ).Remove();
      this.Xml.AddFirst( new XElement( Document.w + "headerReference", new XAttribute( Document.w + "type", type ), new XAttribute( Document.r + "id", header.RelationshipId ) ) );
      if( type == "first" && this.Xml.Element( Document.w + "titlePg" ) == null )
      {
        // titlePg goes before the first element that follows it in the schema order, or at the end
        // when none is present.
        var before = this.Xml.Elements().FirstOrDefault( e => e.Name.LocalName == "textDirection" || e.Name.LocalName == "bidi" || e.Name.LocalName == "rtlGutter" || e.Name.LocalName == "docGrid" || e.Name.LocalName == "printerSettings" );
        if( before != null ) before.AddBeforeSelf( new XElement( Document.w + "titlePg" ) ); else this.Xml.Add( new XElement( Document.w + "titlePg" ) );
      }
      // Without a settings part, no even-and-odd switch is written.
      var settings = this.Document._settings?.Root;
      if( type == "even" && settings != null && settings.Element( Document.w + "evenAndOddHeaders" ) == null )
      {
        // It follows the tab stop and hyphenation settings, which come before it in the schema's order.
        var after = settings.Elements().LastOrDefault( e => e.Name.LocalName == "defaultTabStop" || e.Name.LocalName == "autoHyphenation" || e.Name.LocalName == "consecutiveHyphenLimit"
          || e.Name.LocalName == "hyphenationZone" || e.Name.LocalName == "doNotHyphenateCaps" || e.Name.LocalName == "showEnvelope" || e.Name.LocalName == "summaryLength"
          || e.Name.LocalName == "clickAndTypeStyle" || e.Name.LocalName == "defaultTableStyle" );
        // When none of the preceding settings exist, the switch becomes the first setting.
        if( after != null ) after.AddAfterSelf( new XElement( Document.w + "evenAndOddHeaders" ) ); else settings.AddFirst( new XElement( Document.w + "evenAndOddHeaders" ) );
      }
      return header;
    }

    private double GetTwips( string element, string attribute, double defaultValue )
    {
      var value = this.Xml.Element( Document.w + element )?.Attribute( Document.w + attribute )?.Value;
      double result;
      // A missing or unparsable value gives the default.
      return value != null && double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out result ) ? result : defaultValue;
    }

    private void SetTwips( string element, string attribute, double points )
    {
      if( points < 0 )
        throw new ArgumentOutOfRangeException( attribute, "A page size or margin is not negative." );
      var child = this.Xml.Element( Document.w + element );
      if( child == null )
      {
        child = new XElement( Document.w + element );
        // pgSz comes before pgMar, and both after the header and footer references.
        var after = this.Xml.Elements().LastOrDefault( e => e.Name.LocalName.EndsWith( "Reference" ) || ( element == "pgMar" && e.Name.LocalName == "pgSz" ) );
        if( after != null ) after.AddAfterSelf( child ); else this.Xml.AddFirst( child );
      }
      // Points are stored as whole twips: 72.3 points becomes 1446.
      child.SetAttributeValue( Document.w + attribute, ( ( int )Math.Round( points * 20 ) ).ToString( CultureInfo.InvariantCulture ) );
    }
  }

  /// <summary>A header part (w:hdr): a container of paragraphs, and where watermarks go.</summary>
  public class Header : Container
  {
    internal Header( Document document, XElement xml, PackagePart part, string relationshipId ) : base( document, xml )
    {
      this.PackagePart = part;
      this.RelationshipId = relationshipId;
    }

    internal string RelationshipId { get; private set; }

    /// <summary>
    /// Writes the watermark in its w:sdt (a text watermark's VML shape, a picture watermark's
    /// anchored image), replacing a watermark of the same kind already there.
    /// </summary>
    internal void WriteWatermark( Watermark watermark )
    {
      var sdt = new XElement( Document.w + "sdt",
        new XElement( Document.w + "sdtPr", new XElement( Document.w + "docPartObj",
          new XElement( Document.w + "docPartGallery", new XAttribute( Document.w + "val", "Watermarks" ) ),
          new XElement( Document.w + "docPartUnique" ) ) ) );
      var text = watermark as TextWatermark;
      // The list is snapshotted so that matching sdt elements can be removed while looping. Only a
      // watermark of the same kind is removed: text replaces text, picture replaces picture.
      foreach( var existing in this.Xml.Elements( Document.w + "sdt" ).ToList() )
        if( text != null ? TextWatermark.Create( existing ) != null : existing.Descendants( Document.w + "r" ).Any( r => PictureWatermark.Create( r ) != null ) )
          existing.Remove();
      if( text != null )
      {
        text.WriteNewWatermark( sdt );
        // The watermark sdt becomes the header's first child.
        this.Xml.AddFirst( sdt );
        return;
      }
      var picture = ( PictureWatermark )watermark;
      // A stream is always added as a PNG; otherwise the image is loaded from the path.
      var image = picture.Stream != null ? this.Document.AddImage( picture.Stream, ".png" ) : this.Document.AddImage( picture.ImagePath );
      // The image relationship belongs to the main document part, so the header gets its own
      // relationship to the same image part. Its target is resolved against the main part's URI,
      // then made relative to the header's URI.
      var relationship = this.PackagePart.CreateRelationship( PackUriHelper.GetRelativeUri( this.PackagePart.Uri, PackUriHelper.ResolvePartUri( this.Document.PackagePart.Uri, image._pr.TargetUri ) ),
        TargetMode.Internal, Document.RelTypeBase + "image" );
      picture.Image = image;
      picture.ImageRef = relationship.Id;
      // In EMUs, 5486400 by 3200400 is 432 by 252 points.
      const long Width = 5486400, Height = 3200400;
      XNamespace wp = Document.wp, a = Document.a, pic = Document.pic;
      var id = HelperFunctions.GetNextDocPrId( this.Document );
      // The picture is anchored behind the text, centred on the margins, with no wrapping.
      var run = new XElement( Document.w + "r", new XElement( Document.w + "drawing",
        new XElement( wp + "anchor", new XAttribute( "distT", 0 ), new XAttribute( "distB", 0 ), new XAttribute( "distL", 0 ), new XAttribute( "distR", 0 ),
          new XAttribute( "simplePos", 0 ), new XAttribute( "relativeHeight", 251658240 ), new XAttribute( "behindDoc", 1 ), new XAttribute( "locked", 0 ),
          new XAttribute( "layoutInCell", 1 ), new XAttribute( "allowOverlap", 1 ),
          new XElement( wp + "simplePos", new XAttribute( "x", 0 ), new XAttribute( "y", 0 ) ),
          new XElement( wp + "positionH", new XAttribute( "relativeFrom", "margin" ), new XElement( wp + "align", "center" ) ),
          new XElement( wp + "positionV", new XAttribute( "relativeFrom", "margin" ), new XElement( wp + "align", "center" ) ),
          new XElement( wp + "extent", new XAttribute( "cx", Width ), new XAttribute( "cy", Height ) ),
          new XElement( wp + "wrapNone" ),
          new XElement( wp + "docPr", new XAttribute( "id", id ), new XAttribute( "name", "WordPictureWatermark" + id ) ),
          new XElement( a + "graphic", new XElement( a + "graphicData", new XAttribute( "uri", pic.NamespaceName ),
            new XElement( pic + "pic",
              new XElement( pic + "nvPicPr", new XElement( pic + "cNvPr", new XAttribute( "id", 0 ), new XAttribute( "name", image.FileName ?? "watermark" ) ), new XElement( pic + "cNvPicPr" ) ),
              new XElement( pic + "blipFill", new XElement( a + "blip", new XAttribute( Document.r + "embed", relationship.Id ) ), new XElement( a + "stretch", new XElement( a + "fillRect" ) ) ),
              new XElement( pic + "spPr", new XElement( a + "xfrm", new XElement( a + "off", new XAttribute( "x", 0 ), new XAttribute( "y", 0 ) ), new XElement( a + "ext", new XAttribute( "cx", Width ), new XAttribute( "cy", Height ) ) ),
                new XElement( a + "prstGeom", new XAttribute( "prst", "rect" ), new XElement( a + "avLst" ) ) ) ) ) ) ) ) );
      sdt.Add( new XElement( Document.w + "sdtContent", new XElement( Document.w + "p", run ) ) );
      this.Xml.AddFirst( sdt );
      // The run just written is read back, so the picture watermark takes on the state as it was
      // written.
      var written = PictureWatermark.Create( run );
      picture.Merge( written );
    }
  }
}
