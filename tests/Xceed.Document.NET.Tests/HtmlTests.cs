/*
 * Moves HTML into Word documents, through the example program's command line and through
 * InsertHtml, and turns documents back into HTML5 and XHTML. Imported documents are saved and
 * checked with python-docx scripts or by reading package parts; converted output is checked as
 * text, and XHTML is also parsed as XML. Each test makes its own document in a fresh temp folder
 * after the unlock run by the constructor.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Xceed.Document.NET.Tests
{
  public class HtmlTests
  {
    public HtmlTests()
    {
      TestHelpers.Unlock();
    }

    [Fact]
    public void HtmlBecomesParagraphsNumberingAndATable()
    {
      // Through the example: docx <output> --html <input>.
      var path = TestHelpers.TempFile();
      // The HTML file sits next to the docx in the same temp folder, with only the extension
      // changed.
      var html = Path.ChangeExtension( path, ".html" );
      File.WriteAllText( html, "<html><body><h1>Report</h1><p>Some <b>bold</b> and <i>italic</i> text with <a href=\"https://example.com/\">a link</a>.</p>" +
        "<ol><li>one</li><li>two</li></ol><ul><li>dot</li></ul><table><tr><th>Name</th><th>Qty</th></tr><tr><td>pens</td><td>3</td></tr></table></body></html>" );
      // The example program reads the HTML file, writes the docx at path, and must return exit
      // code 0.
      Assert.Equal( 0, Examples.DocxExample.Run( new[] { path, "--html", html } ) );

      // The script prints style, text and a numbering mark per paragraph, then the bold and italic
      // runs of the second paragraph, its hyperlink target, and every table cell in row order.
      var output = TestHelpers.Docx( path,
        "for p in doc.paragraphs: print(p.style.name + '|' + ''.join(p._p.xpath('.//w:t/text()')) + '|' + ('num' if p._p.pPr is not None and p._p.pPr.numPr is not None else ''))\n" +
        "runs = doc.paragraphs[1].runs\n" +
        "print([r.text for r in runs if r.bold], [r.text for r in runs if r.italic])\n" +
        "print(doc.part.rels[doc.paragraphs[1]._p.xpath('.//w:hyperlink/@r:id')[0]].target_ref)\n" +
        "print(';'.join(c.text for row in doc.tables[0].rows for c in row.cells))" );
      // The h1 becomes Heading 1, the p stays Normal, and every li becomes a numbered List
      // Paragraph; the th cells are kept as ordinary table cells.
      Assert.Equal( "Heading 1|Report|\nNormal|Some bold and italic text with a link.|\nList Paragraph|one|num\nList Paragraph|two|num\nList Paragraph|dot|num\n['bold'] ['italic']\nhttps://example.com/\nName;Qty;pens;3", output );
      // The ordered list is numbered, the unordered one bulleted.
      var formats = TestHelpers.Part( path, "word/numbering.xml" ).Root.Elements( TestHelpers.W + "abstractNum" )
        .Select( a => ( string )a.Element( TestHelpers.W + "lvl" ).Element( TestHelpers.W + "numFmt" ).Attribute( TestHelpers.W + "val" ) );
      // One abstract numbering is created per list, in document order: decimal for the ol, then
      // bullet for the ul.
      Assert.Equal( new[] { "decimal", "bullet" }, formats );
    }

    [Fact]
    public void InlineTagInListItem_NestedList_AndTableAcrossTheTextWidth()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      // 419.5 points is 8390 twips, so 2880 twips go to the margins and the table grid must add up
      // to 5510.
      document.Sections[ 0 ].PageWidth = 419.5; // A5: 5510 twips between the margins
      document.InsertHtml( "<ul><li><b>bold</b> item</li><li>outer<ul><li>inner one</li><li>inner two</li></ul></li><li>last</li></ul><table><tr><td>a</td><td>b</td></tr></table>" );
      document.Save();

      // The bold tag stays inside its item's paragraph; nested items take level 1 and the others
      // level 0.
      Assert.Equal( "bold item|0\nouter|0\ninner one|1\ninner two|1\nlast|0\n5510", TestHelpers.Docx( path,
        "for p in doc.paragraphs: print(p.text + '|' + str(p._p.pPr.numPr.ilvl.val))\nprint(sum(int(w) for w in doc.tables[0]._tbl.xpath('w:tblGrid/w:gridCol/@w:w')))" ) );
    }

    [Fact]
    public void DefinitionList_AndAListWithTwoListStyles_AreImported()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      document.InsertHtml( "<ul style=\"list-style: square; list-style-type: circle\">\n  <li>first</li>\n  <li>second</li>\n</ul><dl><dt>term</dt><dd>meaning</dd></dl>" );
      document.Save();

      // The list that sets list-style and list-style-type imports, and the terms and definitions
      // of the dl are kept.
      Assert.Equal( "first|second|term|meaning", TestHelpers.Docx( path, "print('|'.join(p.text for p in doc.paragraphs))" ) );
    }

    [Fact]
    public void LooseText_SeveralPreBlocks_EscapedBrackets_AndALinkWithCapitals_AreImportedAsWritten()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      // Text between two p elements becomes a paragraph of its own, placed between them.
      document.InsertHtml( "<p>one</p>loose text<p>two</p>" );
      // Each pre block becomes its own paragraph and keeps its double spaces.
      document.InsertHtml( "<pre>first  pre</pre>\n<pre>second  pre</pre>" );
      // Entities are decoded once, so &amp;lt; ends up as the literal text &lt;.
      document.InsertHtml( "<p>Use &lt;b&gt; &amp; &lt;/b&gt;, not &amp;lt;b&amp;gt;</p>" );
      // The &amp; in the href is decoded to &, and the capitals in the path are kept.
      document.InsertHtml( "<p><a href=\"https://example.com/Docs/Report.PDF?a=1&amp;b=2\">report</a></p>" );
      document.Save();

      // The texts come from the document in memory, while the link target below is read from the
      // saved file.
      Assert.Equal( "one|loose text|two|first  pre|second  pre|Use <b> & </b>, not &lt;b&gt;|report", string.Join( "|", document.Paragraphs.Select( p => p.Text ) ) );
      Assert.Equal( "https://example.com/Docs/Report.PDF?a=1&b=2", TestHelpers.Docx( path,
        "print(doc.part.rels[doc.paragraphs[-1]._p.xpath('.//w:hyperlink/@r:id')[0]].target_ref)" ) );
    }

    [Fact]
    public void EmptyHtml_AddsNothing()
    {
      var document = Document.Create( TestHelpers.TempFile() );
      // Whitespace-only HTML returns an empty collection and adds no paragraph.
      Assert.Empty( document.InsertHtml( "  " ) );
      Assert.Empty( document.Paragraphs );
    }

    [Fact]
    public void DocumentBecomesHtml5AndXhtml()
    {
      var document = Document.Create( TestHelpers.TempFile() );
      document.InsertParagraph( "Title" ).Heading( HeadingType.Heading1 );
      document.InsertParagraph( "Line one" );
      document.InsertParagraph( "Line two" );

      var html5 = document.ConvertToHtml( new HtmlConversionOptions { DoctypeStrategy = HtmlDoctypeStrategyFactory.Create( HtmlDoctypeType.Html5 ) } );
      var xhtml = document.ConvertToHtml( new HtmlConversionOptions { DoctypeStrategy = HtmlDoctypeStrategyFactory.Create( HtmlDoctypeType.Xhtml11 ) } );
      Assert.StartsWith( "<!DOCTYPE html>", html5.TrimStart() );
      Assert.Contains( "<h1", html5 );
      Assert.Contains( "Line two", html5 );
      Assert.Contains( "xmlns=\"http://www.w3.org/1999/xhtml\"", xhtml );
      Assert.Contains( "XHTML", xhtml );
      // Parsing starts at the html element to skip the doctype; XDocument.Parse throws if the
      // XHTML is not well formed.
      System.Xml.Linq.XDocument.Parse( xhtml.Substring( xhtml.IndexOf( "<html" ) ) );
    }

    [Fact]
    public void Html_BidiAndRtlTurnedOff_AndASoftHyphen_StayLeftToRightInOneWord()
    {
      var document = Document.Create( TestHelpers.TempFile() );
      var paragraph = document.InsertParagraph( "" );
      // pPr is added as the first child so that it comes before the run; bidi with val 0 turns
      // right-to-left off.
      paragraph.Xml.AddFirst( new System.Xml.Linq.XElement( TestHelpers.W + "pPr", new System.Xml.Linq.XElement( TestHelpers.W + "bidi", new System.Xml.Linq.XAttribute( TestHelpers.W + "val", "0" ) ) ) );
      // The soft hyphen sits between two text elements of a run whose rtl is also 0.
      paragraph.Xml.Add( new System.Xml.Linq.XElement( TestHelpers.W + "r",
        new System.Xml.Linq.XElement( TestHelpers.W + "rPr", new System.Xml.Linq.XElement( TestHelpers.W + "rtl", new System.Xml.Linq.XAttribute( TestHelpers.W + "val", "0" ) ) ),
        new System.Xml.Linq.XElement( TestHelpers.W + "t", "hyphen" ), new System.Xml.Linq.XElement( TestHelpers.W + "softHyphen" ), new System.Xml.Linq.XElement( TestHelpers.W + "t", "ation" ) ) );

      var html = document.ConvertToHtml( new HtmlConversionOptions { DoctypeStrategy = HtmlDoctypeStrategyFactory.Create( HtmlDoctypeType.Html5 ) } );
      // The output must join both parts around U+00AD as one word and hold no rtl anywhere.
      Assert.Contains( "hyphen\u00ADation", html );
      Assert.DoesNotContain( "rtl", html );
    }

    [Fact]
    public void Xhtml_WithNoBreakSpaceAndEmoji_IsWellFormedXml()
    {
      var document = Document.Create( TestHelpers.TempFile() );
      // The emoji is a surrogate pair in UTF-16, and it must survive next to the no-break space.
      document.InsertParagraph( "100\u00A0km \U0001F600" );

      var xhtml = document.ConvertToHtml( new HtmlConversionOptions { DoctypeStrategy = HtmlDoctypeStrategyFactory.Create( HtmlDoctypeType.Xhtml11 ) } );
      var root = System.Xml.Linq.XDocument.Parse( xhtml.Substring( xhtml.IndexOf( "<html" ) ) ).Root;
      // Root.Value joins all the text under html, so the check holds wherever the paragraph ends
      // up.
      Assert.Contains( "100\u00A0km \U0001F600", root.Value );
    }
  }
}
