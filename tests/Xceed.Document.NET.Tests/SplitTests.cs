using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Xceed.Document.NET.Tests
{
  public class SplitTests
  {
    public SplitTests()
    {
      TestHelpers.Unlock();
    }

    /// <summary>
    /// Builds three Heading 1 chapters, each followed by one text paragraph, six paragraphs in all.
    /// </summary>
    private static Document ThreeChapters()
    {
      var document = Document.Create( TestHelpers.TempFile() );
      foreach( var name in new[] { "One", "Two", "Three" } )
      {
        document.InsertParagraph( "Chapter " + name ).Heading( HeadingType.Heading1 );
        document.InsertParagraph( "Text of " + name );
      }
      return document;
    }

    [Fact]
    public void SplitByHeading_GivesThreeDocumentsWithTheirText()
    {
      var pieces = ThreeChapters().Split( new HeadingSplitOptions() );

      Assert.Equal( 3, pieces.Count );
      var folder = Path.GetDirectoryName( TestHelpers.TempFile() );
      for( int i = 0; i < 3; i++ )
      {
        var path = Path.Combine( folder, "piece" + i + ".docx" );
        pieces[ i ].SaveAs( path );
        var name = new[] { "One", "Two", "Three" }[ i ];
        // Each piece holds its own heading and text, and its core title is set to the heading
        // text.
        Assert.Equal( "Heading 1|Chapter " + name + "\nNormal|Text of " + name + "\nChapter " + name,
          TestHelpers.Docx( path, "for p in doc.paragraphs: print(p.style.name + '|' + p.text)\nprint(doc.core_properties.title)" ) );
      }
    }

    [Fact]
    public void SplitPieces_KeepTheHeaderPicturesAndLinks()
    {
      // Made and split unsaved; the header, picture and link come before the numbering part.
      var document = ThreeChapters();
      document.Sections[ 0 ].AddHeader().InsertParagraph( "Company header" );
      document.InsertParagraph( "Logo " ).AppendPicture( document.AddImage( new MemoryStream( HelperFunctions.BlankPng ) ), 20, 20 );
      document.InsertHtml( "<p><a href=\"https://example.com/\">Site</a></p><ol><li>Point</li></ol>" );
      var piece = Path.Combine( Path.GetDirectoryName( TestHelpers.TempFile() ), "piece.docx" );
      // The third piece still needs the header, image and hyperlink relationships carried over
      // from the whole document.
      document.Split( new HeadingSplitOptions() )[ 2 ].SaveAs( piece );

      Assert.Equal( "Company header|Chapter Three|image/png|https://example.com/", TestHelpers.Docx( piece,
        "print(doc.sections[0].header.paragraphs[0].text + '|' + doc.paragraphs[0].text + '|' + doc.part.related_parts[doc.inline_shapes[0]._inline.xpath('.//a:blip/@r:embed')[0]].content_type" +
        " + '|' + doc.part.rels[doc.element.body.xpath('.//w:hyperlink/@r:id')[0]].target_ref)" ) );
    }

    [Fact]
    public void Split_ByPageBreakSectionAndBookmark_CutsWhereEachMarkIs()
    {
      var document = Document.Create( TestHelpers.TempFile() );
      XNamespace w = TestHelpers.W;
      document.InsertParagraph( "One" ).Xml.Add( new XElement( w + "r", new XElement( w + "br", new XAttribute( w + "type", "page" ) ) ) );
      var two = document.InsertParagraph( "Two" );
      two.Xml.AddFirst( new XElement( w + "bookmarkStart", new XAttribute( w + "id", 1 ), new XAttribute( w + "name", "two" ) ) );
      two.Xml.Add( new XElement( w + "bookmarkEnd", new XAttribute( w + "id", 1 ) ) );
      document.InsertParagraph( "Three" ).Xml.AddFirst( new XElement( w + "pPr", new XElement( w + "sectPr", new XElement( w + "type", new XAttribute( w + "val", "nextPage" ) ) ) ) );
      document.InsertParagraph( "Four" );

      // Within a piece, paragraph texts are joined with commas, and pieces are joined with bars.
      Func<SplitOptions, string> split = options => string.Join( "|", document.Split( options ).Select( piece => string.Join( ",", piece.Paragraphs.Select( p => p.Text ) ) ) );
      // A break reads as a new line in the paragraph's text.
      Assert.Equal( "One\n|Two,Three,Four", split( new PageBreakSplitOptions() ) );
      // The section mark sits on Three, so the first piece runs through Three and only Four starts
      // a new one.
      Assert.Equal( "One\n,Two,Three|Four", split( new SectionSplitOptions() ) );
      // The default bookmark options cut at the bookmark placed on Two.
      Assert.Equal( "One\n|Two,Three,Four", split( new BookmarkSplitOptions() ) );
      // Naming only a bookmark that does not exist leaves the document in one piece.
      Assert.Equal( "One\n,Two,Three,Four", split( new BookmarkSplitOptions { BookmarkNames = new List<string> { "other" } } ) );
    }

    [Fact]
    public void SplitPieces_NumberTheirCommentsFromZero_AndLeaveTheSourceAlone()
    {
      var document = ThreeChapters();
      var date = new DateTime( 2024, 5, 1, 10, 0, 0, DateTimeKind.Utc );
      document.Paragraphs[ 1 ].AddComment( "On one", "Ann Lee", date );
      document.Paragraphs[ 3 ].AddComment( "On two", "Ann Lee", date );
      var piece = Path.Combine( Path.GetDirectoryName( TestHelpers.TempFile() ), "piece.docx" );
      document.Split( new HeadingSplitOptions() )[ 1 ].SaveAs( piece );

      XNamespace w = TestHelpers.W;
      var comment = TestHelpers.Part( piece, "word/comments.xml" ).Root.Elements( w + "comment" ).Single();
      // The second piece's only comment is renumbered to 0, in the comments part and in the body
      // alike.
      Assert.Equal( "0|On two", comment.Attribute( w + "id" ).Value + "|" + string.Concat( comment.Descendants( w + "t" ).Select( t => t.Value ) ) );
      Assert.Equal( "0", TestHelpers.Part( piece, "word/document.xml" ).Root.Descendants( w + "commentRangeStart" ).Single().Attribute( w + "id" ).Value );
      // Splitting leaves the source document's ids 0 and 1 unchanged.
      Assert.Equal( new[] { "0", "1" }, document._mainDoc.Descendants( w + "commentRangeStart" ).Select( e => e.Attribute( w + "id" ).Value ).ToArray() );
    }

    [Fact]
    public void SplitWithNoMatchingHeading_GivesTheWholeDocument()
    {
      // No level-2 heading exists, so the single piece holds all six paragraphs.
      var pieces = ThreeChapters().Split( new HeadingSplitOptions { SpecificHeadingLevels = new System.Collections.Generic.List<int> { 2 } } );

      Assert.Single( pieces );
      Assert.Equal( 6, pieces[ 0 ].Paragraphs.Count );
    }
  }
}
