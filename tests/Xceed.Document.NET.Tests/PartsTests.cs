using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Xceed.Document.NET;

namespace Xceed.Document.NET.Tests
{
  /// <summary>Watermarks, comments and signature lines, checked in the parts of the saved package.</summary>
  public class PartsTests
  {
    private static readonly XNamespace V = "urn:schemas-microsoft-com:vml";
    private static readonly XNamespace O = "urn:schemas-microsoft-com:office:office";
    private static readonly XNamespace W15 = "http://schemas.microsoft.com/office/word/2012/wordml";
    private static readonly XNamespace W16cid = "http://schemas.microsoft.com/office/word/2016/wordml/cid";
    private static readonly XNamespace Cr = "http://schemas.microsoft.com/office/comments/2020/reactions";
    private static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";
    private static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

    public PartsTests()
    {
      TestHelpers.Unlock();
    }

    [Fact]
    public void TextAndPictureWatermarks_AreInTheHeaders()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      document.InsertParagraph( "Body" );
      document.AddWatermark( new TextWatermark { Text = "CONFIDENTIAL", Diagonal = true } );
      var picturePath = Path.Combine( Path.GetDirectoryName( path ), "mark.png" );
      File.WriteAllBytes( picturePath, HelperFunctions.BlankPng );
      var picture = new PictureWatermark( picturePath );
      document.AddWatermark( picture );
      document.Save();

      var header = TestHelpers.Part( path, "word/header1.xml" ).Root;
      var textpath = header.Descendants( V + "textpath" ).Single();
      Assert.Equal( "CONFIDENTIAL", textpath.Attribute( "string" ).Value );
      // Diagonal text is written as a 315-degree rotation of the shape that holds the text path.
      Assert.Contains( "rotation:315", textpath.Parent.Attribute( "style" ).Value );
      var embed = header.Descendants( A + "blip" ).Single().Attribute( R + "embed" ).Value;
      // The picture's relationship id is known once AddWatermark returns, and it must match the
      // blip in the header.
      Assert.Equal( picture.ImageRef, embed );
      var rels = TestHelpers.Part( path, "word/_rels/header1.xml.rels" ).Root;
      // The relationship lives in the header's own rels part, not in the document's.
      Assert.Equal( "media/image1.png", rels.Elements().Single( e => e.Attribute( "Id" ).Value == embed ).Attribute( "Target" ).Value );
      Assert.Equal( "['CONFIDENTIAL']", TestHelpers.Docx( path, "print([e.get('string') for e in doc.sections[0].header._element.iter('{urn:schemas-microsoft-com:vml}textpath')])" ) );

      // A second text watermark replaces the first in the same header.
      var loaded = Document.Load( path );
      loaded.AddWatermark( new TextWatermark { Text = "DRAFT" } );
      loaded.Save();
      var strings = TestHelpers.Part( path, "word/header1.xml" ).Root.Descendants( V + "textpath" ).Select( t => t.Attribute( "string" ).Value );
      Assert.Equal( new[] { "DRAFT" }, strings.ToArray() );
    }

    [Fact]
    public void TextWatermark_WithACommaDecimalCulture_IsWrittenAndReplacedWithPoints()
    {
      var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
      // The German culture formats decimals with commas, yet the shape style must still use
      // points.
      System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo( "de-DE" );
      try
      {
        var path = TestHelpers.TempFile();
        var document = Document.Create( path );
        document.AddWatermark( new TextWatermark { Text = "DRAFT" } );
        document.Save();
        // The height is 0.6 of the width: 468.0 × 0.6 = 280.8.
        Assert.Contains( "width:468.0pt;height:280.8pt;", TestHelpers.Part( path, "word/header1.xml" ).Root.Descendants( V + "shape" ).Single().Attribute( "style" ).Value );

        // Replacing it reads the semi-transparent watermark back.
        var loaded = Document.Load( path );
        loaded.AddWatermark( new TextWatermark { Text = "FINAL" } );
        loaded.Save();
        var strings = TestHelpers.Part( path, "word/header1.xml" ).Root.Descendants( V + "textpath" ).Select( t => t.Attribute( "string" ).Value );
        Assert.Equal( new[] { "FINAL" }, strings.ToArray() );
      }
      finally
      {
        // Restoring the culture keeps the change from leaking into other tests that run on this
        // thread.
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
      }
    }

    [Fact]
    public void WatermarkScope_ChoosesTheHeaders_AndSelectedSectionsOnly()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      var watermark = new TextWatermark { Text = "FIRST", Scope = SectionScope.FirstPage | SectionScope.EvenPages };
      document.AddWatermark( watermark );
      var unselected = new TextWatermark { Text = "NONE" };
      // Section 3 does not exist in this one-section document. NONE must therefore appear in no
      // header, and no default header reference is added for it.
      unselected.SelectSections( 3 );
      document.AddWatermark( unselected );
      document.Save();

      var sectPr = TestHelpers.Part( path, "word/document.xml" ).Root.Descendants( TestHelpers.W + "sectPr" ).Single();
      Assert.Equal( new[] { "even", "first" }, sectPr.Elements( TestHelpers.W + "headerReference" ).Select( h => h.Attribute( TestHelpers.W + "type" ).Value ).OrderBy( t => t ).ToArray() );
      // titlePg turns the first-page header on, and evenAndOddHeaders in the settings turns the
      // even-page header on. Without them those headers are not used.
      Assert.NotNull( sectPr.Element( TestHelpers.W + "titlePg" ) );
      Assert.NotNull( TestHelpers.Part( path, "word/settings.xml" ).Root.Element( TestHelpers.W + "evenAndOddHeaders" ) );
      Assert.Equal( "FIRST|FIRST", TestHelpers.Docx( path, "s = doc.sections[0]\nprint('|'.join(e.get('string') for h in (s.first_page_header, s.even_page_header) for e in h._element.iter('{urn:schemas-microsoft-com:vml}textpath')))" ) );
    }

    [Fact]
    public void CommentsWithRepliesLikesAndResolve_FillTheCommentsParts()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      var date = new DateTime( 2024, 5, 1, 10, 0, 0, DateTimeKind.Utc );
      var paragraph = document.InsertParagraph( "Commented text" );
      var comment = paragraph.AddComment( "Please check", "Ann Lee", date );
      var reply = comment.AddReply( "Checked", "Bob Ray", date.AddHours( 1 ) );
      // The reply counts among the paragraph's comments and follows the comment it answers.
      Assert.Equal( new[] { "Please check", "Checked" }, paragraph.Comments.Select( c => c.Text ).ToArray() );
      comment.Like( "Carl Day" );
      comment.Resolved = true;
      document.Save();

      var comments = TestHelpers.Part( path, "word/comments.xml" ).Root.Elements( TestHelpers.W + "comment" ).ToList();
      Assert.Equal( new[] { "Please check", "Checked" }, comments.Select( c => string.Concat( c.Descendants( TestHelpers.W + "t" ).Select( t => t.Value ) ) ).ToArray() );
      Assert.Equal( new[] { "Ann Lee", "Bob Ray" }, comments.Select( c => c.Attribute( TestHelpers.W + "author" ).Value ).ToArray() );

      var extended = TestHelpers.Part( path, "word/commentsExtended.xml" ).Root.Elements( W15 + "commentEx" ).ToList();
      Assert.Equal( 2, extended.Count );
      // Resolved is written as done="1" on the parent's extended entry.
      Assert.Equal( "1", extended[ 0 ].Attribute( W15 + "done" ).Value );
      // The reply points to its parent through paraIdParent.
      Assert.Equal( extended[ 0 ].Attribute( W15 + "paraId" ).Value, extended[ 1 ].Attribute( W15 + "paraIdParent" ).Value );
      Assert.Equal( 2, TestHelpers.Part( path, "word/commentsIds.xml" ).Root.Elements( W16cid + "commentId" ).Count() );
      Assert.Equal( "Carl Day", TestHelpers.Part( path, "word/commentsExtensible.xml" ).Root.Descendants( Cr + "user" ).Single().Attribute( "userName" ).Value );
      var people = TestHelpers.Part( path, "word/people.xml" ).Root.Elements( W15 + "person" ).Select( p => p.Attribute( W15 + "author" ).Value );
      // The people part lists every comment author plus the user who liked a comment. Its order is
      // not fixed, hence the sort.
      Assert.Equal( new[] { "Ann Lee", "Bob Ray", "Carl Day" }, people.OrderBy( p => p ).ToArray() );

      var body = TestHelpers.Part( path, "word/document.xml" ).Root;
      // Each comment, the reply included, gets its own range id, numbered from 0.
      Assert.Equal( new[] { "0", "1" }, body.Descendants( TestHelpers.W + "commentRangeStart" ).Select( e => e.Attribute( TestHelpers.W + "id" ).Value ).ToArray() );
      Assert.Equal( 2, body.Descendants( TestHelpers.W + "commentReference" ).Count() );

      var loaded = Document.Load( path );
      Assert.Equal( new[] { "Please check", "Checked" }, loaded.Comments.Select( c => c.Text ).ToArray() );
      Assert.True( loaded.Comments[ 0 ].Resolved );
      Assert.Equal( "Commented text", loaded.Paragraphs[ 0 ].Text );

      // A loaded comment takes a reply into the parts it was read from.
      loaded.Comments[ 0 ].AddReply( "Thanks", "Dan Fox", date.AddHours( 2 ) );
      loaded.Save();
      // The new reply and its author join the parts that were loaded, giving 3 comments and 4
      // people.
      Assert.Equal( 3, TestHelpers.Part( path, "word/comments.xml" ).Root.Elements( TestHelpers.W + "comment" ).Count() );
      Assert.Equal( 4, TestHelpers.Part( path, "word/people.xml" ).Root.Elements( W15 + "person" ).Count() );
    }

    [Fact]
    public void CommentWithoutDate_PersonWithoutUserId_AndSettingsWithoutRsids_StillLoadAndTakeComments()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      document.InsertParagraph( "Commented text" ).AddComment( "Please check", "Ann Lee", DateTime.UtcNow );
      document.Save();
      // The date, the person's presence info and the rsids list are all optional in a document.
      using( var zip = System.IO.Compression.ZipFile.Open( path, System.IO.Compression.ZipArchiveMode.Update ) )
      {
        // The same three removals run on each part. On a part without those nodes they do nothing.
        foreach( var name in new[] { "word/comments.xml", "word/people.xml", "word/settings.xml" } )
        {
          var entry = zip.GetEntry( name );
          XDocument xml;
          using( var stream = entry.Open() )
            xml = XDocument.Load( stream );
          xml.Root.Descendants().Attributes( TestHelpers.W + "date" ).Remove();
          xml.Root.Descendants( W15 + "presenceInfo" ).Remove();
          xml.Root.Elements( TestHelpers.W + "rsids" ).Remove();
          // The entry is deleted and recreated so that the shorter XML leaves nothing of the old
          // content behind.
          entry.Delete();
          using( var stream = zip.CreateEntry( name ).Open() )
            xml.Save( stream );
        }
      }

      var loaded = Document.Load( path );
      Assert.Equal( new[] { "Please check" }, loaded.Comments.Select( c => c.Text ).ToArray() );
      loaded.InsertParagraph( "More text" ).AddComment( "Second", "Bob Ray", DateTime.UtcNow );
      loaded.Save();
      Assert.Equal( 2, TestHelpers.Part( path, "word/comments.xml" ).Root.Elements( TestHelpers.W + "comment" ).Count() );
      // Adding a comment brings back exactly one rsids list in the settings.
      Assert.Single( TestHelpers.Part( path, "word/settings.xml" ).Root.Elements( TestHelpers.W + "rsids" ) );
    }

    [Fact]
    public void DeletingTheLastComment_RemovesTheCommentsParts()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      var comment = document.InsertParagraph( "Text" ).AddComment( "Note", "Ann Lee", DateTime.UtcNow );
      comment.Delete();
      document.Save();

      // Once no comment is left, the comments part is absent from the package rather than saved
      // empty.
      Assert.Null( TestHelpers.Part( path, "word/comments.xml" ) );
      Assert.Empty( TestHelpers.Part( path, "word/document.xml" ).Root.Descendants( TestHelpers.W + "commentRangeStart" ) );
      Assert.Equal( "Text", TestHelpers.Docx( path, "print(doc.paragraphs[0].text)" ) );
    }

    [Fact]
    public void SignatureLine_IsAVmlShapeWithItsSigner()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      // ShowDate false must appear as showsigndate="false", and the alignment is centred relative
      // to the page.
      var line = document.InsertParagraph( "Sign here: " ).InsertSignatureLine( new SignatureLineOptions
      {
        Signer = "Jane Doe", SignerTitle = "CEO", SignerEmail = "jane@example.com", Instructions = "Sign before Friday", ShowDate = false,
        WrapStyle = WrapStyle.WrapSquare, HorizontalAlignment = WrappingHorizontalAlignment.CenteredRelativeToPage
      } );
      Assert.Equal( "Jane Doe", line.Signer );
      Assert.False( line.IsSigned );
      document.Save();

      var shape = TestHelpers.Part( path, "word/document.xml" ).Root.Descendants( V + "shape" ).Single();
      var signature = shape.Element( O + "signatureline" );
      Assert.Equal( "Jane Doe", signature.Attribute( O + "suggestedsigner" ).Value );
      Assert.Equal( "CEO", signature.Attribute( O + "suggestedsigner2" ).Value );
      Assert.Equal( "false", signature.Attribute( "showsigndate" ).Value );
      Assert.Contains( "mso-position-horizontal:center", shape.Attribute( "style" ).Value );
      Assert.Contains( "mso-position-horizontal-relative:page", shape.Attribute( "style" ).Value );

      var loaded = Document.Load( path );
      // The loaded line is rebuilt from the shape's grandparent element and must read back the
      // same email and id.
      var again = new SignatureLine( loaded, loaded.Xml.Descendants( V + "shape" ).Single().Parent.Parent );
      Assert.Equal( "jane@example.com", again.SignerEmail );
      Assert.Equal( line.Id, again.Id );
    }

    [Fact]
    public void TwoSignatureLines_HaveDifferentShapeIds()
    {
      var document = Document.Create( TestHelpers.TempFile() );
      var paragraph = document.InsertParagraph( "Sign here: " );
      paragraph.InsertSignatureLine( new SignatureLineOptions { Signer = "Jane Doe" } );
      paragraph.InsertSignatureLine( new SignatureLineOptions { Signer = "John Roe" } );
      var ids = document.Xml.Descendants( V + "shape" ).Select( s => s.Attribute( "id" ).Value ).ToArray();
      // Each signature line needs its own shape id, even within the same paragraph.
      Assert.Equal( 2, ids.Distinct().Count() );
    }

    [Fact]
    public void LicenseKey_IsRefused()
    {
      // This key is refused with a message containing "invalid", and the property does not keep
      // it.
      var exception = Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "WDN18-ABCDE-FGHIJ-KLMN" );
      Assert.Contains( "invalid", exception.Message );
      Assert.Equal( string.Empty, Licenser.LicenseKey );
    }
  }
}
